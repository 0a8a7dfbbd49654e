public class Bottle : CollectableItem
{

}
