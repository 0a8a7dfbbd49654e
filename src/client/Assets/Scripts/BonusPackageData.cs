/*
 * Holds a bonus package's type, coin price and bonus counts; the constructor stores the given
 * dictionary itself.
 */
using System.Collections.Generic;

public class BonusPackageData
{
    public BonusPackageType Type;
    public int CoinsPrice;
    public Dictionary<BonusTypes, int> Rewards;

    public BonusPackageData(BonusPackageType type, int coinsPrice, Dictionary<BonusTypes, int> rewards)
    {
        Type = type;
        CoinsPrice = coinsPrice;
        Rewards = rewards;
    }
}
