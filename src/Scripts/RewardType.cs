/// <summary>
/// What a reward gives (daily bonus, purchases, scratch lottery, ads). Scratch data names it in text.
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
