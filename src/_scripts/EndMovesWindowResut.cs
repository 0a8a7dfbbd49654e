/// <summary>
/// How the player left the out-of-moves window, and how many moves a purchase gave.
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
