/// <summary>
/// How a button is shown: dimmed and deaf (Inactive), live (Active), or left as it is (Passive).
/// </summary>
public enum UIElementState
{
    Inactive = 0,
    Active = 1,
    Passive = 2,
}
