/// <summary>
/// Kinds of field tutorial: swap, jars and time.
/// </summary>
public enum FieldTutorialType
{
    Swap,
    Jars,
    Time,
}
