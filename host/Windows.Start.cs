// The window prefabs of the start, the menu and the map (level start, season paywall, quest and its reward, daily bonus, exit, info, language), as the preloader's inspector lists them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Windows
{
    [Windows]
    private static void Start(List<WindowsController.WindowPrefab> windows)
    {
        LevelWindow(Add(windows, WindowType.LevelStart, typeof(LevelStartWindow)));

        GameObject openSeason = Add(windows, WindowType.OpenSeason, typeof(OpenSeasonWindow));
        OpenSeasonWindow openSeasonWindow = openSeason.GetComponent<OpenSeasonWindow>();
        openSeasonWindow.BackgroudLength = new[] { 520f, 600f };
        openSeasonWindow.PanelPosition = new[] { -40f, -80f };
        // The price on the action button, centred with the coin at its left ("Free" has no coin).
        openSeasonWindow.ActionButton = Scenes.Button(openSeason, "ActionButton");
        openSeasonWindow.ButtonCoin = Scenes.Child(openSeasonWindow.ActionButton.gameObject, "Coin", typeof(tk2dSprite));
        openSeasonWindow.ActionText = TextWithSprite<TextWithSpriteFormatterCentered>(
            Scenes.Child<TextMeshController>(openSeasonWindow.ActionButton.gameObject, "Text"), openSeasonWindow.ButtonCoin, false);

        GameObject quest = Add(windows, WindowType.Quest, typeof(QuestWindow));
        QuestWindow questWindow = quest.GetComponent<QuestWindow>();
        questWindow.TaskNodes = new List<UIStateCompleteController>();
        foreach (string task in new[] { "LevelsTask", "SocialNetTask", "FriendsTask" })
        {
            questWindow.TaskNodes.Add(Scenes.Child<UIStateCompleteController>(quest, task));
        }
        // The get button's state controller makes it tappable only while all the tasks are done.
        questWindow.GetButton = Scenes.Button(quest, "GetButton", typeof(UIStateController));
        questWindow.GetButtonStateController = questWindow.GetButton.GetComponent<UIStateController>();
        Scenes.Set(questWindow.GetButtonStateController, "ClickHandler", questWindow.GetButton);
        // "Take 300" on it, the coin at its right.
        questWindow.GetButtonTextController = Scenes.Child<TextMeshController>(questWindow.GetButton.gameObject, "Text");
        questWindow.textWithSpriteFormatter = TextWithSprite<TextWithSpriteFormatter>(
            questWindow.GetButtonTextController, Scenes.Child(questWindow.GetButton.gameObject, "Coin", typeof(tk2dSprite)), true);

        // The reward of the viral quest (and of the video on the map): one coin node, or up to 3 rewards side by side.
        GameObject reward = Add(windows, WindowType.Reward, typeof(RewardWindow));
        Scenes.Set(reward.GetComponent<RewardWindow>(), "_singlePanel", AddRewardPanel<SingleCoinRewardNode>(reward, "SinglePanel", 1));
        Scenes.Set(reward.GetComponent<RewardWindow>(), "_multiplePanel", AddRewardPanel<RewardNodePurchase>(reward, "MultiplePanel", 4));

        Add(windows, WindowType.DailyBonus, typeof(DailyBonusWindow));
        Add(windows, WindowType.DailyBonusCheck, typeof(DailyBonusCheckWindow));
        Add(windows, WindowType.GameExit, typeof(GameExitWindow));
        Add(windows, WindowType.Confirm, typeof(ConfirmWindow));
        Add(windows, WindowType.Info, typeof(InfoWindow));
        Add(windows, WindowType.Help, typeof(WindowWithClose), "HelpWindow");
        Add(windows, WindowType.BlockSeason, typeof(WindowWithClose), "BlockSeasonWindow");
        Add(windows, WindowType.ComingSoon, typeof(WindowWithClose), "ComingSoonWindow");

        // One button per language, in the order of LangType.
        GameObject language = Add(windows, WindowType.Language, typeof(LanguageWindow));
        List<LanguageButton> buttons = new List<LanguageButton>();
        foreach (LangType lang in Enum.GetValues(typeof(LangType)))
        {
            buttons.Add(Scenes.Button(language, "Lang" + lang, typeof(LanguageButton)).GetComponent<LanguageButton>());
        }
        Scenes.Set(language.GetComponent<LanguageWindow>(), "_buttons", buttons.ToArray());
    }

    /// <summary>A text laid out with the sprite beside it, at its right or its left, by a formatter T on the text's parent.</summary>
    private static T TextWithSprite<T>(TextMeshController text, GameObject sprite, bool right) where T : TextWithSpriteFormatter
    {
        // The text mesh is linked in the prefab: the window lays the text out in its OnEnable, before the text's Awake.
        text.TextMesh = text.GetComponent<tk2dTextMesh>();
        T formatter = text.transform.parent.gameObject.AddComponent<T>();
        Scenes.Set(formatter, "_textMeshController", text);
        Scenes.Set(formatter, "_spriteTransform", sprite.transform);
        Scenes.Set(formatter, "_right", right);
        return formatter;
    }

    /// <summary>
    /// The inspector data of a level window (BaseLevelWindow: the start window, the win window): the version buttons
    /// Normal (its icons Stars0..Stars3 for the stars won), Jar and Time (an icon each for "not won" and "won"), 3 goal
    /// nodes, 3 seashells, and the social panel's layouts: its items (0 friends' top, 1 the invite button, 2 the login
    /// group) shown per mode (Online, Invite, Offline), the RU and EN login layouts, the RU login buttons VK and OK, the
    /// EN one Facebook, and the reward icon. The win window's new seashell flies in (animatedSeashells).
    /// </summary>
    public static void LevelWindow(GameObject window, bool animatedSeashells = false)
    {
        GameObject types = Scenes.Child(window, "_levelTypePanel", typeof(LevelTypePanel));
        List<LevelTypeButton> typeButtons = new List<LevelTypeButton>();
        foreach (LevelType type in new[] { LevelType.Normal, LevelType.Jar, LevelType.Time })
        {
            // The normal version's button shows the stars won (icon i for i stars), the others whether they are won.
            bool stars = type == LevelType.Normal;
            GameObject button = Scenes.Child(types, type + "Button", stars ? typeof(StarsLevelTypeButton) : typeof(LevelTypeButton));
            LevelTypeButton typeButton = button.GetComponent<LevelTypeButton>();
            Scenes.Set(typeButton, "_type", type);
            Scenes.Set(typeButton, "_icons", Enumerable.Range(0, stars ? 4 : 2).Select(i => Scenes.Child(button, (stars ? "Stars" : "Icon") + i)).ToArray());
            typeButtons.Add(typeButton);
        }
        Scenes.Set(types.GetComponent<LevelTypePanel>(), "_buttons", typeButtons.ToArray());

        GameObject tasks = Scenes.Child(window, "_taskPanel", typeof(TaskPanelSpecial));
        GameObject nodes = Scenes.Child(tasks, "Nodes");
        Scenes.Set(tasks.GetComponent<TaskPanelSpecial>(), "_nodesParent", nodes.transform);
        Scenes.Set(tasks.GetComponent<TaskPanelSpecial>(), "_nodeOffset", new Vector3(120f, 0f, 0f));
        Scenes.Set(tasks.GetComponent<TaskPanelSpecial>(), "_nodes", new[] { 1, 2, 3 }
            .Select(i => Scenes.Child<TaskPanelNode>(nodes, "Task" + i)).ToArray());

        GameObject social = Scenes.Child(window, "_socialPanel", typeof(LevelWindowSocialPanel));
        LevelWindowSocialPanel panel = social.GetComponent<LevelWindowSocialPanel>();
        GameObject loginGroup = Scenes.Child(social, "LoginGroup");
        Scenes.Set(panel, "_layoutItems", new[] { Scenes.Child(social, "FriendsTop"), Scenes.Button(social, "InviteButton").gameObject, loginGroup });
        Scenes.Set(panel, "_layouts", new[]
        {
            new LevelWindowSocialPanelLayout { State = new[] { true, true, false }, BackgroundLength = 260f, InvitePosition = -100f },
            new LevelWindowSocialPanelLayout { State = new[] { false, true, false }, BackgroundLength = 160f, InvitePosition = 0f },
            new LevelWindowSocialPanelLayout { State = new[] { false, false, true }, BackgroundLength = 200f, InvitePosition = 0f }
        });
        GameObject ruLogin = Scenes.Child(loginGroup, "LoginRU");
        GameObject enLogin = Scenes.Child(loginGroup, "LoginEN");
        Scenes.Set(panel, "_localizedLayouts", new[] { ruLogin, enLogin });
        // A RU button's index + 1 is its SocialNetworkType: VK, OK, Facebook.
        Scenes.Set(panel, "_ruAuthButtons", new[] { Scenes.Button(ruLogin, "VKLoginButton"), Scenes.Button(ruLogin, "OKLoginButton"), Scenes.Button(ruLogin, "FBLoginButton") });
        Scenes.Set(panel, "_enAuthButton", Scenes.Button(enLogin, "FBLoginButton"));
        Scenes.Set(panel, "_rewardIcons", new[] { Scenes.Child(social, "RewardIcon") });

        BaseLevelWindow levelWindow = window.GetComponent<BaseLevelWindow>();
        Scenes.Set(levelWindow, "_levelTypePanel", types.GetComponent<LevelTypePanel>());
        Scenes.Set(levelWindow, "_taskPanel", tasks.GetComponent<TaskPanelSpecial>());
        Scenes.Set(levelWindow, "_seashellPanel", Scenes.LevelSeashells(window, animatedSeashells));
        Scenes.Set(levelWindow, "_socialPanel", panel);
    }
}
