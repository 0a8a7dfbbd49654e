/// <summary>
/// Kinds of reward: coins, bonuses, extra steps or time, and scratch tickets.
/// </summary>
public enum RewardType
{
    Coins,
    Dolphin,
    Hoop,
    Tornado,
    Steps,
    ScratchTicket,
    Time
}
