/*
 * Drops the hoop from DROP_HEIGHT above a chosen item onto it over DROP_TIME seconds. Activate
 * registers the item with the field controller, and Update lowers the hoop and then asks the field
 * to use it on the target. Once OnTileDestroyed has been called, the hoop hides itself, ends the
 * hoop on the field and calls back.
 */
using System;
using UnityEngine;

public class Hoop : MonoBehaviour
{
    private const float DROP_TIME = 0.4f;
    private const float DROP_HEIGHT = 160f;

    public FieldController FieldController;

    BaseItem _target;
    Action _callback;
    Vector3 _dropStart;
    Vector3 _dropEnd;
    float _timer;
    bool _isDropping;
    bool _isTileDestroyed;

    public void Activate(BaseItem item, Action callback)
    {
        _target = item;
        _callback = callback;
        _isTileDestroyed = false;
        FieldController.PrepareHoop(item, this);

        _dropEnd = item.transform.position;
        _dropStart = _dropEnd + Vector3.up * DROP_HEIGHT;
        transform.position = _dropStart;
        _timer = 0f;
        _isDropping = true;
        gameObject.SetActive(true);
    }

    public void OnTileDestroyed()
    {
        _isTileDestroyed = true;
    }

    void Update()
    {
        if (_isDropping)
        {
            _timer += Time.deltaTime;
            // Clamping makes the last frame land exactly on the item; for example, 0.2 s in gives
            // progress 0.5, which is 80 units up.
            float progress = Mathf.Clamp01(_timer / DROP_TIME);
            transform.position = Vector3.Lerp(_dropStart, _dropEnd, progress);
            if (progress >= 1f)
            {
                _isDropping = false;
                FieldController.UseHoop(_target);
            }
        }
        else if (_isTileDestroyed)
        {
            _isTileDestroyed = false;
            gameObject.SetActive(false);
            FieldController.EndHoop();
            if (_callback != null)
            {
                _callback();
            }
        }
    }
}
