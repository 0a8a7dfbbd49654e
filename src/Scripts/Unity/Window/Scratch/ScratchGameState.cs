/*
 * Runs one round of the scratch game inside ScratchWindow. Init deals nine shuffled tiles, three
 * of each picture, and hides the start and close buttons. Each tile tap is recorded until three
 * are scratched; at that point the reward index is chosen and stored on the window, and every tile
 * is locked. When the three reveal animations have finished, the window moves to its reward state,
 * and the reward is granted and reported to analytics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ScratchGameState : BaseScratchWindowState {

    /// <summary>
    /// Also serves as the write position into currentScratchedTiles.
    /// </summary>
    private int numberOfScratchedTiles;
    private int numberOfAnimationFinished;
    private ScratchTileType[] currentScratchedTiles;

    public ScratchGameState(ScratchWindow scratchWindow) : base(scratchWindow) {
        // Holds the three tiles picked this round, in tap order.
        this.currentScratchedTiles = new ScratchTileType[3];
    }

    public override void Init() {
        _scratchWindow.startGameButton.gameObject.SetActive(false);
        _scratchWindow.rewardView.TurnOffRewardFrame();

        var shuffledTypes = GetShuffledTypes();
        // Needs at least nine tiles on the window; any tiles past the ninth are not reset here.
        for (int i = 0; i < shuffledTypes.Length; ++i) {
            _scratchWindow.scratchTiles[i].ResetTile(shuffledTypes[i]);
        }

        _scratchWindow.ChangeHintText(LangManager.GetText(LangElement.ScratchChooseHint));
        _scratchWindow.HideCloseButton();
        _scratchWindow.rewardView.ResetAutoScroll();

        // Counters reset here, so each round counts picks and finished animations from zero.
        numberOfScratchedTiles = 0;
        numberOfAnimationFinished = 0;
    }

    private ScratchTileType[] GetShuffledTypes() {
        var availableTypes = new List<ScratchTileType>(9);

        // 9 tiles are being created - 3 for every type.
        for (int i = 0; i < 9; ++i) {
            // Integer division gives three tiles per type: indexes 0-2 are Palm, 3-5 Ship and 6-8
            // Lighthouse. The default branch is never reached.
            var currentType = i / 3;
            switch (currentType) {
            case 0:
                availableTypes.Add(ScratchTileType.Palm);
                break;
            case 1:
                availableTypes.Add(ScratchTileType.Ship);
                break;
            case 2:
                availableTypes.Add(ScratchTileType.Lighthouse);
                break;
            default:
                availableTypes.Add(ScratchTileType.Palm);
                break;
            }
        }

        var shuffledTypes = new List<ScratchTileType>(9);
        for (int i = 0; i < 9; ++i) {
            // Range with int arguments excludes the upper bound. Each draw takes one of the
            // remaining entries and removes it, so every one of the nine tiles is used exactly
            // once.
            var index = UnityEngine.Random.Range(0, availableTypes.Count);
            shuffledTypes.Add(availableTypes[index]);
            availableTypes.RemoveAt(index);
        }

        return shuffledTypes.ToArray();
    }

    public override void TileScratched(ScratchTileType tileType) {
        _scratchWindow.soundManager.PlayOpenTileSound();
        currentScratchedTiles[numberOfScratchedTiles] = tileType;

        numberOfScratchedTiles++;
        // The reward is chosen as soon as the third pick is known, before the animations end, and
        // ScratchAnimationCompleted reads it back later.
        if (numberOfScratchedTiles == 3) {
            var rewardInfoIndex = _scratchWindow.rewardView.GetRewardIndex(currentScratchedTiles);
            _scratchWindow.setCurrentRewardIndex(rewardInfoIndex);

            // if 3 tiles are scratched - turn off all colliders
            foreach (var tile in _scratchWindow.scratchTiles) {
                tile.SwitchCollider(false);
            }
        }
    }

    public override void ScratchAnimationCompleted(ScratchTile tile) {
        numberOfAnimationFinished++;
        // all 3 animations are finished
        if (numberOfAnimationFinished >= 3) {
            _scratchWindow.SetRewardState();

            var rewardInfoIndex = _scratchWindow.GetCurrentRewardIndex();
            var reward = _scratchWindow.rewardView.GetRewardInfo(rewardInfoIndex);

            UserDataHolder.ConsumeScratchReward(reward);
            ScratchAnalytics.SendGetRewardEvent(rewardInfoIndex, reward);
        }
    }
}
