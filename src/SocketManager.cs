/*
 * Owns the Socket.IO connection to the game server and relays its events to GameManager. Socket
 * handlers only queue work under a lock, and Update drains that queue so every handler runs on
 * Unity's main thread. On connect it joins the room for GameManager.Id, decrypts "crash" payloads
 * into CrashData and passes "drop-jackpot" payloads on as Jackpot records. It can also inject fake
 * bets into the bet activity while a round runs, controlled by a flag persisted in PlayerPrefs.
 */
using Newtonsoft.Json.Linq;
using SocketIOClient;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;

public class SocketManager : MonoBehaviour
{
    /// <summary>
    /// Reads the GAME_SOCKET environment variable, falling back to a fixed address when it is
    /// unset.
    /// </summary>
    public  static string WebSocketApi { get; } = Environment.GetEnvironmentVariable("GAME_SOCKET") ?? "https://game-socket.example";
    public static string SimBetKey { get; } = "SimBet";
    public  static bool allowSimulatedBets { get; private set; } = false;
    public  SocketIOClient.SocketIO socket { get; private set; }
    public static event Action<bool> OnConnection;

    /// <summary>
    /// Queue of handler invocations appended by socket event handlers and drained once per frame in
    /// Update; always touch it under _callbacksLock.
    /// </summary>
    System.Action _callbacks;
    readonly object _callbacksLock = new object();

    public bool Connected
    {
        get { return socket.Connected; }
    }
    private void OnEnable()
    {
        GameManager.OnTimerChanged += SimulateBets;

        //demo
        if (PlayerPrefs.HasKey(SimBetKey))
        {
            // Without a stored key the flag keeps its false default.
            allowSimulatedBets = PlayerPrefs.GetInt(SimBetKey) == 0 ? false : true;
        }
    }
    private void OnDisable()
    {
        GameManager.OnTimerChanged -= SimulateBets;
    }

    float countdownBuffer;
    bool isSimulating;
    bool canSimulate;
    private void SimulateBets(float countDownTimer, float totalTime, GameManager.States state)
    {
        if (state != GameManager.States.Running)
            return;
        if (!allowSimulatedBets)
            return;

        // Example: 5 of 10 seconds gives 0.5, inside 0.15..0.95, so a batch may start; outside
        // that window simulation is switched off.
        float t = countDownTimer / totalTime;
        if (t <= .95f & t >= .15)
        {
            canSimulate = true;
            // A coroutine is started on each matching timer tick, but SimulateRoundBets exits at
            // once while a batch is pending.
            StartCoroutine(SimulateRoundBets());
        }
        else
        {
            canSimulate = false;
        }
    }

    private IEnumerator SimulateRoundBets()
    {
        if (isSimulating || !canSimulate)
            yield break;

        isSimulating = true;

        // Integer Random.Range excludes its max, so each batch has 1 or 2 bets followed by a 1 or
        // 2 second pause.
        GameManager.Instance.PopulateBetActivity(DemoBets(UnityEngine.Random.Range(1, 3)));
        yield return new WaitForSeconds(UnityEngine.Random.Range(1, 3));

        isSimulating = false;
    }

    public List<RoundBet> DemoBets(int howMany)
    {
        List<RoundBet> newBets = new List<RoundBet>();
        string[] amounts = new string[] { "10", "50", "100", "200", "500", "1000", "1500", "2000", "5000", "10000" };
        string[] selectedOdds = new string[] { "1.2", "1.5", "2", "2.5", "3", "5", "10", "15", "20", "50" };
        for (int i = 0; i < howMany; i++)
        {
            RoundBet bet = new RoundBet
            {
                ticketId = DateTime.Now.ToString("ddMMyyHHmmss") + i.ToString(),
                roundId = GameManager.Instance.roundId,
                amountPlaced = amounts[UnityEngine.Random.Range(0, amounts.Length)],
                selectedOdd = selectedOdds[UnityEngine.Random.Range(0, selectedOdds.Length)],
                id = "1",
            };
            newBets.Add(bet);
        }
        return newBets;
    }
    public void ToggleBetSimulation(GameObject checkbox)
    {
        allowSimulatedBets = !allowSimulatedBets;
        PlayerPrefs.SetInt(SimBetKey, allowSimulatedBets? 1:0);
        checkbox.SetActive(allowSimulatedBets);
    }

    public static UnityWebRequest CreateRequest(string url, string data, string type)
    {
        UnityWebRequest request = new UnityWebRequest(url, type)
        {
            uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(data)),
            downloadHandler = new DownloadHandlerBuffer()
        };
        // The body is UTF-8 JSON; the caller sends the request and reads downloadHandler.
        request.SetRequestHeader("Content-Type", "application/json");

        return request;
    }

    private void Start()
    {
        StartSocket();
    }



    private void Update()
    {
        System.Action callbacks;
        // Swapping the delegate out under the lock lets handlers run without holding it, and
        // anything queued while they run waits for the next frame.
        lock (_callbacksLock) { callbacks = _callbacks; _callbacks = null; }
        callbacks?.Invoke();
    }
    private void StartSocket()
    {
        // Handlers are registered before connecting so no early event is missed.
        SetupConnection();
        socket.ConnectAsync();
    }
    private void OnApplicationQuit()
    {
        socket.DisconnectAsync();
    }
    public void JoinRoom()
    {
        socket.EmitAsync("join", GameManager.Id);
        Debug.Log("join: "+GameManager.Id);
    }
    private void SetupConnection()
    {
        socket = new SocketIOClient.SocketIO(WebSocketApi);
        SubscribeToOnConnected((object s, System.EventArgs e) =>
        {
            JoinRoom();
            OnConnection?.Invoke(true);
        });
        SubscribeToOnDisconnected((object s, string e) =>
        {
            OnConnection?.Invoke(false);
        });

        SubscribeEventToSocket("crash", (SocketIOResponse res) => {
            // The first argument is an encrypted string; Crypto.Decrypt must return JSON matching
            // CrashData's field names.
            CrashData crashData = JsonUtility.FromJson<CrashData>(Crypto.Decrypt(res.GetValue<string>(0)));
            GameManager.Instance.OnCrashData(crashData);
        });


        SubscribeEventToSocket("drop-jackpot", (SocketIOResponse res) => {
            // Unlike "crash", this payload is parsed as plain JSON.
            Jackpot jackpot = JsonUtility.FromJson<Jackpot>(res.GetValue<string>(0));
            GameManager.Instance.DropJackpot(jackpot);
        });

    }

    public void SubscribeToOnConnected(System.Action<object, System.EventArgs> callback)
    {
        socket.OnConnected += (s, e) =>
        {
            lock (_callbacksLock) _callbacks += () => callback(s, e);
        };
    }

    public void SubscribeToOnDisconnected(System.Action<object, string> callback)
    {
        socket.OnDisconnected += (s, e) =>
        {
            lock (_callbacksLock) _callbacks += () => callback(s, e);
        };
    }
    public void SubscribeEventToSocket(string eventName, System.Action<SocketIOResponse> callback)
    {
        socket.On(eventName, (SocketIOResponse res) =>
        {
            lock (_callbacksLock) _callbacks += () => callback(res);
        });
    }
    public async Task EmitAsyncWithAckNTimeout(string eventName, System.Action<SocketIOResponse> callback, float timeout, params object[] data)
    {
        // When disconnected, the callback is never invoked.
        if (!socket.Connected)
        {
            Debug.Log("Socket not Connected" + eventName);
            return;
        }
        SocketIOResponse response = null;
        await socket.EmitAsync(eventName, (socketResponse) =>
        {
            response = socketResponse;
        }, data);

        // Yields between checks and counts unscaled seconds, so a zero timeScale does not stall
        // it. Example: timeout 3 waits about 3 seconds, then the callback gets null if no ack
        // arrived; cancellation on quit returns without calling it.
        while (timeout > 0 && response == null)
        {
            timeout -= Time.unscaledDeltaTime;
            if (GameManager.OnQuitCancellationToken.IsCancellationRequested)
            {
                return;
            }
            await Task.Yield();
        }
        callback.Invoke(response);
    }
}
