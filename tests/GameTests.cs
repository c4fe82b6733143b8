// Login, rounds, visuals, sound, odds history, bet activity, parachutes and jackpot rows, through
// the example's scenes with the stand-in server.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class GameTests
{
    [Fact]
    public void LoginOpensGameSceneWithTheUser()
    {
        Game.LogIn();
        // GameManager.Id and UserData are static, and LogIn only returns once a round id has
        // arrived, so the login answer is stored by the time these checks run.
        Assert.Equal("6501a1f0c1d2e3f4a5b6c7a1", GameManager.Id);
        Assert.Equal("6501a1f0c1d2e3f4a5b6c701", GameManager.UserData.Id);
        Assert.Equal("KES", GameManager.UserData.Wallets[0].Currency.Country[0].CurrencyCode);
        // Once the game scene has loaded, no login manager is left to find, so Find returns null.
        Assert.Null(Game.Find<LoginManager>());
    }

    [Fact]
    public void LoginRefusesMissingAndWrongInputAndReportsNoServer()
    {
        var login = Game.LoginScreen();
        var error = Engine.Get<TMP_Text>(login, "errorMessageText");
        var loading = Engine.Get<GameObject>(login, "loadingScreen");
        // With no username, Login sets the message without running any frame, so this check needs
        // no wait.
        login.Login();
        Assert.Equal("Please enter username", error.text);
        login.EnterUsername("cashier1");
        // A password of only spaces counts as missing, like an empty one.
        login.EnterPassword("   ");
        login.Login();
        Assert.Equal("Please enter password", error.text);

        login.EnterPassword("wrong");
        login.Login();
        // This wait depends on Login blanking the earlier message. If the old text stayed, the
        // wait would end at once and the next check would see the wrong text.
        Assert.True(Engine.Until(() => error.text != ""), "an answer");
        Assert.Equal("Incorrect username or password", error.text);
        // The loading screen must be hidden again after a refusal, not only after success.
        Assert.False(loading.activeSelf);

        // The test expects this loopback address to refuse the connection. For "Connection error"
        // to appear, Login has to read AUTH_SERVICE again on each call.
        Environment.SetEnvironmentVariable("AUTH_SERVICE", "http://127.0.0.1:9");
        try
        {
            login.Login();
            Assert.True(Engine.Until(() => error.text != ""), "an answer");
            Assert.Equal("Connection error", error.text);
            Assert.False(loading.activeSelf);
        }
        finally { Environment.SetEnvironmentVariable("AUTH_SERVICE", Server.Url); }
        Assert.NotNull(Game.Find<LoginManager>());
    }

    [Fact]
    public void RoundsMoveThroughCountdownFlightAndCrash()
    {
        var game = Game.LogIn();
        var info = Game.Find<GameInfoManager>();
        // Engine.Get reads these private fields by reflection, so renaming them breaks the test
        // rather than the build.
        var roundInfo = Engine.Get<TMP_Text>(info, "_roundInfoText");
        var multiplier = Engine.Get<TMP_Text>(info, "_multiplierText");
        var crashed = Engine.Get<TMP_Text>(info, "_crashedText");

        Game.NextCountdown(game);
        // In this game the Running state is the countdown and Flying is the flight. With the
        // server's 4-second countdown, the timer shows a single digit, for example "00:03".
        Assert.StartsWith("Next round starts in 00:0", roundInfo.text);
        Assert.False(crashed.gameObject.activeSelf);
        Assert.True(Engine.Until(() => game.State == GameManager.States.Flying));
        Assert.Equal(game.CrashData.referenceId, roundInfo.text);
        // Waiting past 1.05 makes sure the multiplier text has moved off its start value. The
        // server's 1.6 maximum keeps it in the 1.xx form the pattern expects.
        Assert.True(Engine.Until(() => game.CrashData.currentOdds > 1.05f));
        Assert.Matches(@"^1\.\d\dx$", multiplier.text);
        Assert.True(Engine.Until(() => game.State == GameManager.States.Crashed));
        Assert.True(crashed.gameObject.activeSelf);
        // After the crash the text shows the round's crash point with two decimals, for example
        // 1.47 becomes "1.47x".
        Assert.Equal(game.CrashData.generatedOdds.ToString("0.00") + "x", multiplier.text);
    }

    [Fact]
    public void PlaneTakesOffCrashesAndResetsWithTheScenery()
    {
        var game = Game.LogIn();
        var plane = Game.Find<Airplane>();
        var trajectory = Game.Find<GainsTrajectory>().GetComponent<SpriteRenderer>();
        // The vertical graph's material is reached through two private fields: the game's
        // GraphCoord, then its material.
        var vertical = Engine.Get<Material>(Engine.Get<GraphCoord>(game, "vertGraphCoord"), "_material");
        var highlight = Engine.Get<SpriteRenderer>(game.backHighlight, "_backgroundHighlight");
        var background = Game.Find<BackgroundLooper>().GetComponent<Renderer>();

        Game.NextCountdown(game);
        Engine.Until(() => game.State == GameManager.States.Flying);
        // The position is taken right after take-off, so the later height comparison measures the
        // climb.
        var start = plane.transform.position;
        // The server's minimum crash odds of 1.4 leave the flight running past 1.2, so this wait
        // ends in flight, not after a crash.
        Assert.True(Engine.Until(() => game.State == GameManager.States.Flying && game.CrashData.currentOdds > 1.2f));
        Assert.Contains("HideLandingGear", Engine.Get<Animator>(plane, "_animator").triggers);
        Assert.True(plane.transform.position.y > start.y, "climbing");
        Assert.True(trajectory.enabled);
        Assert.True(vertical.GetFloat("_time") > 0);
        Assert.True(highlight.color.a > 0, "tinted by the odds");
        // A positive x offset on the main texture means the background has scrolled during the
        // flight.
        Assert.True(background.material.GetTextureOffset("_MainTex").x > 0, "scrolling");

        Assert.True(Engine.Until(() => game.State == GameManager.States.Crashed));
        Assert.False(Engine.Get<GameObject>(plane, "_plane").activeSelf);
        Assert.True(Engine.Get<ParticleSystem>(plane, "_explosionEffect").isPlaying);
        Assert.False(trajectory.enabled);

        // Returning to Running is the next countdown. By then the plane, the shader time and the
        // highlight alpha must all be reset.
        Assert.True(Engine.Until(() => game.State == GameManager.States.Running));
        Assert.True(Engine.Get<GameObject>(plane, "_plane").activeSelf);
        Assert.Equal(0, vertical.GetFloat("_time"));
        Assert.Equal(0, highlight.color.a);
    }

    [Fact]
    public void EngineBeepExplosionAndWindFollowTheRound()
    {
        var game = Game.LogIn();
        var wind = Engine.Get<RegisteredAudioSource>(Game.Find<AudioManager>(), "_windAudio");
        float windInFlight = 0;
        var printed = Game.Printed(() =>
        {
            Game.NextCountdown(game);
            Engine.Until(() => game.State == GameManager.States.Flying && game.CrashData.currentOdds > 1.2f);
            // The volume is sampled mid-flight, after the odds pass 1.2, because the wind is
            // expected to rise with the odds.
            windInFlight = wind.Volume;
            Engine.Until(() => game.State == GameManager.States.Running);
        });
        // Each played sound appears as a printed line "Sound: name". The 7-character prefix is cut
        // off to leave the name.
        var sounds = printed.Split('\n').Where(l => l.StartsWith("Sound: ")).Select(l => l.Trim().Substring(7)).ToList();
        // Sounds from before the take-off are dropped. If "AirplaneStart" is missing, IndexOf
        // gives -1, Skip(-1) keeps the whole list, and the next check fails showing the real first
        // sound.
        var round = sounds.Skip(sounds.IndexOf("AirplaneStart")).ToList();
        // SocketIOClient may hand over two close events out of order, so a take-off or crash can repeat.
        Assert.Equal("AirplaneStart", round[0]);
        Assert.Contains("AirplaneLoop", round);
        // The beep must sit after the take-off and before the last two entries.
        Assert.InRange(round.IndexOf("Beep"), 1, round.Count - 3);
        // The capture ends when the next countdown starts, so the list ends with the explosion and
        // then the next round's start sound.
        Assert.Equal(new[] { "PlaneExplosion", "AirplaneStart" }, round.TakeLast(2));
        Assert.True(windInFlight > 0.4f, "wind rises with the odds");
        Assert.Equal(0, wind.Volume);
    }

    [Fact]
    public void PastCrashPointsShowAsColouredMultipliers()
    {
        var game = Game.LogIn();
        Game.NextCountdown(game);
        var past = game.CrashData.pastOdds;
        Assert.NotEmpty(past);
        // Only the overlap of the server's past odds and the history labels is compared; extra
        // entries on either side are ignored.
        for (int i = 0; i < Math.Min(past.Length, game.OddsHistory.Length); i++)
        {
            Assert.Equal(past[i].ToString("0.00") + "x", game.OddsHistory[i].text);
            Assert.Equal(game.backHighlight.GetColor(past[i]), game.OddsHistory[i].color);
        }
    }

    [Fact]
    public void BetsShowAsRowsThatWinOrLoseAndClearNextRound()
    {
        var game = Game.LogIn();
        Game.NextCountdown(game);
        // A ticket id built from the tick count differs between runs against the same server
        // process.
        var ticket = "TK" + Environment.TickCount;
        Assert.True(Server.Post("/bets", $"{{\"ticketId\":\"{ticket}\",\"amountPlaced\":100,\"selectedOdd\":1.01}}").IsSuccessStatusCode);
        // Both bets share one ticket, and the rows tell them apart with a suffix: "(1)" for the
        // first bet and "(2)" for the second. A crash point between 1.4 and 1.6 always beats 1.01
        // and never reaches 50.
        Assert.True(Server.Post("/bets", $"{{\"ticketId\":\"{ticket}\",\"amountPlaced\":20,\"selectedOdd\":50}}").IsSuccessStatusCode);
        Assert.True(Engine.Until(() => game.activityBars.Count == 2));

        var winner = game.activityBars.Single(b => b.ticketNumber.text == ticket + " (1)");
        var loser = game.activityBars.Single(b => b.ticketNumber.text == ticket + " (2)");
        Assert.Equal("1.01x", winner.multiplier.text);
        // Until the round ends, a bet's win column shows "-".
        Assert.Equal("-", winner.win.text);
        Assert.Equal(1f, game.OddFrequencies[0].fillAmount);
        Assert.Equal(1f, game.OddFrequencies[9].fillAmount);
        // The first and last frequency bars are full while a middle bar stays empty. Each placed
        // odd appears to fill only its own bar.
        Assert.Equal(0f, game.OddFrequencies[4].fillAmount);

        Assert.True(Engine.Until(() => game.State == GameManager.States.Crashed));
        // 100 placed at 1.01 pays 101, shown with no decimals. The losing bet shows "0".
        Assert.Equal("101", winner.win.text);
        Assert.Equal(winner.winColor, winner.winOutline.color);
        Assert.True(winner.winParticles.isPlaying);
        Assert.Equal("0", loser.win.text);
        Assert.Equal(loser.loseColor, loser.winOutline.color);

        Assert.True(Engine.Until(() => game.State == GameManager.States.Running));
        Assert.Empty(game.activityBars);
        Assert.False(winner.gameObject.activeSelf);
        // After the round the rows leave activityBars and are deactivated, but they stay as
        // children of ActivityContent, so two children remain.
        Assert.Equal(2, game.ActivityContent.transform.childCount);

        Game.NextCountdown(game);
        Assert.True(Server.Post("/bets", $"{{\"ticketId\":\"{ticket}N\",\"amountPlaced\":5,\"selectedOdd\":50}}").IsSuccessStatusCode);
        Assert.True(Engine.Until(() => game.activityBars.Count == 1));
        Assert.Equal(0f, game.OddFrequencies[0].fillAmount);
        // With only the new bet at 50, the first bar is empty again. The frequencies are rebuilt
        // from each round's bets, not added up across rounds.
        Assert.Equal(1f, game.OddFrequencies[9].fillAmount);
    }

    [Fact]
    public void WinningBetGetsParachuteWithAmountWhenSettingIsOn()
    {
        Game.LoginScreen();
        // The setting is saved before entering the game scene, so the chute manager finds it on
        // load.
        PlayerPrefs.SetInt(ChuteManager.ChuteKey, 1);
        var game = Game.Enter();
        var chutes = Game.Find<ChuteManager>();

        Game.NextCountdown(game);
        // 1.02 is below the 1.4 minimum crash point, so this bet wins. 50 × 1.02 = 51, shown as
        // "51.00".
        Server.Post("/bets", "{\"ticketId\":\"CH1\",\"amountPlaced\":50,\"selectedOdd\":1.02}");
        Assert.True(Engine.Until(() => chutes.transform.childCount == 1));
        var chute = chutes.transform.GetChild(0).GetComponent<ChuteController>();
        Assert.Equal("51.00", Engine.Get<TMP_Text>(chute, "_displayText").text);
        // The 8-second limit covers the chute's descent and its removal.
        Assert.True(Engine.Until(() => chutes.transform.childCount == 0, 8), "the chute lands and goes");
    }

    [Fact]
    public void JackpotRowsShowTheCashiersAmounts()
    {
        Game.LogIn();
        // The expected amounts come straight from the server for this cashier and game type, in
        // the order the rows must show them.
        var expected = JArray.Parse(Server.Post("/cashier/v1/game/jackpot/agentContribution2",
            "{\"cashierId\":\"" + GameManager.UserData.Id + "\",\"gameType\":\"aviata\"}").Content.ReadAsStringAsync().Result);
        var jackpots = Game.Find<JackpotManager>().transform;
        // The third row's amount text being set marks that the rows have been filled, not only
        // created.
        Assert.True(Engine.Until(() => jackpots.childCount == 3 && jackpots.GetChild(2).GetComponent<JackpotUI>().Amount.text != null));

        var rows = Enumerable.Range(0, 3).Select(i => jackpots.GetChild(i).GetComponent<JackpotUI>()).ToArray();
        Assert.Equal(new[] { "Bronze Jackpot", "Silver Jackpot", "Gold Jackpot" }, rows.Select(r => r.Label.text));
        for (int i = 0; i < 3; i++)
            Assert.Equal(((float)expected[i]["jackpotContributions"]).ToString("0.00"), rows[i].Amount.text);
        Assert.Equal(Scenes.Gold, rows[2].Label.color);
    }
}
