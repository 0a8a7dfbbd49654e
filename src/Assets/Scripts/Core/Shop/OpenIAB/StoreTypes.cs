/// <summary>
/// The stores purchases can go through; Market is the only one.
/// </summary>
public enum StoreTypes
{
    Market = 0,
}
