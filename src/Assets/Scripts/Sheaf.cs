using UnityEngine;

/// <summary>
/// Adds no members to BaseItem; the type alone marks this item.
/// </summary>
public class Sheaf : BaseItem
{

}
