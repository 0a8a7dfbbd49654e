/// <summary>
/// Two kinds of ad reward: the default coins reward (0) or a custom one.
/// </summary>
public enum AdShowType
{
    DefaultCoinsReward = 0,
    CustomReward,
}
