/*
 * Writes the reward's label as its count followed by the localized name for its type. Steps
 * rewards show only the name.
 */
using UnityEngine;
using System.Collections.Generic;

public class DailyRewardNode : BaseRewardNode
{
    public override void RefreshNode(RewardNodeItem item)
    {
        base.RefreshNode(item);
        var names = new Dictionary<RewardType, LangElement>();

        names.Add(RewardType.Coins, LangElement.Coins);
        names.Add(RewardType.Dolphin, LangElement.DolphinBonusName);
        names.Add(RewardType.Hoop, LangElement.HoopGift);
        names.Add(RewardType.Tornado, LangElement.TornadoBonusName);
        names.Add(RewardType.Steps, LangElement.EveryDayGiftWindowMoves);
        names.Add(RewardType.ScratchTicket, LangElement.ScratchDailyTicket);

        RewardType type = item.Type;
        int count = item.Quantity;

        // Coins 50 gives "50 " plus the localized coins text. A type outside the six keys makes
        // the lookup throw.
        _quantityMesh.Text = (type != RewardType.Steps ? count.ToString() + " " : string.Empty) +  LangManager.GetText(names[type]);
        _quantityMesh.Commit();
    }
}
