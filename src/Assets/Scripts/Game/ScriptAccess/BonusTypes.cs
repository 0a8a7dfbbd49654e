/// <summary>
/// Enumerates the bonus kinds, valued from zero in the listed order.
/// </summary>
public enum BonusTypes
{
    Dolphin = 0,
    Hoop,
    Tornado,
}
