using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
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
        Assert.Equal(new[] { "1.1", "1.2", "1.7", "1.3", "1.4", "1.5" }, start.Take(6));
        Assert.Contains("MenuGUI/PlayButtonIfGuest", Taps.Clickable());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ThePlayButtonLeadsToTheMapOnceTheFirstLevelsTutorialIsDoneAndALevelOpensItsWindow()
    {
        StartGame();
        UserDataHolder.ReportNormalModeTutorialComplete();
        Engine.Run(2f);

        Click("PlayButtonIfGuest");

        Assert.True(RunUntil(() => Engine.ActiveScene == "map", 5f));
        Engine.Run(1f);
        Assert.Contains(AppController.GetAnalyticsSender().SentEvents, e => e.event_id == "1.9");
        Click("Level1");
        Assert.True(AppController.GetInstance().WindowsController.IsWindowActive(WindowType.LevelStart));
        Assert.Equal(0, AppController.GetInstance().currentLevel);
        Assert.Empty(Engine.Exceptions);
    }
}
