// Stand-in for the Unity engine's AssetBundle: a downloaded file that names the assets it holds, as JSON
// { "bundle": "mapbackground3", "assets": [ "MapBackground3" ] }. The only assets the game loads from bundles
// are tk2d sprite collections (the map backgrounds), so an asset is a prefab GameObject of that name carrying
// a tk2dSpriteCollectionData. Loading is done at once; the request is already done when it is returned.
using System;
using System.Collections.Generic;
using System.Text;
using JsonObject;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private readonly List<string> _assetNames;
        private readonly List<GameObject> _loaded = new List<GameObject>();
        private bool _unloaded;

        private AssetBundle(string name, List<string> assetNames)
        {
            this.name = name;
            _assetNames = assetNames;
        }

        /// <summary>Reads a bundle file; null (and an error in the log) when the data is not one.</summary>
        internal static AssetBundle LoadFromMemory(byte[] binary)
        {
            try
            {
                JSON json = new JSON(Encoding.UTF8.GetString(binary));
                string[] assets = json.ToArray<string>("assets");
                if (assets.Length > 0)
                {
                    return new AssetBundle(json.ToString("bundle"), new List<string>(assets));
                }
            }
            catch (Exception)
            {
            }
            Debug.LogError("AssetBundle: the data is not an asset bundle");
            return null;
        }

        public AssetBundleRequest LoadAssetAsync(string name)
        {
            GameObject asset = null;
            if (!_unloaded && _assetNames.Contains(name))
            {
                asset = Engine.CreatePrefab(name, typeof(tk2dSpriteCollectionData));
                _loaded.Add(asset);
            }
            return new AssetBundleRequest(asset);
        }

        /// <summary>Frees the bundle; with unloadAllLoadedObjects the assets loaded from it are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            _unloaded = true;
            if (unloadAllLoadedObjects)
            {
                foreach (GameObject asset in _loaded)
                {
                    DestroyImmediate(asset);
                }
            }
            _loaded.Clear();
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Object asset)
        {
            this.asset = asset;
            Complete();
        }

        public Object asset { get; private set; }
    }
}
