/// <summary>
/// A window that can be put in a test mode: it then plays its outcome from the given data
/// instead of asking the network or the store.
/// </summary>
public interface ITestWindow
{
    void PrepareTest(params object[] data);
}
