/// <summary>
/// A ship's wheel on the field: it falls with the fish and counts for its goal when it reaches the bottom (CollectableItem).
/// </summary>
public class Wheel : CollectableItem
{

}
