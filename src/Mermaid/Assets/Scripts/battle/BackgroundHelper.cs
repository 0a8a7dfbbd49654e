/*
 * Loads a season's map background sprite collection and reports it through OnBackgroundLoaded.
 * Seasons below BACKGROUND_IN_BUILD come from Resources. Later seasons come from an asset bundle
 * at the path built by GetBackgroundPath, read from the download cache if that version is there
 * and fetched otherwise. In the fetched case a placeholder is reported first through
 * OnBackgroundDummyDisplay. AdditionalCache downloads the next season's bundle into the cache once
 * the current season is available. ASSET_VERSION is used for both the cache checks and the
 * downloads, so a cached bundle is found only when the two match.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using System;
using Object = UnityEngine.Object;

public class BackgroundHelper 
{

	public event Action<tk2dSpriteCollectionData, int, BackgroundLoadSource, bool> OnBackgroundLoaded;
    public event Action<tk2dSpriteCollectionData, int> OnBackgroundDummyDisplay; 

    /// <summary>
    /// Changing this makes bundles cached under the old version count as not cached, so they are
    /// downloaded again.
    /// </summary>
    private const int ASSET_VERSION = 2;
	/// <summary>
	/// Seasons 0 and 1 ship in the build; indices from 2 up need a bundle.
	/// </summary>
	private const int BACKGROUND_IN_BUILD = 2;
	private bool _debug = false;
    /// <summary>
    /// When true, bundles are read from the local streaming assets folder, every season that is not
    /// built in counts as cached, and AdditionalCache walks all seasons instead of just the next
    /// one.
    /// </summary>
    private static readonly bool STREAMING_ASSETS_MODE = false;

    public IEnumerator LoadBackground(int seasonIndex, bool fromStart = false)
    {
        var backgrondSource = GetBackgroundSource(seasonIndex);
        if (backgrondSource == BackgroundLoadSource.GamePackage)
        {
            FireOnBackgroundLoaded(LoadFromResources(seasonIndex), seasonIndex, backgrondSource, fromStart);
        }
        else
        {
            var needRequest = false;
            if (backgrondSource == BackgroundLoadSource.AssetBundleCache)
            {
                needRequest = true;
            }
            else if (backgrondSource == BackgroundLoadSource.AssetBundleRemote)
            {
                // The placeholder is shown before the network check, so it appears even offline;
                // with no connection nothing more happens and OnBackgroundLoaded is not raised for
                // this call.
                FireOnBackgroundDummyDisplay(GetDummyBackground(), seasonIndex);
                if (Application.internetReachability != NetworkReachability.NotReachable)
                {
                    needRequest = true;
                }
                else
                {
                    Resources.UnloadUnusedAssets();
                }
                
            }

            if (needRequest)
            {
                var path = GetBackgroundPath(seasonIndex);
                // Gives the cached copy when this version is cached, and otherwise downloads it
                // and caches it.
                var www = WWW.LoadFromCacheOrDownload(path, ASSET_VERSION);
                yield return www;

                tk2dSpriteCollectionData background = null;
                if (string.IsNullOrEmpty(www.error))
                {
					var bundle = www.assetBundle;
					if (bundle != null)
                    {
						// The asset in the bundle has the same name as the Resources collection:
						// season index 3 loads MapBackground4.
						var request = bundle.LoadAssetAsync("MapBackground"+(seasonIndex + 1));
                        yield return request;

                        background = ((GameObject) request.asset).GetComponent<tk2dSpriteCollectionData>();
                        // Unload(false) frees the bundle but keeps the loaded background usable.
                        bundle.Unload(false);
                    }
                }
                else
                {
                    Debug.LogError(www.error);
                }
                // Raised even after a download error, with a null background, so listeners get
                // null in that case.
                FireOnBackgroundLoaded(background, seasonIndex, backgrondSource, fromStart);
                Resources.UnloadUnusedAssets();
            }
        }
    }

    public IEnumerator AdditionalCache(int seasonIndex)
    {
		var originalPath = GetBackgroundPath (seasonIndex);

		var candidate = 0;
		var candidatePath = string.Empty;

		// Prefetch runs only when the current season's background is already local, either built
		// in or cached.
		if (Caching.IsVersionCached (originalPath, ASSET_VERSION) || seasonIndex < BACKGROUND_IN_BUILD) 
		{
            var additionalCacheIndex = -1;
            var path = string.Empty;

            if (STREAMING_ASSETS_MODE)
            {
                for (var i = BACKGROUND_IN_BUILD; i < OpenedLevelData.SEASONS_COUNT; i++)
                {
                    candidate = i;
                    candidatePath = GetBackgroundPath(i);
                    if (!Caching.IsVersionCached(candidatePath, ASSET_VERSION))
                    {
                        additionalCacheIndex = candidate;
                        path = candidatePath;
                        break;
                    }
                }
            }
            else
            {
                // Example: seasonIndex 1 tries season 2, which is fetched only if it is below
                // SEASONS_COUNT and not yet cached; the last season has no next one, so nothing is
                // fetched.
                candidate = (seasonIndex + 1);
                candidatePath = GetBackgroundPath(candidate);
                if (candidate >= BACKGROUND_IN_BUILD && candidate < OpenedLevelData.SEASONS_COUNT &&
                    !Caching.IsVersionCached(candidatePath, ASSET_VERSION))
                {
                    additionalCacheIndex = candidate;
                    path = candidatePath;
                }
            }

			Log ("additional cache: " + additionalCacheIndex + " " + path);
			if (additionalCacheIndex >= 0 && !string.IsNullOrEmpty (path)) 
			{
				var www = WWW.LoadFromCacheOrDownload(path, ASSET_VERSION);
				yield return www;
				// Only the cache entry is needed, so the download is disposed without loading its
				// bundle.
				www.Dispose ();
			}
		}
	}

    public tk2dSpriteCollectionData GetDummyBackground()
    {
        // Season 0's collection serves as the placeholder.
        return tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("MapBackground1");
    }

    public BackgroundLoadSource GetBackgroundSource(int seasonIndex)
    {
        // Built-in seasons are checked first, so they win over any cache entry.
        if (IsAlreadyContainsBackground(seasonIndex))
        {
            return BackgroundLoadSource.GamePackage;
        }
        if (Caching.IsVersionCached(GetBackgroundPath(seasonIndex), ASSET_VERSION) || STREAMING_ASSETS_MODE)
        {
            return BackgroundLoadSource.AssetBundleCache;
        }
        return BackgroundLoadSource.AssetBundleRemote;
    }

    private void FireOnBackgroundLoaded(tk2dSpriteCollectionData data, int seasonIndex, BackgroundLoadSource source, bool fromStart)
    {
        if (OnBackgroundLoaded != null)
        {
            OnBackgroundLoaded(data, seasonIndex, source, fromStart);
        }
    }

    private void FireOnBackgroundDummyDisplay(tk2dSpriteCollectionData data, int seasonIndex)
    {
        if (OnBackgroundDummyDisplay != null)
        {
            OnBackgroundDummyDisplay(data, seasonIndex);
        }
    }

    private tk2dSpriteCollectionData LoadFromResources(int seasonIndex)
    {
        return tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>(GetBackgroundCollectionName(seasonIndex));
    }

    private bool IsAlreadyContainsBackground(int seasonIndex)
    {
        // Negative indices are not built in and fall through to the bundle sources.
        if (seasonIndex >= 0 && seasonIndex < BACKGROUND_IN_BUILD)
        {
            return true;
        }

        return false;
    }

    public static string GetBackgroundCollectionName(int seasonIndex)
    {
        return "MapBackground" + (seasonIndex + 1);
    } 

	public static string GetBackgroundPath(int seasonIndex)
	{
	    var platform = Application.platform;
        // The editor uses the Android bundles.
        if (Application.isEditor)
        {
            platform = RuntimePlatform.Android;
        }
		return BackgroundHelper.GetBackgroundPath (seasonIndex, platform);
	}

    public static string GetBackgroundPath(int seasonIndex, RuntimePlatform platform )
    {
        if (STREAMING_ASSETS_MODE)
        {
            var prefix = string.Empty;
            if (Application.isEditor)
            {
                prefix = "file://";
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                prefix = "file:/";
            }
         
            var result = new StringBuilder();
            result.Append(prefix);
            result.Append(Application.streamingAssetsPath);
            result.AppendFormat("/map_levels/mapbackground{0}", seasonIndex + 1);
            Debug.Log(result);
            return result.ToString();
        }

        // Bundle names are one-based, so season index 0 maps to mapbackground1, under a folder
        // named after the platform enum value such as Android or IPhonePlayer.
        var platformString = platform.ToString();
        return string.Format("https://assets-cdn.example/map_levels/unity5/{0}/mapbackground{1}", platformString, seasonIndex + 1);
    }

    private void Log(string log)
	{
		// Writes only when _debug is true.
		if (_debug) {
			Debug.Log ("[BackgroundHelper]: " + log);
		}
	}
}
