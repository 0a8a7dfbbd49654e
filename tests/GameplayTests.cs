/*
 * Plays levels end to end on top of GameTest's StartGame, RunUntil and Click. A test writes a
 * board as rows of letters; Level and Grid turn it into level JSON, and Levels hands that to
 * AppController.LoadLevelsRemote as every level of the first season. Play seeds Random and starts
 * the level, Swap taps two tiles, and Settle runs frames until the field unlocks input. The
 * asserts then read the live field back through Fishes, Board, Lines and Goals. Boards are indexed
 * board[j][i], row first. StartGame must run before Levels or Play, because both need the
 * AppController instance, and every test ends by checking that Engine.Exceptions is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// A level as the player plays it: started as the level window starts it (AppController.StartBattle), tiles tapped by
/// their names (Tile{i}_{j}: column i, row j), frames run. The boards of the levels here come as a set of levels the
/// server sends (AppController.LoadLevelsRemote), each row of a board a string of letters: R G B Y P fish, "." a hole,
/// Bo a boot, Tu a turtle, Ne an eel nest; refills are random, from a seed. Others are the shipped levels of the first season.
/// </summary>
public class GameplayTests : GameTest
{
    // No line of three and no move: a colour each (i + 2j) mod 5.
    private static readonly string[] NoMoves =
    {
        "R G B Y P R G B",
        "B Y P R G B Y P",
        "P R G B Y P R G",
        "G B Y P R G B Y",
        "Y P R G B Y P R",
        "R G B Y P R G B",
        "B Y P R G B Y P",
        "P R G B Y P R G",
    };

    // The same with one move that makes four reds in row 4: Tile2_3 down to Tile2_4.
    private static readonly string[] FourReds =
    {
        "R G B Y P R G B",
        "B Y P R G B Y P",
        "P R G B Y P R G",
        "G B R P R G B Y",
        "R R G R B Y P R",
        "R G B Y P R G B",
        "B Y P R G B Y P",
        "P R G B Y P R G",
    };

    /// <summary>
    /// Looked up by type on each read, so after a replay or a scene change it returns the new
    /// FieldController, or null when none exists.
    /// </summary>
    private static FieldController Field
    {
        get { return UnityEngine.Object.FindObjectOfType<FieldController>(); }
    }

    /// <summary>
    /// Goes through AppController.GetInstance on every read, so it only works once StartGame has
    /// run.
    /// </summary>
    private static WindowsController Windows
    {
        get { return AppController.GetInstance().WindowsController; }
    }

    /// <summary>
    /// No Levels call here, so the level played is the shipped first level, reached from the menu
    /// by taps as a player would.
    /// </summary>
    [Fact]
    public void ALevelStartedFromTheMapIsBuiltFromItsDataWithoutALineOfThreeAndShowsItsGoals()
    {
        StartGame();
        UserDataHolder.ReportNormalModeTutorialComplete();
        Click("PlayButtonIfGuest");
        Assert.True(RunUntil(() => Engine.ActiveScene == "map", 5f));
        Engine.Run(1f);
        Click("Level1");
        // Seeded after the map tap and before PlayButton, so the random fill of the board is the
        // same on every run.
        UnityEngine.Random.InitState(3);
        Click("LevelStartWindow/PlayButton");
        Assert.True(RunUntil(() => Engine.ActiveScene == "game" && Windows.IsWindowActive(WindowType.GameTasksPanel), 5f));
        Settle();

        // Season 1, level 1: five colours, 12 red and 12 blue to collect in 20 moves.
        Assert.Equal(64, Fishes().Count());
        // 64 fish fill all 8×8 cells, and the board holds exactly five distinct colours.
        Assert.Equal(5, Fishes().Select(f => f.Type).Distinct().Count());
        Assert.DoesNotContain(Fishes(), f => f.Type == ItemType.FishOrange || f.Type == ItemType.FishWhite);
        // Lines returns no cells, so the board is built without any line of three.
        Assert.Empty(Lines(Board()));
        Assert.Equal("20", Field.TaskController.StepsText.text);
        Assert.Equal(new[] { "12", "12" }, Goals());
        Assert.Contains(AppController.GetAnalyticsSender().SentEvents, e => e.event_id == "2.4");
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ASwapThatMakesFourInARowDestroysThemLeavesAStripedFishAndRefillsTheBoard()
    {
        StartGame();
        // Cloned because FourReds is a static array shared by all tests; GameTest resets only the
        // game assembly's statics, so an in-place edit would reach later tests.
        string[] board = (string[])FourReds.Clone();
        // The last cell of row 7 becomes ".", which Items maps to 0: a hole.
        board[7] = "P R G B Y P R .";
        Levels(Level(board, "\"red\": 30", 20));
        Play(0, 1, seed: 7);

        // In FourReds, Tile2_3 holds R and Tile2_4 holds G. After the swap, row 4 reads R R R R
        // from i=0 to 3, while row 3 and column 2 make no line.
        Swap("Tile2_3", "Tile2_4");

        // The striped fish appears at the cell the red was swapped into, (2,4).
        Assert.True(RunUntil(() => Fish(2, 4).GetSuperType() == FigureType.LongHorizontal, 2f));
        Settle();
        Assert.Equal("19", Field.TaskController.StepsText.text);
        Assert.True(Field.TaskController.Points >= 300 * 5);
        // The red goal starts at 30; the check only requires that at least three were counted.
        Assert.True(int.Parse(Goals()[0]) <= 27);
        // The hole in the corner stays empty.
        Assert.Equal(".", Board()[7][7]);
        // 63 is the 64 cells minus the hole that stays empty.
        Assert.Equal(63, Fishes().Count());
        Assert.Empty(Lines(Board()));
        Assert.Contains(Fishes(), f => f.GetSuperType() == FigureType.LongHorizontal);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AfterAMoveTheTurtleDivesTheEelsJumpAndBreedTheCrabWalksTheBossTossesABombOilAndSeaweedSpreadABootIsCollectedAndAnEchinusAtZeroAsksForSteps()
    {
        StartGame();
        string[] board = (string[])FourReds.Clone();
        // "Tu" puts a turtle at (0,0) and "Ne" a nest at (7,0); row 7 ends in the boot "Bo" at
        // (7,7).
        board[0] = "Tu G B Y P R G Ne";
        board[7] = "P R G B Y P R Bo";
        Levels(Level(board, "\"red\": 30, \"boot\": 1", 20, string.Join(", ",
            Grid("Eel", (3, 6, 1)), Grid("EelNest", (7, 0, 1)), Grid("Crab", (6, 6, 2)), Grid("Echinus", (1, 1, 1)),
            Grid("Oil", (4, 7, 1)), Grid("Seaweed", (0, 6, 1)), Grid("OctopusHP", (5, 1, 3)),
            "\"BombTossGenerators\": [{\"I\": 5, \"J\": 1, \"Period\": 1, \"MaxBombs\": 2, \"Types\": [3], \"Moves\": [4]}]")));
        // The echinus purchase below must cost 500, since these 600 coins drop to 100.
        UserDataHolder.GiveAdRewardFromDailyBonusWindow(600);
        Play(0, 1, seed: 5);
        // Four fish start under the octopus whose grid value sits at (5,1).
        Assert.Equal(4, Fishes().Count(f => f.IsUnderOctopus));
        // Held before the move so its steps can still be read after the board has changed.
        Fish echinus = Fish(1, 1);

        Swap("Tile2_3", "Tile2_4");

        Assert.True(RunUntil(() => Windows.IsWindowActive(WindowType.EchinusWindow), 10f), "no echinus window");
        Click("EchinusWindow/_buyButton");
        Settle();
        Assert.Equal(100, UserDataHolder.GetCoins());
        Assert.Equal(5, echinus.GetEchinusSteps());
        // The 4 matches the Moves entry of the bomb generator. Items gives blue the code 3, which
        // is the generator's Types entry.
        Assert.Contains(Fishes(), f => f.Type == ItemType.FishBlue && f.GetEchinusSteps() == 4);
        Turtle turtle = Field.FieldParent.GetComponentInChildren<Turtle>();
        // The turtle has gone from (0,0) to (0,1).
        Assert.Equal((0, 1), (turtle.Coords.I, turtle.Coords.J));
        Eel[] eels = Field.FieldParent.GetComponentsInChildren<Eel>();
        // The nest at (7,0) has bred a second eel, and the first eel has left (3,6).
        Assert.Equal(2, eels.Length);
        Assert.Contains(eels, e => e.Coords.I == 7 && e.Coords.J == 0);
        Assert.DoesNotContain(eels, e => e.Coords.I == 3 && e.Coords.J == 6);
        Crab crab = Field.FieldParent.GetComponentInChildren<Crab>();
        Assert.NotEqual((6, 6), (crab.Coords.I, crab.Coords.J));
        Assert.True(Fish(crab.Coords.I, crab.Coords.J).IsOnSand());
        // The oil and the seaweed have each spread from one cell to two.
        Assert.Equal(2, Fishes().Count(f => f.IsInOil()));
        Assert.Equal(2, Fishes().Count(f => f.IsOnSeaweed()));
        // The boot at the bottom is collected.
        Assert.Null(Field.FieldParent.GetComponentInChildren<Boot>());
        Assert.Equal("0", Goals()[1]);
        Assert.Equal("19", Field.TaskController.StepsText.text);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheFirstSeasonBringsEachObstacleInALevelOfItsOwnAndItStaysThroughAMove()
    {
        // Uses the shipped levels, since Levels is never called; numbers are 1-based, so Play gets
        // level - 1.
        StartGame();
        // Each obstacle's level (numbered from 1, as on the map) and what shows it on the board.
        (int, Func<bool>)[] levels =
        {
            (3, () => Has<Crab>()), (4, () => Fishes().Any(f => f.IsInOil())), (5, () => Has<Turtle>()), (7, () => Has<Actinia>()),
            (8, () => Has<Eel>() && Has<EelNest>()), (10, () => Fishes().Any(f => f.IsEchinus())),
            (12, () => Fishes().Any(f => f.IsOnSeaweed())), (15, () => Has<LilyBoss>()),
        };
        foreach ((int level, Func<bool> shown) in levels)
        {
            Play(0, level - 1, seed: 1);
            Assert.True(shown(), "level " + level);
            // Read before the swap so the test can check that exactly one move was spent.
            int moves = int.Parse(Field.TaskController.StepsText.text);
            (Fish first, Fish second) = FindSwap(true);
            Swap(Name(first), Name(second));
            Settle();
            Assert.True(shown(), "level " + level + " after a move");
            Assert.Equal((moves - 1).ToString(), Field.TaskController.StepsText.text);
        }
        // The octopus of level 15 has tossed a bomb.
        Assert.Contains(Fishes(), f => f.IsEchinus());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheBoostersMixTheFieldHitThePickedTileUnderACrabAndSweepAColumnWithoutSpendingAMove()
    {
        // Costs traced from these 1200 coins: the tornado takes 500 (to 700), the hoop 300 (to
        // 400) and the dolphin 400 (to 0).
        StartGame();
        UserDataHolder.GiveAdRewardFromDailyBonusWindow(1200);
        // The third level, as shipped, has a crab.
        Play(0, 2, seed: 1);
        // The board flattened to one string, so any change of a single cell shows up.
        string before = string.Concat(Board().SelectMany(row => row));

        Click("TornadoButton");
        Settle();
        Assert.NotEqual(before, string.Concat(Board().SelectMany(row => row)));
        Assert.Equal(700, UserDataHolder.GetCoins());

        // The fish under the crab is sanded and cannot be swapped, but the hoop may take it: the crab is hit and stunned.
        Crab crab = Field.FieldParent.GetComponentInChildren<Crab>();
        (int, int) sanded = (crab.Coords.I, crab.Coords.J);
        Click("HoopButton");
        Click("Tile" + sanded.Item1 + "_" + sanded.Item2);
        Settle();
        Assert.Equal(400, UserDataHolder.GetCoins());
        Assert.Equal(2, crab.IsStunned);

        int points = Field.TaskController.Points;
        Click("DolphinButton");
        // A column of 8 cells, so the points check asks for at least 8 × 100 more.
        Click("Tile0_2");
        Settle();
        Assert.Equal(0, UserDataHolder.GetCoins());
        Assert.True(Field.TaskController.Points >= points + 8 * 100);
        // The board is full again and still shows 20 moves, so no booster spent a move.
        Assert.Equal(64, Fishes().Count());
        Assert.Equal("20", Field.TaskController.StepsText.text);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void MeetingEveryGoalWinsTheLevelTurnsTheMovesLeftIntoPointsAndSavesTheResult()
    {
        StartGame();
        // A goal of 4 reds in 10 moves: the four-red swap meets it at once and leaves 9 moves.
        Levels(Level(FourReds, "\"red\": 4", 10));
        Play(0, 1, seed: 7);

        Swap("Tile2_3", "Tile2_4");

        Assert.True(RunUntil(() => Windows.IsWindowActive(WindowType.LevelWin), 20f), "no win window");
        int points = Field.TaskController.Points;
        // The lower bound is 4×500 + 9×1000 = 11000, which is above the Gold term of 3000 that
        // Level writes, hence the 3 stars below.
        Assert.True(points >= 4 * 500 + 9 * 1000, "points " + points);
        Assert.Equal(points, UserDataHolder.GetScoreForLevel(0, 1));
        Assert.Equal(3, UserDataHolder.GetStarsForLevel(0, 1));
        Assert.True(UserDataHolder.IsLevelPassed(0, 1, LevelType.Normal));
        // Winning costs no life; the count is still 5.
        Assert.Equal(5, LivesController.Instance.GetLivesCount());
        // The analytics tell how much of each goal was collected: all 4 reds.
        Assert.Contains(AppController.GetAnalyticsSender().SentEvents, e => e.event_id == "2.6" && e.event_value == points && e.value6 == 4);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void OutOfMovesTheEndMovesWindowGivesUpToOneLossWindowAndReplayTakesALife()
    {
        StartGame();
        // A goal of 60 reds in a single move, so the first swap runs out of moves.
        Levels(Level(FourReds, "\"red\": 60", 1));
        Play(0, 1, seed: 7);

        Swap("Tile2_3", "Tile2_4");
        Assert.True(RunUntil(() => Windows.IsWindowActive(WindowType.EndMoves), 10f), "no end-moves window");
        Click("EndMovesWindow/_closeButton");

        Assert.True(RunUntil(() => Windows.IsWindowActive(WindowType.LooseLevel), 5f), "no loss window");
        Engine.Run(1f);
        Assert.Equal(1, Windows.GetWindowsCount());
        Assert.Contains(AppController.GetAnalyticsSender().SentEvents, e => e.event_id == "2.7");
        Assert.False(UserDataHolder.IsLevelPassed(0, 1, LevelType.Normal));
        // The loss took one life (5 to 4), and the replay below takes another (to 3).
        Assert.Equal(4, LivesController.Instance.GetLivesCount());

        FieldController lost = Field;
        Click("LooseWindow/ReplayButton");
        // The replay builds a new FieldController, distinct from the lost one, with no window left
        // open.
        Assert.True(RunUntil(() => Field != null && Field != lost && Windows.GetWindowsCount() == 0, 10f), "no replay");
        Assert.Equal(3, LivesController.Instance.GetLivesCount());
        Assert.Contains(AppController.GetAnalyticsSender().SentEvents, e => e.event_category == "click start game");
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheExitButtonAndEscapeAskBeforeLeavingTheLevelForTheMapButNotOverAnotherWindow()
    {
        StartGame();
        // A shipped level, since Levels is not called.
        Play(0, 1, seed: 1);

        Click("ExitButton");
        Assert.True(Windows.IsWindowActive(WindowType.LevelExit));
        Click("LevelExitWindow/ContinueButton");
        Assert.Equal(0, Windows.GetWindowsCount());

        Click("SettingsButton");
        Assert.True(Windows.IsWindowActive(WindowType.Settings));
        Input.PressKey(KeyCode.Escape);
        Engine.Run(0.3f);
        // Escape over the settings window leaves exactly one window open and does not add the exit
        // prompt.
        Assert.Equal(1, Windows.GetWindowsCount());
        Click("SettingsWindow/CloseButton");

        Input.PressKey(KeyCode.Escape);
        Engine.Run(0.3f);
        Assert.True(Windows.IsWindowActive(WindowType.LevelExit));
        Click("LevelExitWindow/ExitButton");
        Assert.True(RunUntil(() => Engine.ActiveScene == "map", 5f));
        // Leaving the level through the exit prompt costs a life.
        Assert.Equal(4, LivesController.Instance.GetLivesCount());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ABoardWithoutAMoveIsShuffledASwapWithoutALineSwapsBackForNoMoveAndAHintShowsAfterFiveIdleSeconds()
    {
        StartGame();
        // A board with no move at all, so the level has to shuffle it before play.
        Levels(Level(NoMoves, "\"red\": 30", 20));
        Play(0, 1, seed: 2);
        // Both sides join cells and rows with single spaces, so they are equal only if no cell
        // moved.
        Assert.NotEqual(string.Join(" ", NoMoves), string.Join(" ", Board().Select(row => string.Join(" ", row))));

        (Fish first, Fish second) = FindSwap(false);
        string before = string.Concat(Board().SelectMany(row => row));
        int points = Field.TaskController.Points;
        Swap(Name(first), Name(second));
        Settle();
        // The swap made no line, so every cell is back in place, with no move spent and no points
        // added.
        Assert.Equal(before, string.Concat(Board().SelectMany(row => row)));
        Assert.Equal("20", Field.TaskController.StepsText.text);
        Assert.Equal(points, Field.TaskController.Points);

        // After 4 idle seconds no fish graphic is raised; by 5.5 seconds the hint has raised one.
        Engine.Run(4f);
        Assert.DoesNotContain(Fishes(), f => f.MainGraphicsTransform.localPosition.y > 0f);
        Engine.Run(1.5f);
        Assert.Contains(Fishes(), f => f.MainGraphicsTransform.localPosition.y > 0f);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AnEchinusLeftToExplodeLosesTheLevelAndAReplayWithoutLivesOffersLives()
    {
        StartGame();
        // On a time level the lost level's clock stops: no end-time window and no second loss.
        Levels(Level(FourReds, "\"red\": 30", 0, Grid("Echinus", (1, 1, 1)), time: 20));
        Play(0, 1, seed: 5, version: LevelType.Time);
        Swap("Tile2_3", "Tile2_4");
        Assert.True(RunUntil(() => Windows.IsWindowActive(WindowType.EchinusWindow), 10f), "no echinus window");
        Engine.Frame(Step);
        Click("EchinusWindow/_closeButton");
        Assert.True(RunUntil(() => Windows.IsWindowActive(WindowType.LooseLevel), 10f), "no loss window");
        // 25 seconds is longer than the level's 20, so a clock that kept running would have opened
        // the end-time window and logged a second loss.
        Engine.Run(25f);
        Assert.False(Windows.IsWindowActive(WindowType.EndMoves));
        Assert.Single(AppController.GetAnalyticsSender().SentEvents, e => e.event_id == "2.7");

        Levels(Level(FourReds, "\"red\": 30", 20, Grid("Echinus", (1, 1, 1))));
        // Lives drained to one, so the echinus loss takes the last one (checked as 0 below).
        while (LivesController.Instance.GetLivesCount() > 1)
        {
            LivesController.Instance.DecreaseLives();
        }
        Play(0, 1, seed: 5);

        Swap("Tile2_3", "Tile2_4");
        Assert.True(RunUntil(() => Windows.IsWindowActive(WindowType.EchinusWindow), 10f), "no echinus window");
        Engine.Frame(Step);
        Click("EchinusWindow/_closeButton");

        Assert.True(RunUntil(() => Windows.IsWindowActive(WindowType.LooseLevel), 10f), "no loss window");
        Assert.False(Windows.IsWindowActive(WindowType.EndMoves));
        Assert.Contains(AppController.GetAnalyticsSender().SentEvents, e => e.event_id == "2.7");
        Assert.Equal(0, LivesController.Instance.GetLivesCount());
        FieldController lost = Field;
        Click("LooseWindow/ReplayButton");
        Engine.Run(1f);
        Assert.True(Windows.IsWindowActive(WindowType.BuyLives));
        // With no lives, Replay opens the buy-lives window and keeps the lost field.
        Assert.Same(lost, Field);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AGoalNodeWithACompleteMarkShowsItsCountUntilItsTargetIsReached()
    {
        StartGame();
        // The goal node is built by hand outside any level, with only the children it uses.
        GameObject goal = Scenes.Root("Goal", typeof(TaskPanelNodeComplete));
        TaskPanelNodeComplete node = goal.GetComponent<TaskPanelNodeComplete>();
        Scenes.Set(node, "taskIcon", Scenes.Child<tk2dSprite>(goal, "taskIcon"));
        TextMeshController text = Scenes.Child<TextMeshController>(goal, "taskText");
        Scenes.Set(node, "taskText", text);
        node.CompleteMark = Scenes.Child(goal, "CompleteMark");

        // The node shows 3 with its mark hidden; RefreshText(5) reaches the target, which shows
        // the mark and hides the text.
        node.Init(TaskType.red, 3, 5);
        Assert.False(node.CompleteMark.activeSelf);
        Assert.True(text.gameObject.activeSelf);
        Assert.Equal("3", text.Text);
        node.RefreshText(5);
        Assert.True(node.CompleteMark.activeSelf);
        Assert.False(text.gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AtTheEndFiveMoreMovesOrThirtyMoreSecondsCostThreeHundredCoinsAndTheLevelGoesOn()
    {
        StartGame();
        Levels(Level(FourReds, "\"red\": 60", 1));
        // 600 coins: five more moves cost 300, leaving 300, and thirty seconds cost the other 300,
        // leaving 0.
        UserDataHolder.GiveAdRewardFromDailyBonusWindow(600);
        Play(0, 1, seed: 7);

        Swap("Tile2_3", "Tile2_4");
        Assert.True(RunUntil(() => Windows.IsWindowActive(WindowType.EndMoves), 10f), "no end-moves window");
        Engine.Frame(Step);
        Click("EndMovesWindow/_buyButton");
        Engine.Run(1f);
        Assert.Equal(0, Windows.GetWindowsCount());
        Assert.Equal("5", Field.TaskController.StepsText.text);
        Assert.Equal(300, UserDataHolder.GetCoins());

        // A time level's clock starts with the first move.
        Levels(Level(FourReds, "\"red\": 60", 0, time: 5));
        Play(0, 1, seed: 7, version: LevelType.Time);
        // Six seconds pass on a 5-second level with no end window, since the clock has not started
        // before the first move.
        Engine.Run(6f);
        Assert.False(Windows.IsWindowActive(WindowType.EndMoves));
        Swap("Tile2_3", "Tile2_4");
        Assert.True(RunUntil(() => Windows.IsWindowActive(WindowType.EndMoves), 10f), "no end-time window");
        Engine.Frame(Step);
        Click("EndMovesWindow/_buyButton");
        Engine.Run(1f);
        Assert.Equal(0, Windows.GetWindowsCount());
        // After one second of the bought thirty, the counter shows 29.
        Assert.Equal("29", Field.TaskController.StepsText.text);
        Assert.Equal(0, UserDataHolder.GetCoins());
        Assert.False(Field.TaskController.GetIsLooseState());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AFirstWinOnTheTenthLevelSavesASeaFriendShowsTheStarsAndAsksForARatingBeforeTheMap()
    {
        StartGame();
        Levels(Level(FourReds, "\"red\": 4", 10));
        // Level index 9 is the tenth level.
        Play(0, 9, seed: 7);

        Swap("Tile2_3", "Tile2_4");

        Assert.True(RunUntil(() => Windows.IsWindowActive(WindowType.SaveFriend), 20f), "no sea friend");
        Engine.Frame(Step);
        Click("SaveFriendWindow/Controls/TakeButton");
        Assert.True(Windows.IsWindowActive(WindowType.LevelWin));
        // Stars3 is lit, matching the Gold term that a four-red win clears.
        Assert.True(Taps.Find("LevelWinWindow/_levelTypePanel/NormalButton/Stars3").activeInHierarchy);
        // Not logged in: no sharing.
        Assert.Null(Taps.Find("LevelWinWindow/ShareGroup"));
        Engine.Run(1f); // Next waits for the new seashell to fly in
        Click("LevelWinWindow/NextButton");
        Assert.True(Windows.IsWindowActive(WindowType.Rate));
        Engine.Frame(Step);
        Click("RateWindow/LaterButton");
        Assert.True(RunUntil(() => Engine.ActiveScene == "map", 5f));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ALoggedInPlayerWhoBeatsEveryFriendIsChampionAndSharesTheWinOnTheWall()
    {
        // Saved and restored in finally because environment variables are process-wide, and the
        // tests run one after another.
        string signedIn = Environment.GetEnvironmentVariable("UNITY_SOCIAL_USER");
        try
        {
            StartGame();
            Environment.SetEnvironmentVariable("UNITY_SOCIAL_USER", "alice");
            LoginResponse login = null;
            // Logs in after StartGame with the variable set, and waits on the callback to run.
            AppController.GetInstance().SocialWorker.Login(SocialNetworkType.VK, r => login = r);
            Assert.True(RunUntil(() => login != null), "no login");
            Levels(Level(FourReds, "\"red\": 4", 10));
            Play(0, 1, seed: 7);

            Swap("Tile2_3", "Tile2_4");

            // Alice's friends Boris and Karina scored 1250 and 1650 on the level.
            Assert.True(RunUntil(() => Windows.IsWindowActive(WindowType.Champion), 20f), "no champion");
            Engine.Frame(Step);
            Click("ChampionWindow/_closeButton");
            Assert.True(Windows.IsWindowActive(WindowType.LevelWin));
            Engine.Frame(Step);
            Click("ShareGroup/ShareCheckbox");
            Click("LevelWinWindow/NextButton");
            Assert.True(RunUntil(() => Engine.ActiveScene == "map", 10f), "no map");
            Assert.Contains(AppController.GetAnalyticsSender().SentEvents, e => e.event_id == "7.2");
            Assert.Empty(Engine.Exceptions);
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_SOCIAL_USER", signedIn);
            // The token left by the login is replaced, so the next test does not start logged in.
            com.playGenesis.VkUnityPlugin.VkApi.currentToken = new com.playGenesis.VkUnityPlugin.VKToken();
        }
    }

    #region Helpers

    /// <summary>Starts a level as the level window does, refills drawn from seed, and waits until the goals window is gone.</summary>
    private static void Play(int season, int level, int seed, LevelType version = LevelType.Normal)
    {
        // Season, level and version are set on AppController before StartBattle, as the level
        // window does.
        AppController app = AppController.GetInstance();
        app.currentSeason = season;
        app.currentLevel = level;
        app.currentLevelVersion = version;
        // Seeded right before the start, so the refills of a given seed repeat from run to run.
        UnityEngine.Random.InitState(seed);
        app.StartBattle();
        Assert.True(RunUntil(() => Engine.ActiveScene == "game" && Windows.IsWindowActive(WindowType.GameTasksPanel), 10f), "the level did not start");
        // Waits until the goals panel has closed as well, so taps reach the board.
        Assert.True(RunUntil(() => Windows.GetWindowsCount() == 0, 5f), "the goals stayed");
        Settle();
    }

    /// <summary>Runs frames until the field stands still.</summary>
    private static void Settle()
    {
        // One frame first: RunUntil checks its condition before running any frame, so a swap just
        // tapped may not yet have locked input.
        Engine.Frame(Step);
        Assert.True(RunUntil(() => !Field.GetInputLockedState(), 20f), "the field did not stand still");
    }

    private static void Swap(string first, string second)
    {
        // Two taps, one after the other, as a player makes a swap.
        Click(first);
        Click(second);
    }

    /// <summary>The fish standing on the field.</summary>
    private static IEnumerable<Fish> Fishes()
    {
        // Children whose Type is not a fish type are left out.
        return Field.FieldParent.GetComponentsInChildren<Fish>().Where(f => FieldController.IsFish(f.Type));
    }

    private static bool Has<T>() where T : Component
    {
        return Field.FieldParent.GetComponentInChildren<T>() != null;
    }

    private static Fish Fish(int i, int j)
    {
        // Single throws when no fish, or more than one, stands at that cell.
        return Fishes().Single(f => f.Coords.I == i && f.Coords.J == j);
    }

    private static string Name(Fish fish)
    {
        // Matches the tile names Click looks for, for example Tile2_3.
        return "Tile" + fish.Coords.I + "_" + fish.Coords.J;
    }

    /// <summary>Two neighbouring fish free to be swapped that make a line when swapped (or no line); a fish in oil or under sand or the octopus is in none.</summary>
    private static (Fish, Fish) FindSwap(bool line)
    {
        // Only simple fish that are not on seaweed are candidates.
        Fish[] free = Fishes().Where(f => f.IsSimple() && !f.IsOnSeaweed()).ToArray();
        foreach (Fish first in free)
        {
            // Only the right or lower neighbour (I+J one larger, same row or column) is tried, so
            // each pair is tried once. From (2,3), that is (3,3) or (2,4).
            foreach (Fish second in free.Where(f => f.Coords.I + f.Coords.J == first.Coords.I + first.Coords.J + 1
                && (f.Coords.I == first.Coords.I || f.Coords.J == first.Coords.J)))
            {
                // A fresh board for each pair, since the swap below writes into it.
                string[][] board = Board();
                foreach (Fish held in Fishes().Where(f => f.IsInOil() || f.IsInConch()))
                {
                    // Fish in oil or in a conch become holes, so no line counted through them.
                    board[held.Coords.J][held.Coords.I] = ".";
                }
                board[first.Coords.J][first.Coords.I] = board[second.Coords.J][second.Coords.I];
                // The fifth character of the type name is its letter: FishBlue gives "B".
                board[second.Coords.J][second.Coords.I] = first.Type.ToString().Substring(4, 1);
                // Returns the first pair whose outcome matches the wish: a line when line is true,
                // no line when it is false.
                if (Lines(board).Count > 0 == line)
                {
                    return (first, second);
                }
            }
        }
        // Thrown when no pair on the board has the wished outcome.
        throw new InvalidOperationException("no such swap");
    }

    /// <summary>The board as rows of cells: a fish's colour letter, "." for no fish.</summary>
    private static string[][] Board()
    {
        // Fixed at 8×8, with rows[j][i], row first.
        string[][] rows = Enumerable.Range(0, 8).Select(j => Enumerable.Repeat(".", 8).ToArray()).ToArray();
        foreach (Fish fish in Fishes())
        {
            rows[fish.Coords.J][fish.Coords.I] = fish.Type.ToString().Substring(4, 1);
        }
        return rows;
    }

    /// <summary>The first cells of every line of three or more fish of a colour.</summary>
    private static List<(int, int)> Lines(string[][] board)
    {
        List<(int, int)> cells = new List<(int, int)>();
        for (int j = 0; j < 8; j++)
        {
            for (int i = 0; i < 8; i++)
            {
                string c = board[j][i];
                // Only starts with i < 6 are checked, so i+2 stays within the board; the vertical
                // check does the same for j.
                if (c != "." && i < 6 && board[j][i + 1] == c && board[j][i + 2] == c)
                {
                    // A line of four adds two starts: R R R R in row 4 adds (0,4) and (1,4), so
                    // Count is not the number of lines.
                    cells.Add((i, j));
                }
                if (c != "." && j < 6 && board[j + 1][i] == c && board[j + 2][i] == c)
                {
                    cells.Add((i, j));
                }
            }
        }
        return cells;
    }

    /// <summary>The counts the task panel shows for the level's goals, in their order.</summary>
    private static string[] Goals()
    {
        // GetComponentInChildren(true) also finds a hidden text, so a goal already met still
        // returns its count.
        return Field.TaskController.GetComponentsInChildren<TaskPanelNode>()
            .Select(n => n.GetComponentInChildren<TextMeshController>(true).Text).ToArray();
    }

    /// <summary>The set of levels the server sends: the level given as each level of the first season, in every version.</summary>
    private static void Levels(string level)
    {
        // 40 copies, so any level index from 0 to 39 in season 0 gets this board, in all three
        // versions.
        string levels = "[" + string.Join(", ", Enumerable.Repeat(level, 40)) + "]";
        AppController.GetInstance().LoadLevelsRemote("{\"Seasons\": [{\"Normal\": " + levels + ", \"Jar\": " + levels + ", \"Time\": " + levels + "}]}");
    }

    /// <summary>
    /// The numbers written into MainField for each board token.
    /// </summary>
    private static readonly Dictionary<string, int> Items = new Dictionary<string, int>
    {
        { ".", 0 }, { "R", 1 }, { "G", 2 }, { "B", 3 }, { "Y", 4 }, { "P", 5 }, { "Bo", 10 }, { "Tu", 18 }, { "Ne", 25 }
    };

    /// <summary>A level on the board given, five colours, with the goals given (JSON members) in moves (or seconds), and more members (marks on the cells).</summary>
    private static string Level(string[] board, string goals, int moves, string more = "", int time = 0)
    {
        // Each token becomes its Items number: "P R G B Y P R ." gives "5 1 2 3 4 5 1 0". A token
        // not in Items throws.
        IEnumerable<string> rows = board.Select(row => "\"" + string.Join(" ", row.Split(' ').Select(cell => Items[cell])) + "\"");
        // The comma before Task is added only when more is non-empty.
        return "{\"Columns\": 8, \"Rows\": 8, \"Chances\": [1, 1, 1, 1, 1, 0, 0], \"MainField\": [" + string.Join(", ", rows) + "], "
            + more + (more == "" ? "" : ", ") + "\"Task\": {" + goals + "}, \"Terms\": {\"Moves\": " + moves + ", \"Time\": " + time + ", \"Bronze\": 1000, \"Silver\": 2000, \"Gold\": 3000}}";
    }

    /// <summary>A grid of marks (crabs, eels, echinus steps ...): the value at each cell given, 0 elsewhere.</summary>
    private static string Grid(string name, params (int I, int J, int Value)[] cells)
    {
        // FirstOrDefault gives 0 for unlisted cells and the first value when a cell is listed
        // twice. Grid("Crab", (6, 6, 2)) makes row 6 "0 0 0 0 0 0 2 0".
        IEnumerable<string> rows = Enumerable.Range(0, 8).Select(j => "\"" + string.Join(" ", Enumerable.Range(0, 8)
            .Select(i => cells.Where(c => c.I == i && c.J == j).Select(c => c.Value).FirstOrDefault())) + "\"");
        return "\"" + name + "\": [" + string.Join(", ", rows) + "]";
    }

    #endregion
}
