// Test helpers: an empty scene on the engine stand-in, frames run on the test's thread.
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Engine
{
    /// <summary>Starts an empty scene with fresh settings.</summary>
    public static void Empty()
    {
        PlayerPrefs.FilePath = System.IO.Path.GetTempFileName();
        System.IO.File.Delete(PlayerPrefs.FilePath);
        EngineHost.RegisterScene(99, () => { });
        EngineHost.Start(99);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) EngineHost.RunFrame();
    }

    public static bool Until(Func<bool> condition, float seconds = 10) => EngineHost.Run(condition, seconds);

    /// <summary>Reads a field, private ones included.</summary>
    public static T Get<T>(object target, string field) => (T)Scenes.Field(target, field).GetValue(target);
}

/// <summary>The example's scenes on the engine stand-in, with the stand-in server.</summary>
static class Game
{
    public static LoginManager LoginScreen()
    {
        Engine.Empty();
        Scenes.Register();
        EngineHost.Start(0);
        Engine.Frames(1);
        return Object.FindObjectOfType<LoginManager>();
    }

    /// <summary>Logs in through the login scene as a user types, then runs until the game scene has a round.</summary>
    public static GameManager LogIn()
    {
        LoginScreen();
        return Enter();
    }

    public static GameManager Enter()
    {
        Program.Handle("username cashier1");
        Program.Handle("password secret1");
        Program.Handle("login");
        Assert.True(Engine.Until(() => Object.FindObjectOfType<GameManager>()?.CrashData.roundId != null), "game scene with rounds");
        return Object.FindObjectOfType<GameManager>();
    }

    public static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

    /// <summary>Runs until the next countdown has just begun, so bets can still be placed.</summary>
    public static void NextCountdown(GameManager game)
    {
        Engine.Until(() => game.State != GameManager.States.Running);
        Assert.True(Engine.Until(() => game.State == GameManager.States.Running && game.CrashData.timerCountdown >= 3), "a countdown");
    }

    /// <summary>Collects what the program prints while the action runs.</summary>
    public static string Printed(System.Action action)
    {
        var old = System.Console.Out;
        var writer = new System.IO.StringWriter();
        System.Console.SetOut(writer);
        try { action(); }
        finally { System.Console.SetOut(old); }
        return writer.ToString();
    }
}
