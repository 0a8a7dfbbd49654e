/*
 * Returns a device id for analytics, read once and then cached. On an Android device it asks the
 * system settings for android_id through JNI. When that gives nothing, or on another platform or
 * in the editor, it uses Unity's deviceUniqueIdentifier.
 */
using UnityEngine;

public class DeviceIdBridge
{
    private string _androidId;

    public string GetAndroidID()
    {
        if (string.IsNullOrEmpty(_androidId))
        {
            if (Application.platform == RuntimePlatform.Android && !Application.isEditor)
            {
                // The using blocks release each Java reference made for the call.
                using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                using (var activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                using (var resolver = activity.Call<AndroidJavaObject>("getContentResolver"))
                using (var secure = new AndroidJavaClass("android.provider.Settings$Secure"))
                {
                    _androidId = secure.CallStatic<string>("getString", resolver, "android_id");
                }
            }

            if (string.IsNullOrEmpty(_androidId))
            {
                _androidId = SystemInfo.deviceUniqueIdentifier;
            }
        }

        return _androidId;
    }
}
