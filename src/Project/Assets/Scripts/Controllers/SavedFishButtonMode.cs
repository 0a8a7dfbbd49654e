/// <summary>How a season's button on the sea-friends screen shows: hidden (no such season), opened, or locked.</summary>
public enum SavedFishButtonMode
{
    Disabled,
    Active,
    Locked
}
