/*
 * Drags content along one axis with the pointer and lets it coast after release. A press records
 * the pointer's world position; while held, the content moves each frame by the pointer's movement
 * along the scroll axis. After release, the last frame's movement is eased toward zero and applied
 * until its size drops to 2 or less. The axis value is kept between 0 and AreaSize minus
 * ContentLength, with vertical positions negated. InitArea must be called before the first press
 * to get the UI camera, and ContentLength and AreaSize are set from outside.
 */
using UnityEngine;

public class CustomScrollableArea : MonoBehaviour
{
    [SerializeField]
    private tk2dUIItem _mainButton;

    [SerializeField]
    protected ScrollDirection _direction;

    [SerializeField]
    protected Transform _content;

    public float ContentLength;
    public float AreaSize;

    private Vector3 _startPosition;
    private bool _isDrag;

    private Camera _viewCamera;

    private float _scrollSpeed;

    public virtual void InitArea()
    {
        if (_viewCamera == null)
        {
            _viewCamera = tk2dUIManager.Instance.GetUICameraForControl(_mainButton.gameObject);
        }
    }

    protected virtual void OnEnable()
    {
        _mainButton.OnReleaseUIItem += OnReleaseUIItem;
        _mainButton.OnDownUIItem += OnDownUIItem;
    }

    protected virtual void OnDisable()
    {
        _mainButton.OnReleaseUIItem -= OnReleaseUIItem;
        _mainButton.OnDownUIItem -= OnDownUIItem;        
    }

    private void OnReleaseUIItem(tk2dUIItem obj)
    {
        _isDrag = false;
    }

    private void OnDownUIItem(tk2dUIItem obj)
    {
        _isDrag = true;
        _startPosition = RecalculateMousePosition();
        _scrollSpeed = 0;
    }

    protected virtual void Update()
    {
        DragUpdate();
    }

    private void DragUpdate()
    {
        // When the content fits inside the area there is nothing to scroll, and presses are
        // ignored.
        if (ContentLength <= AreaSize)
        {
            return;
        }

        if (_isDrag)
        {
            Vector3 posDiff = RecalculateMousePosition() - _startPosition;

            // Resampling the pointer means the next frame measures only new movement, not the
            // total since the press.
            _startPosition = RecalculateMousePosition();

            switch (_direction)
            {
                case ScrollDirection.Horizontal:
                    posDiff.y = 0;
                    _scrollSpeed = posDiff.x;
                    break;
                case ScrollDirection.Vertical:
                    posDiff.x = 0;
                    _scrollSpeed = posDiff.y;
                    break;
            }

            ApplyPositionDiff(posDiff);
        }
        else if (_scrollSpeed > 2 || _scrollSpeed < -2)
        {
            // Eases the speed with t = deltaTime * 5; at 60 fps t is about 0.083, so a speed of 10
            // becomes about 9.17 on the next frame.
            _scrollSpeed = Mathf.Lerp(_scrollSpeed, 0, Time.deltaTime * 5);

            Vector3 diff = new Vector3();

            switch (_direction)
            {
                case ScrollDirection.Horizontal:
                    diff.x = _scrollSpeed;
                    break;
                case ScrollDirection.Vertical:
                    diff.y = _scrollSpeed;
                    break;
            }

            ApplyPositionDiff(diff);
        }
    }

    protected void ApplyPositionDiff(Vector3 diff)
    {
        Vector3 positionCandidate = _content.localPosition + diff;

        ApplyPosition(positionCandidate);
    }

    protected void ApplyPosition(Vector3 positionCandidate)
    {
        float valueWithDirection = GetVectorValuleWithDirection(positionCandidate);

        // The position is taken only strictly inside the range: with AreaSize 300 and
        // ContentLength 500 the limit is -200, so a horizontal x must lie between -200 and 0.
        if(valueWithDirection < 0 && valueWithDirection > GetMaxScrollValue())
        {
            _content.localPosition = positionCandidate;

            // Subclasses are told the direction only while there is speed; a drag with no movement
            // stays silent.
            if(_scrollSpeed != 0)
            {
                OnContentMove(GetIncrease(_scrollSpeed));
            }
        }
        else
        {
            // Out of range, the content snaps to the nearer limit: 0 for a value at or above 0,
            // GetMaxScrollValue otherwise. Coasting stops, and the other axes keep their current
            // values.
            Vector3 recalculatedCandidate = _content.localPosition;
            float value = 0;
            if (valueWithDirection < 0)
            {
                value = GetMaxScrollValue();
            }

            switch (_direction)
            {
                case ScrollDirection.Horizontal:
                    recalculatedCandidate.x = value;
                    break;
                case ScrollDirection.Vertical:
                    // Vertical values are stored negated, so the limit is negated back when
                    // written to y.
                    recalculatedCandidate.y = -value;
                    break;
            }

            _scrollSpeed = 0;
            _content.localPosition = recalculatedCandidate;
        }
    }

    public float GetMaxScrollValue()
    {
        return AreaSize - ContentLength;
    }

    public float GetVectorValuleWithDirection(Vector3 input)
    {
        switch (_direction)
        {
            case ScrollDirection.Horizontal:
                return input.x;
            case ScrollDirection.Vertical:
                return -input.y;
        }

        return 0;
    }

    protected virtual void OnContentMove(bool increase)
    {
    }

    /// <summary>
    /// Horizontal counts positive speed as an increase; vertical counts negative speed, since its
    /// axis is negated.
    /// </summary>
    private bool GetIncrease(float speed)
    {
        if(_direction == ScrollDirection.Vertical)
        {
            return speed < 0;
        }

        return speed > 0;
    }

    private Vector3 RecalculateMousePosition()
    {
        Vector2 mousePosition = Input.mousePosition;
        // Needs _viewCamera from InitArea; the screen position is turned into world space so it
        // can be compared with content positions.
        return _viewCamera.ScreenToWorldPoint(mousePosition);
    }
}
