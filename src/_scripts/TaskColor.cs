/// <summary>
/// The colour of a fish as a goal counts it (none: not a fish).
/// </summary>
public enum TaskColor
{
    none = 0,
    red,
    green,
    blue,
    yellow,
    purple,
    orange,
    white,
}
