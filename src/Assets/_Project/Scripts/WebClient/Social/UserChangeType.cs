/// <summary>
/// Four values for how the user changed: Another, FirstConnect, SameRefresh and SameLogout.
/// </summary>
public enum UserChangeType
{
    Another,
    FirstConnect,
    SameRefresh,
    SameLogout
}
