/// <summary>
/// States of a saved-fish button: disabled, active or locked.
/// </summary>
public enum SavedFishButtonMode
{
    Disabled,
    Active,
    Locked
}
