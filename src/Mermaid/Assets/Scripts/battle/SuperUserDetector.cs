/*
 * Returns true only on Android, and only when a file exists at one of the fixed su or Superuser
 * paths. Every other platform gets false, and the first path found ends the search.
 */
using System.IO;
using UnityEngine;

public class SuperUserDetector : MonoBehaviour
{
    private static readonly string[] SU_PATHS =
    {
        "/system/app/Superuser.apk",
        "/sbin/su",
        "/system/bin/su",
        "/system/xbin/su",
        "/data/local/xbin/su",
        "/data/local/bin/su",
        "/data/local/su",
        "/system/sd/xbin/su",
        "/system/bin/failsafe/su"
    };

    public bool IsSuperUser()
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return false;
        }

        foreach (string path in SU_PATHS)
        {
            if (File.Exists(path))
            {
                return true;
            }
        }
        return false;
    }
}
