/// <summary>
/// Memory analytics send reasons numbered implicitly, with Appstart at 0 and SceneLoaded at 1.
/// </summary>
public enum MemoryAnalyticsSendReason
{
    Appstart,
    SceneLoaded
}
