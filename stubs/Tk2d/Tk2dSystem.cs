// Stand-in for 2D Toolkit's system settings, resource loading and camera: keep what is set on them and nothing else.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSystem : ScriptableObject
{
    private static readonly Dictionary<string, Component> _resources = new Dictionary<string, Component>();

    /// <summary>The asset platform ("1x", "2x" ...); kept only.</summary>
    public static string CurrentPlatform { get; set; } = "";

    /// <summary>A blank resource: a prefab (an asset, not in the scene) carrying a T, the same one for the same name.</summary>
    public static T LoadResourceByName<T>(string name) where T : Component
    {
        Component resource;
        if (!_resources.TryGetValue(name, out resource) || !(resource is T) || !resource)
        {
            resource = Engine.CreatePrefab(name, typeof(T)).GetComponent<T>();
            _resources[name] = resource;
        }
        return (T)resource;
    }
}

[RequireComponent(typeof(Camera))]
public class tk2dCamera : MonoBehaviour
{
    public float ZoomFactor { get; set; } = 1f;
}
