/// <summary>
/// Adds no members to CollectableItem; the type alone marks this item.
/// </summary>
public class Wheel : CollectableItem
{

}
