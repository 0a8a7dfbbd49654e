/// <summary>
/// Shows and hides the sync indicator by reporting an operation's start, then its end with a
/// success flag, to the base.
/// </summary>
public class SyncIndicator : BaseAsyncIndication
{
    public void ShowIndicator()
    {
        ReportOperationStart();
    }

    public void HideIndicator(bool success)
    {
        ReportOperationEnd(success);
    }
}
