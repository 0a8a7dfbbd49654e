// Stand-in for Unity Ads (UnityEngine.Advertisements, the legacy Advertisement / UnityAds API): no ad network here.
// Initialize "loads" the video on the next frame (it fails when the device is offline); a ready ad plays for
// AdSeconds of stand-in time and then reports Finished, unless a test's own call set NextResult to Skipped or
// Failed.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public bool pause { get; set; }

        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class UnityAds
    {
        public static event Action OnVideoLoadingCompleted;

        public static event Action OnVideoLoadingFailed;

        /// <summary>Raised by the real SDK when its requests are redirected to localhost; the stand-in has no such redirect.</summary>
        public static event Action OnLocalhostRedirect;

        internal static void FireLoaded(bool succeeded)
        {
            Action handler = succeeded ? OnVideoLoadingCompleted : OnVideoLoadingFailed;
            if (handler != null)
            {
                handler();
            }
        }
    }

    public static class Advertisement
    {
        /// <summary>How long an ad plays, in stand-in seconds.</summary>
        public const float AdSeconds = 30f;

        private static bool _isLoaded;
        private static bool _isShowing;

        /// <summary>How the next ad ends: Finished unless a test sets Skipped or Failed; it goes back to Finished after each ad.</summary>
        public static ShowResult NextResult { get; set; } = ShowResult.Finished;

        public static bool allowPrecache { get; set; }

        public static bool isInitialized { get; private set; }

        public static bool isSupported
        {
            get { return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer; }
        }

        /// <summary>For tests: no ad loaded, none showing, the next one finishing, as a new install has it.</summary>
        public static void Reset()
        {
            isInitialized = false;
            _isLoaded = false;
            _isShowing = false;
            NextResult = ShowResult.Finished;
        }

        public static void Initialize(string appId, bool testMode)
        {
            if (isInitialized)
            {
                return;
            }
            isInitialized = true;
            Engine.AddUpdater(() =>
            {
                _isLoaded = Application.internetReachability != NetworkReachability.NotReachable;
                UnityAds.FireLoaded(_isLoaded);
                return false;
            });
        }

        public static bool isReady(string zoneId = null)
        {
            return isInitialized && _isLoaded && !_isShowing;
        }

        public static void Show(string zoneId = null, ShowOptions options = null)
        {
            Action<ShowResult> callback = options != null ? options.resultCallback : null;
            if (!isReady(zoneId))
            {
                Debug.Log("[UnityAds] no ad ready");
                if (callback != null)
                {
                    callback(ShowResult.Failed);
                }
                return;
            }
            _isShowing = true;
            Debug.Log("[UnityAds] showing an ad in zone " + (zoneId ?? "defaultZone"));
            float endTime = Time.time + AdSeconds;
            Engine.AddUpdater(() =>
            {
                if (Time.time < endTime)
                {
                    return true;
                }
                _isShowing = false;
                ShowResult result = NextResult;
                NextResult = ShowResult.Finished;
                if (callback != null)
                {
                    callback(result);
                }
                return false;
            });
        }
    }
}
