// The window prefabs of the settings window, as the preloader's inspector lists them.
using System.Collections.Generic;
using UnityEngine;

public static partial class Windows
{
    [Windows]
    private static void Settings(List<WindowsController.WindowPrefab> windows)
    {
        // The language button shows the current language's flag on a sprite under it.
        GameObject settings = Add(windows, WindowType.Settings, typeof(SettingsWindow));
        SettingsWindow settingsWindow = settings.GetComponent<SettingsWindow>();
        settingsWindow.LangButton = Scenes.Button(settings, "LangButton");
        Scenes.Child(settingsWindow.LangButton.gameObject, "Flag", typeof(tk2dSprite));
    }
}
