/// <summary>
/// The two servers a config can name: Release or Test.
/// </summary>
public enum ServerType
{
    Release,
    Test
}
