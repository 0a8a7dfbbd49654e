/*
 * Pools tile objects made from TilePrefab. Deactivated items wait on a stack, are handed out
 * activated, and are taken back deactivated under this object's transform.
 */
using System.Collections.Generic;
using UnityEngine;

public class TilePoolController : MonoBehaviour
{
    public GameObject TilePrefab;

    private readonly Stack<MovingItem> _freeItems = new Stack<MovingItem>();

    public void Prepare(int count)
    {
        for (int i = 0; i < count; i++)
        {
            _freeItems.Push(CreateItem());
        }
    }

    public BaseItem GetFreeItem()
    {
        // An empty pool creates a new item instead of failing, so Prepare only sets how many are
        // ready in advance.
        MovingItem item = _freeItems.Count > 0 ? _freeItems.Pop() : CreateItem();
        item.Activate();
        return item;
    }

    public void ReleaseItem(MovingItem item)
    {
        item.Deactivate(transform);
        _freeItems.Push(item);
    }

    private MovingItem CreateItem()
    {
        MovingItem item = Instantiate(TilePrefab).GetComponent<MovingItem>();
        item.Deactivate(transform);
        return item;
    }
}
