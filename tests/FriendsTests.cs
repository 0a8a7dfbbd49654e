using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Facebook.Unity;
using OnePF;
using UnityEngine;
using Xunit;

/// <summary>
/// What the player does with friends once logged in: the level window's mini-top, the friends picker (invites, asking
/// for lives, moves or time), the friend's help of the season, the wall posts after a win, the app rating and the reward
/// window, against the stand-in server's players (social/players.json). What the social networks were sent is read from
/// the lines the stand-in server prints.
/// </summary>
public class FriendsTests : GameTest
{
    private readonly string _signedIn;
    private readonly TextWriter _console;
    /// <summary>
    /// Wrapped with Synchronized so that prints from any thread reach the writer one at a time.
    /// </summary>
    private readonly StringWriter _server = new StringWriter();
    /// <summary>
    /// Stays null until a window answers, so "not told" is told apart from a false answer.
    /// </summary>
    private bool? _told;

    public FriendsTests()
    {
        _signedIn = Environment.GetEnvironmentVariable("UNITY_SOCIAL_USER");
        _console = Console.Out;
        Console.SetOut(TextWriter.Synchronized(_server));
        // No Facebook session from an earlier test may carry into this one.
        FB.LogOut();
    }

    public override void Dispose()
    {
        // Objects are destroyed while the console still goes to _server. Only after that is the
        // console and the signed-in player restored.
        base.Dispose();
        FB.LogOut();
        Console.SetOut(_console);
        Environment.SetEnvironmentVariable("UNITY_SOCIAL_USER", _signedIn);
    }

    private static SocialWorker Social
    {
        get { return AppController.GetInstance().SocialWorker; }
    }

    [Fact]
    public void TheLevelWindowShowsTheFriendsScoresSortedWithThePlayersPlaceAndTheListScrolls()
    {
        StartGame();
        LogIn("alice", SocialNetworkType.Facebook);
        ToMap();

        // Level 3: alice 1600 (her progress comes with the sync), bob 1400, carol 1800.
        Click("Level3");
        // The mini-top is built only after the login's sync, so the test waits for it.
        Assert.True(RunUntil(() => Taps.Find("MiniTop/Content/Item3") != null), "no mini-top");
        Assert.Equal(new[] { "Alice Morozova 1600 cup_02", "Karina Lebedeva 1800 cup_01", "Boris Volkov 1400 cup_03" },
            Enumerable.Range(1, 3).Select(i => MiniTopItem("Item" + i)));
        // The server has three players for this level, so a fourth row would mean a duplicate or a
        // stray.
        Assert.Null(Taps.Find("MiniTop/Content/Item4"));

        // A drag moves the list with the finger, and it slides on a little after the finger leaves.
        Transform content = Taps.Find("MiniTop/Content").transform;
        tk2dUIItem area = Taps.Find("MiniTop/DragArea").GetComponent<tk2dUIItem>();
        // The press is at x=1100 and the finger moves to x=100 in one frame, a 1000-pixel drag to
        // the left.
        Input.mousePosition = new Vector3(1100f, 300f, 0f);
        Raise(area, "DownUIItem");
        Engine.Frame(Step);
        Input.mousePosition = new Vector3(100f, 300f, 0f);
        Engine.Frame(Step);
        Raise(area, "ReleaseUIItem");
        // Read at release, so that the second check measures only the slide after the finger left.
        float released = content.localPosition.x;
        Engine.Run(1f);
        Assert.True(released < -2f, "the drag did not move the list: " + released);
        Assert.True(content.localPosition.x < released, "no inertia: " + content.localPosition.x);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheLevelWindowsInviteGoesToTheChosenFriendAndToNobodyWithNoneChosen()
    {
        StartGame();
        LogIn("alice", SocialNetworkType.VK);
        ToMap();
        Click("Level1");
        Assert.True(RunUntil(() => Taps.Find("MiniTop/Content/Item1") != null), "no mini-top");

        // VK's list: erin, who does not play yet, one a row with a button; the invitation is confirmed in VK's page.
        Click("InviteButton");
        Assert.True(IsShown(WindowType.SelectFriend));
        // One frame lets the picker fill its rows before a row is clicked.
        Engine.Frame(Step);
        Click("SingleArea/Content/Item1/ItemButton");
        // The invitation goes through the network's confirmation, so the test waits for the
        // server's line.
        Assert.True(RunUntil(() => ServerSaid("[vk] invite")), "no invitation");
        Assert.EndsWith(" from alice to erin: Привет, мне нужна твоя помощь в игре!", ServerLines().Single());
        Assert.Contains(AppController.GetAnalyticsSender().SentEvents, e => e.event_id == "8.1" && e.event_label == "start game button S");

        // Nobody chosen: the main button sends nothing, and the spinner ends with the failure.
        Engine.Run(3f);
        // Unticks everyone, so the main button has nobody to send to.
        Click("SelectAllCheckbox");
        Click("SelectFriendWindow/MainButton");
        Assert.True(RunUntil(() => Taps.Find("MainButtonIndication/Failed") != null), "no failure shown");
        // Still only the invitation's line: the empty send reached no network.
        Assert.Single(ServerLines());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AskingFriendsForALifeOrMovesSendsTheRequestAndCountsItUntilTheDailyLimit()
    {
        StartGame();
        LogIn("carol", SocialNetworkType.Facebook);
        ToMap();

        // No life left: a level opens the window to buy lives, whose ask button opens Facebook's list of the friends
        // who play (alice, bob and dave, two a row, all chosen); the request brings a life, counted for the day.
        AskForALife();
        string pearl = LangManager.GetText(LangElement.AppRequestPearl);
        // Facebook gets one request with the friends' ids joined by commas. VK gets one request a
        // friend instead.
        Assert.EndsWith(" from carol to 900001,900002,900004: " + pearl, ServerLines().Single());
        Assert.Equal(1, LivesController.Instance.GetLivesCount());
        // A new holder reads the saved count, so this checks what was stored as well as what was
        // counted.
        Assert.Equal(1, new FreeLivesDataHolder().Data.AttemptsCount);
        Assert.False(IsShown(WindowType.BuyLives));

        // Five asks a day, the saved login asking on after a restart: then the window has no ask button.
        Restart();
        Assert.True(RunUntil(() => Social.IsLogined()), "the saved login did not log in");
        ToMap();
        // Starts at 2 because the first ask was made before the restart. Five asks in all reach
        // the daily limit.
        for (int i = 2; i <= 5; i++)
        {
            AskForALife();
        }
        Assert.Equal(5, ServerLines().Length);
        Assert.Equal(5, new FreeLivesDataHolder().Data.AttemptsCount);
        OpenBuyLives();
        Assert.Null(Taps.Find("BuyLivesWindow/AskButton"));

        // Out of moves (the window a level shows), the free button asks for 5 moves, counted for the day.
        AppController.GetInstance().WindowsController.OnSceneChanged();
        EndMovesWindowResut result = null;
        EndMovesWindow endMoves = AppController.GetInstance().WindowsController.ShowWindow(WindowType.EndMoves) as EndMovesWindow;
        // The callback sets result only when the window closes, so null means it is still open.
        endMoves.Init(LooseReason.Steps, r => result = r);
        Engine.Frame(Step);
        Click("EndMovesWindow/_freeButton");
        Engine.Frame(Step);
        Click("SelectFriendWindow/MainButton");
        Assert.True(RunUntil(() => result != null), "the end-moves window stayed open");
        Assert.Equal(EndMovesWindowResutType.Free, result.Type);
        Assert.EndsWith(" from carol to 900001,900002,900004: " + LangManager.GetText(LangElement.AppRequestMoves), ServerLines().Last());
        Assert.Equal(1, new FreeMovesDataHolder().Data.AttemptsCount);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AskingFacebookFriendsForALifeWithNobodyTickedSendsNothingAndGivesNoLife()
    {
        StartGame();
        LogIn("carol", SocialNetworkType.Facebook);
        ToMap();
        OpenBuyLives();
        Click("BuyLivesWindow/AskButton");
        Engine.Frame(Step);
        // All friends are ticked when the picker opens, so this click unticks them all.
        Click("SelectAllCheckbox");
        Click("SelectFriendWindow/MainButton");
        Engine.Run(3f);

        Assert.Empty(ServerLines());
        Assert.Equal(0, LivesController.Instance.GetLivesCount());
        Assert.Equal(0, new FreeLivesDataHolder().Data.AttemptsCount);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AskingVkFriendsForALifeSendsTheRequestToEachOfThem()
    {
        StartGame();
        LogIn("alice", SocialNetworkType.VK);
        ToMap();

        // The session's first request is confirmed in VK's page, the next ones need no confirmation.
        AskForALife();
        string pearl = LangManager.GetText(LangElement.AppRequestPearl);
        // The requests go out one a friend in no fixed order. Each line is cut from "from " and
        // the lines are sorted before comparing.
        Assert.Equal(new[] { "bob", "carol", "dave" }.Select(f => "from alice to " + f + ": " + pearl),
            ServerLines().Select(l => l.Substring(l.IndexOf("from "))).OrderBy(l => l));
        Assert.Equal(1, LivesController.Instance.GetLivesCount());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AWallPostWithoutALinkOrAPictureOrWithAPictureToUploadIsSent()
    {
        StartGame();
        LogIn("carol", SocialNetworkType.Facebook);
        // 10 is the code a successful answer has, as LogIn also expects.
        Assert.Equal(10, Post(new PostWallData("No picture", "https://apps.facebook.com/YOUR_APP_NAMESPACE/", "")));
        Assert.Equal(10, Post(new PostWallData("No link", "", PostWallPictures.OFFER_SHARE)));
        Assert.EndsWith(" by carol: No picture https://apps.facebook.com/YOUR_APP_NAMESPACE/", ServerLines()[0]);
        Assert.EndsWith(" by carol: No link", ServerLines()[1]);

        // On VK (a new device: no one's progress goes to bob's) a picture that is no VK photo is uploaded first, and the
        // post carries the uploaded photo.
        PlayerPrefs.DeleteAll();
        Restart();
        LogIn("bob", SocialNetworkType.VK);
        Assert.Equal(10, Post(new PostWallData("Picture", "http://vk.com/appYOUR_APP_ID", "http://media.example/storage/social/en/A1.jpg")));
        // The photo's id is known only after the upload, so it is taken from this line to check
        // the post's line.
        Match photo = Regex.Match(ServerLines()[2], @"^\[vk\] wall photo (\d+) by bob: http://media.example/storage/social/en/A1.jpg$");
        Assert.True(photo.Success, ServerLines()[2]);
        Assert.EndsWith(" by bob: Picture http://vk.com/appYOUR_APP_ID [photo100002_" + photo.Groups[1].Value + ",http://vk.com/appYOUR_APP_ID]", ServerLines()[3]);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheSeasonsHelperFriendOrTheMermaidGivesMovesAndTheCallerIsTold()
    {
        // The helpers kept from an earlier game: the mermaid in season 1, alice in season 3, nobody in season 2.
        PlayerPrefs.SetString("ViralData", "{\"quest_completed\":false,\"friend_requests\":[],\"request_time\":\"\","
            + "\"friend_helper\":[\"mermaid\",\"\",\"900001\"],\"app_rate_pressed\":false,\"app_rate_close_counter\":0}");
        StartGame();
        LogIn("erin", SocialNetworkType.Facebook);

        ShowStepsFromFriend(0);
        StepsFromFriendWindow window = UnityEngine.Object.FindObjectOfType<StepsFromFriendWindow>();
        Assert.Equal(LangManager.GetText(LangElement.FriendHelperDefaultName), window.FriendName.Text);
        Assert.Equal("avatarMermaid1", SpriteName(window.DefaultAvatar));
        Click("StepsFromFriendWindow/PlayButton");
        // True: the play button was pressed and the moves are given.
        Assert.True(_told);
        Assert.False(IsShown(WindowType.StepsFromFriend));

        // A friend helps with the friend's name and picture; closing the window gives nothing.
        ShowStepsFromFriend(2);
        window = UnityEngine.Object.FindObjectOfType<StepsFromFriendWindow>();
        Assert.Equal("Alice", window.FriendName.Text);
        Assert.True(RunUntil(() => window.PersonAvatar.activeSelf && !window.DefaultAvatar.gameObject.activeSelf), "no picture");
        Assert.NotNull(window.PersonAvatar.GetComponent<Renderer>().material.mainTexture);
        Click("StepsFromFriendWindow/CloseButton");
        // Closing answers false: no moves.
        Assert.False(_told);

        // No helper in the season: the caller learns at once, and no window stays.
        ShowStepsFromFriend(1);
        // With no helper the answer comes at once, before any frame.
        Assert.False(_told);
        Engine.Frame(Step);
        Assert.False(IsShown(WindowType.StepsFromFriend));

        // The logout forgets the friends who helped; the mermaid stays.
        Social.Logout(() => { });
        Assert.True(RunUntil(() => !Social.WasLoginedBefore()), "no logout");
        // Logout clears the friends' ids, and an empty entry turns null as well. Only the mermaid
        // is kept.
        Assert.Equal(new[] { "mermaid", null, null }, new[] { 0, 1, 2 }.Select(ViralController.GetFirendHelper));
        Assert.Equal(new[] { "mermaid", null, null }, PlayerPrefsSaver.ReadViralData().FriendHelperData.Take(3));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheWinsWallPostsSendTheirTextAndPictureAndTheSpinnerEndsWithSuccessOrFailure()
    {
        StartGame();
        LogIn("bob", SocialNetworkType.VK);
        ToMap();
        Click("Level1");
        Click("LevelStartWindow/PlayButton");
        Assert.True(RunUntil(() => Engine.ActiveScene == "game"), "no level");
        Engine.Run(1f);
        AppController.GetInstance().WindowsController.OnSceneChanged();

        // Level 10 won for the first time saves the first sea friend, A1, which the window posts when Take is pressed;
        // without a connection the post fails, the spinner shows it and the buttons come back for another try.
        AppController.GetInstance().currentLevel = 9;
        FieldWindowsHelper helper = UnityEngine.Object.FindObjectOfType<FieldWindowsHelper>();
        helper.StartWinWindowsSequence(new EndBattleResult
        {
            levelWinData = new LevelEndData { IsWin = true, Type = LevelType.Normal, LevelNumber = 9, Points = 2500, Stars = 3 },
            Seashell = true, SeashellCount = 1, FriendSecured = true, IsFirstWin = true
        });
        Engine.Frame(Step);
        // Offline the post fails before any request, so the server prints nothing.
        Application.internetReachability = NetworkReachability.NotReachable;
        Click("SaveFriendWindow/Controls/TakeButton");
        Assert.True(RunUntil(() => Taps.Find("SaveFriendWindow/Controls/TakeButton") != null), "the buttons did not come back");
        Assert.Empty(ServerLines());
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // The failure shows an info window, which has to close before the retry.
        Click("InfoWindow/CloseButton");
        Click("SaveFriendWindow/Controls/TakeButton");
        Assert.True(RunUntil(() => !IsShown(WindowType.SaveFriend)), "the spinner did not end");
        Assert.EndsWith(" by bob: " + LangManager.GetText(LangElement.SaveFriendWindowHeader) + " http://vk.com/appYOUR_APP_ID"
            + " [photo-71036477_400000001,http://vk.com/appYOUR_APP_ID]", ServerLines().Single());

        // The win window next: with its share checkbox ticked, Next posts the level's score.
        Assert.True(IsShown(WindowType.LevelWin));
        Engine.Run(1f); // Next waits for the new seashell to fly in
        Click("LevelWinWindow/ShareGroup/ShareCheckbox");
        Click("LevelWinWindow/NextButton");
        Assert.True(RunUntil(() => ServerLines().Length == 2), "no post of the win");
        // The score is read for season 0, level index 9, and the level is shown to the player as
        // 10.
        string message = string.Format(LangManager.GetText(LangElement.LevelWinPostMessagePattern), UserDataHolder.GetScoreForLevel(0, 9), 10);
        Assert.EndsWith(" by bob: " + message + " http://vk.com/appYOUR_APP_ID [photo-71036477_328664191,http://vk.com/appYOUR_APP_ID]", ServerLines().Last());

        // A chest: without a connection the post fails and the window stays; with it, the chest is posted and the window closes.
        AppController.GetInstance().WindowsController.OnSceneChanged();
        helper.StartWinWindowsSequence(new EndBattleResult
        {
            levelWinData = new LevelEndData { IsWin = true, Type = LevelType.Bonus, LevelNumber = 0 }, IsBonusLevel = true, Treasure = true
        });
        Engine.Frame(Step);
        Application.internetReachability = NetworkReachability.NotReachable;
        Click("TreasureWindow/TakeButton");
        Assert.True(RunUntil(() => Taps.Find("TreasureWindow/ShareIndication/Failed") != null), "no failure shown");
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Click("InfoWindow/CloseButton");
        // The window has to stay open even after its failure indication is over.
        Engine.Run(3f);
        Assert.True(IsShown(WindowType.Treasure));
        Click("TreasureWindow/TakeButton");
        Assert.True(RunUntil(() => !IsShown(WindowType.Treasure)), "the spinner did not end");
        Assert.EndsWith(" by bob: " + LangManager.GetText(LangElement.ChestOpenPostMessage) + " http://vk.com/appVK_APP_ID [photo-71036477_328664190,http://vk.com/appVK_APP_ID]", ServerLines().Last());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheRateWindowFollowsTheFirstWinOfEveryTenthLevelUntilRatedAndSendsFourStarsToTheStore()
    {
        StartGame();
        ToFirstLevel();

        // Closed, it comes again after the next tenth level.
        WinForTheFirstTime(9);
        Assert.True(IsShown(WindowType.Rate));
        Click("RateWindow/_closeButton");
        Assert.Contains(AppController.GetAnalyticsSender().SentEvents, e => e.event_id == "10.46" && e.event_label == "close");

        WinForTheFirstTime(19);
        Assert.True(IsShown(WindowType.Rate));
        // The rate button shows only once a star is chosen.
        Assert.Null(Taps.Find("RateWindow/RateButton"));
        Click("RateWindow/Star4");
        Click("RateWindow/RateButton");
        // Four stars or more open the store page.
        Assert.Equal("market://details?id=YOUR_PACKAGE_ID", Application.OpenedUrls.Last());
        Assert.Contains(AppController.GetAnalyticsSender().SentEvents, e => e.event_id == "10.45" && e.event_value == 4);
        Assert.False(IsShown(WindowType.Rate));

        // Rated: never again.
        WinForTheFirstTime(29);
        Assert.False(IsShown(WindowType.Rate));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void FewerThanFourStarsGoToTheSupportMailAndNothingGoesOffline()
    {
        StartGame();
        ToFirstLevel();
        int opened = Application.OpenedUrls.Count;

        WinForTheFirstTime(9);
        Click("RateWindow/Star3");
        // Offline, rating shows the info window in place of the rate window and opens no URL.
        Application.internetReachability = NetworkReachability.NotReachable;
        Click("RateWindow/RateButton");
        Assert.True(IsShown(WindowType.Info));
        Assert.False(IsShown(WindowType.Rate));
        Assert.Equal(opened, Application.OpenedUrls.Count);
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Click("InfoWindow/CloseButton");

        WinForTheFirstTime(19);
        Click("RateWindow/Star3");
        Click("RateWindow/RateButton");
        Assert.StartsWith("mailto:android.support@support.example?subject=Mermaid%20-%20Game%20feedback&body=", Application.OpenedUrls.Last());
        // Once the mail is opened, the app counts as rated and the window stops coming.
        Assert.False(ViralController.AppRateAvaliable());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheRewardWindowShowsOneRewardAlone()
    {
        PlayerPrefsSaver.WriteUserData(new UserData { TutorialNormalModeComplete = true });
        StartGame();

        // The coins of the first login.
        Environment.SetEnvironmentVariable("UNITY_SOCIAL_USER", "erin");
        Click("PlayWithFriendsButton");
        Click("FBButton");
        Assert.True(RunUntil(() => Taps.Find("AuthWindow/SuccessLayout/ConfirmButton") != null), "no login");
        Click("ConfirmButton");
        Assert.True(IsShown(WindowType.Reward));
        Assert.Equal(new[] { "coin_reward_single 1000 coins" }, Rewards("SinglePanel"));
        Assert.Null(Taps.Find("RewardWindow/MultiplePanel"));
        Assert.Empty(Engine.Exceptions);
    }

    #region Helpers

    /// <summary>The reward nodes shown in a panel of the reward window: each one's icon and the texts it shows.</summary>
    private static string[] Rewards(string panel)
    {
        // Each text's part after ": " is kept. The icon's sprite name is read from the node's
        // private _icon field and put first.
        return Taps.Find("RewardWindow/" + panel).GetComponentsInChildren<BaseRewardNode>()
            .Select(n => string.Join(" ", Taps.Texts(Taps.PathOf(n.gameObject)).Select(t => t.Substring(t.IndexOf(": ") + 2))
                .Prepend(SpriteName((tk2dBaseSprite)typeof(BaseRewardNode).GetField("_icon", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(n))))).ToArray();
    }

    /// <summary>A new player's play button leads to the first level.</summary>
    private static void ToFirstLevel()
    {
        Click("PlayButtonIfGuest");
        Assert.True(RunUntil(() => Engine.ActiveScene == "game"), "no level");
    }

    /// <summary>
    /// Wins a level of the first season for the first time, as a level's end hands it to FieldWindowsHelper, and leaves
    /// the win window with Play: the rate window shows then, if it is due; without it, the game goes on in a new level.
    /// </summary>
    private static void WinForTheFirstTime(int level)
    {
        // Waits for the level's FieldWindowsHelper, then lets the level settle for a second before
        // its windows are closed.
        Assert.True(RunUntil(() => Engine.ActiveScene == "game" && UnityEngine.Object.FindObjectOfType<FieldWindowsHelper>() != null), "no level");
        Engine.Run(1f);
        AppController.GetInstance().WindowsController.OnSceneChanged();
        // The win windows read the level from currentLevel, so it must match LevelNumber.
        AppController.GetInstance().currentLevel = level;
        UnityEngine.Object.FindObjectOfType<FieldWindowsHelper>().StartWinWindowsSequence(new EndBattleResult
        {
            levelWinData = new LevelEndData { IsWin = true, Type = LevelType.Normal, LevelNumber = level, Points = 2000, Stars = 1 }, IsFirstWin = true
        });
        Engine.Frame(Step);
        Click("LevelWinWindow/PlayButton");
        Engine.Frame(Step);
    }

    /// <summary>Shows the friend's help for the season as a level does when the moves run out; the answer comes in _told.</summary>
    private void ShowStepsFromFriend(int season)
    {
        // Cleared so that each call's answer is its own and not the last call's.
        _told = null;
        StepsFromFriendWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.StepsFromFriend) as StepsFromFriendWindow;
        window.Init(result => _told = result, season);
        Engine.Frame(Step);
    }

    /// <summary>With no life left, a level on the map opens the window to buy lives (after the cross-promo banner, if one shows).</summary>
    private static void OpenBuyLives()
    {
        // Uses up every life, so a level opens the window to buy lives and not the level.
        while (LivesController.Instance.GetLivesCount() > 0)
        {
            LivesController.Instance.DecreaseLives();
        }
        Click("Level1");
        // The result is not asserted: the banner may or may not show, and either window ends the
        // wait.
        RunUntil(() => Taps.Find("CrossPromoWindow/_closeButton") != null || IsShown(WindowType.BuyLives), 3f);
        if (Taps.Find("CrossPromoWindow/_closeButton") != null)
        {
            Click("CrossPromoWindow/_closeButton");
            RunUntil(() => IsShown(WindowType.BuyLives), 3f);
        }
        // One frame lets the window set up its buttons before they are clicked.
        Engine.Frame(Step);
    }

    /// <summary>Asks all the friends who play for a life, from the window to buy lives, and waits for the picker to close.</summary>
    private static void AskForALife()
    {
        OpenBuyLives();
        Click("BuyLivesWindow/AskButton");
        Assert.True(IsShown(WindowType.SelectFriend));
        Engine.Frame(Step);
        Click("SelectFriendWindow/MainButton");
        Assert.True(RunUntil(() => !IsShown(WindowType.SelectFriend)), "the picker stayed open");
    }

    /// <summary>Posts to the player's wall as the game's windows do (SocialWorker.PostWall) and returns the answer's code.</summary>
    private static int Post(PostWallData post)
    {
        BaseResponse response = null;
        Social.PostWall(post, r => response = r);
        Assert.True(RunUntil(() => response != null), "no answer to the post");
        return response.Code;
    }

    private static bool IsShown(WindowType window)
    {
        return AppController.GetInstance().WindowsController.IsWindowActive(window);
    }

    /// <summary>The lines the stand-in server printed for the social networks during the test.</summary>
    private string[] ServerLines()
    {
        // Trim drops a "\r" left by "\r\n" line ends. Only lines with a network's prefix count, so
        // other console output is ignored.
        return _server.ToString().Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("[vk]") || l.StartsWith("[ok]") || l.StartsWith("[fb]")).ToArray();
    }

    private bool ServerSaid(string start)
    {
        return ServerLines().Any(l => l.StartsWith(start));
    }

    /// <summary>Signs the stand-in browser in as player and logs in to network as the game's login buttons do.</summary>
    private static void LogIn(string player, SocialNetworkType network)
    {
        Environment.SetEnvironmentVariable("UNITY_SOCIAL_USER", player);
        LoginResponse response = null;
        Social.Login(network, r => response = r);
        // Also waits for the sync to end, so the progress it brings is in place before the test
        // goes on.
        Assert.True(RunUntil(() => response != null && !Social.IsSyncStarted()), "no answer to the login");
        Assert.Equal(10, response.Code);
    }

    /// <summary>From the menu to the map, with the windows the map opens by itself closed.</summary>
    private static void ToMap()
    {
        // The menu shows one play button or the other, depending on whether a login was saved.
        Click(Taps.Find("PlayButtonIfLogined") != null ? "PlayButtonIfLogined" : "PlayButtonIfGuest");
        Assert.True(RunUntil(() => Engine.ActiveScene == "map"), "no map");
        Engine.Run(2f);
        AppController.GetInstance().WindowsController.OnSceneChanged();
    }

    /// <summary>A mini-top item's name, score and cup.</summary>
    private static string MiniTopItem(string item)
    {
        GameObject go = Taps.Find("MiniTop/Content/" + item);
        tk2dSprite cup = go.transform.Find("Cup0").GetComponent<tk2dSprite>();
        // "-" stands for a hidden cup, so rows without a cup still compare.
        return go.transform.Find("Name0").GetComponent<TextMeshController>().Text + " "
            + go.transform.Find("Score0").GetComponent<TextMeshController>().Text + " "
            + (cup.gameObject.activeSelf ? SpriteName(cup) : "-");
    }

    /// <summary>The name of the sprite shown (tk2d's CurrentSprite.name; the stand-in keeps it unexposed).</summary>
    internal static string SpriteName(tk2dBaseSprite sprite)
    {
        // Reads the private field by name, so renaming the field breaks every caller.
        return (string)typeof(tk2dBaseSprite).GetField("_spriteName", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(sprite);
    }

    /// <summary>Raises one of a tk2dUIItem's events (a press or a release alone, as a finger that drags).</summary>
    private static void Raise(tk2dUIItem item, string listener)
    {
        // The listeners object holds one public delegate field for each event name. The invoke is
        // skipped when nobody listens.
        object listeners = typeof(tk2dUIItem).GetField("_listeners", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(item);
        ((Action<tk2dUIItem>)listeners.GetType().GetField(listener).GetValue(listeners))?.Invoke(item);
    }

    #endregion
}
