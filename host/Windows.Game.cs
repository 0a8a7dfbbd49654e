// The window prefabs of a level (goals at the start, out of moves, echinus, exit, and the windows after a win or a loss), as the preloader's inspector lists them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Windows
{
    /// <summary>
    /// The windows of a level. Their buttons are the blank ones of their fields (_closeButton, _buyButton, _freeButton,
    /// ReplayButton, BackButton, ExitButton, ContinueButton ...) unless named here. A special season shows the same
    /// classes under its own types (the bomb window is the echinus window with a bomb).
    /// </summary>
    [Windows]
    private static void Game(List<WindowsController.WindowPrefab> windows)
    {
        GoalsWindow(Add(windows, WindowType.GameTasksPanel, typeof(GameTasksPanel)));
        GoalsWindow(Add(windows, WindowType.GameTasksPanelSpecial, typeof(GameTasksPanel), "GameTasksPanelSpecial"));
        Add(windows, WindowType.EndMoves, typeof(EndMovesWindow));
        Add(windows, WindowType.EndMovesWindowSpecial, typeof(EndMovesWindow), "EndMovesWindowSpecial");
        Add(windows, WindowType.EchinusWindow, typeof(EchinusWindow));
        Add(windows, WindowType.BombWindow, typeof(EchinusWindow), "BombWindow");
        Add(windows, WindowType.LevelExit, typeof(LevelExitWindow));

        GameObject champion = Add(windows, WindowType.Champion, typeof(ChampionWindow));
        Scenes.Set(champion.GetComponent<ChampionWindow>(), "_playerText", Scenes.Child<TextMeshController>(champion, "PlayerText"));
        Scenes.Set(champion.GetComponent<ChampionWindow>(), "_friendsText", Scenes.Child<TextMeshController>(champion, "FriendsText"));

        GameObject win = Add(windows, WindowType.LevelWin, typeof(LevelWinWindow));
        // A new seashell flies in to its place; Next, Play and Close wait until it is there.
        LevelWindow(win, true);
        LevelWinWindow winWindow = win.GetComponent<LevelWinWindow>();
        // Next: a yellow button with a dark outline while versions are left to win, else a green one.
        winWindow.NextButton = Scenes.Button(win, "NextButton");
        Scenes.Child(winWindow.NextButton.gameObject, "Sprite", typeof(tk2dSprite));
        Scenes.Child(winWindow.NextButton.gameObject, "Text", typeof(TextMeshController));
        Scenes.Set(winWindow, "_outlineColors", new[] { new Color(0.55f, 0.3f, 0f), new Color(0f, 0.4f, 0.1f) });
        // The share checkbox sits in a group of its own, hidden offline or when not logged in.
        GameObject share = Scenes.Child(win, "ShareGroup");
        Scenes.Set(winWindow, "_shareCheckbox", Scenes.Button(share, "ShareCheckbox", typeof(tk2dUIToggleButton)).GetComponent<tk2dUIToggleButton>());
        Scenes.Set(winWindow, "_indication", Scenes.Child<BaseAsyncIndication>(share, "ShareIndication"));

        GameObject winSpecial = Add(windows, WindowType.WinWindowSpecial, typeof(WinWindowSpecial));
        Scenes.Set(winSpecial.GetComponent<WinWindowSpecial>(), "_stars", new[] { 1, 2, 3 }.Select(i => Scenes.Child<tk2dSprite>(winSpecial, "Star" + i)).ToArray());
        Scenes.Set(winSpecial.GetComponent<WinWindowSpecial>(), "_scoreText", Scenes.Child<TextMeshController>(winSpecial, "ScoreText"));
        Add(windows, WindowType.SeasonCompleteWindowSpecial, typeof(WindowWithClose), "SeasonCompleteWindowSpecial");

        Add(windows, WindowType.LooseLevel, typeof(LooseWindow));
        Add(windows, WindowType.LooseWindowSpecial, typeof(LooseWindow), "LooseWindowSpecial");
    }

    /// <summary>The goals at a level's start: up to 4 goal nodes, centred by how many the level has.</summary>
    private static void GoalsWindow(GameObject window)
    {
        GameObject tasks = Scenes.Child(window, "_taskPanel", typeof(TaskPanelSpecial));
        GameObject nodes = Scenes.Child(tasks, "Nodes");
        Scenes.Set(tasks.GetComponent<TaskPanelSpecial>(), "_nodesParent", nodes.transform);
        Scenes.Set(tasks.GetComponent<TaskPanelSpecial>(), "_nodeOffset", new Vector3(120f, 0f, 0f));
        Scenes.Set(tasks.GetComponent<TaskPanelSpecial>(), "_nodes", new[] { 1, 2, 3, 4 }
            .Select(i => Scenes.Child<TaskPanelNode>(nodes, "Task" + i)).ToArray());
        Scenes.Set(window.GetComponent<GameTasksPanel>(), "_taskPanel", tasks.GetComponent<TaskPanelSpecial>());
    }
}
