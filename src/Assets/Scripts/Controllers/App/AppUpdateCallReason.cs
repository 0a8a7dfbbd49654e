/// <summary>
/// Where a call for an app update came from; None is the zero default.
/// </summary>
public enum AppUpdateCallReason
{
    None = 0,
    FromSwitchToMap,
    FromMenuButton,
    FromUnpauseApp,
}
