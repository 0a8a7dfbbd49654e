/// <summary>
/// A moving item that a hit never destroys: Damage only reports it to the destroyer with false.
/// Collect reports the item to the task controller by its Type, emits bubbles and destroys the game
/// object. A Type outside the four listed reports nothing but is still destroyed.
/// </summary>
public class CollectableItem : MovingItem
{
    public override void Damage(TilesDestroyer destroyer)
    {
        destroyer.OnSingleTileDamaged(this, false);
    }

    public void Collect()
    {
        TaskController taskController = MyFieldController.TaskController;
        switch (Type)
        {
            case ItemType.Boot:
                taskController.ReportBootDestroyed(this as Boot);
                break;
            case ItemType.Bottle:
                taskController.ReportBottleDestroyed(this as Bottle);
                break;
            case ItemType.Wheel:
                taskController.ReportWheelDestroyed(this as Wheel);
                break;
            case ItemType.Anchor:
                taskController.ReportAnchorDestroyed(this as FieldAnchor);
                break;
        }
        MyFieldController.ParticlesController.EmitBubbles(Coords);
        Destroy(gameObject);
    }
}
