/*
 * Recycles a fixed pool of item views in a scrolling area, so a list of up to _maxCount entries
 * needs only as many views as the pool holds. Each view's data index is kept in _indexes. When the
 * content moves, views that leave one edge jump by the pool size to the far end and are refilled
 * through GetDataObject, which subclasses override. InitArea must run before scrolling, because it
 * sets item spacing from the first view's size and fills the views.
 */
using UnityEngine;

public class ScrollableAreaWithPool : CustomScrollableArea
{
    [SerializeField]
    private ScrollableAreaPoolItem[] _items;
    private Transform _transform;
    /// <summary>
    /// _indexes[i] is the data index currently shown by pool view i.
    /// </summary>
    private int[] _indexes;
    private int _count;
    private float _defaultOffset;
    private float _itemOffset = 100f;
    [SerializeField]
    protected int _maxCount;

    public override void InitArea()
    {
        base.InitArea();
        // Spacing comes from the first view, so every view is laid out at the first view's size.
        _defaultOffset = _items[0].Size / 2.0f;
        _itemOffset = _items[0].Size;
        if (_transform == null)
        {
            _transform = gameObject.GetComponent<Transform>();
        }
        RefreshArea();
    }

    protected void RefreshArea()
    {
        _count = _items.Length;

        // Views keep their data indexes across refreshes, except on the first fill or when the
        // content is reset below.
        var firstIndex = _indexes == null;
        if (firstIndex)
        {
            _indexes = new int[_count];
        }

        // If the content's position along the scroll axis is below the maximum scroll value, the
        // content returns to the origin and the views are renumbered from 0.
        if (GetVectorValuleWithDirection(_content.localPosition) < GetMaxScrollValue())
        {
            firstIndex = true;

            ApplyPosition(new Vector3(0, 0, 0));
        }

        for (int i = 0; i < _count; ++i)
        {
            _items[i].Init();
            // Views at or past _maxCount are hidden, so a list shorter than the pool shows only
            // its entries.
            if (i < _maxCount)
            {
                _items[i].gameObject.SetActive(true);
                ApplyIndexToItem(i, firstIndex ? i : _indexes[i]);
            }
            else
            {
                _items[i].gameObject.SetActive(false);
            }
        }
        // Content length is spacing times entry count: 20 entries at 100 units give 2000.
        ContentLength = _itemOffset * _maxCount;
    }

    protected override void OnContentMove(bool increase)
    {
        ChangeItems(increase);
    }

    /// <summary>
    /// Moving forward, a view at or past AreaSize plus half a view steps back by the pool size.
    /// Moving the other way, a view at or beyond minus half a view steps forward by the pool size.
    /// </summary>
    private void ChangeItems(bool increase)
    {
        var compateVal = _defaultOffset;
        var step = 1;

        if (increase)
        {
            compateVal += AreaSize;
            step = -1;
        }
        else
        {
            compateVal -= _itemOffset;
        }

        for (var i = 0; i < _count; ++i)
        {
            var shift = false;
            if (increase)
            {
                shift = (GetCompareValue(i) >= compateVal);
            }
            else
            {
                shift = (GetCompareValue(i) <= compateVal);
            }
            if (shift)
            {
                // With 6 pooled views, a view showing entry 2 that passes the near edge shows 8,
                // and one showing 8 that passes the far edge returns to 2. Indexes outside 0 to
                // _maxCount-1 are not applied, so the view keeps its entry at the ends of the
                // list.
                var newIndex = _indexes[i] + _count * step;

                if (newIndex >= 0 && newIndex < _maxCount)
                {
                    ApplyIndexToItem(i, newIndex);
                }
            }
        }
    }

    private float GetCompareValue(int index)
    {
        // Measured in this area's local space along the scroll axis; vertical is negated so that
        // the value grows as items go down.
        var localPos = _transform.InverseTransformPoint(_items[index].GetPosition());

        switch (_direction)
        {
            case ScrollDirection.Horizontal:
                return localPos.x;
            case ScrollDirection.Vertical:
                return -localPos.y;
            default:
                return 0f;
        }
    }

    private void ApplyIndexToItem(int i, int indexCandidate)
    {
        // The index is recorded and the view refreshed together, so the view's content matches its
        // entry in _indexes.
        _indexes[i] = indexCandidate;
        var data = new ScrollableAreaPoolItemData();
        data.Data = GetDataObject(_indexes[i]);
        data.Index = _indexes[i];
        data.DefaultOffset = _defaultOffset;
        data.Direction = _direction;
        _items[i].Refresh(data);
    }

    protected virtual object GetDataObject(int index)
    {
        return null;
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps at most one handler per pool view
    /// while the area is active.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        var count = _items.Length;
        for (int i = 0; i < count; ++i)
        {
            _items[i].PoolObjectEvent += OnPoolItemEvent;
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        var count = _items.Length;
        for (int i = 0; i < count; ++i)
        {
            _items[i].PoolObjectEvent -= OnPoolItemEvent;
        }
    }

    /// <summary>
    /// Hook for subclasses to handle events raised by pool views; the base ignores them.
    /// </summary>
    protected virtual void OnPoolItemEvent(object obj)
    {

    }
}
