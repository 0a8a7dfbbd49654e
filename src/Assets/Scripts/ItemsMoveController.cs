/*
 * Batches item moves and runs callbacks once all of them end. Callers Prepare, add MoveInfo
 * entries, then StartMove, which calls Move on each item with this controller. Each item reports
 * back through OnItemMoveFinihed; when the count of moving items reaches zero, every pending
 * callback runs once.
 */
using System;
using System.Collections.Generic;

public class ItemsMoveController
{
    private readonly List<MoveInfo> _prepared = new List<MoveInfo>();
    private readonly HashSet<MovingItem> _movingItems = new HashSet<MovingItem>();
    private readonly List<Action> _callbacks = new List<Action>();
    private int _movingCount;

    public void Prepare()
    {
        _prepared.Clear();
    }

    public void AddItemToMove(MoveInfo info)
    {
        _prepared.Add(info);
    }

    public void StartMove(Action onMoveFinished)
    {
        _callbacks.Add(onMoveFinished);
        List<MoveInfo> infos = new List<MoveInfo>(_prepared);
        _prepared.Clear();
        foreach (MoveInfo info in infos)
        {
            // The count goes up once per distinct item, though Move is called for every entry.
            if (_movingItems.Add(info.Item))
            {
                _movingCount++;
            }
            info.Item.Move(info.Position, this);
        }
        // With nothing to move, the callbacks run at once.
        if (_movingCount == 0)
        {
            FinishMove();
        }
    }

    public bool GetMoveState()
    {
        return _movingCount > 0;
    }

    public void OnItemMoveFinihed()
    {
        _movingCount--;
        if (_movingCount <= 0)
        {
            FinishMove();
        }
    }

    private void FinishMove()
    {
        _movingCount = 0;
        _movingItems.Clear();
        // The list is copied and cleared first, so a callback that starts a new move queues into a
        // fresh list.
        List<Action> callbacks = new List<Action>(_callbacks);
        _callbacks.Clear();
        foreach (Action callback in callbacks)
        {
            if (callback != null)
            {
                callback();
            }
        }
    }
}
