using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using JsonObject;
using UnityEngine;
using Xunit;

/// <summary>Lives, free lives, the lives and coins panels, the bank, buying lives and boosters, the daily bonus.</summary>
public class EconomyTests : GameTest
{
    [Fact]
    public void ALifeIsSpentOnALevelStartGivenBackOnAWinRegeneratedEachHalfHourAndKeptOverARestart()
    {
        // A life was spent a half hour ago, less 5 seconds: the timer gives it back in 5 seconds.
        SaveLives(data =>
        {
            data.LivesCount = 4;
            data.LivesTimerStartTime = DateTime.UtcNow.AddSeconds(-1795);
        });
        StartGame();
        Assert.Equal(4, LivesController.Instance.GetLivesCount());
        // Six seconds takes the timer past the five it had left.
        Engine.Run(6f);
        Assert.Equal(5, LivesController.Instance.GetLivesCount());

        // Two level starts (AppController.StartBattle) spend two lives, a win gives one back.
        UserDataHolder.StartBattle();
        UserDataHolder.StartBattle();
        UserDataHolder.EndBattle(new LevelEndData { IsWin = true, Type = LevelType.Normal });
        // Five, less two starts, plus one for the win, makes four.
        Assert.Equal(4, LivesController.Instance.GetLivesCount());

        Restart();
        Assert.Equal(4, LivesController.Instance.GetLivesCount());
        // At four of five the countdown runs again; the range allows for the seconds the restart
        // takes.
        Assert.InRange(LivesController.Instance.GetTimer(), 1780, 1800);
    }

    [Fact]
    public void LivesMissedWhileTheGameWasClosedComeBackAtTheStartUpToFiveButAClockSetBackGivesNone()
    {
        // Saved under one device culture, read under another.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("en-US");
        SaveLives(data =>
        {
            data.LivesCount = 2;
            // Sixty-one minutes give back two lives at thirty minutes each, so the count reaches
            // four. One minute is already into the third life, so about 1740 seconds remain.
            data.LivesTimerStartTime = DateTime.UtcNow.AddMinutes(-61);
        });
        // The culture is restored right after the start so that the later steps and other tests
        // run under the culture they began with.
        CultureInfo.CurrentCulture = new CultureInfo("ru-RU");
        StartGame();
        CultureInfo.CurrentCulture = culture;
        Assert.Equal(4, LivesController.Instance.GetLivesCount());
        Assert.InRange(LivesController.Instance.GetTimer(), 1730, 1740);

        // A life spent while the next one is on its way keeps that countdown, over a pause too.
        UserDataHolder.StartBattle();
        Engine.Pause(true);
        Engine.Pause(false);
        Assert.Equal(3, LivesController.Instance.GetLivesCount());
        Assert.InRange(LivesController.Instance.GetTimer(), 1730, 1740);

        // Five hours would give back ten lives, but the count stops at five, and the timer label
        // is hidden when the count is full.
        SaveLives(data => data.LivesTimerStartTime = DateTime.UtcNow.AddHours(-5));
        Restart();
        Assert.Equal(5, LivesController.Instance.GetLivesCount());
        Assert.Null(Label("LivesPanel/Timer"));

        // A clock set back (the timer started "in the future") gives no life.
        SaveLives(data =>
        {
            data.LivesCount = 2;
            data.LivesTimerStartTime = DateTime.UtcNow.AddHours(2);
        });
        Restart();
        Assert.Equal(2, LivesController.Instance.GetLivesCount());
    }

    [Fact]
    public void UnlimitedLivesKeepFiveUntilTheirEndAndAClockSetBackShortensOrEndsThem()
    {
        StartGame();
        // This is 7200 seconds, two hours, so after one second the label reads 01:59:5x. The level
        // start meanwhile leaves the count at five.
        LivesController.Instance.AddUnlimitedLivesPeriod(7200);
        UserDataHolder.StartBattle();
        Engine.Run(1f);
        Assert.Equal(5, LivesController.Instance.GetLivesCount());
        Assert.Matches("^01:59:5[0-9]$", Label("LivesPanel/Timer").Text);

        // The clock went 10 minutes back while the game was away: the period loses those 10 minutes.
        SaveLives(data => data.TimeToCheckRewind = DateTime.UtcNow.AddMinutes(10));
        Restart();
        Assert.True(LivesController.Instance.IsUnlimitedLives());
        Assert.InRange(LivesController.Instance.GetTimer(), 6590, 6600);

        // The clock was set back to before the period began: the period is gone.
        SaveLives(data => data.UnlimitedLivesStartTimerTime = DateTime.UtcNow.AddHours(1));
        Restart();
        Assert.False(LivesController.Instance.IsUnlimitedLives());
        UserDataHolder.StartBattle();
        Assert.Equal(4, LivesController.Instance.GetLivesCount());
        // The run must not have logged any exception along the way.
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void FreeLivesAreAskedForUpToFiveTimesADayCountedAndAskedForAgainOnANewDay()
    {
        SavedProfile(0);
        StartGame();
        SpendAllLives();
        GoToMap();

        Click("Level1");
        Assert.True(Wc.IsWindowActive(WindowType.BuyLives));
        Assert.NotNull(Taps.Find("BuyLivesWindow/AskButton"));
        // Five requests use up the day's allowance, so after the restart the ask button is gone
        // and AttemptsCount holds 5.
        for (int i = 0; i < 5; i++)
        {
            FreeLivesController.Instance.LiveRequested();
        }

        Restart();
        GoToMap();
        Click("Level1");
        Assert.Null(Taps.Find("BuyLivesWindow/AskButton"));
        Assert.Equal(5, new JSON(PlayerPrefs.GetString("FreeLivesData")).ToInt("AttemptsCount"));

        // The same five attempts dated yesterday belong to a finished day, so the ask button comes
        // back.
        FreeLivesData yesterday = new FreeLivesData { CheckTime = DateTime.Now.AddDays(-1), AttemptsCount = 5 };
        PlayerPrefs.SetString("FreeLivesData", yesterday.ToJsonObject().serialized);
        Restart();
        GoToMap();
        Click("Level1");
        Assert.NotNull(Taps.Find("BuyLivesWindow/AskButton"));
    }

    [Fact]
    public void TheLivesPanelShowsTheCountAndTheTimeToTheNextLifeAndTheCoinsPanelTheBalanceAndTheBank()
    {
        SavedProfile(1000);
        StartGame();
        GoToMap();
        Assert.Equal("5", Label("LivesPanel/LivesCount").Text);
        Assert.Null(Label("LivesPanel/Timer"));
        Assert.Equal("1000", Label("CoinsPanel/CoinsText").Text);

        UserDataHolder.StartBattle();
        // BuyMoves costs 300, so 1000 becomes 700. The ten seconds run leave 1790 seconds, shown
        // as 29:50, or 29:49 when a little more time has passed.
        UserDataHolder.BuyMoves();
        Engine.Run(10f);
        Assert.Equal("4", Label("LivesPanel/LivesCount").Text);
        Assert.Matches("^29:(49|50)$", Label("LivesPanel/Timer").Text);
        Assert.Equal("700", Label("CoinsPanel/CoinsText").Text);

        Click("CoinsButton");
        Assert.True(Wc.IsWindowActive(WindowType.Bank));
        Assert.Contains(AppController.GetAnalyticsSender().SentEvents, e => e.event_id == "6.1");
        // The bank brings the coins panel in front of its shadow while it is open.
        Assert.Equal(-155f, Taps.Find("CoinsPanel").transform.localPosition.z);
        Click("BankWindow/CloseButton");
        // One more frame lets the closed bank put the panel back at z 0.
        Engine.Frame(Step);
        Assert.Equal(0f, Taps.Find("CoinsPanel").transform.localPosition.z);
    }

    [Fact]
    public void TheBankShowsItsCoinPackagesAndHandsTheChosenOneToPaymentWhichTheUnpaidBillingRefuses()
    {
        StartGame();
        Click("CoinsButton");
        Engine.Run(1f);
        // The labels of packages 5 to 9 are compared in this order.
        Assert.Equal(new[] { "€0.99", "€4.99", "€14.99", "€34.99", "€4.99" },
            new[] { 5, 6, 7, 8, 9 }.Select(i => Label("BankWindow/CoinsPackage" + i + "/realPrice").Text));
        Assert.Null(Taps.Find("BankWindow/SpecialOfferButton"));

        // Choosing a package closes the bank and sends 6.4 with its name. Billing never pays, so
        // the info window opens and the coins stay at 0.
        Click("CoinsPackage6");
        Engine.Run(1f);
        Assert.False(Wc.IsWindowActive(WindowType.Bank));
        Assert.Contains(AppController.GetAnalyticsSender().SentEvents, e => e.event_id == "6.4" && e.text1 == "CoinsPackage6");
        Assert.True(Wc.IsWindowActive(WindowType.Info));
        Assert.Equal(0, UserDataHolder.GetCoins());

        // Offline the package is not handed on: the player is told there is no internet.
        Click("InfoWindow/CloseButton");
        Application.internetReachability = NetworkReachability.NotReachable;
        Click("CoinsButton");
        // The 6.4 events are counted before the click, so any event sent offline would change the
        // count.
        int sent = AppController.GetAnalyticsSender().SentEvents.Count(e => e.event_id == "6.4");
        Click("CoinsPackage5");
        Assert.Equal(sent, AppController.GetAnalyticsSender().SentEvents.Count(e => e.event_id == "6.4"));
        Assert.True(Wc.IsWindowActive(WindowType.Info));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void RestoringLivesTakes300CoinsOrOpensTheBankWhenTheCoinsAreShort()
    {
        // 299 is one coin short of the 300 that a restore costs.
        SavedProfile(299);
        StartGame();
        SpendAllLives();
        GoToMap();
        Click("Level1");
        Assert.True(Wc.IsWindowActive(WindowType.BuyLives));

        Click("RestoreButton");
        Assert.True(Wc.IsWindowActive(WindowType.Bank));
        Assert.Contains(AppController.GetAnalyticsSender().SentEvents, e => e.event_id == "6.2" && e.event_label == "need coins for attempts");
        Assert.Equal(0, LivesController.Instance.GetLivesCount());
        Click("BankWindow/CloseButton");

        UserDataHolder.GiveAdReward();
        Click("RestoreButton");
        Assert.False(Wc.IsWindowActive(WindowType.BuyLives));
        Assert.Equal(5, LivesController.Instance.GetLivesCount());
        // 299 plus the ad reward, less 300, leaves 49, so the reward was 50.
        Assert.Equal(49, PlayerPrefsSaver.ReadUserData().Coins);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ABoosterPackageIsBoughtWhenTheCoinsSufficeElseTheBankOpens()
    {
        SavedProfile(5000);
        StartGame();

        // The shop's motivation window opens the booster store so.
        Wc.ShowWindow(WindowType.BuyBonus);
        Click("BonusPackage2");
        Assert.False(Wc.IsWindowActive(WindowType.BuyBonus));
        UserData saved = PlayerPrefsSaver.ReadUserData();
        // The package cost 4300 of the 5000 coins and gave five hoops and five tornados.
        Assert.Equal(new[] { 700, 5, 5, 0 }, new[] { saved.Coins, saved.Hoops, saved.Tornados, saved.Dolphins });
        Assert.Contains(AppController.GetAnalyticsSender().SentEvents, e => e.event_id == "4.5" && e.coin_operations == 4300);

        Wc.ShowWindow(WindowType.BuyBonus);
        // At 700 coins this package cannot be paid, so the bank opens and the balance stays at
        // 700.
        Click("BonusPackage1");
        Assert.True(Wc.IsWindowActive(WindowType.Bank));
        Assert.Contains(AppController.GetAnalyticsSender().SentEvents, e => e.event_id == "6.2" && e.event_label == "need coins for items");
        Assert.Equal(700, PlayerPrefsSaver.ReadUserData().Coins);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheDailyBonusOfTheDayIsShownAndGivenOnceADayAlongItsCycle()
    {
        SavedProfile(0, bonusTaken: false);
        StartGame();
        GoToMap();
        Assert.True(RunUntil(() => Wc.IsWindowActive(WindowType.DailyBonus), 5f));
        Assert.Equal("50 coins", Label("DailyBonusWindow/_rewardNode/_quantityMesh").Text);
        Click("DailyBonusWindow/_takeButton");
        Assert.Equal(50, PlayerPrefsSaver.ReadUserData().Coins);
        Assert.Equal(1, PlayerPrefsSaver.ReadUserData().DailyBonusNumber);

        Restart();
        GoToMap();
        // The bonus was already taken today, so a second start the same day shows no window.
        Assert.False(RunUntil(() => Wc.IsWindowActive(WindowType.DailyBonus), 5f));

        // The next day, at the last day of the cycle: its reward, then the cycle starts again.
        UserData data = PlayerPrefsSaver.ReadUserData();
        data.DailyBonusNumber = 13;
        // The visit is set a day and a minute back, in the same format SavedProfile writes, so
        // that a new day has begun.
        data.DailyBonusVistTime = data.DailyBonusRemoteTime = DateTime.Now.AddDays(-1).AddMinutes(-1).ToString("yyyy.MM.dd HH:mm:ss");
        PlayerPrefsSaver.WriteUserData(data);
        Restart();
        GoToMap();
        Assert.True(RunUntil(() => Wc.IsWindowActive(WindowType.DailyBonus), 5f));
        Click("DailyBonusWindow/_takeButton");
        // The last day's reward is two scratch tickets, and the number wraps to 0.
        Assert.Equal(new[] { 2, 0 }, new[] { PlayerPrefsSaver.ReadUserData().ScratchTickets, PlayerPrefsSaver.ReadUserData().DailyBonusNumber });
        Assert.Empty(Engine.Exceptions);
    }

    #region Helpers

    private static WindowsController Wc
    {
        get { return AppController.GetInstance().WindowsController; }
    }

    /// <summary>
    /// A returning player's saved profile: past the first level and the map's first session, with these coins; today's
    /// daily bonus taken unless bonusTaken is false.
    /// </summary>
    private static void SavedProfile(int coins, bool bonusTaken = true)
    {
        PlayerPrefs.SetInt("map_tutorial_session", 2);
        UserData data = PlayerPrefsSaver.ReadUserData();
        data.Coins = coins;
        data.TutorialNormalModeComplete = true;
        if (bonusTaken)
        {
            data.DailyGiftToken = true;
            data.DailyBonusVistTime = data.DailyBonusRemoteTime = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
        }
        PlayerPrefsSaver.WriteUserData(data);
    }

    /// <summary>Changes the saved lives data, as time passing or the clock moving would leave it.</summary>
    private static void SaveLives(Action<LivesData> change)
    {
        LivesDataHolder holder = new LivesDataHolder();
        change(holder.Data);
        holder.WriteData();
    }

    private static void SpendAllLives()
    {
        for (int i = 0; i < 5; i++)
        {
            UserDataHolder.StartBattle();
        }
        Assert.Equal(0, LivesController.Instance.GetLivesCount());
    }

    /// <summary>The menu's play button leads to the map; the app-update window that the stand-in server's update brings is closed.</summary>
    private static void GoToMap()
    {
        Click("PlayButtonIfGuest");
        // This fails when the map has not loaded within five seconds.
        Assert.True(RunUntil(() => Engine.ActiveScene == "map", 5f));
        Engine.Run(1f);
        // The update window may or may not appear. It is closed only when shown, so that later
        // clicks reach the map.
        if (Wc.IsWindowActive(WindowType.AppUpdate))
        {
            Click("AppUpdateWindow/CloseButton");
        }
    }

    /// <summary>The text of the active label at that path end; null when it is hidden.</summary>
    private static TextMeshController Label(string path)
    {
        GameObject label = Taps.Find(path);
        return label != null ? label.GetComponent<TextMeshController>() : null;
    }

    #endregion
}
