/// <summary>
/// Marks an icon active only where its index equals the star count.
/// </summary>
public class StarsLevelTypeButton : LevelTypeButton
{
    protected override bool IsIconActive(int index)
    {
        return _data.GetStars() == index;
    }
}
