/// <summary>
/// Two values that tell a quest window's source apart: Default and Paywall.
/// </summary>
public enum QuestWindowSource
{
    Default,
    Paywall
}
