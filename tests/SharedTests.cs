/*
 * Drives the profile, wallet, level progress and language through UserDataHolder and LangManager
 * the way play does, then checks what they report. PlayerPrefs.Reload followed by the Load or
 * PlayerPrefsSaver.Read calls makes the asserts read back what was written, not only what is held
 * in memory. Every test starts with StartGame from GameTest. Win turns a star count into a won
 * LevelEndData, so each test states only the level, type and stars.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The shared classes as the game calls them: the saved profile through UserDataHolder, the texts through LangManager
/// and the language window (the game's Russian text file stands beside the English one).
/// </summary>
public class SharedTests : GameTest
{
    [Fact]
    public void TheProfileAndTheOptionsSurviveASaveAndANewLoad()
    {
        StartGame();
        // The third RewardData argument is what ConsumeEverydayGiftMoves returns after the reload
        // (3). This reward grants coins and two of the three boosters.
        UserDataHolder.ConsumeDailyBonus(new RewardData(1000, new Dictionary<BonusTypes, int> { { BonusTypes.Hoop, 2 }, { BonusTypes.Tornado, 1 } }, 3));
        // A second daily reward, this time scratch tickets. After these two calls the daily bonus
        // number is expected to be 2.
        UserDataHolder.ConsumeDailyBonus(new RewardData(RewardType.ScratchTicket, 2));
        // A normal win with 2 stars followed by a jar win on the same level: the asserts expect
        // level 0 to keep 2 stars and to count 2 seashells.
        Win(0, LevelType.Normal, 2);
        Win(0, LevelType.Jar, 3);
        UserDataHolder.ReportNormalModeTutorialComplete();
        UserDataHolder.OpenSeason(1);
        // Only Music is turned off, so the check on Sound at the end proves that untouched options
        // reload at their defaults.
        UserDataHolder.Options.Music = false;
        UserDataHolder.SaveOptions();

        PlayerPrefs.Reload();
        UserDataHolder.LoadUserData();
        UserDataHolder.LoadOptions();

        // Dolphin was never granted, so its 0 checks that a booster missing from the reward reads
        // as zero.
        Assert.Equal((1000, 2, 0, 1, 2), (UserDataHolder.GetCoins(), UserDataHolder.GetBonus(BonusTypes.Hoop),
            UserDataHolder.GetBonus(BonusTypes.Dolphin), UserDataHolder.GetBonus(BonusTypes.Tornado), UserDataHolder.GetScratchTickets()));
        Assert.Equal((2, true, 3), (UserDataHolder.GetDailyBonusNumber(), UserDataHolder.IsDailyBonusToken(), UserDataHolder.ConsumeEverydayGiftMoves()));
        // Level 0 was won as a jar and never as a timed level, so passing is kept per level type.
        Assert.True(UserDataHolder.IsLevelPassed(0, 0, LevelType.Jar) && !UserDataHolder.IsLevelPassed(0, 0, LevelType.Time));
        Assert.Equal((2, 1000, 2), (UserDataHolder.GetStarsForLevel(0, 0), UserDataHolder.GetScoreForLevel(0, 0), UserDataHolder.GetSeashellsForLevel(0, 0)));
        Assert.True(UserDataHolder.IsNormalModeCompleted() && UserDataHolder.IsSeasonOpened(1));
        Assert.False(UserDataHolder.Options.Music);
        Assert.True(UserDataHolder.Options.Sound);
    }

    [Fact]
    public void CoinsAndBoostersChangeRaisingTheCoinsEventAndNeverGoBelowNothing()
    {
        StartGame();
        int raised = 0;
        // Subscribed after StartGame, so the counter sees only the calls below.
        UserDataHolder.OnCoinsChanged += () => raised++;

        // One reward that adds both coins and a booster raises the event once.
        UserDataHolder.ConsumeDailyBonus(new RewardData(1000, new Dictionary<BonusTypes, int> { { BonusTypes.Dolphin, 1 } }, 0));
        Assert.Equal((1000, 1, 1), (UserDataHolder.GetCoins(), UserDataHolder.GetBonus(BonusTypes.Dolphin), raised));
        // Buying a Tornado with coins costs 500 here, 1000 → 500, and raises the event a second
        // time.
        UserDataHolder.UseBonusWithCoins(BonusTypes.Tornado);
        Assert.Equal((500, 2), (UserDataHolder.GetCoins(), raised));
        // The coin check passes at exactly the balance and fails one coin above it.
        Assert.True(UserDataHolder.CheckCoins(500));
        Assert.False(UserDataHolder.CheckCoins(501));

        UserDataHolder.UseBonus(BonusTypes.Dolphin);
        // Only one Dolphin was owned, so the second use must leave 0 and not -1.
        UserDataHolder.UseBonus(BonusTypes.Dolphin);
        Assert.Equal(0, UserDataHolder.GetBonus(BonusTypes.Dolphin));
        Assert.False(UserDataHolder.CheckBonus(BonusTypes.Dolphin));
        // Buying moves costs 300 here, 500 → 200, and raises the event a third time.
        UserDataHolder.BuyMoves();
        Assert.Equal((200, 3), (UserDataHolder.GetCoins(), raised));
        PlayerPrefs.Reload();
        // No explicit save call comes before this read, so spending coins writes the profile by
        // itself.
        Assert.Equal(200, PlayerPrefsSaver.ReadUserData().Coins);
    }

    [Fact]
    public void APassedLevelOpensTheNextKeepsItsBestStarsAndTheLastOneWaitsForTheNextMap()
    {
        StartGame();
        Assert.Equal(0, UserDataHolder.GetOpenedLevel().OpenedLevel);

        EndBattleResult first = Win(0, LevelType.Normal, 3, 1000);
        Assert.True(first.IsFirstWin && first.IsNewLevel && first.Seashell);
        Assert.True(UserDataHolder.IsLevelPassed(0, 0, LevelType.Normal));
        Assert.Equal(1, UserDataHolder.GetOpenedLevel().OpenedLevel);
        // A replay with fewer stars and points keeps the best result (3 stars, 1000) and gives no
        // second seashell.
        EndBattleResult again = Win(0, LevelType.Normal, 1, 500);
        Assert.False(again.IsFirstWin || again.Seashell);
        Assert.Equal((3, 1000), (UserDataHolder.GetStarsForLevel(0, 0), UserDataHolder.GetScoreForLevel(0, 0)));
        // A loss on level 1 neither passes it nor moves the opened level.
        UserDataHolder.EndBattle(new LevelEndData { IsWin = false, Type = LevelType.Normal, LevelNumber = 1, Points = 300, Stars = 1 });
        Assert.False(UserDataHolder.IsLevelPassed(0, 1, LevelType.Normal));
        Assert.Equal(1, UserDataHolder.GetOpenedLevel().OpenedLevel);

        // The win on level 39 leaves the opened level there with the paywall flag set; only
        // OpenSeason moves it to season 1, level 0, and clears the flag.
        Assert.True(Win(39, LevelType.Normal, 1).IsPaywallReady);
        OpenedLevelData last = UserDataHolder.GetOpenedLevel();
        Assert.Equal((0, 39, true), (last.OpenedSeason, last.OpenedLevel, last.PaywallReady));
        UserDataHolder.OpenSeason(1);
        OpenedLevelData next = UserDataHolder.GetOpenedLevel();
        Assert.Equal((1, 0, false), (next.OpenedSeason, next.OpenedLevel, next.PaywallReady));
    }

    [Fact]
    public void TheLanguageButtonSwitchesTheLanguageEveryShownTextFollowsAndTheChoiceIsKept()
    {
        StartGame();
        AppController.GetInstance().WindowsController.ShowWindow(WindowType.Seashell);
        // One frame lets the window build its text meshes before they are looked up.
        Engine.Frame(Step);
        tk2dTextMesh header = Taps.Find("SeashellWindow/Header").GetComponent<tk2dTextMesh>();
        tk2dTextMesh play = Taps.Find("PlayButtonIfGuest/Label").GetComponent<tk2dTextMesh>();
        Assert.Equal(("A new seashell!", "Play"), (header.text, play.text));
        Click("SettingsButton");
        Click("LangButton");
        // This frame lets the language window create its LangRU and LangEN buttons before the
        // click.
        Engine.Frame(Step);

        Click("LangRU");

        Assert.Equal((LangType.RU, "ru"), (LangManager.GetCurrentLanguage(), LangManager.GetCurrentLanguageISO()));
        // The header was found before the switch, so already shown texts are retranslated and
        // their font is swapped too.
        Assert.Equal(("Новая ракушка!", "MermaidCyrillic"), (header.text, header.font.material.name));
        Assert.Equal(("Играть", "MermaidCyrillic"), (play.text, play.font.material.name));
        Assert.True(Taps.Find("LangRU/RadioIndicator").activeSelf);
        // LangEN's radio indicator is not found, while LangRU's is active.
        Assert.Null(Taps.Find("LangEN/RadioIndicator"));
        PlayerPrefs.Reload();
        // The choice is read back through PlayerPrefsSaver after the reload, so it was saved to
        // the options.
        Assert.Equal(LangType.RU, PlayerPrefsSaver.ReadUserOptions().Language);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>Ends a battle of the first map's level won with that many stars (the moves and the points for a jar).</summary>
    private static EndBattleResult Win(int level, LevelType type, int stars, int points = 1000)
    {
        // Moves is set to the star count, and points default to 1000.
        return UserDataHolder.EndBattle(new LevelEndData { IsWin = true, Type = type, LevelNumber = level, Points = points, Stars = stars, Moves = stars });
    }
}
