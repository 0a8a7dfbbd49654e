using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Eel : BaseItem
{
    private const float JUMP_TIME = 0.4f;
    private const float JUMP_HEIGHT = 60f;
    private const float DAMAGE_TIME = 0.3f;

    public tk2dSpriteAnimator MainAnimator;

    public int EelLevel;

    int _hits;
    bool _isDestroyed;

    bool _isJumping;
    float _jumpTimer;
    Vector3 _jumpStart;
    Vector3 _jumpTarget;

    // A fish under conch, sand, oil, aquarium or seaweed holds its eel: the eel can neither jump nor be hit.
    public static bool IsBlockedBy(Fish fish)
    {
        return fish.IsInConch() || fish.IsInOil() || fish.IsInAquarium() || fish.IsOnSeaweed();
    }

    public List<ItemCoords> GetAllPossibleMoves()
    {
        List<ItemCoords> moves = new List<ItemCoords>();
        for (int i = -1; i <= 1; i++)
        {
            for (int j = -1; j <= 1; j++)
            {
                if (i != 0 || j != 0)
                {
                    moves.Add(new ItemCoords(i, j));
                }
            }
        }
        return moves;
    }

    // An eel jumps onto a free fish: nothing on it, no crab and no other eel.
    public bool CanStepOn(BaseItem item)
    {
        Fish fish = item as Fish;
        return fish != null && fish.IsSimple() && !fish.IsOnSeaweed() && !fish.IsOnCrab();
    }

    // Jumps from where the eel is drawn to its Coords.
    public void AnimateJump()
    {
        _jumpStart = transform.localPosition;
        _jumpTarget = GetLocalPosition(Coords);
        _jumpTimer = 0f;
        _isJumping = true;
        MainAnimator.Play("EelJump");
    }

    public IEnumerator WaitAnimation()
    {
        while (_isJumping)
        {
            yield return null;
        }
    }

    void Update()
    {
        if (_isJumping)
        {
            _jumpTimer += Time.deltaTime;
            float progress = Mathf.Clamp01(_jumpTimer / JUMP_TIME);
            transform.localPosition = Vector3.Lerp(_jumpStart, _jumpTarget, progress) + Vector3.up * JUMP_HEIGHT * Mathf.Sin(progress * Mathf.PI);
            if (progress >= 1f)
            {
                _isJumping = false;
            }
        }
    }

    // Takes the hit meant for the fish under the eel, and reports it to the destroyer in the fish's place.
    public override void Damage(TilesDestroyer destroyer)
    {
        if (_isDestroyed)
        {
            destroyer.OnSingleTileDamaged(this, false);
            return;
        }

        _hits++;
        _isDestroyed = _hits >= EelLevel;
        StartCoroutine(PerformDamage(destroyer, _isDestroyed));
    }

    IEnumerator PerformDamage(TilesDestroyer destroyer, bool destroy)
    {
        SoundManager.PlaySound(SoundType.Bug);
        MainAnimator.Play("EelHit");
        MyFieldController.ParticlesController.EmitBubbles(Coords);

        yield return new WaitForSeconds(DAMAGE_TIME);

        if (destroy)
        {
            MyFieldController.TaskController.ReportEelDestroyed(this);
            MyFieldController.DestroyEel(this);
        }
        destroyer.OnSingleTileDamaged(this, false);
    }
}
