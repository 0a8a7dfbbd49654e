/// <summary>
/// Shows on the map that the progress is being synchronized with the server, then its result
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
