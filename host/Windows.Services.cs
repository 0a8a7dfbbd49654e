// The window prefabs of the services (app update), as the preloader's inspector lists them.
using System.Collections.Generic;
using UnityEngine;

public static partial class Windows
{
    [Windows]
    private static void Services(List<WindowsController.WindowPrefab> windows)
    {
        // The map shows it when the update server has a newer version; the changes text is measured by its renderer.
        GameObject appUpdate = Add(windows, WindowType.AppUpdate, typeof(AppUpdateWindow));
        Scenes.Set(appUpdate.GetComponent<AppUpdateWindow>(), "_message",
            Scenes.Child(appUpdate, "_message", typeof(TextMeshController), typeof(MeshRenderer)).GetComponent<TextMeshController>());
    }
}
