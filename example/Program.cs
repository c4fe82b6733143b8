// The engine's part: registers the login scene (0) and the game scene (1), starts scene 0, runs the
// player loop and turns typed lines into what a user does.
using System;
using System.Threading;
using UnityEngine;

public static class Program
{
    public const string Help = "Type: username TEXT, password TEXT, login, escape, up, down, return, quit";

    public static void Main()
    {
        Scenes.Register();
        Console.WriteLine(Help);
        EngineHost.Start(0);
        new Thread(ReadInput) { IsBackground = true }.Start();
        EngineHost.Run();
    }

    private static void ReadInput()
    {
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var typed = line;
            EngineHost.Post(() => Handle(typed));
        }
    }

    /// <summary>One typed line: the login screen's fields and button, keys for the next frame, or quit.</summary>
    public static void Handle(string line)
    {
        var parts = line.Trim().Split(' ', 2);
        var text = parts.Length > 1 ? parts[1] : "";
        var login = UnityEngine.Object.FindObjectOfType<LoginManager>();
        switch (parts[0].ToLowerInvariant())
        {
            case "username" when login != null: login.EnterUsername(text); break;
            case "password" when login != null: login.EnterPassword(text); break;
            case "login" when login != null: login.Login(); break;
            case "escape": EngineHost.PressKey(KeyCode.Escape); break;
            case "up": EngineHost.PressKey(KeyCode.UpArrow); break;
            case "down": EngineHost.PressKey(KeyCode.DownArrow); break;
            case "return": EngineHost.PressKey(KeyCode.Return); break;
            case "quit": Application.Quit(); break;
            default: Console.WriteLine(Help); break;
        }
    }
}
