/*
 * Base for pooled scroll items: Refresh places the item along the scroll axis by its index, and
 * subclasses can raise PoolObjectEvent.
 */
using System;
using UnityEngine;

public class ScrollableAreaPoolItem : MonoBehaviour
{
    public event Action<object> PoolObjectEvent;
	
	public float Size = 100f;

    private Transform _transform;

    public virtual void Init()
    {
        // Init must run before Refresh or GetPosition, because both use the cached transform.
        _transform = GetComponent<Transform>();
    }

    public virtual void Refresh(ScrollableAreaPoolItemData data)
    {
        switch (data.Direction)
        {
            case ScrollDirection.Horizontal:
            // With DefaultOffset 10, Size 100 and Index 2, a horizontal item sits at x = 210 and a
            // vertical one at y = -210.
            _transform.localPosition = new Vector3(data.DefaultOffset + Size * data.Index, 0, 0);
                break;
            case ScrollDirection.Vertical:
                _transform.localPosition = new Vector3(0, -data.DefaultOffset - Size * data.Index, 0);
                break;
        }
    }

    public Vector3 GetPosition()
    {
        return _transform.position;
    }

    protected void FirePoolItemEvent(object obj)
    {
        if (PoolObjectEvent != null)
        {
            PoolObjectEvent(obj);
        }
    }
}
