/*
 * Each frame, in the editor too, shifts _transform along x so that the horizontal span covered by
 * the listed renderers is centred on the target renderer's bounds.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class AlignmentContainer : MonoBehaviour
{
    [SerializeField]
    private GameObject _target;
    [SerializeField]
    private Transform _transform;

    [SerializeField]
    private List<Renderer> _renderers = new List<Renderer>();

    private void Update()
    {
        var rendererGlobalBound = new Bounds();
        foreach (var rend in _renderers)
        {
            if (rendererGlobalBound.extents == Vector3.zero)
            {
                rendererGlobalBound = rend.bounds;
            }
            rendererGlobalBound.Encapsulate(rend.bounds);
        }

        var targetBbound = _target.GetComponent<Renderer>().bounds;

        var rendererLeft = (rendererGlobalBound.center - rendererGlobalBound.extents).x;
        var rendererRight = (rendererGlobalBound.center + rendererGlobalBound.extents).x;

        var targetBoundLeft = (targetBbound.center - targetBbound.extents).x;
        var targetBoundRight = (targetBbound.center + targetBbound.extents).x;

        var leftDiff = targetBoundLeft - rendererLeft;
        var rightDiff = targetBoundRight - rendererRight;

        // The average of the edge differences is the distance between the centres. Example:
        // renderers span x 2..6 and the target spans 0..10, so (-2 + 4) / 2 = 1 moves centre 4
        // onto centre 5.
        var finalDiff = (leftDiff + rightDiff)/2f;
        _transform.position = new Vector3(_transform.position.x + finalDiff, _transform.position.y, _transform.position.z);
    }
}
