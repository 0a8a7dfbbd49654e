// The window prefabs of the friends (the friends picker, the friend's help, the treasure and saved sea friend posts, the app rating, the special season's reward) and the level windows' mini-top, as the preloader's inspector lists them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SelectFriend;
using SocialArea;
using UnityEngine;

public static partial class Windows
{
    /// <summary>
    /// The friends' windows. Their close buttons are the blank ones of their fields (_closeButton, CloseButton) unless
    /// named here, and so are the spinners' groups and their success and failure marks. The parts of a game type are
    /// built here, each window its own (a blank field is linked to the only one of its type built anywhere).
    /// </summary>
    [Windows]
    private static void Friends(List<WindowsController.WindowPrefab> windows)
    {
        SelectFriendWindow(Add(windows, WindowType.SelectFriend, typeof(SelectFriendWindow)));

        // The friend who helps in the season (or the mermaid): the avatar picture is a renderer that takes the loaded texture.
        GameObject steps = Add(windows, WindowType.StepsFromFriend, typeof(StepsFromFriendWindow));
        StepsFromFriendWindow stepsWindow = steps.GetComponent<StepsFromFriendWindow>();
        stepsWindow.ButtonPlay = Scenes.Button(steps, "PlayButton");
        stepsWindow.PersonAvatar = Scenes.Child(steps, "PersonAvatar", typeof(MeshRenderer));

        // The chest's coins and the checkbox that posts the chest to the wall.
        GameObject treasure = Add(windows, WindowType.Treasure, typeof(TreasureWindow));
        Scenes.Set(treasure.GetComponent<TreasureWindow>(), "_panel", AddRewardPanel<RewardNodePurchase>(treasure, "RewardPanel", 1));
        Scenes.Set(treasure.GetComponent<TreasureWindow>(), "_shareCheckbox", Scenes.Button(treasure, "ShareCheckbox", typeof(tk2dUIToggleButton)).GetComponent<tk2dUIToggleButton>());
        Scenes.Set(treasure.GetComponent<TreasureWindow>(), "_takeButton", Scenes.Button(treasure, "TakeButton"));
        Scenes.Set(treasure.GetComponent<TreasureWindow>(), "_indication", Scenes.Child<BaseAsyncIndication>(treasure, "ShareIndication"));

        // The saved sea friend: the checkbox posts it to the wall when Take is pressed; the buttons (the spinner's
        // controls) hide while it posts and come back after a failure.
        GameObject saveFriend = Add(windows, WindowType.SaveFriend, typeof(SaveFriendWindow));
        SaveFriendWindow saveFriendWindow = saveFriend.GetComponent<SaveFriendWindow>();
        GameObject controls = Scenes.Child(saveFriend, "Controls");
        saveFriendWindow.CheckBox = Scenes.Button(controls, "ShareCheckbox", typeof(tk2dUIToggleButton)).GetComponent<tk2dUIToggleButton>();
        saveFriendWindow.TakeButton = Scenes.Button(controls, "TakeButton");
        saveFriendWindow.CancelButton = Scenes.Button(controls, "CancelButton");
        saveFriendWindow.textWithSpriteFormatter = Scenes.Child<TextWithSpriteFormatter>(saveFriend, "RewardText");
        saveFriendWindow.Indication = Scenes.Child<ShareIndication>(saveFriend, "ShareIndication");
        saveFriendWindow.Indication.Controlls = controls;
        saveFriendWindow.Indication.CancelText = Scenes.Child<GUILocalizedText>(saveFriendWindow.Indication.gameObject, "CancelText");

        // Five stars, each a button with its lit state and a background that pulses; Rate shows once a star is chosen.
        GameObject rate = Add(windows, WindowType.Rate, typeof(RateWindow));
        Scenes.Set(rate.GetComponent<RateWindow>(), "_rateButton", Scenes.Button(rate, "RateButton"));
        Scenes.Set(rate.GetComponent<RateWindow>(), "_laterButton", Scenes.Button(rate, "LaterButton"));
        Scenes.Set(rate.GetComponent<RateWindow>(), "_starsButtons", Enumerable.Range(1, 5).Select(i =>
        {
            tk2dUIItem item = Scenes.Button(rate, "Star" + i, typeof(StarButton));
            StarButton star = item.GetComponent<StarButton>();
            Scenes.Set(star, "tk2dButton", item);
            Scenes.Set(star, "_activeStateGameObject", Scenes.Child(item.gameObject, "Active"));
            Scenes.Set(star, "_starBackgroundSprite", Scenes.Child<tk2dSprite>(item.gameObject, "Background"));
            return star;
        }).ToList());

        // After the special season's last level: the reward is given when the window closes.
        Add(windows, WindowType.RewardWindowSpecial, typeof(WindowWithClose), "RewardWindowSpecial");
    }

    /// <summary>
    /// The friends picker: Facebook's list of two friends a row with a checkbox each (and "select all"), VK's list of one
    /// friend a row with a button each; the invite block or the request block (what the friends give); the search input;
    /// the main button with its spinner.
    /// </summary>
    private static void SelectFriendWindow(GameObject window)
    {
        SelectFriendWindow select = window.GetComponent<SelectFriendWindow>();
        Scenes.Set(select, "_mainButton", Scenes.Button(window, "MainButton"));
        Scenes.Set(select, "_checkboxButton", Scenes.Button(window, "SelectAllCheckbox", typeof(tk2dUIToggleControl)));
        Scenes.Set(select, "_inviteBlock", Scenes.Child(window, "InviteBlock"));
        Scenes.Set(select, "_mainButtonAsyncIndication", Scenes.Child<BaseAsyncIndication>(window, "MainButtonIndication"));
        Scenes.Set(select, "_textInput", Scenes.TextInput(window, "SearchInput", ""));
        RequestBlock request = Scenes.Child<RequestBlock>(window, "RequestBlock");
        Scenes.Set(request, "_quantityFormatter", Scenes.Child<TextWithSpriteFormatter>(request.gameObject, "Quantity"));
        Scenes.Set(select, "_requestBlock", request);

        SelectFriend.ScrollableArea single = PersonList<ScrollableAreaItemButton>(window, "SingleArea", ScrollDirection.Vertical, 5, 400f, 1, item =>
        {
            Scenes.Set(item, "_buttons", new List<tk2dUIItem> { Scenes.Button(item.gameObject, "ItemButton") });
        });
        SelectFriend.ScrollableArea twice = PersonList<ScrollableAreaItemCheckbox>(window, "DoubleArea", ScrollDirection.Vertical, 5, 400f, 2, item =>
        {
            Scenes.Set(item, "_checkboxes", Enumerable.Range(0, 2)
                .Select(j => Scenes.Button(Person(item, j), "Checkbox" + j, typeof(tk2dUIToggleControl)).GetComponent<tk2dUIToggleControl>()).ToList());
        });
        Scenes.Set(select, "_singleArea", single);
        Scenes.Set(select, "_doubleArea", twice);
    }

    /// <summary>
    /// A pooled list of persons (SelectFriend.ScrollableArea) with count rows of perRow persons each, in a drag area of
    /// areaSize; each row shows per person, under its Person{i} (which the row hides when that person has no data), a
    /// name, an avatar (the dummy sprite or the loaded picture) and a border.
    /// </summary>
    private static SelectFriend.ScrollableArea PersonList<TItem>(GameObject window, string name, ScrollDirection direction, int count, float areaSize,
        int perRow, Action<TItem> fillItem) where TItem : SelectFriend.ScrollableAreaItem
    {
        SelectFriend.ScrollableArea area = Scenes.Child<SelectFriend.ScrollableArea>(window, name);
        Scenes.Set(area, "PerItemData", perRow);
        TItem[] items = PoolArea<TItem>(area, direction, count, areaSize, perRow, true);
        foreach (TItem item in items)
        {
            Scenes.Set(item, "objects", Enumerable.Range(0, perRow).Select(i => Person(item, i)).ToArray());
            fillItem(item);
        }
        return area;
    }

    /// <summary>
    /// The inspector data of a pooled scroll list: the drag area (a button), the content that moves, the direction, the
    /// visible size and count pool items (of perRow persons each, each in its own Person{i} when persons) under the
    /// content.
    /// </summary>
    public static TItem[] PoolArea<TItem>(ScrollableAreaWithPool area, ScrollDirection direction, int count, float areaSize, int perRow,
        bool persons = false)
        where TItem : ScrollableAreaNamedPersonItem
    {
        GameObject content = Scenes.Child(area.gameObject, "Content");
        Scenes.Set(area, "_mainButton", Scenes.Button(area.gameObject, "DragArea"));
        Scenes.Set(area, "_content", content.transform);
        Scenes.Set(area, "_direction", direction);
        area.AreaSize = areaSize;
        TItem[] items = Enumerable.Range(1, count).Select(i =>
        {
            TItem item = Scenes.Child<TItem>(content, "Item" + i);
            for (int j = 0; persons && j < perRow; j++)
            {
                Scenes.Child(item.gameObject, "Person" + j);
            }
            Scenes.Set(item, "_nameTextMesh", PerPerson<TextMeshController>(item, "Name", perRow));
            Scenes.Set(item, "_avatarDummy", PerPerson<tk2dSprite>(item, "AvatarDummy", perRow).Cast<tk2dBaseSprite>().ToArray());
            Scenes.Set(item, "_realAvatar", PerPerson<MeshRenderer>(item, "Avatar", perRow));
            Scenes.Set(item, "_border", PerPerson<tk2dSprite>(item, "Border", perRow).Cast<tk2dBaseSprite>().ToArray());
            return item;
        }).ToArray();
        Scenes.Set(area, "_items", items.Cast<ScrollableAreaPoolItem>().ToArray());
        return items;
    }

    private static T[] PerPerson<T>(Component item, string name, int perRow) where T : Component
    {
        return Enumerable.Range(0, perRow).Select(i => Scenes.Child<T>(Person(item, i), name + i)).ToArray();
    }

    // The object that a row's person i is built under: its Person{i} where the row has one, else the row.
    private static GameObject Person(Component item, int i)
    {
        Transform person = item.transform.Find("Person" + i);
        return person != null ? person.gameObject : item.gameObject;
    }

    /// <summary>
    /// The level windows' mini-top, the friends' part of their social panel: under the panel's friends' top (its layout
    /// item 0) a horizontal pooled list of 4 persons, two and a half of them in view, each with a score and a cup for the
    /// places 1-3.
    /// </summary>
    public static void LevelWindowsMiniTop()
    {
        WindowsController controller = UnityEngine.Object.FindObjectOfType<WindowsController>();
        foreach (LevelWindowSocialPanel panel in controller.Windows.Select(w => w.Prefab.GetComponentInChildren<LevelWindowSocialPanel>()).Where(p => p != null))
        {
            FieldInfo layoutItems = typeof(LevelWindowSocialPanel).GetField("_layoutItems", BindingFlags.Instance | BindingFlags.NonPublic);
            MiniTopLevelWindow miniTop = Scenes.Child<MiniTopLevelWindow>(((GameObject[])layoutItems.GetValue(panel))[0], "MiniTop");
            foreach (ScrollableMiniTopItem item in PoolArea<ScrollableMiniTopItem>(miniTop, ScrollDirection.Horizontal, 4, 250f, 1))
            {
                Scenes.Set(item, "_scoreTextMesh", PerPerson<TextMeshController>(item, "Score", 1));
                Scenes.Set(item, "_placeSprite", PerPerson<tk2dSprite>(item, "Cup", 1));
            }
            Scenes.Set(panel, "_miniTopController", miniTop);
        }
    }
}

public static partial class Scenes
{
    /// <summary>The level windows' mini-top, after the preloader's builder, when every window prefab is in WindowsController's list.</summary>
    [Scene("preloader", Order = 1)]
    private static void BuildLevelWindowsMiniTop()
    {
        Windows.LevelWindowsMiniTop();
    }

    /// <summary>
    /// The map's panel of the player and the friends who play (MapGUIController's _friendPanel): a horizontal pooled list
    /// of 5 persons, 4 in view, each with a name and an avatar.
    /// </summary>
    [Scene("map", Order = 1)]
    private static void BuildMapFriendPanel()
    {
        Component map = (Component)UnityEngine.Object.FindObjectOfType(GameType("MapGUIController"));
        ScrollableFriendPanel panel = Child<ScrollableFriendPanel>(map.gameObject, "_friendPanel");
        Windows.PoolArea<ScrollableAreaNamedPersonItem>(panel, ScrollDirection.Horizontal, 5, 400f, 1);
        Set(map, "_friendPanel", panel);
    }
}
