/*
 * Drives the game from its start through the menu, the play button, the exit window, a pause and
 * resume, and the memory reports. Each test first calls StartGame from the GameTest base, then
 * clicks named buttons and checks the active scene, saved PlayerPrefs, lives, open windows and the
 * analytics events the sender recorded.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The start, the menu, and what the app does around them: pausing, the device's memory.</summary>
public class StartTests : GameTest
{
    private static WindowsController Wc
    {
        get { return AppController.GetInstance().WindowsController; }
    }

    [Fact]
    public void TheStartReachesTheMenuWithTheProfileLivesAndOffersLoaded()
    {
        StartGame();

        Assert.Equal("menu", Engine.ActiveScene);
        Assert.True(PlayerPrefs.HasKey("UserData"));
        Assert.True(UserDataHolder.IsSeasonOpened(0));
        Assert.Equal(0, UserDataHolder.GetOpenedLevel().OpenedLevel);
        Assert.Equal(5, LivesController.Instance.GetLivesCount());
        Assert.NotNull(OfferUserDataHolder.GetOfferData("SmileFestival2016"));
        string[] start = AppController.GetAnalyticsSender().SentEvents.Select(e => e.event_id).Where(id => id.StartsWith("1.")).ToArray();
        // The events are filtered by their "1." prefix and only the first six are compared, in
        // order, so later start-area events such as 1.8 from pressing Play do not break this
        // check; 1.7 is expected between 1.2 and 1.3.
        Assert.Equal(new[] { "1.1", "1.2", "1.7", "1.3", "1.4", "1.5" }, start.Take(6));
        Assert.Contains("MenuGUI/PlayButtonIfGuest", Taps.Clickable());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ANewPlayersPlayButtonStartsTheFirstLevelForALife()
    {
        StartGame();

        Click("PlayButtonIfGuest");

        Assert.True(RunUntil(() => Engine.ActiveScene == "game", 5f));
        AppController app = AppController.GetInstance();
        Assert.Equal((0, 0, LevelType.Normal), (app.currentSeason, app.currentLevel, app.currentLevelVersion));
        // Five lives at the start become four, so starting the first level spends exactly one
        // life.
        Assert.Equal(4, LivesController.Instance.GetLivesCount());
        Assert.Contains(AppController.GetAnalyticsSender().SentEvents, e => e.event_id == "1.8");
    }

    [Fact]
    public void TheMenusExitButtonAsksBeforeQuitting()
    {
        StartGame();

        // The menu has no Escape of its own: leaving is its exit button's, which asks first.
        Click("ExitButton");
        // The window's Continue closes it without quitting; a quit is only requested through the
        // window's own ExitButton.
        Click("GameExitWindow/ContinueButton");
        Assert.False(Wc.IsWindowActive(WindowType.GameExit));
        Assert.False(Engine.QuitRequested);
        Click("ExitButton");
        Click("GameExitWindow/ExitButton");
        Assert.True(Engine.QuitRequested);
        Assert.Contains(AppController.GetAnalyticsSender().SentEvents, e => e.event_id == "10.18");
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PausingAndResumingAreReportedAndAResumeOffersTheDailyBonusAgain()
    {
        StartGame();
        AppUpdateController.Instance.WriteLastShowTimeForUpdateWindow();
        // With the tutorial reported complete, Play leads to the map scene instead of the game
        // scene the previous test reaches.
        UserDataHolder.ReportNormalModeTutorialComplete();
        Click("PlayButtonIfGuest");
        Assert.True(RunUntil(() => Engine.ActiveScene == "map", 5f));
        Engine.Run(2f);
        // The daily bonus window is not shown before the pause, so its appearance after the resume
        // is caused by the resume itself.
        Assert.False(Wc.IsWindowActive(WindowType.DailyBonusCheck));

        Engine.Pause(true);
        // Last() requires the pause report to be the most recent event sent.
        Assert.Equal("10.16", AppController.GetAnalyticsSender().SentEvents.Last().event_id);

        Engine.Pause(false);

        Assert.Contains(AppController.GetAnalyticsSender().SentEvents, e => e.event_id == "10.15");
        Assert.True(Wc.IsWindowActive(WindowType.DailyBonusCheck));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheStartAndTheMapsLoadReportTheDevicesMemory()
    {
        StartGame();
        UserDataHolder.ReportNormalModeTutorialComplete();
        Click("PlayButtonIfGuest");
        Assert.True(RunUntil(() => Engine.ActiveScene == "map", 5f));
        Engine.Frame(Step);

        AnalyticsEvent[] memory = AppController.GetAnalyticsSender().SentEvents.Where(e => e.event_id == "10.74").ToArray();
        // Exactly two memory reports are expected, in this order: one at the app's start and one
        // when the map scene loads.
        Assert.Equal(new[] { "appstart", "scene loaded" }, memory.Select(e => e.event_label));
        Assert.All(memory, e => Assert.Equal(SystemInfo.systemMemorySize.ToString(), e.text1));
        Assert.Equal("2x", tk2dSystem.CurrentPlatform);
    }
}
