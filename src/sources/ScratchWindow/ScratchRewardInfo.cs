/*
 * Holds one scratch reward as a type and an amount. It is filled from a JSON object and printed as
 * type:amount, such as Coins:10.
 */
using UnityEngine;
using System;

public struct ScratchRewardInfo
{
    private const string REWARD_TYPE_KEY = "type";
    private const string REWARD_AMOUNT_KEY = "amount";

    public RewardType rewardType;
    public int amount;

    public void ReadFromJson(JsonObject.JSON json)
    {
        string rewardTypeString = json.ToString(REWARD_TYPE_KEY);
        // Parsing ignores case. A string that matches no RewardType name makes Enum.Parse throw.
        rewardType = (RewardType)Enum.Parse(typeof(RewardType), rewardTypeString, true);

        amount = json.ToInt(REWARD_AMOUNT_KEY);
    }

    public override string ToString()
    {
        return string.Format("{0}:{1}", rewardType.ToString(), amount);
    }
}
