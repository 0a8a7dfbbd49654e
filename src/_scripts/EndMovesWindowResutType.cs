/// <summary>
/// Ways the end-moves window can close: canceled, purchase or free.
/// </summary>
public enum EndMovesWindowResutType
{
    Canceled,
    Purchase,
    Free,
}
