/// <summary>
/// Immutable value read by the level type panel and its buttons: seashell and star counts, plus a
/// flag that makes the panel show one seashell fewer until its refresh.
/// </summary>
public class LevelTypePanelData
{
    private readonly int _seashells;
    private readonly int _stars;
    private readonly bool _isNewSeashell;

    public LevelTypePanelData(int seashells, int stars, bool isNewSeashell)
    {
        _seashells = seashells;
        _stars = stars;
        _isNewSeashell = isNewSeashell;
    }

    public int GetSeashells()
    {
        return _seashells;
    }

    public int GetStars()
    {
        return _stars;
    }

    public bool IsNewSeashell()
    {
        return _isNewSeashell;
    }
}
