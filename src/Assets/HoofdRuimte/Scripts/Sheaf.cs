using UnityEngine;

/// <summary>
/// A sheaf of seaweed stands still and cannot be destroyed: when no fish is on seaweed, it grows seaweed onto a fish beside it
/// (FieldController.CreateSeaweed).
/// </summary>
public class Sheaf : BaseItem
{

}
