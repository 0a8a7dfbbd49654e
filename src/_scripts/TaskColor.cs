/// <summary>
/// Task colours in lower case; none is zero.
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
