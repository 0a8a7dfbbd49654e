/// <summary>
/// Lists the match shapes, valued from zero in the listed order.
/// </summary>
public enum FigureType
{
    Simple = 0,
    LongHorizontal,
    LongVertical,
    SuperLong,
    Cross,
    SixStarHorizontal,
    SixStarVertical,
    EigthStar,
}
