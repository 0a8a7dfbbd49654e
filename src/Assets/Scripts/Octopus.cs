/*
 * A boss whose hit animation pulses its graphics' scale and whose drop animation rocks its
 * rotation. Each animation runs on a timer from 0 to 1, then resets the transform and returns the
 * boss to idle.
 */
using UnityEngine;

public class Octopus : BaseBoss
{
    private const float DAMAGE_SCALE = 0.2f;
    private const float TOSS_ANGLE = 15f;
    private const float TOSS_SPEED = 3f;

    public Octopus() : base(0)
    {

    }

    protected override void DamagedAnimationUpdate()
    {
        _damagedTimer += _damageSpeed * Time.deltaTime;
        if (_damagedTimer < 1.0f)
        {
            // Scale peaks at 1.2 halfway through, where sin(0.5π) is 1.
            MainGraphicsTransform.localScale = Vector3.one * (1f + DAMAGE_SCALE * Mathf.Sin(_damagedTimer * Mathf.PI));
        }
        else
        {
            MainGraphicsTransform.localScale = Vector3.one;
            _mode = AnimationMode.Idle;
            _damagedTimer = 0.0f;
        }
    }

    protected override void DropAnimationUpdate()
    {
        _dropTimer += TOSS_SPEED * Time.deltaTime;
        if (_dropTimer < 1.0f)
        {
            // One full sine period over a third of a second: tilts 15° one way, swings to 15° the
            // other way and ends upright.
            MainGraphicsTransform.localRotation = Quaternion.Euler(0f, 0f, TOSS_ANGLE * Mathf.Sin(_dropTimer * Mathf.PI * 2f));
        }
        else
        {
            MainGraphicsTransform.localRotation = Quaternion.identity;
            _mode = AnimationMode.Idle;
            _dropTimer = 0.0f;
        }
    }
}
