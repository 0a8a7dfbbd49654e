/*
 * A serializable reward made of a type and a quantity. GetCoinReward wraps a coin amount as a
 * one-item list, the form RewardPanel.RefreshPanel takes.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class RewardNodeItem
{
    public int Quantity;

    public RewardType Type;

    public static List<RewardNodeItem> GetCoinReward(int coin)
    {
        List<RewardNodeItem> rewards = new List<RewardNodeItem>();
        rewards.Add(new RewardNodeItem() { Type = RewardType.Coins, Quantity = coin });
        return rewards;
    }
}
