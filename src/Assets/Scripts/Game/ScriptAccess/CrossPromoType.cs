/// <summary>
/// Enumerates the cross promotion targets, valued from zero in the listed order.
/// </summary>
public enum CrossPromoType
{
    FunnyFarm = 0,
    Goodies,
}
