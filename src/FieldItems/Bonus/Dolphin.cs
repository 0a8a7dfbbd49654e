/*
 * Runs the dolphin bonus along one column. Activate gets the items to hit from the field
 * controller, and Update moves the dolphin from just before the first row to just past the last,
 * reporting each item as its row is reached. It stops once past the last row and either nothing
 * was to hit or OnTilesDestroyed has been called; then it hides, tells the field controller and
 * calls back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Dolphin : MonoBehaviour
{
    private const float ROW_TIME = 0.1f;

    public FieldController FieldController;

    List<BaseItem> _items;
    Action _callback;
    Vector3 _swimStart;
    Vector3 _swimEnd;
    float _timer;
    bool _isSwimming;
    bool _isTilesDestroyed;

    public void Activate(BaseItem item, Action callback)
    {
        _callback = callback;
        // The HashSet drops duplicate items before sorting by J, so each one is reported once.
        _items = new List<BaseItem>(new HashSet<BaseItem>(FieldController.UseDolphin(item.Coords, this)));
        _items.Sort((a, b) => a.Coords.J.CompareTo(b.Coords.J));
        _isTilesDestroyed = _items.Count == 0;

        _swimStart = FieldController.FieldParent.TransformPoint(item.GetLocalPosition(new ItemCoords(item.Coords.I, -1)));
        _swimEnd = FieldController.FieldParent.TransformPoint(item.GetLocalPosition(new ItemCoords(item.Coords.I, Constants.TILES_VERTICAL)));
        transform.position = _swimStart;
        _timer = 0f;
        _isSwimming = true;
        gameObject.SetActive(true);
    }

    public void OnTilesDestroyed()
    {
        _isTilesDestroyed = true;
    }

    void Update()
    {
        if (_isSwimming)
        {
            _timer += Time.deltaTime;
            // Row starts at -1 and rises by one per ROW_TIME. After 0.35 s it is 2.5, so items
            // with J up to 2 are hit, and the dolphin is 3.5/9 of the way along.
            float row = _timer / ROW_TIME - 1f;
            transform.position = Vector3.Lerp(_swimStart, _swimEnd, (row + 1f) / (Constants.TILES_VERTICAL + 1));

            while (_items.Count > 0 && _items[0].Coords.J <= row)
            {
                BaseItem item = _items[0];
                _items.RemoveAt(0);
                FieldController.ReportDolphinCollides(item);
            }

            if (row >= Constants.TILES_VERTICAL && _isTilesDestroyed)
            {
                _isSwimming = false;
                gameObject.SetActive(false);
                FieldController.ReportDolphinFinished();
                if (_callback != null)
                {
                    _callback();
                }
            }
        }
    }
}
