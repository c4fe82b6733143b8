// Starts the stand-in server (stubs/server) on 127.0.0.1 with short rounds before any test runs,
// and points AUTH_SERVICE, CASHIER_SERVICE and GAME_SOCKET at it.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;

static class Server
{
    public static string Url { get; private set; }
    private static readonly HttpClient http = new HttpClient();

    /// <summary>
    /// As a module initializer, Start runs once when the test assembly loads, before any test
    /// touches the environment variables.
    /// </summary>
    [ModuleInitializer]
    internal static void Start()
    {
        // Binding to port 0 lets the OS pick a free port. The listener is then stopped so the node
        // server can take that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        var dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "stubs", "server", "server.js"))) dir = Path.GetDirectoryName(dir);
        var info = new ProcessStartInfo("node", "server.js") { WorkingDirectory = Path.Combine(dir, "stubs", "server"), RedirectStandardOutput = true };
        info.Environment["PORT"] = port.ToString();
        // A 4-second countdown and crash odds between 1.4 and 1.6 keep rounds short. The tests'
        // thresholds, such as 1.2 and the wins at 1.01 and 1.02, rely on these bounds.
        info.Environment["COUNTDOWN_SECONDS"] = "4";
        info.Environment["SECOND_MS"] = "300";
        info.Environment["WAIT_SECONDS"] = "2";
        info.Environment["FLIGHT_TICK_MS"] = "40";
        info.Environment["ODDS_STEP"] = "0.02";
        info.Environment["MIN_ODDS"] = "1.4";
        info.Environment["MAX_ODDS"] = "1.6";
        var process = Process.Start(info);
        // The node process is killed when the test process exits, so it does not outlive the run.
        AppDomain.CurrentDomain.ProcessExit += (_, _) => process.Kill();
        // Startup blocks until the server prints its ready line. A null line means its output
        // ended first, and that is raised as an exception.
        while (!(process.StandardOutput.ReadLine() ?? throw new Exception("stand-in server did not start")).StartsWith("stand-in server on")) { }
        // Later output is drained into Stream.Null so the redirected pipe never fills and stalls
        // the server.
        process.StandardOutput.BaseStream.CopyToAsync(Stream.Null);

        Url = "http://127.0.0.1:" + port;
        // The scenes read these three variables to find their services, so all three point at the
        // one local server.
        foreach (var name in new[] { "AUTH_SERVICE", "CASHIER_SERVICE", "GAME_SOCKET" })
            Environment.SetEnvironmentVariable(name, Url);
    }

    /// <summary>A tester's input to the server: POST a JSON body.</summary>
    public static HttpResponseMessage Post(string path, string json) =>
        http.PostAsync(Url + path, new StringContent(json, Encoding.UTF8, "application/json")).Result;
}
