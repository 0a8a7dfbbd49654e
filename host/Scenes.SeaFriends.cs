// The scene "seafriends" as the host builds it: SavedFishesController with a screen for each 4 seasons, the season buttons and the paging buttons.
using UnityEngine;

public static partial class Scenes
{
    public const int SeaFriendsScreens = (OpenedLevelData.SEASONS_COUNT + SavedFishesController.SEASON_PER_SCREEN - 1) / SavedFishesController.SEASON_PER_SCREEN;

    /// <summary>
    /// The sea-friends screen: "Screen1".."Screen14", each showing the four friends of each of its 4 seasons, the
    /// buttons "SeasonButton1".."SeasonButton4" of the seasons of the screen shown (a tap opens that season's map),
    /// "LeftButton" and "RightButton" that page through the screens, and "ExitButton" back to the map.
    /// </summary>
    [Scene("seafriends")]
    private static void BuildSeaFriends()
    {
        GameObject root = Root("SeaFriends");
        SavedFishesController controller = root.AddComponent<SavedFishesController>();
        controller.ExitButton = Button(root, "ExitButton");
        controller.LeftButton = Button(root, "LeftButton");
        controller.RightButton = Button(root, "RightButton");

        SavedFishesGroup[] groups = new SavedFishesGroup[SeaFriendsScreens];
        for (int i = 0; i < groups.Length; i++)
        {
            groups[i] = Child<SavedFishesGroup>(root, "Screen" + (i + 1));
            groups[i].subgroups = new SavedFishesSubgroup[SavedFishesController.SEASON_PER_SCREEN];
            for (int j = 0; j < groups[i].subgroups.Length; j++)
            {
                GameObject season = Child(groups[i].gameObject, "Season" + (j + 1), typeof(SavedFishesSubgroup));
                tk2dSprite[] friends = new tk2dSprite[SavedFishesController.SEASON_PER_SCREEN];
                for (int k = 0; k < friends.Length; k++)
                {
                    friends[k] = Child<tk2dSprite>(season, "Friend" + (k + 1));
                }
                Set(season.GetComponent<SavedFishesSubgroup>(), "_friends", friends);
                groups[i].subgroups[j] = season.GetComponent<SavedFishesSubgroup>();
            }
        }
        Set(controller, "groups", groups);

        // Each season button is itself the item tapped.
        SavedFishedButton[] buttons = new SavedFishedButton[SavedFishesController.SEASON_PER_SCREEN];
        for (int i = 0; i < buttons.Length; i++)
        {
            tk2dUIItem item = Button(root, "SeasonButton" + (i + 1), typeof(SavedFishedButton));
            buttons[i] = item.GetComponent<SavedFishedButton>();
            Set(buttons[i], "_button", item);
        }
        Set(controller, "_buttons", buttons);
    }
}
