/// <summary>
/// State of a viral action: none, in progress, succeeded or failed.
/// </summary>
public enum ViralMode
{
    None = 0,
    Progress,
    Success,
    Failed,
}
