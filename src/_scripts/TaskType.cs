/// <summary>
/// A goal of a level: fish of a colour (or of any colour), items to collect or break, creatures to beat.
/// </summary>
public enum TaskType
{
    none = 0,
    anyColor,
    red,
    green,
    blue,
    yellow,
    purple,
    orange,
    white,
    package,
    star,
    boot,
    crab,
    eel,
    eel_royal,
    bottle,
    wheel,
    anchor,
    jar,
    turtle,
    bossSpecial,
    seaweed,
    lifebuoy_red,
    lifebuoy_blue,
}
