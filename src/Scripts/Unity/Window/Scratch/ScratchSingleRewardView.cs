/*
 * One row of the scratch reward table: tile icons showing the pattern and up to two reward icons
 * joined by an add sign. SetCombinationData keeps the data for later lookups by the reward view
 * and draws the tiles and rewards from it.
 */
using UnityEngine;

public class ScratchSingleRewardView : MonoBehaviour {

    private const string LIGHTHOUSE_TILE = "icon_lighthouse";
    private const string PALM_TILE = "icon_palm";
    private const string SHIP_TILE = "icon_ship";
    private const string ANY_TILE = "question mark_icon";

    public tk2dSprite[] ScratchTiles;
    public ScratchRewardIcon[] rewardIcons;
    /// <summary>
    /// Read by ScratchRewardView to match scratched tiles and to fetch the rewards for this row.
    /// </summary>
    public ScratchCombinationData combinationData;
    public GameObject addSign;

    public void SetCombinationData(ScratchCombinationData data) {
        combinationData = data;
        this.SetTilesIcons(data.tiles);
        this.SetRewardIcons(data.reward);
    }

    /// <summary>
    /// Needs at least two reward icons and no more rewards than icons. With one reward, the add
    /// sign and second icon are hidden and only icon 0 is filled. With no rewards both stay hidden,
    /// and icon 0 keeps whatever it showed before.
    /// </summary>
    public void SetRewardIcons(ScratchRewardInfo[] rewards) {
        // for rewards with only one reward we should hide add sign and another reward icon
        if (rewards.Length < 2) {
            addSign.SetActive(false);

            // hide second icon
            rewardIcons[1].gameObject.SetActive(false);
        }
        else {
            addSign.SetActive(true);

            // turn on second reward icon
            rewardIcons[1].gameObject.SetActive(true);
        }

        for (int i = 0; i < rewards.Length; ++i) {
            // fill rewards
            rewardIcons[i].SetReward(rewards[i]);
        }
    }

    /// <summary>
    /// Tile i of the pattern sets sprite i, so ScratchTiles must be at least as long as the
    /// pattern. Any shows the question mark icon.
    /// </summary>
    public void SetTilesIcons(ScratchTileType[] tileTypes) {
        var length = tileTypes.Length;
        for (int i = 0; i < length; ++i) {
            switch (tileTypes[i]) {
            case ScratchTileType.Any:
                ScratchTiles[i].SetSprite(ANY_TILE);
                break;
            case ScratchTileType.Lighthouse:
                ScratchTiles[i].SetSprite(LIGHTHOUSE_TILE);
                break;
            case ScratchTileType.Palm:
                ScratchTiles[i].SetSprite(PALM_TILE);
                break;
            case ScratchTileType.Ship:
                ScratchTiles[i].SetSprite(SHIP_TILE);
                break;
            }
        }
    }
}
