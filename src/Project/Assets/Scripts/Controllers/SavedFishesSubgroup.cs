using UnityEngine;

/// <summary>
/// One season on the sea-friends screen: its four friends, saved at the season's levels 10, 20, 30 and 40,
/// each shown in colour once saved and as a dark silhouette until then. A season past the last is hidden.
/// </summary>
public class SavedFishesSubgroup : MonoBehaviour
{
    private static readonly Color NOT_SAVED_COLOR = new Color(0f, 0f, 0f, 0.5f);

    [SerializeField]
    private tk2dSprite[] _friends;

    public void EnableItem(int season)
    {
        if (season >= OpenedLevelData.SEASONS_COUNT)
        {
            gameObject.SetActive(false);
            return;
        }

        for (int i = 0; i < _friends.Length; i++)
        {
            int level = (i + 1) * SeafriendType.LEVELS_PER_FRIEND - 1;
            bool saved = UserDataHolder.IsLevelPassed(season, level, LevelType.Normal);
            _friends[i].SetSprite(SeafriendType.GetSeafriendId(season, level));
            _friends[i].color = saved ? Color.white : NOT_SAVED_COLOR;
        }
    }
}
