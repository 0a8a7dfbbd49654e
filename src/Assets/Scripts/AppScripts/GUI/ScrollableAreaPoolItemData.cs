/// <summary>
/// Passes placement and payload to a pool item's Refresh: an index and offset along the direction,
/// plus data a subclass casts.
/// </summary>
public class ScrollableAreaPoolItemData
{
    public int Index;
    public float DefaultOffset;
    public object Data;
    public ScrollDirection Direction;
}
