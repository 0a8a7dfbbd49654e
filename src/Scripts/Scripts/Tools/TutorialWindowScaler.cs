using UnityEngine;




/// <summary>
/// Scales a tutorial window's background height and a second sprite's width once. The factor comes
/// either from the text's size and line count or from a manual value, and scaling runs in edit mode
/// as well as play mode.
/// </summary>
[ExecuteInEditMode]
public class TutorialWindowScaler : MonoBehaviour
{
    public bool ScaleByText = true;
    public bool ManualAsLowerLimit =false;
    public float ManualScale = 1;
    public bool DontScaleDown = true;
    public Transform BGsprite;
    public Transform MMsprite;
    public TextMesh TutorialText;
    private float coeff = 2600;

    protected bool _isScaleFinished = false;


    void Start()
    {
        ApplyScale();
    }

    void OnEnable()
    {
        ApplyScale();
    }

    private void ApplyScale()
    {
        // Start and OnEnable both call this, but only the first call scales; text changes after
        // that are not applied while the flag stays set.
        if (_isScaleFinished) return;
        float scaleFactor = 1;
        // For example, fontSize 52 times characterSize 10, divided by 2600, gives 0.2. Times 3
        // lines that is 0.6, which DontScaleDown raises to 1.
        if (ScaleByText && TutorialText != null)
            scaleFactor = TutorialText.fontSize * TutorialText.characterSize / coeff * TutorialText.text.Split(new char[] { '\n' }).Length;
        else
            scaleFactor = ManualScale;
        if (DontScaleDown && scaleFactor < 1) scaleFactor = 1;
        if (ManualAsLowerLimit && scaleFactor < ManualScale) scaleFactor = ManualScale;
        if (BGsprite != null)
        {
            Vector3 lastScale = BGsprite.localScale;
            BGsprite.localScale = new Vector3(lastScale.x, scaleFactor, 1);
        }
        if (MMsprite != null)
            MMsprite.localScale = new Vector3(scaleFactor, 1, 1);
        _isScaleFinished = true;
    }
}
