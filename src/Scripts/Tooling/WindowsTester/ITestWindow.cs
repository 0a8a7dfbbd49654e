/// <summary>
/// Lets a window be prepared for testing from arbitrary arguments.
/// </summary>
public interface ITestWindow
{
    void PrepareTest(params object[] data);
}
