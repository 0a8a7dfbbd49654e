/// <summary>
/// Who logs in, compared with the user whose social data is kept
/// </summary>
public enum UserChangeType
{
    Another,
    FirstConnect,
    SameRefresh,
    SameLogout
}
