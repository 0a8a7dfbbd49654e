/// <summary>
/// The special season being played. The ordinary game (no special season) stands under four names in the
/// callers: None, Disabled, Normal and Repeat all mean it, so they are one value.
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
