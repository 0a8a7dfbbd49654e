using System.Collections.Generic;
using UnityEngine;

public class Crab : MovingItem
{
    private const int STUN_STEPS = 2;

    public tk2dSpriteAnimator MainAnimator;

    // Turns the crab still has to stand; Step counts them down before the crab may walk.
    public int IsStunned;

    int _lives;
    bool _isDead;

    public void SetLives(int lives)
    {
        _lives = lives;
    }

    public void Step()
    {
        if (IsStunned > 0)
        {
            IsStunned--;
        }
    }

    public void Stun()
    {
        IsStunned = STUN_STEPS;
    }

    public List<ItemCoords> GetAllPossibleMoves()
    {
        return new List<ItemCoords>
        {
            new ItemCoords(1, 0),
            new ItemCoords(0, 1),
            new ItemCoords(-1, 0),
            new ItemCoords(0, -1)
        };
    }

    // A crab walks onto a fish or a lifebuoy that is bare or only sanded, and no other crab stands there.
    public bool CanStepOn(BaseItem item)
    {
        if (item == null || MyFieldController.GetCrab(item.Coords) != null)
        {
            return false;
        }
        if (item is Fish)
        {
            Fish fish = item as Fish;
            return !(fish.IsInAquarium() || fish.IsInOil() || fish.IsOnEel() || fish.IsUnderOctopus || (fish.IsInConch() && !fish.IsOnSand()));
        }
        if (item is Lifebuoy)
        {
            Lifebuoy lifebuoy = item as Lifebuoy;
            return !lifebuoy.IsInConch() || lifebuoy.IsOnSand();
        }
        return false;
    }

    public void AnimateWalk()
    {
        MainAnimator.Play("CrabWalk");
    }

    public void PushTo(ItemCoords coords)
    {
        Coords = coords;
        ItemsMoveController pushController = new ItemsMoveController();
        pushController.Prepare();
        pushController.AddItemToMove(new MoveInfo(this, coords));
        pushController.StartMove(() => { });
        AnimateWalk();
    }

    // Called by the fish or lifebuoy under the crab when it is hit; that item reports the hit to the destroyer.
    public override void Damage(TilesDestroyer destroyer)
    {
        if (_isDead)
        {
            return;
        }

        _lives--;
        if (_lives > 0)
        {
            SoundManager.PlaySound(SoundType.Bug);
            MyFieldController.PushCrab(this, GetPushSides());
        }
        else
        {
            _isDead = true;
            MyFieldController.ReleaseCrab(this);
            MyFieldController.TaskController.ReportCrabDestroyed(this);
            MyFieldController.ParticlesController.EmitBubbles(Coords);
            Destroy(gameObject);
        }
    }

    // The sides (0: I+1, 1: J+1, 2: I-1, 3: J-1) away from the neighbours destroyed in this combo; all four when none is a neighbour.
    List<int> GetPushSides()
    {
        List<int> sides = new List<int>();
        foreach (ItemCoords destroyed in MyFieldController.DestroyedThisCombo)
        {
            int deltaI = Coords.I - destroyed.I;
            int deltaJ = Coords.J - destroyed.J;
            if (Mathf.Abs(deltaI) + Mathf.Abs(deltaJ) != 1)
            {
                continue;
            }
            int side = deltaI == 1 ? 0 : deltaJ == 1 ? 1 : deltaI == -1 ? 2 : 3;
            if (!sides.Contains(side))
            {
                sides.Add(side);
            }
        }
        if (sides.Count == 0)
        {
            sides.AddRange(new int[] { 0, 1, 2, 3 });
        }
        return sides;
    }
}
