/*
 * Builds a support email whose body starts with the device id, app version and device model,
 * followed by the caller's text, and hands it to AppController.SendEmail. The address is chosen by
 * platform.
 */
using UnityEngine;

/// <summary>
/// Send email for platform
/// </summary>
public class EmailHelper : MonoBehaviour
{
    private const string ANDROID_EMAIL = "android.support@support.example";
    private const string APPLE_EMAIL = "apple.support@support.example";

    public static void SendEmail(string header, string messageDescribe)
    {
        string email = SelectAddress();
        if (!string.IsNullOrEmpty(email))
        {
            string message = string.Format("Id: {0}\nVersion: {1}\nDevice: {2}\n{3}",
                AppController.GetInstance().AnalyticsSender.IdBridge.GetAndroidID(),
                AppController.GetInstance().AnalyticsSender.bundle_version, SystemInfo.deviceModel, messageDescribe);
            Debug.Log(message);
            AppController.SendEmail(email, header, message);
        }
        else
        {
            Debug.LogError("support email on exitst for this platform!");
        }
    }

    /// <summary>
    /// Android and the editor share one address and iPhone uses another. Any other platform gets an
    /// empty string, which makes SendEmail log an error and send nothing.
    /// </summary>
    private static string SelectAddress()
    {
        if (Application.platform == RuntimePlatform.Android || Application.isEditor)
            return ANDROID_EMAIL;
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            return APPLE_EMAIL;
        else
            return string.Empty;
    }
}
