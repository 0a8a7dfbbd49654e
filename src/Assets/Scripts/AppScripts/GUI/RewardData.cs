/*
 * Collects rewards as a count per RewardType, built from one type or from coins, boosters and
 * steps. It hands them out as a dictionary or as node items for display.
 */
using System.Collections.Generic;

public class RewardData
{
    private readonly Dictionary<RewardType, int> _rewards = new Dictionary<RewardType, int>();

    public RewardData(RewardType type, int quantity)
    {
        Add(type, quantity);
    }

    public RewardData(int coins, Dictionary<BonusTypes, int> boosters, int steps)
    {
        Add(RewardType.Coins, coins);
        foreach (var booster in boosters)
        {
            switch (booster.Key)
            {
                case BonusTypes.Dolphin:
                    Add(RewardType.Dolphin, booster.Value);
                    break;
                case BonusTypes.Hoop:
                    Add(RewardType.Hoop, booster.Value);
                    break;
                case BonusTypes.Tornado:
                    Add(RewardType.Tornado, booster.Value);
                    break;
            }
        }

        Add(RewardType.Steps, steps);
    }

    public Dictionary<RewardType, int> GetRewards()
    {
        // Returns the internal dictionary itself, so changes made by a caller show in this object.
        return _rewards;
    }

    public List<RewardNodeItem> ToNodeItems()
    {
        var items = new List<RewardNodeItem>();
        foreach (var reward in _rewards)
        {
            items.Add(new RewardNodeItem { Type = reward.Key, Quantity = reward.Value });
        }

        return items;
    }

    private void Add(RewardType type, int quantity)
    {
        // Zero and negative counts are dropped, and repeated types add up: 3 coins then 2 gives 5,
        // and coins 0 leaves no Coins entry.
        if (quantity > 0)
        {
            int current;
            _rewards.TryGetValue(type, out current);
            _rewards[type] = current + quantity;
        }
    }
}
