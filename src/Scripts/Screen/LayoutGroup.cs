/*
 * Gives a UI block a fixed vertical size that counts as zero while its object is inactive in the
 * hierarchy, and lets callers move it.
 */
using UnityEngine;

public class LayoutGroup : MonoBehaviour 
{
    [SerializeField]
    private float _verticalSize;

    private Transform _transform;

	public virtual float GetVerticalSize()
    {
        if (this.gameObject.activeInHierarchy)
        {
            return _verticalSize;
        }
        return 0;
    }

    public virtual void ChangeLocalPosition(Vector3 position)
    {
        // The Transform is looked up on the first move only and reused afterwards.
        if (_transform == null)
        {
            _transform = this.GetComponent<Transform>();
        }

        _transform.localPosition = position;
    }
}
