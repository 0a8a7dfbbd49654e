/// <summary>
/// Inactive, active and passive UI element states, numbered 0 to 2.
/// </summary>
public enum UIElementState
{
    Inactive = 0,
    Active = 1,
    Passive = 2,
}
