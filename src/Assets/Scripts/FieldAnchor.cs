/// <summary>
/// A collectable with no members of its own; CollectableItem handles it.
/// </summary>
public class FieldAnchor : CollectableItem
{

}
