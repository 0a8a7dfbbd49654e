/// <summary>
/// Builds and sends two scratch lottery analytics events: one when tickets are bought and one when
/// a reward is collected. Each fills a fresh AnalyticsEvent and passes it to the sender from
/// AppController. Before sending, the reward event reduces the reward array to a label, a coin
/// total and a bonus amount through GetParametersFromReward.
/// </summary>
public static class ScratchAnalytics
{
    public static void SendBuyTicketEvent(int numberOfTickets)
    {
        var evt = new AnalyticsEvent();
        evt.event_id = "10.78";
        evt.event_name = "scratch lottery";
        evt.event_category = "purchase";
        evt.event_label = "get scratch ticket";
        evt.event_value = numberOfTickets;
        // The coin figure grows linearly with the ticket count, so 3 tickets give 1500.
        evt.coin_operations = 500 * numberOfTickets;
        evt.screen = "scratch lottery";
        AppController.GetAnalyticsSender().SendEvent(evt);
    }

    public static void SendGetRewardEvent(int rewardIndex, ScratchRewardInfo[] rewardInfo)
    {
        var evt = new AnalyticsEvent();

        string eventLabel = string.Empty;
        int coinsCount = 0;
        int bonusesCount = 0;

        GetParametersFromReward(rewardInfo, ref eventLabel, ref coinsCount, ref bonusesCount);

        evt.event_id = "10.79";
        evt.event_name = "scratch lottery";
        evt.event_category = "app reward";
        evt.event_label = eventLabel;
        // The reward position is reported one-based, so index 0 is sent as 1.
        evt.event_value = rewardIndex + 1;
        evt.event_count = 1;
        evt.coin_operations = coinsCount;
        evt.item_operations = bonusesCount;
        evt.screen = "scratch lottery";
        AppController.GetAnalyticsSender().SendEvent(evt);
    }

    /// <summary>
    /// Coins from every entry are added up, while each non-coin entry overwrites the label and the
    /// bonus amount, so the last one wins. For example, Coins 100, Coins 50, Hoop 2 yields 150
    /// coins, "get net" and 2. An empty array leaves the label empty until the fallback below.
    /// </summary>
    private static void GetParametersFromReward(ScratchRewardInfo[] rewardInfo, ref string eventLabel, ref int coinsAmount, ref int bonusAmount)
    {
        foreach (ScratchRewardInfo singleReward in rewardInfo)
        {
            if (singleReward.rewardType == RewardType.Coins)
            {
                coinsAmount += singleReward.amount;
            }
            else
            {
                switch (singleReward.rewardType)
                {
                    case RewardType.Dolphin:
                        eventLabel = "get dolphin";
                        break;
                    case RewardType.Hoop:
                        eventLabel = "get net";
                        break;
                    case RewardType.Tornado:
                        eventLabel = "get tornado";
                        break;
                    default:
                        eventLabel = "unknown bonus";
                        break;
                }

                bonusAmount = singleReward.amount;
            }
        }

        // The label is still empty only when no non-coin reward was seen, so an all-coin reward
        // gets the coins label.
        if (string.IsNullOrEmpty(eventLabel))
        {
            eventLabel = "get coins";
        }
    }
}
