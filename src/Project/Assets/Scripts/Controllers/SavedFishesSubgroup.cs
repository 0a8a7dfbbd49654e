/*
 * Shows one season's sea friends: white if the friend's level is passed, otherwise dark and half
 * transparent. Seasons from SEASONS_COUNT on hide the group.
 */
using UnityEngine;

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
            // Friend i stands for the last level of its block; if LEVELS_PER_FRIEND were 5, friend
            // 0 would map to level 4.
            int level = (i + 1) * SeafriendType.LEVELS_PER_FRIEND - 1;
            bool saved = UserDataHolder.IsLevelPassed(season, level, LevelType.Normal);
            _friends[i].SetSprite(SeafriendType.GetSeafriendId(season, level));
            _friends[i].color = saved ? Color.white : NOT_SAVED_COLOR;
        }
    }
}
