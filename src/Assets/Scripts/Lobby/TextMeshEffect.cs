/// <summary>
/// The effect a TextMeshControllerTk2d draws under its text with copies of the text mesh.
/// </summary>
public enum TextMeshEffect
{
    None,
    Outline,
    Shadow
}
