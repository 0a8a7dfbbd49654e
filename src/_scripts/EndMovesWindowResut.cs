/// <summary>
/// Outcome of the end-moves window and its move count, which is zero by default.
/// </summary>
public class EndMovesWindowResut
{
    public EndMovesWindowResutType Type;
    public int Quantity;

    public EndMovesWindowResut(EndMovesWindowResutType type, int quantity = 0)
    {
        Type = type;
        Quantity = quantity;
    }
}
