/*
 * Every frame, in play mode and in the editor, moves this object's x to the right edge of the
 * target renderer's bounds plus Offset.x.
 */
using UnityEngine;

[ExecuteInEditMode]
public class OffsetContainer : MonoBehaviour
{
    public Transform TargetTransform;
    public Vector3 Offset;
    private Transform _transform;

    void Start()
    {
        _transform = gameObject.GetComponent<Transform>();
    }
	
	void Update()
	{
	    var bounds = TargetTransform.gameObject.GetComponent<Renderer>().bounds;
	    // Example: bounds centre x 2, size x 4 and Offset.x 0.5 give x 4.5; y and z are left
	    // unchanged.
	    _transform.position = new Vector3((bounds.center + bounds.size / 2 + Offset).x, _transform.position.y, _transform.position.z);
	}
}
