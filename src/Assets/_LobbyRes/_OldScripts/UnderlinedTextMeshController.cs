/*
 * Draws an underline under a TextMeshController by cloning its GameObject as a child named
 * underline. The clone is filled with enough underscores to span the text's rendered width. One
 * underscore's width is measured lazily once, and the count is recomputed whenever the text raises
 * OnCommited.
 */
using UnityEngine;

[RequireComponent(typeof(TextMeshController))]
public class UnderlinedTextMeshController : MonoBehaviour
{
    public TextMeshController underline;
    public TextMeshController textMeshController;
    Renderer underlineRenderer;
    Renderer textRenderer;

    public float zOffset = -0.5f;

    float singleWidth = -1;

    /// <summary>
    /// Unity runs Awake on the clone during Instantiate. This flag makes that clone's copy of this
    /// component return at once instead of cloning again.
    /// </summary>
    static bool cloningUnderline;

    void Awake()
    {
        if (cloningUnderline)
        {
            return;
        }

        if (textMeshController == null)
        {
            textMeshController = GetComponent<TextMeshController>();
        }

        if (underline == null)
        {
            cloningUnderline = true;
            var underlineGo = Instantiate(textMeshController.gameObject, textMeshController.transform.position, textMeshController.transform.rotation);
            cloningUnderline = false;
            DestroyImmediate(underlineGo.GetComponent<UnderlinedTextMeshController>());
            underlineGo.name = "underline";
            underlineGo.transform.SetParent(textMeshController.transform, true);
            underline = underlineGo.GetComponent<TextMeshController>();
        }
        underline.transform.localPosition = new Vector3(0, 0, zOffset);
        textRenderer = textMeshController.GetComponent<Renderer>();
        underlineRenderer = underline.GetComponent<Renderer>();
    }

    void Start()
    {
        RefreshUnderline();
    }

    void OnEnable()
    {
        textMeshController.OnCommited += RefreshUnderline;
    }

    void OnDisable()
    {
        textMeshController.OnCommited -= RefreshUnderline;
    }

    void Init()
    {
        underline.Text = "_";
        underline.Commit();
        singleWidth = underlineRenderer.bounds.size.x;
    }

    void RefreshUnderline()
    {
        if (singleWidth<0)
        {
            Init();
        }
        float width = textRenderer.bounds.size.x;
        // Rounds up so the underline is never shorter than the text; width 2.5 with single width 1
        // gives 3 underscores.
        int underlineLength = Mathf.CeilToInt(width/singleWidth);
        string underlineString = new string('_', underlineLength);
        underline.Text = underlineString;
        underline.Commit();
    }
}
