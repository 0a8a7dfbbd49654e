/// <summary>
/// Kinds of extra post data; AppTitle is the only one.
/// </summary>
public enum AdditionalPostDataType
{
    AppTitle
}
