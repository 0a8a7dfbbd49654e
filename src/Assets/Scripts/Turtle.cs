/*
 * A field item that its first hit destroys. Damage marks it destroyed, then a coroutine waits
 * unless FastDestroy is set. The coroutine then emits bubbles, reports the turtle to the task
 * controller if IsGetTask is set, reports the hit as destroying and removes the game object.
 */
using System.Collections;
using UnityEngine;

public class Turtle : SelectableItem
{
    private const float DESTROY_TIME = 0.3f;

    public bool WasUpdate;
    public bool CanMove;
    public bool IsGetTask = true;
    public bool FastDestroy;

    bool _isDestroyed;

    // A turtle presses a plain fish: nothing on or under it, no goal on it and no super power.
    public static bool CanPress(BaseItem item)
    {
        Fish fish = item as Fish;
        return fish != null && fish.IsSimple() && !fish.IsOnCrab() && !fish.IsOnSeaweed() && !fish.IsEchinus() &&
               !fish.IsInPackage() && !fish.IsOnStar() && fish.GetSuperType() == FigureType.Simple;
    }

    // A turtle is never swapped; a bonus may pick it.
    protected override bool IsCanSelect()
    {
        return MyFieldController.GetSelectionModeState() && !MyFieldController.GetInputLockedState();
    }

    public override void Damage(TilesDestroyer destroyer)
    {
        // Later hits only report back, so each destroyer still gets its answer.
        if (_isDestroyed)
        {
            destroyer.OnSingleTileDamaged(this, false);
            return;
        }

        // The flag is set before the coroutine starts, so a hit during the wait does not run the
        // coroutine again.
        _isDestroyed = true;
        StartCoroutine(PerformDamage(destroyer));
    }

    /// <summary>
    /// A hit on a neighbouring tile destroys the turtle just as a direct hit does.
    /// </summary>
    public override void DamageAsNearItem(TilesDestroyer destroyer)
    {
        Damage(destroyer);
    }

    IEnumerator PerformDamage(TilesDestroyer destroyer)
    {
        if (!FastDestroy)
        {
            SoundManager.PlaySound(SoundType.Crate);
            yield return new WaitForSeconds(DESTROY_TIME);
        }

        MyFieldController.ParticlesController.EmitBubbles(Coords);
        if (IsGetTask)
        {
            MyFieldController.TaskController.ReportTurtleDestroyed(this);
        }
        destroyer.OnSingleTileDamaged(this, true);
        Destroy(gameObject);
    }
}
