/// <summary>
/// Special seasons; Disabled, Normal and Repeat share zero with None.
/// </summary>
public enum SpecialSeasonMode
{
    None = 0,
    Disabled = None,
    Normal = None,
    Repeat = None,
    March2016 = 1,
    Lily2016 = 2
}
