// The window prefabs of the scratch lottery and of the seashell message, as the preloader's inspector lists them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Windows
{
    /// <summary>
    /// The scratch lottery: 9 sand tiles "Tile1".."Tile9" (a tap scratches one: its sand animation plays for a second),
    /// the start button "StartGameButton" with its price text, the hint, and the reward table: a scrollable list with a
    /// row for each combination of scratch_info (made from the row prefab) and the blinking frame of the row won.
    /// </summary>
    [Windows]
    private static void Widgets(List<WindowsController.WindowPrefab> windows)
    {
        GameObject scratch = Add(windows, WindowType.Scratch, typeof(ScratchWindow));
        ScratchWindow window = scratch.GetComponent<ScratchWindow>();
        Scenes.Set(window, "_closeButton", Scenes.Button(scratch, "_closeButton", typeof(BoxCollider)));
        window.soundManager = Scenes.Child<ScratchSoundManager>(scratch, "SoundManager");
        window.soundManager.buyTicketClip = new AudioClip { name = "scratch_buy_ticket" };
        window.soundManager.openTileClip = new AudioClip { name = "scratch_open_tile" };
        window.soundManager.rewardClip = new AudioClip { name = "scratch_reward" };

        GameObject tiles = Scenes.Child(scratch, "Tiles");
        window.scratchTiles = Enumerable.Range(0, 9).Select(i =>
        {
            tk2dUIItem item = Scenes.Button(tiles, "Tile" + (i + 1), typeof(BoxCollider), typeof(ScratchTile));
            item.transform.localPosition = new Vector3((i % 3 - 1) * 110f, (1 - i / 3) * 110f, 0f);
            ScratchTile tile = item.GetComponent<ScratchTile>();
            tile.tileSprite = Scenes.Child<tk2dSprite>(item.gameObject, "Sprite");
            tile.animator = Scenes.Child(item.gameObject, "SandAnimation", typeof(tk2dSpriteAnimator), typeof(MeshRenderer)).GetComponent<tk2dSpriteAnimator>();
            return tile;
        }).ToArray();

        window.startGameButton = Scenes.Button(scratch, "StartGameButton", typeof(BoxCollider));
        window.startButtonText = Scenes.Child<TextMeshController>(window.startGameButton.gameObject, "Text");
        window.hint = Scenes.Child<TextMeshController>(scratch, "Hint");

        // The reward table scrolls itself: the view and its scrollable area are one object.
        GameObject rewards = Scenes.Child(scratch, "RewardView", typeof(tk2dUIScrollableArea), typeof(BoxCollider), typeof(ScratchRewardView));
        rewards.GetComponent<tk2dUIScrollableArea>().VisibleAreaLength = 300f;
        window.rewardView = rewards.GetComponent<ScratchRewardView>();
        window.rewardView.scrollableArea = rewards.GetComponent<tk2dUIScrollableArea>();
        window.rewardView.rewardViewParent = Scenes.Child(rewards, "Content").transform;
        window.rewardView.rewardFrame = Scenes.Child(rewards, "RewardFrame", typeof(Animator));
        window.rewardView.singleRewardPrefab = ScratchRewardRow();

        // The message after a level that gave a new seashell; its close button calls back who showed it.
        GameObject seashell = Add(windows, WindowType.Seashell, typeof(SeashellWindow));
        seashell.GetComponent<SeashellWindow>().CloseButton = Scenes.Button(seashell, "CloseButton");
        Scenes.Child<GUILocalizedText>(seashell, "Header").Element = LangElement.SeashellWindowHeader;
        Scenes.Child<GUILocalizedText>(seashell, "Message").Element = LangElement.SeashellWindowMessage;
    }

    /// <summary>A row of the scratch reward table: the three tiles of the combination, then one or two rewards with a plus between.</summary>
    private static GameObject ScratchRewardRow()
    {
        GameObject row = Scenes.Prefab("ScratchSingleRewardView", typeof(ScratchSingleRewardView));
        ScratchSingleRewardView view = row.GetComponent<ScratchSingleRewardView>();
        view.ScratchTiles = Enumerable.Range(1, 3).Select(i => Scenes.Child<tk2dSprite>(row, "TileIcon" + i)).ToArray();
        view.rewardIcons = Enumerable.Range(1, 2).Select(i =>
        {
            ScratchRewardIcon icon = Scenes.Child<ScratchRewardIcon>(row, "Reward" + i);
            icon.icon = Scenes.Child<tk2dSprite>(icon.gameObject, "Icon");
            icon.amount = Scenes.Child<TextMeshControllerTk2d>(icon.gameObject, "Amount");
            return icon;
        }).ToArray();
        view.addSign = Scenes.Child(row, "AddSign");
        return row;
    }
}
