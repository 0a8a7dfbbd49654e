// The scene "map" as the host builds it: MapGUIController with the 40 level buttons and the 6 bonus chests of a season, and the lives and coins panels.
using UnityEngine;

public static partial class Scenes
{
    public const int MapLevels = 40;
    public const int MapChests = 6;

    /// <summary>
    /// The sea map: the level buttons "Level1".."Level40" and the bonus chests "Chest1".."Chest6", each a tk2dUIItem with
    /// a PlayButtonController showing up to 3 seashells, laid along the map's path; the other buttons and indicators
    /// are the blank objects of MapGUIController's fields (SeasonIncreaseButton, CrabButton, SeafriendsButton ...).
    /// </summary>
    [Scene("map")]
    private static void BuildMap()
    {
        GameObject map = Root("MapGUI");
        // MapGUIController is internal to the game's assembly: its inspector is set as Unity's serializer does.
        Component controller = map.AddComponent(GameType("MapGUIController"));
        GameObject path = Child(map, "Levels");
        tk2dUIItem[] buttons = new tk2dUIItem[MapLevels];
        for (int i = 0; i < MapLevels; i++)
        {
            buttons[i] = LevelButton(path, "Level" + (i + 1), new Vector3((i % 2 == 0 ? -150f : 150f), i * 160f, 0f));
        }
        tk2dUIItem[] chests = new tk2dUIItem[MapChests];
        for (int i = 0; i < MapChests; i++)
        {
            chests[i] = LevelButton(path, "Chest" + (i + 1), new Vector3(300f, (i + 1) * MapLevels * 160f / (MapChests + 1), 0f));
        }
        Set(controller, "Buttons", buttons);
        Set(controller, "BonusButtons", chests);
    }

    private static tk2dUIItem LevelButton(GameObject parent, string name, Vector3 position)
    {
        tk2dUIItem button = Button(parent, name, typeof(PlayButtonController));
        button.transform.localPosition = position;
        GameObject[] seashells = new GameObject[3];
        for (int i = 0; i < seashells.Length; i++)
        {
            seashells[i] = Child(button.gameObject, "Seashell" + (i + 1));
        }
        Set(button.GetComponent<PlayButtonController>(), "_seashells", seashells);
        return button;
    }
}
