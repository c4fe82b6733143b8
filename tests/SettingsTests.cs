// The settings menu, the display settings and the two toggles, through the game scene.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsTests
{
    private static void Press(KeyCode key)
    {
        // Two frames run after the key press so the menu has handled the key before the caller
        // checks anything.
        EngineHost.PressKey(key);
        Engine.Frames(2);
    }

    /// <summary>
    /// _menuContent is the stack of open menus: the top menu is entered with Return and left with
    /// Escape.
    /// </summary>
    private static List<Content> Menus(SettingsMenu menu) => Engine.Get<List<Content>>(menu, "_menuContent");

    [Fact]
    public void KeysOpenMoveChooseGoBackCloseAndQuit()
    {
        Game.LogIn();
        var menu = Game.Find<SettingsMenu>();
        var panel = Engine.Get<GameObject>(menu, "_settingsPanel");
        var info = Engine.Get<ColorTinter>(menu, "_settingsInfo");

        Press(KeyCode.Escape);
        Assert.True(panel.activeSelf);
        // While the panel is open, the info image shows its original colour multiplied by the
        // tint.
        Assert.Equal(info.OriginalColor * info.TintColor, info.GetComponent<Image>().color);

        Press(KeyCode.DownArrow);
        Press(KeyCode.UpArrow);
        Press(KeyCode.UpArrow);
        // This key sequence lands on the display entry, and Return pushes it as a second menu.
        Press(KeyCode.Return);
        Assert.Equal(2, Menus(menu).Count);
        Assert.True(Menus(menu)[1].gameObject.activeSelf);

        Press(KeyCode.DownArrow);
        Press(KeyCode.DownArrow);
        Press(KeyCode.Return);
        // Two steps down and Return choose 1280x720. The choice is saved as the enum's int under
        // ResKey and applied to Screen.
        Assert.Equal((int)Resolutions.Res._1280x720, PlayerPrefs.GetInt(ResolutionSettings.ResKey));
        Assert.Equal((1280, 720), (Screen.width, Screen.height));

        // The first Escape only pops the submenu, and the second closes the panel and restores the
        // info colour.
        Press(KeyCode.Escape);
        Assert.Single(Menus(menu));
        Assert.True(panel.activeSelf);
        Press(KeyCode.Escape);
        Assert.False(panel.activeSelf);
        Assert.Equal(info.OriginalColor, info.GetComponent<Image>().color);

        Press(KeyCode.Escape);
        Press(KeyCode.DownArrow);
        Press(KeyCode.DownArrow);
        Press(KeyCode.DownArrow);
        // Three steps down from a fresh panel lead to the quit entry, which stops the engine host.
        Press(KeyCode.Return);
        Assert.False(EngineHost.IsRunning);
    }

    [Fact]
    public void FirstStartDefaultsToFullScreenAndTogglesAreKept()
    {
        Game.LogIn();
        // With fresh settings, the first start picks 1366x768 in full screen and saves that
        // resolution.
        Assert.Equal((1366, 768, true), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.Equal((int)Resolutions.Res._1366x768, PlayerPrefs.GetInt(ResolutionSettings.ResKey));

        var resolution = Game.Find<ResolutionSettings>();
        var buttons = GameObjectButtons();
        buttons["FullScreen"].DoOnClickEvent();
        Assert.False(Screen.fullScreen);
        Assert.Equal(0, PlayerPrefs.GetInt(ResolutionSettings.FullScreenKey));
        Assert.False(Engine.Get<Image>(resolution, "_fullscreenCheckbox").enabled);
        // Restarting the game scene shows the full-screen choice was read back from the saved
        // settings, at the same size.
        EngineHost.Start(1);
        Engine.Frames(2);
        Assert.Equal((1366, 768, false), (Screen.width, Screen.height, Screen.fullScreen));
        // The restart replaced the scene objects, so the settings and buttons are found again.
        resolution = Game.Find<ResolutionSettings>();
        buttons = GameObjectButtons();

        bool? ratio = null;
        System.Action<bool> changed = value => ratio = value;
        // The event is static, so the handler is removed straight after the click. The event
        // reports the new value, false.
        ResolutionSettings.playerCardRatioBehaviourChanged += changed;
        buttons["PlayerCardRatio"].DoOnClickEvent();
        ResolutionSettings.playerCardRatioBehaviourChanged -= changed;
        Assert.False(ratio);
        Assert.False(Engine.Get<Image>(resolution, "_cPCBCheckbox").enabled);
    }

    /// <summary>
    /// Buttons are keyed by their GameObject name. If two share a name, the later one replaces the
    /// earlier.
    /// </summary>
    private static Dictionary<string, ContentButtons> GameObjectButtons()
    {
        var buttons = new Dictionary<string, ContentButtons>();
        foreach (var button in Game.Find<SettingsMenu>().gameObject.GetComponentsInChildren<ContentButtons>())
            buttons[button.name] = button;
        return buttons;
    }

    [Fact]
    public void ParachuteAndSimulatedBetTogglesAreSavedAndReadBack()
    {
        var game = Game.LogIn();
        var buttons = GameObjectButtons();
        var check = buttons["Parachutes"].transform.GetChild(0).gameObject;
        // Two clicks turn the setting and bring it back. After each click the saved int and the
        // check mark must both follow ShowChute.
        for (int i = 0; i < 2; i++)
        {
            buttons["Parachutes"].DoOnClickEvent();
            Assert.Equal(ChuteManager.ShowChute ? 1 : 0, PlayerPrefs.GetInt(ChuteManager.ChuteKey));
            Assert.Equal(ChuteManager.ShowChute, check.activeSelf);
        }

        // The saved value is set opposite to the current one, so the restart proves that ShowChute
        // is read from the saved setting.
        bool saved = !ChuteManager.ShowChute;
        PlayerPrefs.SetInt(ChuteManager.ChuteKey, saved ? 1 : 0);
        PlayerPrefs.SetInt(SocketManager.SimBetKey, 1);
        EngineHost.Start(1);
        Engine.Until(() => Game.Find<GameManager>()?.CrashData.roundId != null);
        game = Game.Find<GameManager>();
        Assert.Equal(saved, ChuteManager.ShowChute);
        Assert.True(SocketManager.allowSimulatedBets);
        // The menu is opened before the check marks are read.
        Press(KeyCode.Escape);
        buttons = GameObjectButtons();
        Assert.Equal(saved, buttons["Parachutes"].transform.GetChild(0).gameObject.activeSelf);
        Assert.True(buttons["SimulatedBets"].transform.GetChild(0).gameObject.activeSelf);

        try
        {
            Game.NextCountdown(game);
            // With simulated bets on, demo rows appear during the countdown without any posted
            // bet.
            Assert.True(Engine.Until(() => game.activityBars.Count > 0 && game.State == GameManager.States.Running), "demo bets in the countdown");
            Engine.Until(() => game.State == GameManager.States.Flying);
            int count = game.activityBars.Count;
            Engine.Until(() => game.State == GameManager.States.Crashed);
            // The row count stays the same from take-off to crash, so no simulated bets are added
            // during the flight.
            Assert.Equal(count, game.activityBars.Count);
        }
        finally
        {
            // Clicking in finally turns simulated bets off and saves 0, so the setting does not
            // carry into later tests.
            buttons["SimulatedBets"].DoOnClickEvent();
        }
        Assert.False(SocketManager.allowSimulatedBets);
        Assert.Equal(0, PlayerPrefs.GetInt(SocketManager.SimBetKey));
    }
}
