// The debug listener and the public helpers.
using System;
using System.Linq;
using System.Text.Json;
using Firesplash.GameDevAssets.SocketIO;
using Newtonsoft.Json.Linq;
using SocketIOClient;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class HelpersTests
{
    [Fact]
    public void SocketTestLogsDecryptedRoundsAndPassesJackpotsOn()
    {
        Game.LogIn();
        // With the scene's own socket manager and jackpot animation switched off, the printed
        // decrypted line and the drop come from the added listener.
        Game.Find<SocketManager>().gameObject.SetActive(false);
        Game.Find<JackpotAnimController>().gameObject.SetActive(false);
        var listener = new GameObject("SocketTest", typeof(SocketIOCommunicator));
        listener.AddComponent<SocketTest>();
        // Jackpot is a struct, so a nullable local tells "no drop yet" apart from a drop with
        // default values.
        Jackpot? dropped = null;
        Action<Jackpot> onDrop = jackpot => dropped = jackpot;
        // OnJackpotDrop is static, so the handler is removed in finally to keep it out of later
        // tests.
        GameManager.OnJackpotDrop += onDrop;
        try
        {
            var printed = Game.Printed(() =>
            {
                Assert.True(Engine.Until(() => listener.GetComponent<SocketIOCommunicator>().Instance.IsConnected()));
                // This runs frames for one second so that a round message is received and printed
                // before the drop is posted.
                Engine.Until(() => false, 1);
                Server.Post("/drop-jackpot", "{\"ticketId\":\"DBG42\",\"jackpotAmount\":77,\"jackpotType\":\"silver\"}");
                Assert.True(Engine.Until(() => dropped != null));
            });
            var line = printed.Split('\n').First(l => l.StartsWith("Decrypted data: "));
            // The text after the 16-character "Decrypted data: " prefix must parse as JSON that
            // holds a roundId.
            Assert.NotNull(JObject.Parse(line.Substring(16))["roundId"]);
            Assert.Equal(("DBG42", 77f, "silver"), (dropped.Value.ticketId, dropped.Value.jackpotAmount, dropped.Value.jackpotType));
        }
        finally { GameManager.OnJackpotDrop -= onDrop; }
    }

    [Fact]
    public void EmitWithAckGetsTheAnswerOrNullAfterTimeOut()
    {
        Game.LogIn();
        var socket = Game.Find<SocketManager>();
        SocketIOResponse answer = null;
        bool called = false;
        // The server answers "join", and the first value of the answer carries the agent id that
        // was sent.
        socket.EmitAsyncWithAckNTimeout("join", r => { answer = r; called = true; }, 5f, GameManager.Id);
        Assert.True(Engine.Until(() => called));
        Assert.Equal(GameManager.Id, answer.GetValue<JsonElement>(0).GetProperty("agentId").GetString());

        called = false;
        // "unanswered" gets no answer. After 0.3 seconds the callback still fires, with null, and
        // the 3-second limit leaves room for that.
        socket.EmitAsyncWithAckNTimeout("unanswered", r => { answer = r; called = true; }, 0.3f, "x");
        Assert.True(Engine.Until(() => called, 3));
        Assert.Null(answer);
    }

    [Fact]
    public void AnimationEventHelperRelaysItsEvent()
    {
        Engine.Empty();
        var helper = new GameObject("Animated").AddComponent<AnimationEventHelper>();
        var relayed = new UnityEvent();
        int calls = 0;
        relayed.AddListener(() => calls++);
        // Scenes.Set writes the private event field, because the test has no other way to reach
        // it.
        Scenes.Set(helper, "_event", relayed);
        // One call must relay exactly once.
        helper.CallAnimationEventHelper();
        Assert.Equal(1, calls);
    }
}
