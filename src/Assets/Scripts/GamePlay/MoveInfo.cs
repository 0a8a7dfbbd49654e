/// <summary>
/// Pairs a moving item with a tile position.
/// </summary>
public class MoveInfo
{
    public MovingItem Item;
    public ItemCoords Position;

    public MoveInfo(MovingItem item, ItemCoords position)
    {
        Item = item;
        Position = position;
    }
}
