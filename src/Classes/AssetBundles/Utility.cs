/*
 * Maps the running platform to a platform name string used for asset bundles.
 */
using UnityEngine;

namespace AssetBundles
{
    public class Utility
    {
        public static string GetPlatformName()
        {
            return GetPlatformForAssetBundles(Application.platform);
        }

        static private string GetPlatformForAssetBundles(RuntimePlatform platform)
        {
            switch (platform)
            {
                case RuntimePlatform.Android:
                    return "Android";
                case RuntimePlatform.IPhonePlayer:
                    return "iOS";
                case RuntimePlatform.WebGLPlayer:
                    return "WebGL";
                case RuntimePlatform.OSXWebPlayer:
                case RuntimePlatform.WindowsWebPlayer:
                    return "WebPlayer";
                case RuntimePlatform.WindowsPlayer:
                    return "Windows";
                case RuntimePlatform.OSXPlayer:
                    return "OSX";
                // Platforms not listed, including the editors, return null, so callers must handle
                // a missing name.
                default:
                    return null;
            }
        }
    }
}
