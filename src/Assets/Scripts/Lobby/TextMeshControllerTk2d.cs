/*
 * Wraps a tk2dTextMesh so that text is set through Text and Commit. Commit can word-wrap by
 * measuring rendered width, then pushes the result to the main mesh and to every effect copy.
 * Effects are copies of this whole GameObject parented under it: one for a shadow, eight for an
 * outline, each stripped of this component and tinted with EffectColor. The position refresh
 * methods assume RefreshEffect has already built the matching copies. ChangeFont and
 * RefreshEffectMesh keep the copies' font and layout in step with the main mesh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(tk2dTextMesh))]
public class TextMeshControllerTk2d : MonoBehaviour
{
    public tk2dTextMesh TextMesh;

    public bool WordWrapEnabled;
    public int WordWrapPixelWidth;

    public string Text;

    public TextMeshEffect Effect;

    public tk2dTextMesh[] EffectsCopies;

    public Vector3 ShadowOffset;
    
    public float OutlineWidth;

    public Color EffectColor;

    /// <summary>
    /// Base scale for ChangeFont. It is never reassigned here, so the scale becomes the language
    /// factor on every axis; a factor of 1.2 gives (1.2, 1.2, 1.2).
    /// </summary>
    private Vector3 _defalutSize = Vector3.one;


    void Start()
    {
        TextMesh = GetComponent<tk2dTextMesh>();
    }

    /// <summary>
    /// Lets callers get a usable TextMesh and a non-null EffectsCopies before Start has run.
    /// </summary>
    public void TryFindTextMesh()
    {
        if (TextMesh == null)
        {
            TextMesh = GetComponent<tk2dTextMesh>();
        }
        if (EffectsCopies == null)
        {
            // An empty array keeps the foreach loops in Commit, ChangeFont and ClearEffect from
            // hitting null.
            EffectsCopies = new tk2dTextMesh[0];
        }
    }

    public void SetText(string text)
    {
        Text = text;
        Commit();
    }

    public void SetText(LangElement langElement)
    {
        Text = LangManager.GetText(langElement);
        Commit();
    }

    /// <summary>
    /// Leaves the measured text on the mesh. FormatText measures through this, and Commit
    /// overwrites the text afterwards.
    /// </summary>
    public float WidthText(string text)
    {
        if (TextMesh == null) return 0;
        TextMesh.text = text;
        // World-space width of the renderer bounds, so the transform's scale is included.
        return TextMesh.GetComponent<Renderer>().bounds.size.x;
    }

    public float GetWidth()
    {
        if (TextMesh == null) return 0;
        return TextMesh.GetComponent<Renderer>().bounds.size.x;
    }

    /// <summary>
    /// Same measurement as WidthText, but the mesh's previous text is put back.
    /// </summary>
    public float WidthTextWithoutChange(string text)
    {
        if (TextMesh == null) return 0;
        string origin = TextMesh.text;
        TextMesh.text = text;
        float width = TextMesh.GetComponent<Renderer>().bounds.size.x;
        TextMesh.text = origin;
        return width;
    }

    public string FormatText(string inputText)
    {
        // With wrapping off or a non-positive width, the input is returned untouched, and literal
        // backslash-n pairs are not converted.
        if (!WordWrapEnabled || WordWrapPixelWidth <= 0)
        {
            return inputText;
        }

        inputText = inputText.Replace("\\n", "\n");

        string processingString = string.Empty;
        string resultSting = string.Empty;
        // Splits on spaces only, dropping empty entries so runs of spaces collapse; newlines stay
        // inside words.
        List<string> inputReplace = new List<string>(inputText.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
        for (int i = 0; i < inputReplace.Count; i++)
        {
            string temp = processingString + inputReplace[i];
            // Greedy wrap: a line breaks once the candidate line reaches the width, but the first
            // word of a line is always kept even if it is too wide. For example, with width 100,
            // "aa bb" measuring 110 and "bb cc" measuring 90, "aa bb cc" gives "aa\nbb cc".
            if (processingString.Length > 0 && WordWrapPixelWidth <= WidthText(temp))
            {
                resultSting = resultSting + processingString.Trim() + "\n";
                processingString = inputReplace[i] + " ";
            }
            else
            {
                processingString = processingString + inputReplace[i] + " ";
            }
        }
        // Drops the trailing space added after the last word; empty or all-space input yields an
        // empty string.
        processingString = processingString.Trim().TrimEnd('\n');
        if (processingString.Length > 0)
        {
            resultSting = resultSting + processingString;
        }

        return resultSting;
    }

    public void ChangeFont(tk2dFontData font)
    {
        if (TextMesh.font != font)
        {
            TextMesh.font = font;
            TextMesh.GetComponent<Renderer>().sharedMaterial = font.material;

            // Resets the scale to base times the language factor, replacing any scale set
            // elsewhere.
            TextMesh.scale = _defalutSize*LangManager.GetCurrentFontSizeFactor();

            foreach (var copy in EffectsCopies)
            {
                copy.font = font;
                copy.GetComponent<Renderer>().material = font.material;

                copy.scale = _defalutSize * LangManager.GetCurrentFontSizeFactor();
            }
        }
    }
    
    /// <summary>
    /// The main mesh is only assigned when its text differs, while the copies are always assigned.
    /// </summary>
    public virtual void Commit()
    {
        string newText = FormatText(Text);
        if (TextMesh.text != newText)
        {
            TextMesh.text = newText;
        }

        foreach (var copy in EffectsCopies)
        {
            copy.text = newText;
        }
    }

    public void RefreshEffect()
    {
        // Old copies are destroyed first so that switching effects never stacks copies; None
        // leaves none.
        ClearEffect();
        switch (Effect)
        {
            case TextMeshEffect.None:
                break;
            case TextMeshEffect.Outline:
                CreateOutline();
                break;
            case TextMeshEffect.Shadow:
                CreateShadow();
                break;
        }
    }

    void CreateShadow()
    {
        EffectsCopies = new tk2dTextMesh[1];
        // ClearEffect has already removed the old copies, so the clone does not carry them.
        // Removing the clone's controller leaves a plain text mesh driven from here.
        var copy = Instantiate(gameObject);
        EffectsCopies[0] = copy.GetComponent<tk2dTextMesh>();
        var textController = EffectsCopies[0].GetComponent<TextMeshControllerTk2d>();
        DestroyImmediate(textController);
        // Parenting makes the offset local, so the copies follow this object.
        EffectsCopies[0].transform.parent = transform;
        EffectsCopies[0].transform.localPosition = ShadowOffset;
        EffectsCopies[0].color = EffectColor;
    }

    void CreateOutline()
    {
        EffectsCopies = new tk2dTextMesh[8];
        for (int i = 0; i < EffectsCopies.Length; i++)
        {
            var copy = Instantiate(gameObject);
            EffectsCopies[i] = copy.GetComponent<tk2dTextMesh>();
            var textController = EffectsCopies[i].GetComponent<TextMeshControllerTk2d>();
            DestroyImmediate(textController);
        }
        for (int i = 0; i < EffectsCopies.Length; i++)
        {
            EffectsCopies[i].transform.parent = transform;
            EffectsCopies[i].transform.localPosition = GetOutlineLocalPostionByIndex(i);
            EffectsCopies[i].color = EffectColor;
        }
    }

    /// <summary>
    /// Indices 0-3 sit a full OutlineWidth along each axis and 4-7 sit half that on each diagonal,
    /// all at ShadowOffset.z. With width 0.1, index 0 is (0.1, 0, z) and index 5 is (-0.05, 0.05,
    /// z); any other index gives zero.
    /// </summary>
    Vector3 GetOutlineLocalPostionByIndex(int index)
    {
        var diagOffset = OutlineWidth/2;
        switch (index)
        {
            case 0:
                return new Vector3(OutlineWidth, 0, ShadowOffset.z);
            case 1:
                return new Vector3(-OutlineWidth, 0, ShadowOffset.z);
            case 2:
                return new Vector3(0, OutlineWidth, ShadowOffset.z);
            case 3:
                return new Vector3(0, -OutlineWidth, ShadowOffset.z);
            case 4:
                return new Vector3(diagOffset, diagOffset, ShadowOffset.z);
            case 5:
                return new Vector3(-diagOffset, diagOffset, ShadowOffset.z);
            case 6:
                return new Vector3(diagOffset, -diagOffset, ShadowOffset.z);
            case 7:
                return new Vector3(-diagOffset, -diagOffset, ShadowOffset.z);
            default:
                return Vector3.zero;
        }
    }

    public void RefreshEffectMesh()
    {
        foreach (var copy in EffectsCopies)
        {
            // Destroyed copies compare equal to null in Unity and are skipped.
            if (copy != null)
            {
                copy.anchor = TextMesh.anchor;
                copy.scale = TextMesh.scale;
                copy.font = TextMesh.font;
                copy.Spacing = TextMesh.Spacing;
                copy.LineSpacing = TextMesh.LineSpacing;
            }
        }
    }

    public void RefreshEffectColor()
    {
        foreach (var copy in EffectsCopies)
        {
            if (copy != null)
            {
                copy.color = EffectColor;
            }
        }
    }

    public void RefreshShadowPostion()
    {
        // Expects the shadow copy at index 0.
        EffectsCopies[0].transform.localPosition = ShadowOffset;
    }

    public void RefreshOutlinePosition()
    {
        for (int i = 0; i < EffectsCopies.Length; i++)
        {
            EffectsCopies[i].transform.localPosition = GetOutlineLocalPostionByIndex(i);
        }
    }

    void ClearEffect()
    {
        foreach (var copy in EffectsCopies)
        {
            if (copy != null)
            {
                // Immediate destruction removes the copies before new ones are created in the same
                // call.
                DestroyImmediate(copy.gameObject);
            }
        }

        EffectsCopies = new tk2dTextMesh[0];
    }
}
