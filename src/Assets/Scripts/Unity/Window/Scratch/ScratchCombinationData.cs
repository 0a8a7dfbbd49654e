/*
 * Holds one entry of the scratch reward table: the tile types that make up a combination and the
 * rewards it pays. ReadFromJson fills both arrays from a JSON object, and ToString flattens them
 * into one text line.
 */
using System;
using System.Linq;
using System.Text;

public class ScratchCombinationData {

    public ScratchTileType[] tiles;
    public ScratchRewardInfo[] reward;

    public const string TILES_KEY = "Tiles";
    public const string REWARD_KEY = "Reward";

    public ScratchCombinationData() {
    
    }

    public void ReadFromJson(JsonObject.JSON json) {
        var tileStrings = json.ToArray<string>(TILES_KEY);
        // Tile names are matched to ScratchTileType ignoring case, so "palm" and "Palm" both
        // parse. An unknown name makes Enum.Parse throw.
        tiles = Array.ConvertAll(tileStrings, x => (ScratchTileType)Enum.Parse(typeof(ScratchTileType), x, true));

        // parsing rewards array
        var rewardInfos = json.ToArray<JsonObject.JSON>(REWARD_KEY);
        reward = new ScratchRewardInfo[rewardInfos.Length];
        for (int i = 0; i < rewardInfos.Length; i++) {
            reward[i].ReadFromJson(rewardInfos[i]);
        }
    }

    /// <summary>
    /// Output looks like "Tiles: Palm; Palm; Ship; ", then a newline and "Rewards: ", with each
    /// reward followed by "; ".
    /// </summary>
    public override string ToString() {
        var sb = new StringBuilder();
        sb.Append("Tiles: ");
        foreach (var item in tiles) {
            sb.Append(string.Format("{0}; ", item.ToString()));
        }

        sb.Append("\nRewards: ");
        foreach (var item in reward) {
            sb.Append(string.Format("{0}; ", item.ToString()));
        }
        return sb.ToString();
    }
}
