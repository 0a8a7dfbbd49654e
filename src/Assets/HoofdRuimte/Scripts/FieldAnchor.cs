public class FieldAnchor : CollectableItem
{

}
