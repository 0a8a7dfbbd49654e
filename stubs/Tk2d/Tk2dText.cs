// Stand-in for 2D Toolkit's text mesh and font data: keep what is set on them and nothing else; the text mesh's renderer is as big as its text.
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour
{
    private string _text = "";
    private Vector3 _scale = Vector3.one;

    public string text
    {
        get { return _text; }
        set
        {
            _text = value ?? "";
            Resize();
        }
    }

    public Vector3 scale
    {
        get { return _scale; }
        set
        {
            _scale = value;
            Resize();
        }
    }

    public Color color { get; set; } = Color.white;

    public tk2dFontData font { get; set; }

    public TextAnchor anchor { get; set; } = TextAnchor.LowerLeft;

    public float Spacing { get; set; }

    public float LineSpacing { get; set; }

    public void Commit()
    {
        Resize();
    }

    /// <summary>Sizes the renderer (so Renderer.bounds) as the text: half a unit a character of the longest line wide, a unit a line high, times scale.</summary>
    private void Resize()
    {
        Renderer renderer = GetComponent<Renderer>();
        if (renderer != null)
        {
            string[] lines = _text.Split('\n');
            renderer._size = _text.Length == 0 ? Vector3.zero : new Vector3(lines.Max(l => l.Length) * 0.5f * _scale.x, lines.Length * _scale.y, 0f);
        }
    }
}

public class tk2dFontData : MonoBehaviour
{
    public Material material;
}
