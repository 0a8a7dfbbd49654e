/*
 * Throws a bomb onto a target fish. SetTarget stores the fish, move count and bomb type, and
 * starts the flight. Update moves the item along an arc each frame until FLIGHT_TIME has passed.
 * Land then turns the fish into the bomb, lowers the field's BombTossCounter and hides the
 * thrower.
 */
using UnityEngine;

public class BombToss : BaseItem
{
    private const float FLIGHT_TIME = 0.5f;
    private const float FLIGHT_HEIGHT = 120f;

    public Fish target;

    int _moves;
    ItemType _bombType;
    bool _isFlying;
    float _flightTimer;
    Vector3 _flightStart;
    Vector3 _flightTarget;

    public void SetTarget(Fish target, int moves, ItemType type)
    {
        this.target = target;
        _moves = moves;
        _bombType = type;

        _flightStart = transform.localPosition;
        // The landing spot is taken from the fish's Coords once, here, so the flight does not
        // follow a fish that moves later.
        _flightTarget = GetLocalPosition(target.Coords);
        _flightTimer = 0f;
        _isFlying = true;
        gameObject.SetActive(true);
    }

    void Update()
    {
        if (_isFlying)
        {
            _flightTimer += Time.deltaTime;
            float progress = Mathf.Clamp01(_flightTimer / FLIGHT_TIME);
            // The sine lifts the path by FLIGHT_HEIGHT at the midpoint (progress 0.5 adds 120 up)
            // and by zero at both ends, so the bomb lands exactly on the tile.
            transform.localPosition = Vector3.Lerp(_flightStart, _flightTarget, progress) + Vector3.up * FLIGHT_HEIGHT * Mathf.Sin(progress * Mathf.PI);
            if (progress >= 1f)
            {
                Land();
            }
        }
    }

    void Land()
    {
        _isFlying = false;
        SoundManager.PlaySound(SoundType.Drop);
        target.Type = _bombType;
        target.SetEchinusState(_moves);
        MyFieldController.ParticlesController.EmitBubbles(target.Coords);
        target = null;
        MyFieldController.BombTossCounter--;
        gameObject.SetActive(false);
    }
}
