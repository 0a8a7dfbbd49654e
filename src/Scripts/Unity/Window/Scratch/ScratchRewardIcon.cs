/*
 * Shows one reward as an icon sprite plus an "x" amount label. SetReward fills both from a
 * ScratchRewardInfo.
 */
using UnityEngine;

public class ScratchRewardIcon : MonoBehaviour {

    private const string COINS_REWARD_KEY = "icon_money";
    private const string HOOP_REWARD_KEY = "icon_net";
    private const string DOLPHIN_REWARD_KEY = "icon_dolphin";
    private const string TORNADO_REWARD_KEY = "icon_tornado";

    public tk2dSprite icon;
	public TextMeshControllerTk2d amount;

    /// <summary>
    /// Reward types without a case leave the current sprite unchanged.
    /// </summary>
    public void SetRewardIcon(RewardType rewardType) {
        switch (rewardType) {
        case RewardType.Coins:
            icon.SetSprite(COINS_REWARD_KEY);
            break;
        case RewardType.Hoop:
            icon.SetSprite(HOOP_REWARD_KEY);
            break;
        case RewardType.Dolphin:
            icon.SetSprite(DOLPHIN_REWARD_KEY);
            break;
        case RewardType.Tornado:
            icon.SetSprite(TORNADO_REWARD_KEY);
            break;
        }
    }

    /// <summary>
    /// Example: amount 3 renders as "x3".
    /// </summary>
    public void SetRewardAmount(int amount) {
        this.amount.SetText(string.Format("x{0}", amount));
        this.amount.Commit();
    }

    public void SetReward(ScratchRewardInfo rewardInfo) {
        this.SetRewardIcon(rewardInfo.rewardType);
        this.SetRewardAmount(rewardInfo.amount);
    }
}
