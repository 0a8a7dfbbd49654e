// The window prefabs of the settings window and of the windows only it opens (VK groups, GameCenter), as the preloader's inspector lists them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Windows
{
    /// <summary>
    /// The settings window: its layout helper stacks, from the top, the options (music, sound, language, GameCenter),
    /// the profile (the network's icon and the logout button "ExitButton", shown when logged in), the login buttons (RU:
    /// VK, OK, FB; else one big FB button), the restore button (shown where the store restores), and at the bottom the
    /// help button, whose tap the item sends to the window (OnHelpButtonPressed). On the map and in a level the window
    /// is small: the profile and the login buttons are hidden.
    /// </summary>
    [Windows]
    private static void Settings(List<WindowsController.WindowPrefab> windows)
    {
        GameObject settings = Add(windows, WindowType.Settings, typeof(SettingsWindow));
        SettingsWindow window = settings.GetComponent<SettingsWindow>();
        window.CloseButton = SettingsButton(settings, "CloseButton");
        GameObject layout = Scenes.Child(settings, "Layout");

        GameObject options = Group(layout, "OptionsGroup", typeof(LayoutGroup), 120f);
        window.SettingsPanelTransform = Scenes.Child(options, "SettingsPanel").transform;
        window.MusicButton = SettingsButton(window.SettingsPanelTransform.gameObject, "MusicButton");
        window.MusicLine = Scenes.Child(window.MusicButton.gameObject, "MusicLine");
        window.SoundButton = SettingsButton(window.SettingsPanelTransform.gameObject, "SoundButton");
        window.SoundLine = Scenes.Child(window.SoundButton.gameObject, "SoundLine");
        window.LangButton = SettingsButton(window.SettingsPanelTransform.gameObject, "LangButton");
        Scenes.Child(window.LangButton.gameObject, "Flag", typeof(tk2dSprite));
        window.GameCenterButton = SettingsButton(window.SettingsPanelTransform.gameObject, "GameCenterButton");

        // The profile group shrinks by 70 for each of the network icon and the logout button that is hidden.
        GameObject profile = Group(layout, "ProfileGroup", typeof(LayoutGroupParent), 140f);
        window.SocialProfileMesh = Scenes.Child<TextMeshController>(profile, "SocialProfileMesh");
        window.SocialAvatar = Scenes.Child(profile, "SocialAvatar", typeof(MeshRenderer));
        window.SocialAvatar.SetActive(false);
        window.SocialIcon = SettingsButton(profile, "SocialIcon");
        Scenes.Child(window.SocialIcon.gameObject, "Icon", typeof(tk2dSprite));
        window.SocialIcon.gameObject.SetActive(false);
        window.ExitButton = SettingsButton(profile, "ExitButton");
        Scenes.Set(profile.GetComponent<LayoutGroupParent>(), "_perTransformSize", 70f);
        Scenes.Set(profile.GetComponent<LayoutGroupParent>(), "_targetChilds", new[] { window.SocialIcon.transform, window.ExitButton.transform });

        GameObject social = Group(layout, "SocialGroup", typeof(LayoutGroup), 120f);
        window.VKButton = SettingsButton(social, "VKButton");
        window.OKButton = SettingsButton(social, "OKButton");
        window.FBButton = SettingsButton(social, "FBButton");
        window.FBBigButton = SettingsButton(social, "FBBigButton");
        window.MapHiddenPanels = new[] { profile, social };

        window.RestorePurchasesButton = SettingsButton(layout, "RestorePurchasesButton");
        Scenes.Set(window.RestorePurchasesButton.gameObject.AddComponent<LayoutGroup>(), "_verticalSize", 80f);

        GameObject help = Group(layout, "HelpGroup", typeof(LayoutGroup), 80f);
        tk2dUIItem helpButton = SettingsButton(help, "HelpButton");
        helpButton.sendMessageTarget = settings;
        helpButton.SendMessageOnClickMethodName = "OnHelpButtonPressed";

        SettingsWindowLayoutHelper helper = settings.AddComponent<SettingsWindowLayoutHelper>();
        Scenes.Set(helper, "_groups", new[] { options, profile, social, window.RestorePurchasesButton.gameObject }
            .Select(g => g.GetComponent<LayoutGroup>()).ToArray());
        Scenes.Set(helper, "_bottomGroups", new[] { help.GetComponent<LayoutGroup>() });
        Scenes.Set(helper, "_sprite", Scenes.Child<tk2dSlicedSprite>(settings, "Background"));
        Scenes.Set(helper, "_defaultPosition", new Vector3(0f, -40f, 0f));
        Scenes.Set(helper, "_defaultSize", 120f);
        Scenes.Set(helper, "_layout", layout.transform);
        Scenes.Set(window, "_layoutHelper", helper);

        // The VK button's window: a button for the game's VK group.
        GameObject vkGroups = Add(windows, WindowType.VkGroups, typeof(VkGroupsWindow));
        Scenes.Set(vkGroups.GetComponent<VkGroupsWindow>(), "_closeButton", Scenes.Button(vkGroups, "_closeButton"));
        Scenes.Set(vkGroups.GetComponent<VkGroupsWindow>(), "_groupButtons", new[] { Scenes.Button(vkGroups, "GroupButton") });

        // No GameCenter window class in src: the GameCenter button's window is a window with a close button.
        GameObject gameCenter = Add(windows, WindowType.GameCenter, typeof(WindowWithClose), "GameCenterWindow");
        Scenes.Set(gameCenter.GetComponent<WindowWithClose>(), "_closeButton", Scenes.Button(gameCenter, "_closeButton"));
    }

    /// <summary>A button of the settings window: a tk2dUIItem with the collider that the window turns off during a login.</summary>
    private static tk2dUIItem SettingsButton(GameObject parent, string name)
    {
        return Scenes.Button(parent, name, typeof(BoxCollider));
    }

    /// <summary>A group of the settings layout with its height when shown.</summary>
    private static GameObject Group(GameObject parent, string name, System.Type type, float size)
    {
        GameObject group = Scenes.Child(parent, name, type);
        Scenes.Set(group.GetComponent(type), "_verticalSize", size);
        return group;
    }
}
