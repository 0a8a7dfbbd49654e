using UnityEngine;

/// <summary>
/// A coral stands still and cannot be destroyed: it stops lines, lightnings and the dolphin (TilesDestroyer, FieldController).
/// </summary>
public class Coral : BaseItem
{

}
