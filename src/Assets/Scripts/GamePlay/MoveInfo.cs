/// <summary>
/// One item of a move and the tile it goes to.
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
