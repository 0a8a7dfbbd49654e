// The lives and coins panels as the host builds them on the menu and the map (and for the level's scene): LivesPanelController, CoinsPanelController and PanelsController.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The menu's panels: the lives count with its timer, and the coin balance whose button opens the bank.</summary>
    [Scene("menu", Order = 1)]
    private static void BuildMenuPanels()
    {
        Panels(null);
    }

    /// <summary>
    /// The map's panels: the windows that carry a PanelsSwitcher (bank, buy lives, buy boosters) bring the panels they
    /// name in front of their shadow through PanelsController.
    /// </summary>
    [Scene("map", Order = 1)]
    private static void BuildMapPanels()
    {
        Panels(null);
    }

    /// <summary>
    /// The panels under a root "Panels" with PanelsController: "LivesPanel" (its count, its timer, the pearl icon, the plus
    /// icon, and the button "LivesButton" that PanelsController hooks in the level's scene to open the buy-lives window)
    /// and "CoinsPanel" (its balance and the button "CoinsButton" that opens the bank). taskController is the level's
    /// TaskController (the lives panel learns of a lost level from it); on the menu and the map it is null: the link is
    /// left empty.
    /// </summary>
    public static PanelsController Panels(TaskController taskController)
    {
        GameObject root = Root("Panels");
        GameObject lives = Child(root, "LivesPanel", typeof(LivesPanelController));
        LivesPanelController livesPanel = lives.GetComponent<LivesPanelController>();
        Set(livesPanel, "TaskController", taskController ?? EmptyLink<TaskController>());
        Set(livesPanel, "LivesCount", Child<TextMeshController>(lives, "LivesCount"));
        Set(livesPanel, "Timer", Child<TextMeshController>(lives, "Timer"));
        Set(livesPanel, "PearlIcon", Child<tk2dSprite>(lives, "PearlIcon"));
        Set(livesPanel, "PlusIcon", Child(lives, "PlusIcon"));

        GameObject coins = Child(root, "CoinsPanel", typeof(CoinsPanelController));
        CoinsPanelController coinsPanel = coins.GetComponent<CoinsPanelController>();
        coinsPanel.CoinsText = Child<TextMeshController>(coins, "CoinsText");
        coinsPanel.CoinsButton = Button(coins, "CoinsButton");

        PanelsController controller = root.AddComponent<PanelsController>();
        Set(controller, "_livesPanel", livesPanel);
        Set(controller, "_coinsPanel", coinsPanel);
        Set(controller, "_livesButton", Button(lives, "LivesButton"));
        return controller;
    }

    /// <summary>
    /// A link the scene leaves empty: a destroyed component of type T, which the game's code sees as null (as Unity shows
    /// an unset reference), and which the engine does not fill with a blank object.
    /// </summary>
    private static T EmptyLink<T>() where T : Component
    {
        GameObject asset = Engine.CreatePrefab("None (" + typeof(T).Name + ")", typeof(T));
        T component = asset.GetComponent<T>();
        Object.DestroyImmediate(asset);
        return component;
    }
}
