/*
 * Provides the base for items that slide to a field cell and are pooled. Move stores a target
 * local position and the controller to notify. Each Update steps toward that position, speeding up
 * on the way, and on arrival resets the speed and calls the controller. Deactivate parks the item
 * hidden under a parent; Activate shows it again and runs ClearType for subclass state.
 */
using UnityEngine;

public class MovingItem : BaseItem
{
    protected Vector3 _localPosTarget;
    protected bool _isNeedMove;

    ItemsMoveController _currentController;

    protected bool _destroyReported;

    protected float _additionalSpeed;

    Vector3 _guiTarget;
    bool _isNeedMoveGUI;

    protected override void Start()
    {
        base.Start();
    }

    public virtual void Move(ItemCoords target, ItemsMoveController currentController)
    {
        _localPosTarget = GetLocalPosition(target);
        _isNeedMove = true;
        _currentController = currentController;
    }

    protected virtual void Update()
    {
        MoveUpdate();
    }

    void MoveUpdate()
    {
        if (_isNeedMove)
        {
            // MoveTowards lands exactly on the target, so the distance reaches 0 and the next
            // frame finishes the move.
            float dist = (_transform.localPosition - _localPosTarget).magnitude;
            if (dist > 0)
            {
                // The speed is 750*(0.5+_additionalSpeed) units per second: 375 at the start,
                // rising to about 1125 once _additionalSpeed reaches 1 after roughly a third of a
                // second.
                _transform.localPosition = Vector3.MoveTowards(_transform.localPosition, _localPosTarget, Time.deltaTime * 750.0f * (0.5f + _additionalSpeed));
                if (_additionalSpeed < 1.0f)
                {
                    _additionalSpeed += Time.deltaTime * 3.0f;
                }
            }
            else
            {
                _isNeedMove = false;
                OnMoveFinished();
            }
        }
    }

    protected virtual void OnMoveFinished()
    {
        _additionalSpeed = 0.0f;
        // Move must have set _currentController before arrival, because it is called here.
        _currentController.OnItemMoveFinihed();
    }

    public void Deactivate(Transform parent)
    {
        GetTransform();
        _transform.parent = parent;
        _transform.position = Vector3.zero;
        gameObject.SetActive(false);
        // Resetting _destroyReported lets a reused item be reported again.
        _destroyReported = false;
        MainSprite.color = Color.white;
    }

    public void Activate()
    {
        gameObject.SetActive(true);
        ClearType();
    }

    protected virtual void ClearType()
    {
    }

    public override void Damage(TilesDestroyer destroyer)
    {
    }
}
