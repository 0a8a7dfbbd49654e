// The scene "menu" as the host builds it: MenuGUIController with its buttons, and the settings panel.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// The main menu: the play buttons (the guest's one shows until a social login, then the logged-in one; each with
    /// its localized label), exit, play
    /// with friends, the windows tester, the app-update label (shown when an update is out), the login indicator and
    /// the login reward group; the settings button of the settings panel.
    /// </summary>
    [Scene("menu")]
    private static void BuildMenu()
    {
        GameObject menu = Root("MenuGUI");
        MenuGUIController controller = menu.AddComponent<MenuGUIController>();
        controller.PlayButtonIfGuest = Button(menu, "PlayButtonIfGuest");
        controller.PlayButtonIfLogined = Button(menu, "PlayButtonIfLogined");
        controller.PlayButtonIfLogined.gameObject.SetActive(false);
        // The logged-in button's label wakes with its button, so only the guest's is re-read on a refresh.
        controller.LocalizedTexts = new[] { Child<GUILocalizedText>(controller.PlayButtonIfGuest.gameObject, "Label") };
        controller.LocalizedTexts[0].Element = LangElement.PlayLabel;
        Child<GUILocalizedText>(controller.PlayButtonIfLogined.gameObject, "Label").Element = LangElement.PlayLabel;
        controller.ExitButton = Button(menu, "ExitButton");
        controller.PlayWithFriendsButton = Button(menu, "PlayWithFriendsButton");
        controller.WindowsTestButton = Button(menu, "WindowsTestButton");
        controller.AppUpdateButton = Button(menu, "AppUpdateButton");
        controller.AppUpdateButton.gameObject.SetActive(false);
        controller.Indicator = Child(menu, "Indicator");
        controller.Indicator.SetActive(false);
        controller.RewardGroup = Child(menu, "RewardGroup");
        controller.WindowPoint = Child(menu, "WindowPoint").transform;
        controller.WindowPoint.localPosition = new Vector3(0f, 0f, -100f);

        GameObject settings = Root("SettingsPanel");
        settings.AddComponent<SettingsPanelController>().SettingsButton = Button(settings, "SettingsButton");
    }
}
