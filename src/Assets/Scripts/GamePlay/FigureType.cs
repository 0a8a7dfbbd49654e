/// <summary>
/// The shape a match makes, and so the super fish its center turns into (Simple: a plain fish).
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
