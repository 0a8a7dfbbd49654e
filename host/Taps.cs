// The player's taps, as the host gives them: finds the active object of a name and taps it (its tk2dUIItem, else its OnMouseDown/OnMouseUp), or reads the texts shown under it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Taps
{
    /// <summary>
    /// Taps the active object named name (or whose path ends with name, as "GameExitWindow/ExitButton"); the newest one
    /// when several match. A tk2dUIItem is clicked; an object without one gets OnMouseDown and OnMouseUp, as a tap on a
    /// tile does. An exception the game's handler throws is logged and kept in Engine.Exceptions, as Unity does.
    /// Returns false when no such object is active.
    /// </summary>
    public static bool Click(string name)
    {
        GameObject target = Find(name);
        if (target == null)
        {
            return false;
        }
        try
        {
            tk2dUIItem item = target.GetComponent<tk2dUIItem>();
            if (item != null)
            {
                item.SimulateClick();
            }
            else
            {
                target.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
                target.SendMessage("OnMouseUp", null, SendMessageOptions.DontRequireReceiver);
            }
        }
        catch (Exception e)
        {
            Engine.Exceptions.Add(e);
            Debug.LogException(e);
        }
        return true;
    }

    /// <summary>The active object named name (or whose path ends with name), the newest when several match; else null.</summary>
    public static GameObject Find(string name)
    {
        return Objects().LastOrDefault(go => go.name == name || PathOf(go) == name || PathOf(go).EndsWith("/" + name));
    }

    /// <summary>
    /// The texts shown under the active object named name (found as Find does): one "path: text" for each text mesh
    /// (tk2dTextMesh or TextMesh) that is active, with its renderer on and not empty, by its path from that object (as
    /// "LivesPanel/LivesCount: 5"); null when no such object is active.
    /// </summary>
    public static IEnumerable<string> Texts(string name)
    {
        GameObject target = Find(name);
        if (target == null)
        {
            return null;
        }
        int start = PathOf(target).Length - target.name.Length;
        return target.GetComponentsInChildren<Component>()
            .Where(c => (c is tk2dTextMesh || c is TextMesh) && (c.GetComponent<Renderer>() == null || c.GetComponent<Renderer>().enabled))
            .Select(c => new { c.gameObject, Text = c is tk2dTextMesh mesh ? mesh.text : ((TextMesh)c).text })
            .Where(t => t.Text.Length > 0)
            .Select(t => PathOf(t.gameObject).Substring(start) + ": " + t.Text)
            .ToList();
    }

    /// <summary>The paths of the active objects that have an enabled tk2dUIItem.</summary>
    public static IEnumerable<string> Clickable()
    {
        return UnityEngine.Object.FindObjectsOfType<tk2dUIItem>().Select(item => PathOf(item.gameObject));
    }

    /// <summary>The object's path from its root, as "MapGUI/Levels/Level1".</summary>
    public static string PathOf(GameObject go)
    {
        string path = go.name;
        for (Transform parent = go.transform.parent; parent != null; parent = parent.parent)
        {
            path = parent.name + "/" + path;
        }
        return path;
    }

    private static IEnumerable<GameObject> Objects()
    {
        return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Distinct();
    }
}
