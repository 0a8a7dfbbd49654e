/*
 * Drives the game's own widgets the way a player would and checks what changes afterwards. Each
 * test starts the game or builds a bare object, then alternates taps (Click), frame steps
 * (Engine.Frame, Engine.Run) and bounded waits (RunUntil). Each then asserts on user data, on the
 * prefs saved and read back, on sent analytics events, on window states, on the scene name and on
 * the objects found by path. The private helpers hold the repeated steps: tapping scratch tiles,
 * reading saved options, reading a layout, reading a button's text and coin, and building a search
 * field. Most game tests end by requiring that the engine logged no exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The scratch lottery, the settings window, the seashells, the text with a sprite, the text input and the windows
/// tester, each through the game's own classes as the host joins them.
/// </summary>
public class WidgetsTests : GameTest
{
    #region Scratch lottery

    [Fact]
    public void WithATicketTheLotteryOpensFromTheMapAndThreeLighthousesScratchedGiveTheirRewardSaved()
    {
        StartGame();
        UserDataHolder.ReportNormalModeTutorialComplete();
        UserDataHolder.ConsumeDailyBonus(new RewardData(RewardType.ScratchTicket, 1));
        Click("PlayButtonIfGuest");
        Assert.True(RunUntil(() => Engine.ActiveScene == "map", 5f));
        Engine.Run(1f);
        // The balance is read only once the map has settled, so the plus 500 below is measured
        // against what the player held when the lottery opened.
        int coins = UserDataHolder.GetCoins();

        Click("ScratchLotteryButton");
        Engine.Run(1f);
        Click("StartGameButton");
        ScratchTile[] scratched = Scratch(ScratchTileType.Lighthouse, ScratchTileType.Lighthouse, ScratchTileType.Lighthouse);

        Assert.All(scratched, tile => Assert.True(tile.animator.Playing));
        // The tiles that were not tapped must still show the covering sand sprite, so only the
        // three tapped tiles were uncovered.
        Assert.All(UnityEngine.Object.FindObjectOfType<ScratchWindow>().scratchTiles.Except(scratched), tile => Assert.Equal("sand", FriendsTests.SpriteName(tile.tileSprite)));
        Assert.Equal(0, UserDataHolder.GetScratchTickets());
        Assert.True(RunUntil(() => UserDataHolder.GetBonus(BonusTypes.Tornado) == 1, 3f));
        // Three lighthouses pay one tornado bonus and 500 coins; the test waits for the tornado
        // first because the reward arrives over the animation, not on the last tap.
        Assert.Equal(coins + 500, UserDataHolder.GetCoins());
        // The prefs are reloaded and the user data read back, so the reward and the spent ticket
        // must be stored, not only held in memory.
        PlayerPrefs.Reload();
        UserData saved = PlayerPrefsSaver.ReadUserData();
        Assert.Equal((coins + 500, 1, 0), (saved.Coins, saved.Tornados, saved.ScratchTickets));
        // Single requires exactly one reward event, so the win is reported once, with its label,
        // value and coin change.
        AnalyticsEvent reward = AppController.GetAnalyticsSender().SentEvents.Single(e => e.event_id == "10.79");
        Assert.Equal(("get tornado", 1, 500), (reward.event_label, reward.event_value, reward.coin_operations));
        // The won row blinks and the table scrolls to it; then a new game can start.
        Assert.Equal("blink", UnityEngine.Object.FindObjectOfType<ScratchRewardView>().rewardFrame.GetComponent<Animator>().LastTrigger);
        Assert.True(RunUntil(() => Taps.Find("StartGameButton") != null, 3f));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void WithoutATicketAGameCosts500CoinsAndTwoAlikeOrAllDifferentGiveTheirRowsRewardUntilTheBankOpens()
    {
        StartGame();
        // With no ticket, each game is paid from these 1000 coins.
        UserDataHolder.ConsumeDailyBonus(new RewardData(RewardType.Coins, 1000));
        // The window is opened directly through the windows controller, so the map is not needed
        // here.
        AppController.GetInstance().WindowsController.ShowWindow(WindowType.Scratch);
        Engine.Run(1f);

        Click("StartGameButton");
        // Starting a game charges 500: 1000 − 500 = 500.
        Assert.Equal(500, UserDataHolder.GetCoins());
        Assert.Contains(AppController.GetAnalyticsSender().SentEvents, e => e.event_id == "10.78" && e.coin_operations == 500);
        Scratch(ScratchTileType.Ship, ScratchTileType.Palm, ScratchTileType.Ship);
        Assert.True(RunUntil(() => Taps.Find("StartGameButton") != null, 5f));
        // Two ships alike pay 200: 500 + 200 = 700.
        Assert.Equal(500 + 200, UserDataHolder.GetCoins());

        Click("StartGameButton");
        Scratch(ScratchTileType.Palm, ScratchTileType.Lighthouse, ScratchTileType.Ship);
        Assert.True(RunUntil(() => Taps.Find("StartGameButton") != null, 5f));
        // The second game costs 500 again (700 − 500 = 200), and three different tiles pay 100, so
        // 300.
        Assert.Equal(200 + 100, UserDataHolder.GetCoins());
        // The two reward events keep the order of the games: two alike first, then all different.
        Assert.Equal(new[] { 5, 7 }, AppController.GetAnalyticsSender().SentEvents.Where(e => e.event_id == "10.79").Select(e => e.event_value));

        Click("StartGameButton");
        // 300 coins do not cover a 500 game, so the balance stays the same, the bank window opens
        // instead, and the analytics reason is set to the scratch ticket.
        Assert.Equal(300, UserDataHolder.GetCoins());
        Assert.True(AppController.GetInstance().WindowsController.IsWindowActive(WindowType.Bank));
        Assert.Equal(TransactionReason.ScratchTicket, AnalyticsSender.Reason);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheAnimationAdapterKeepsTheScaleOfItsSpriteAndText()
    {
        tk2dSprite sprite = new GameObject("Sprite").AddComponent<tk2dSprite>();
        tk2dTextMesh text = new GameObject("Text").AddComponent<tk2dTextMesh>();
        sprite.scale = text.scale = new Vector3(2f, 2f, 1f);
        sprite.gameObject.AddComponent<tk2dAnimationAdapter>();
        text.gameObject.AddComponent<tk2dAnimationAdapter>();
        // A single frame after the adapters are added is enough for them to act; both objects must
        // still be scaled 2 by 2 by 1.
        Engine.Frame(Step);
        Assert.Equal((new Vector3(2f, 2f, 1f), new Vector3(2f, 2f, 1f)), (sprite.scale, text.scale));
    }

    /// <summary>Taps a tile of each type in turn on the scratch window shown; returns the tiles tapped.</summary>
    private static ScratchTile[] Scratch(params ScratchTileType[] types)
    {
        List<ScratchTile> tapped = new List<ScratchTile>();
        foreach (ScratchTileType type in types)
        {
            // The window is looked up on each tap, and tiles already tapped are skipped, so three
            // of one type hit three different tiles; First throws if no untapped tile of that type
            // is left.
            ScratchTile tile = UnityEngine.Object.FindObjectOfType<ScratchWindow>().scratchTiles.First(t => t.type == type && !tapped.Contains(t));
            tapped.Add(tile);
            Click(tile.name);
        }
        return tapped.ToArray();
    }

    #endregion

    #region Settings

    [Fact]
    public void TheMusicAndSoundButtonsSwitchThemOffAndOnAndTheStateIsKept()
    {
        StartGame();
        AudioSource title = AppController.GetInstance().TitleMusic;
        Assert.True(title.isPlaying);
        Click("SettingsButton");

        // Turning music off clears the option, stops the title music and shows the crossed line
        // over the button; the saved options must agree at once.
        Click("MusicButton");
        Assert.False(UserDataHolder.Options.Music || title.isPlaying);
        Assert.NotNull(Taps.Find("MusicLine"));
        Assert.False(SavedOptions().Music);
        Click("SoundButton");
        Assert.False(UserDataHolder.Options.Sound);
        Assert.NotNull(Taps.Find("SoundLine"));
        Assert.False(SavedOptions().Sound);

        // After the window closes, a frame passes before it reopens, so the line seen at 125 comes
        // from the stored option and not from the old window.
        Click("SettingsWindow/CloseButton");
        Engine.Frame(Step);
        Click("SettingsButton");
        Assert.NotNull(Taps.Find("MusicLine"));
        Click("MusicButton");
        // Turning music back on restarts the same title source and removes the line.
        Assert.True(UserDataHolder.Options.Music && title.isPlaying);
        Assert.Null(Taps.Find("MusicLine"));
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>The options as a new start of the game reads them.</summary>
    private static UserOptions SavedOptions()
    {
        // The prefs are reloaded before reading, so the check sees what was stored and not an
        // in-memory copy.
        PlayerPrefs.Reload();
        return PlayerPrefsSaver.ReadUserOptions();
    }

    [Fact]
    public void TheHelpGameCenterLanguageAndRestoreButtonsOpenTheirWindowsAndRestoreNeedsTheInternet()
    {
        StartGame();
        WindowsController windows = AppController.GetInstance().WindowsController;
        Click("SettingsButton");

        Click("HelpButton");
        // Help opens over the settings window, which stays active, while the game center and
        // language windows replace it; that is why settings is opened again at 152.
        Assert.True(windows.IsWindowActive(WindowType.Help) && windows.IsWindowActive(WindowType.Settings));
        Click("HelpWindow/_closeButton");
        Click("GameCenterButton");
        Assert.True(windows.IsWindowActive(WindowType.GameCenter) && !windows.IsWindowActive(WindowType.Settings));
        Click("GameCenterWindow/_closeButton");
        Click("SettingsButton");
        Click("LangButton");
        Assert.True(windows.IsWindowActive(WindowType.Language) && !windows.IsWindowActive(WindowType.Settings));
        Click("LanguageWindow/_closeButton");

        Click("SettingsButton");
        // With no network the restore tap shows an info window and never the restore window.
        Application.internetReachability = NetworkReachability.NotReachable;
        Click("RestorePurchasesButton");
        Assert.True(windows.IsWindowActive(WindowType.Info) && !windows.IsWindowActive(WindowType.RestorePurchase));
        Click("InfoWindow/CloseButton");
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Click("RestorePurchasesButton");
        Assert.True(windows.IsWindowActive(WindowType.RestorePurchase));
        // Single means only the tap made with the network sent this event; the failed tap sent
        // none.
        Assert.Single(AppController.GetAnalyticsSender().SentEvents, e => e.event_id == "10.55");
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheFacebookButtonLogsInThroughSocialWorkerAndOpensTheCommunityAndTheExitButtonLogsOut()
    {
        StartGame();
        SocialWorker social = AppController.GetInstance().SocialWorker;
        Click("SettingsButton");
        // The host's social login takes its user from this variable; the finally block clears it
        // and logs out, so later tests start logged out.
        Environment.SetEnvironmentVariable("UNITY_SOCIAL_USER", "alice");
        try
        {
            Click("FBBigButton");

            Assert.Contains(AppController.GetAnalyticsSender().SentEvents, e => e.event_id == "10.19" && e.event_label == "fb");
            // The login finishes over several frames, hence the long wait; once it does, the
            // community page is opened and the profile's exit button appears.
            Assert.True(RunUntil(() => social.GetCurrentType() == SocialNetworkType.Facebook, 10f));
            Assert.True(RunUntil(() => Application.OpenedUrls.Contains("https://www.facebook.com/mermaidgame"), 5f));
            Assert.NotNull(Taps.Find("ProfileGroup/ExitButton"));

            Click("ProfileGroup/ExitButton");
            // Logging out clears the flag that a login took place, and the exit button goes away
            // with the profile.
            Assert.True(RunUntil(() => !social.WasLoginedBefore(), 5f));
            Assert.Null(Taps.Find("ProfileGroup/ExitButton"));
            Assert.Empty(Engine.Exceptions);
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_SOCIAL_USER", null);
            Facebook.Unity.FB.LogOut();
        }
    }

    [Fact]
    public void InRussianTheOkButtonLogsInToOkTheFacebookButtonAsksBeforeSwitchingAndTheVkButtonShowsTheGroups()
    {
        StartGame();
        SocialWorker social = AppController.GetInstance().SocialWorker;
        WindowsController windows = AppController.GetInstance().WindowsController;
        // The language is switched before the settings window opens, so the window is built in its
        // Russian form, which has no big Facebook button.
        LangManager.ChangeLanguage(LangType.RU);
        Click("SettingsButton");
        Assert.Null(Taps.Find("FBBigButton"));
        Environment.SetEnvironmentVariable("UNITY_SOCIAL_USER", "alice");
        try
        {
            Click("OKButton");
            Assert.True(RunUntil(() => social.GetCurrentType() == SocialNetworkType.OK, 10f));
            Assert.True(RunUntil(() => Application.OpenedUrls.Contains("http://ok.ru/group52227258253477"), 5f));

            Click("FBButton");
            // While the confirm window waits for an answer, the current network stays OK; it
            // switches only after the yes button.
            Assert.True(windows.IsWindowActive(WindowType.Confirm));
            Assert.Equal(SocialNetworkType.OK, social.GetCurrentType());
            Click("ConfirmWindow/_yesButton");
            Assert.True(RunUntil(() => Application.OpenedUrls.Contains("https://www.facebook.com/mermaidgame"), 10f));
            Assert.Equal(SocialNetworkType.Facebook, social.GetCurrentType());

            Click("VKButton");
            Assert.True(windows.IsWindowActive(WindowType.VkGroups));
            Click("GroupButton");
            Assert.Contains("http://vk.com/mermaidgame", Application.OpenedUrls);

            // Offline, the OK button shows an info window and the logged-in network stays
            // Facebook.
            Application.internetReachability = NetworkReachability.NotReachable;
            Click("VkGroupsWindow/_closeButton");
            Click("OKButton");
            Assert.True(windows.IsWindowActive(WindowType.Info));
            Assert.Equal(SocialNetworkType.Facebook, social.GetCurrentType());
            Assert.Empty(Engine.Exceptions);
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_SOCIAL_USER", null);
            Facebook.Unity.FB.LogOut();
        }
    }

    [Fact]
    public void TheLayoutHelperStacksTheGroupsShownInTheMenusWindowAndInTheMapsSmallOne()
    {
        StartGame();
        Click("SettingsButton");
        // The options (120), the login buttons (120) and the restore button (80) under 120; logged out, no profile.
        Assert.Equal((440f, -280f, -400f), Layout());

        UserDataHolder.ReportNormalModeTutorialComplete();
        Click("SettingsWindow/CloseButton");
        Click("PlayButtonIfGuest");
        Assert.True(RunUntil(() => Engine.ActiveScene == "map", 5f));
        Engine.Run(1f);
        Click("SettingsButton");
        // On the map every value moves by 120: 440 − 120 = 320, −280 + 120 = −160 and −400 + 120 =
        // −280, which fits one 120-high group fewer above the restore button.
        Assert.Equal((320f, -160f, -280f), Layout());
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>The settings window's height, and where the restore and the help groups stand.</summary>
    private static (float, float, float) Layout()
    {
        // Each element is found by its path under the shown windows; the window's height is the y
        // of the background sliced sprite's dimensions.
        return (Taps.Find("SettingsWindow/Background").GetComponent<tk2dSlicedSprite>().dimensions.y,
            Taps.Find("Layout/RestorePurchasesButton").transform.localPosition.y,
            Taps.Find("Layout/HelpGroup").transform.localPosition.y);
    }

    #endregion

    #region Seashells

    [Fact]
    public void TheWinWindowsNewSeashellFliesInAndOnlyThenTheVersionShowsWonAndNextGoesOn()
    {
        StartGame();
        // Recording a won level 0 before the map loads gives the map a finished level to show next
        // to Level1.
        UserDataHolder.EndBattle(new LevelEndData { IsWin = true, Type = LevelType.Normal, LevelNumber = 0, Points = 1000, Stars = 1 });
        EnterMap();
        Click("Level1");
        Click("LevelStartWindow/PlayButton");
        WindowsController windows = AppController.GetInstance().WindowsController;
        Assert.True(RunUntil(() => windows.IsWindowActive(WindowType.GameTasksPanel), 10f));
        // The forced win waits until no window is left and the field has unlocked input; a tap
        // made earlier could land while input is still locked.
        Assert.True(RunUntil(() => windows.GetWindowsCount() == 0 && !UnityEngine.Object.FindObjectOfType<FieldController>().GetInputLockedState(), 10f));
        // The win button is switched on by the test itself before it is tapped.
        UnityEngine.Object.FindObjectOfType<TaskController>().WinButton.gameObject.SetActive(true);
        Click("WinButton");
        Assert.True(RunUntil(() => Taps.Find("LevelWinWindow/NextButton") != null, 30f), "no win window");

        // The jar version's seashell flies up; until it lands the version shows not won and Next waits.
        Assert.NotNull(Taps.Find("_seashellPanel/AnimatedSeashell"));
        Assert.Null(Taps.Find("_seashellPanel/Seashell2"));
        Assert.NotNull(Taps.Find("JarButton/Icon0"));
        Click("LevelWinWindow/NextButton");
        Assert.True(RunUntil(() => Taps.Find("_seashellPanel/Seashell2") != null, 2f), "the seashell did not land");
        Assert.Null(Taps.Find("_seashellPanel/AnimatedSeashell"));
        Assert.NotNull(Taps.Find("JarButton/Icon1"));
        Assert.Equal("game", Engine.ActiveScene);
        // Only this second Next tap takes the player to the map.
        Click("LevelWinWindow/NextButton");
        Assert.True(RunUntil(() => Engine.ActiveScene == "map", 5f));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheSeashellWindowClosesThroughItsCallback()
    {
        StartGame();
        WindowsController windows = AppController.GetInstance().WindowsController;
        bool calledBack = false;
        // ShowWindow returns the typed window, so the callback can be set in the same statement.
        windows.ShowWindow<SeashellWindow>(WindowType.Seashell).Init(() => calledBack = true);
        Engine.Frame(Step);
        Assert.Equal("A new seashell!", Taps.Find("SeashellWindow/Header").GetComponent<tk2dTextMesh>().text);

        Click("SeashellWindow/CloseButton");

        // The close button runs the callback and also closes the window.
        Assert.True(calledBack);
        Assert.False(windows.IsWindowActive(WindowType.Seashell));
        Assert.Empty(Engine.Exceptions);
    }

    #endregion

    #region Text with a sprite, text input

    [Fact]
    public void TheQuestsGetButtonHasItsCoinAtTheRightOfTheTextAndThePaywallsPriceItsCoinAtTheLeftCentred()
    {
        StartGame();
        // Every level of the first two seasons is won; level / MapLevels gives the season and
        // level % MapLevels the number. With 3 map levels, for example, level 4 becomes season 1,
        // number 1.
        for (int level = 0; level < 2 * Scenes.MapLevels; level++)
        {
            UserDataHolder.EndBattle(new LevelEndData { IsWin = true, Type = LevelType.Normal, Season = level / Scenes.MapLevels, LevelNumber = level % Scenes.MapLevels, Points = 1000, Stars = 1 });
        }
        UserDataHolder.OpenSeason(1);
        EnterMap();
        // Stand-in text: half a unit a character; the coin is 1 wide, 1.5 half-widths beside the text. Centred, the text
        // moves half the coin aside.
        Click("CrabButton");
        // "Get 300" is 7 characters, so 3.5 wide; this button does not centre, so the text stays
        // at 0 and the coin sits at 0 + 1.75 + 0.75 = 2.5.
        Assert.Equal(("Get 300", 0f, 2.5f), TextAndCoin("QuestWindow/GetButton"));
        Click("QuestWindow/CloseButton");
        Click("Level1");
        // The tap on Level1 brings up the open-season window. "750" is 1.5 wide; centred, the text
        // moves 0.5 right, and the coin on its left sits at 0.5 − 0.75 − 0.75 = −1.
        Assert.Equal(("750", 0.5f, -1f), TextAndCoin("OpenSeasonWindow/ActionButton"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AnUnderlinedTextWithNoUnderlineSetMakesOneAsLongAsTheText()
    {
        GameObject link = new GameObject("Link");
        TextMeshController text = link.AddComponent<TextMeshController>();
        link.AddComponent<UnderlinedTextMeshController>();
        // A frame passes before SetText so that both components have started.
        Engine.Frame(Step);
        text.SetText("Link");
        // The underline is a child named "underline" holding one underscore for each character:
        // four for "Link".
        Assert.Equal("____", link.transform.Find("underline").GetComponent<tk2dTextMesh>().text);
        // Making the underline child did not add a second underlined controller.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<UnderlinedTextMeshController>());
    }

    /// <summary>A button's text, and where the text and the coin stand on it.</summary>
    private static (string, float, float) TextAndCoin(string button)
    {
        Transform text = Taps.Find(button + "/Text").transform;
        return (text.GetComponent<tk2dTextMesh>().text, text.localPosition.x, Taps.Find(button + "/Coin").transform.localPosition.x);
    }

    [Fact]
    public void TheTextInputTakesTheTypedTextReportingEachChangeUntilTheKeyboardIsDone()
    {
        StartGame();
        tk2dUITextInputCustom input = TextInput();
        List<string> changes = new List<string>();
        // The handler stores the field's text at each change, so the list records every value that
        // was reported.
        input.OnTextChange += field => changes.Add(field.Text);
        // While the field is empty it shows the placeholder that TextInput gave it.
        Assert.Equal("Search", Taps.Find("Field/EmptyLabel").GetComponent<tk2dTextMesh>().text);

        Click("Field/InputButton");
        // The keyboard opened by the tap is taken from the host, and its text is set directly to
        // act as typing.
        TouchScreenKeyboard keyboard = TouchScreenKeyboard.LastOpened;
        Assert.True(input.IsFocus && Taps.Find("Field/Cursor") != null && Taps.Find("Field/EmptyLabel") == null);
        keyboard.text = "Ann";
        Engine.Frame(Step);
        keyboard.text = "Anna";
        keyboard.done = true;
        // The second text change and done arrive in the same frame; the change is still reported
        // and then the focus ends.
        Engine.Frame(Step);

        // Exactly two changes: each frame reports its text once.
        Assert.Equal(new[] { "Ann", "Anna" }, changes);
        Assert.Equal("Anna", input.inputLabel.TextMesh.text);
        Assert.False(input.IsFocus);
        Assert.Null(Taps.Find("Field/Cursor"));
    }

    [Fact]
    public void TheTextInputKeepsToItsLengthClipsToItsFieldMasksAPasswordAndLosesTheFocusToAnotherTap()
    {
        StartGame();
        tk2dUITextInputCustom input = TextInput();
        input.maxCharacterLength = 5;
        input.fieldLength = 2f;

        Click("Field/InputButton");
        TouchScreenKeyboard.LastOpened.text = "Alexandra";
        Engine.Frame(Step);
        // The length limit cuts "Alexandra" to "Alexa"; with a field 2 wide at half a unit per
        // character, the label shows only the last four, "lexa".
        Assert.Equal(("Alexa", "lexa"), (input.Text, input.inputLabel.TextMesh.text));
        input.isPasswordField = true;
        input.Text = "Bob";
        // In a password field the label shows one star for each character, while Text keeps "Bob".
        Assert.Equal("***", input.inputLabel.TextMesh.text);

        Click("SettingsButton");
        // A tap on any other button takes the focus away and closes the keyboard.
        Assert.False(input.IsFocus);
        Assert.False(TouchScreenKeyboard.LastOpened.active);
    }

    /// <summary>A search field of a window shown in the menu.</summary>
    private static tk2dUITextInputCustom TextInput()
    {
        // The field is added to the window prefab before it is instantiated, so the copy carries
        // it; its name, "Field", is the start of the paths the tests look up.
        GameObject prefab = Scenes.Prefab("Window");
        Scenes.TextInput(prefab, "Field", "Search");
        return UnityEngine.Object.Instantiate(prefab).GetComponentInChildren<tk2dUITextInputCustom>();
    }

    #endregion

    #region Windows tester

    [Fact]
    public void TheWindowsTesterListsTheGamesWindowsAndOpensThePickedOne()
    {
        StartGame();
        List<WindowsController.WindowPrefab> prefabs = AppController.GetInstance().WindowsController.Windows;

        Click("WindowsTestButton");
        Assert.True(RunUntil(() => Engine.ActiveScene == "windows_tester", 3f));
        Engine.Run(1f);

        // The tester lists the name of each window prefab and adds a button named "Test" plus the
        // window type, both in the order of the controller's list.
        Assert.Equal(prefabs.Select(w => w.Prefab.name), Taps.Find("TextsParent").transform.Cast<Transform>().Select(t => t.GetComponent<TextMesh>().text));
        Assert.Equal(prefabs.Select(w => "Test" + w.Type), Taps.Find("Buttons").transform.Cast<Transform>().Select(t => t.name));
        Assert.Equal("SeashellWindow", Taps.Find("TestSeashell/Text").GetComponent<tk2dTextMesh>().text);
        // Tapping the seashell's button opens that window through the game's own windows
        // controller.
        Click("TestSeashell");
        Assert.True(AppController.GetInstance().WindowsController.IsWindowActive(WindowType.Seashell));
        Assert.Empty(Engine.Exceptions);
    }

    #endregion
}
