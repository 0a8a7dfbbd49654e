/*
 * Shrinks the inherited vertical size by _perTransformSize for each inactive child in
 * _targetChilds, and never goes below zero.
 */
using UnityEngine;

public class LayoutGroupParent : LayoutGroup
{
    [SerializeField]
    private float _perTransformSize;
    [SerializeField]
    private Transform[] _targetChilds;

    public override float GetVerticalSize()
    {
        float result = base.GetVerticalSize();

        if (result > 0)
        {
            // Example: size 100, step 20, two of three children inactive gives 60.
            for (int i = 0; i < _targetChilds.Length; i++)
            {
                if (!_targetChilds[i].gameObject.activeInHierarchy)
                {
                    result -= _perTransformSize;
                }

                if (result < 0)
                {
                    return 0;
                }
            }
        }
        return result;
    }
}
