using System;
using UnityEngine;
using Xunit;

/// <summary>The sea map: its levels and their window, the season paywall, the viral quest, the sea friends, the backgrounds.</summary>
public class MapTests : GameTest
{
    private static WindowsController Wc
    {
        get { return AppController.GetInstance().WindowsController; }
    }

    [Fact]
    public void TheMapShowsTheOpenedLevelsAndALevelsWindowStartsItsNextVersionForALife()
    {
        StartGame();
        Win(0, 0, 2);
        Win(0, 1, 3);
        EnterMap();

        // Two levels won open the third, not the fourth.
        Assert.True(Level("Level3").GetActiveState());
        Assert.False(Level("Level4").GetActiveState());
        Assert.True(Shown("Level1", "Seashell1"));
        Assert.False(Shown("Level1", "Seashell2"));
        // A closed level opens no window.
        Click("Level4");
        Assert.Equal(0, Wc.GetWindowsCount());

        // Level 3 has no score: the login offer takes the score's place once, however often the window is shown again.
        Click("Level3");
        GameObject window = Taps.Find("LevelStartWindow");
        Vector3 login = Taps.Find("LoginGroup/LoginEN").transform.position;
        // Shown a second time, the window must not move the login offer again.
        window.SetActive(false);
        window.SetActive(true);
        Assert.Equal(login, Taps.Find("LoginGroup/LoginEN").transform.position);
        Click("LevelStartWindow/_closeButton");

        // Level 1 is won with 2 stars: its window shows them and offers the jar version, with that version's goal.
        Click("Level1");
        Assert.True(Wc.IsWindowActive(WindowType.LevelStart));
        // Level 1 was won with 2 stars, not 3.
        Assert.True(Shown("NormalButton", "Stars2"));
        Assert.True(Shown("JarButton", "Icon0"));
        Assert.Equal("16", Taps.Find("Task1/taskText").GetComponent<TextMeshController>().Text);
        Click("LevelStartWindow/PlayButton");
        Assert.Empty(Engine.Exceptions);

        Assert.True(RunUntil(() => Engine.ActiveScene == "game", 5f));
        AppController app = AppController.GetInstance();
        Assert.Equal((0, 0, LevelType.Jar), (app.currentSeason, app.currentLevel, app.currentLevelVersion));
        // Starting from the level window took a life: 5 to 4.
        Assert.Equal(4, LivesController.Instance.GetLivesCount());
    }

    [Fact]
    public void ThePaywallOpensTheNextSeasonForItsCoinsAndOpensTheBankWhileTheyAreShort()
    {
        StartGame();
        WinSeasons(2);
        EnterMap();
        // Short of the 750 the season costs, so the paywall opens the bank.
        Assert.True(UserDataHolder.GetCoins() < 750);

        // The map shows the third season, whose first level is behind the paywall.
        Click("Level1");
        Assert.True(Wc.IsWindowActive(WindowType.OpenSeason));
        Click("OpenSeasonWindow/ActionButton");
        Assert.True(Wc.IsWindowActive(WindowType.Bank));
        Assert.False(UserDataHolder.IsSeasonOpened(2));
        Click("BankWindow/CloseButton");

        // Coins won in three bonus chests, then the season bought.
        WinChest(0, 3);
        WinChest(0, 4);
        WinChest(0, 5);
        int coins = UserDataHolder.GetCoins();
        Click("OpenSeasonWindow/ActionButton");

        Assert.True(UserDataHolder.IsSeasonOpened(2));
        // The season cost 750.
        Assert.Equal(coins - 750, UserDataHolder.GetCoins());
        // value4 is the season index, 2.
        Assert.Contains(AppController.GetAnalyticsSender().SentEvents, e => e.event_id == "7.9" && e.value4 == 2);
        Assert.True(Wc.IsWindowActive(WindowType.LevelStart));
        Assert.Equal((2, 0), (AppController.GetInstance().currentSeason, AppController.GetInstance().currentLevel));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheViralQuestGivesItsRewardOnceItsTasksAreDone()
    {
        StartGame();
        EnterMap();
        Click("CrabButton");
        Click("QuestWindow/GetButton");
        // Its tasks are not done yet, so no reward is given.
        Assert.False(Wc.IsWindowActive(WindowType.Reward));
        Click("QuestWindow/CloseButton");

        for (int level = 0; level < 10; level++)
        {
            Win(0, level);
        }
        // alice has three friends who play (bob, carol, dave): the login reports the friends task done.
        LogIn("alice");
        int coins = UserDataHolder.GetCoins();
        Click("CrabButton");
        Click("QuestWindow/GetButton");
        Click("RewardWindow/_closeButton");

        // The quest's reward is 300 coins.
        Assert.Equal(coins + 300, UserDataHolder.GetCoins());
        Assert.True(ViralController.CheckViralQuest().AlreadyCompleted);
        Assert.False(Shown("MapGUI", "CrabButton"));
        Assert.Contains(AppController.GetAnalyticsSender().SentEvents, e => e.event_id == "10.4");
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheSeaFriendsScreenPagesThroughTheSeasonsAndOpensAnOpenedSeasonsMap()
    {
        StartGame();
        UserDataHolder.OpenSeason(1);
        EnterMap();

        Click("SeafriendsButton");
        Assert.True(RunUntil(() => Engine.ActiveScene == "seafriends", 5f));
        Engine.Frame(Step);
        // The first screen has no way further left.
        Assert.False(Shown("SeaFriends", "LeftButton"));
        Click("RightButton");
        Assert.True(Shown("SeaFriends", "Screen2"));
        Assert.False(Shown("SeaFriends", "Screen1"));
        Click("LeftButton");
        Assert.True(Shown("SeaFriends", "Screen1"));

        // The third season is locked: its button does nothing; the second one opens its map.
        Click("SeasonButton3");
        Engine.Run(1f);
        // A locked season's button leaves the screen as it was.
        Assert.Equal("seafriends", Engine.ActiveScene);
        Click("SeasonButton2");
        Assert.True(RunUntil(() => Engine.ActiveScene == "map", 5f));
        Engine.Frame(Step);
        Assert.Equal(1, Level("Level1").GetSeasonNumber());
        // Level numbers run on across seasons: the first level of the second season shows 41.
        Assert.Equal("41", Taps.Find("Level1/_numberText").GetComponent<TextMesh>().text);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ASeasonsBackgroundIsDownloadedOnceThenTakenFromTheCacheAfterARestartAndOfflineTheBundledOneShows()
    {
        StartGame();

        // Offline, a season not downloaded yet shows the bundled background, and nothing is downloaded.
        Application.internetReachability = NetworkReachability.NotReachable;
        OpenMap(4);
        Engine.Run(1f);
        Assert.Equal("MapBackground1", Background());
        // The background is checked in the cache at version 2.
        Assert.False(Caching.IsVersionCached(BackgroundHelper.GetBackgroundPath(4), 2));

        // Online, the bundled one shows while the season's own downloads, then it shows.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        OpenMap(3);
        Assert.Equal("MapBackground1", Background());
        Engine.Run(1f);
        // Season index 3 is the fourth season.
        Assert.Equal("MapBackground4", Background());
        Assert.True(Caching.IsVersionCached(BackgroundHelper.GetBackgroundPath(3), 2));

        // After a restart it comes from the cache on disk: no bundled one in between.
        Restart();
        OpenMap(3);
        // Read from the cache without the bundled background in between: at first nothing is set.
        Assert.Null(Background());
        Engine.Run(1f);
        Assert.Equal("MapBackground4", Background());
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>Opens a season's map from the menu (the map's Escape goes back to it first), as the sea-friends screen does.</summary>
    private static void OpenMap(int season)
    {
        // OpenMapWithSeason is called from the menu, so the map is left first.
        if (Engine.ActiveScene == "map")
        {
            Input.PressKey(KeyCode.Escape);
            Assert.True(RunUntil(() => Engine.ActiveScene == "menu", 5f));
        }
        AppController.GetInstance().OpenMapWithSeason(season);
        Assert.True(RunUntil(() => Engine.ActiveScene == "map", 5f));
        Engine.Frame(Step);
    }

    private static void Win(int season, int level, int stars = 1)
    {
        UserDataHolder.EndBattle(new LevelEndData { IsWin = true, Type = LevelType.Normal, Season = season, LevelNumber = level, Stars = stars, Points = 1000 * stars });
    }

    private static void WinChest(int season, int chest)
    {
        UserDataHolder.EndBattle(new LevelEndData { IsWin = true, Type = LevelType.Bonus, Season = season, LevelNumber = chest, Stars = 1, Points = 1000 });
    }

    /// <summary>Wins every level of the first seasons, opening each next one (the second one is free).</summary>
    private static void WinSeasons(int seasons)
    {
        for (int season = 0; season < seasons; season++)
        {
            if (season > 0)
            {
                // The first season is open from the start; later ones are opened without coins.
                UserDataHolder.OpenSeason(season);
            }
            for (int level = 0; level < Scenes.MapLevels; level++)
            {
                Win(season, level);
            }
        }
    }

    /// <summary>Logs in to VK as the stand-in server's player.</summary>
    private static void LogIn(string player)
    {
        Environment.SetEnvironmentVariable("UNITY_SOCIAL_USER", player);
        try
        {
            bool done = false;
            AppController.GetInstance().SocialWorker.Login(SocialNetworkType.VK, response => done = true);
            Assert.True(RunUntil(() => done, 10f));
            Assert.True(AppController.GetInstance().SocialWorker.WasLoginedBefore());
        }
        finally
        {
            // Cleared, so later logins do not take this player.
            Environment.SetEnvironmentVariable("UNITY_SOCIAL_USER", null);
        }
    }

    /// <summary>Whether the child (active or not) of the active object parent is shown.</summary>
    private static bool Shown(string parent, string child)
    {
        // transform.Find also finds an inactive child. activeSelf is the child's own flag,
        // whatever its parents.
        return Taps.Find(parent).transform.Find(child).gameObject.activeSelf;
    }

    private static PlayButtonController Level(string name)
    {
        return Taps.Find(name).GetComponent<PlayButtonController>();
    }

    /// <summary>The name of the sprite collection the map's background shows, null when none is set yet.</summary>
    private static string Background()
    {
        tk2dSpriteCollectionData collection = Taps.Find("MapGUI").transform.Find("Background").GetComponent<tk2dSprite>().Collection;
        // No collection is set while the background is still loading.
        return collection == null ? null : collection.name;
    }
}
