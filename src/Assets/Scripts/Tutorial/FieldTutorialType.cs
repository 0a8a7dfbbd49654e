/// <summary>
/// What a level's tutorial teaches: the swap (normal mode), the jars (jar mode), the timer (time mode).
/// </summary>
public enum FieldTutorialType
{
    Swap,
    Jars,
    Time,
}
