/*
 * Shows a number with one mesh per digit, lowest digit in the first filter; negatives show as 0.
 * Leading zero digits are hidden, so 42 on four filters shows 4 and 2 only.
 */
using UnityEngine;

public class MeshNumbersController : MonoBehaviour
{
    [SerializeField]
    private MeshFilter[] _digitFilters;

    [SerializeField]
    private Mesh[] _digitMeshes;

    public void SetNumber(int number)
    {
        int rest = Mathf.Max(number, 0);
        for (int i = 0; i < _digitFilters.Length; i++)
        {
            _digitFilters[i].gameObject.SetActive(i == 0 || rest > 0);
            _digitFilters[i].sharedMesh = _digitMeshes[rest % 10];
            rest /= 10;
        }
    }
}
