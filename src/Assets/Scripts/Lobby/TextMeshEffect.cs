/// <summary>
/// Kinds of effect drawn around text: none, an outline or a shadow.
/// </summary>
public enum TextMeshEffect
{
    None,
    Outline,
    Shadow
}
