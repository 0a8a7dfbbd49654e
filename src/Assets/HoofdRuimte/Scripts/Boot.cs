public class Boot : CollectableItem
{

}
