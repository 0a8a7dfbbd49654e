// The window prefabs of WindowsController.Windows, as the preloader scene's inspector lists them: one partial file per area.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>Marks a static method of Windows that adds an area's window prefabs to the list it is given.</summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class WindowsAttribute : Attribute
{
}

/// <summary>
/// Gathers the window prefabs that WindowsController shows: each partial file (Windows.Start.cs, Windows.Economy.cs ...)
/// has a static method marked [Windows] taking the list; Build calls them all. Run inside the preloader's builder, so
/// the prefabs' serialized references are filled.
/// </summary>
public static partial class Windows
{
    public static List<WindowsController.WindowPrefab> Build()
    {
        List<WindowsController.WindowPrefab> windows = new List<WindowsController.WindowPrefab>();
        foreach (MethodInfo method in typeof(Windows).GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        {
            if (method.IsDefined(typeof(WindowsAttribute)))
            {
                method.Invoke(null, new object[] { windows });
            }
        }
        return windows;
    }

    /// <summary>Adds the prefab of a window of type that shows the class windowClass; returns the prefab to set its inspector data.</summary>
    public static GameObject Add(List<WindowsController.WindowPrefab> windows, WindowType type, Type windowClass, string name = null)
    {
        if (windows.Exists(w => w.Type == type))
        {
            throw new InvalidOperationException("Two window prefabs for WindowType." + type);
        }
        GameObject prefab = Scenes.Prefab(name ?? windowClass.Name, windowClass);
        windows.Add(new WindowsController.WindowPrefab { Type = type, Prefab = prefab });
        return prefab;
    }
}
