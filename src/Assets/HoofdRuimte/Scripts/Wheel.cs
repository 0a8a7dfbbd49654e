public class Wheel : CollectableItem
{

}
