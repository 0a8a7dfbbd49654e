/// <summary>
/// The axis along which a scrollable area moves.
/// </summary>
public enum ScrollDirection
{
    Horizontal = 0,
    Vertical,
}
