using UnityEngine;

/// <summary>
/// Shows a number with one mesh per digit (the echinus countdown): the first filter holds the units,
/// the next the tens, and so on; digits above the number's length are hidden.
/// </summary>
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
