/*
 * Loads avatar images, preferring a PNG cached under the persistent data path and otherwise
 * downloading the URL with a time limit of about 15 seconds. After the URL checks, each outcome is
 * reported through OnAvatarLoaded with the avatar id, and a null texture means failure. Empty or
 * GIF URLs end with no event. A download is written to the cache only when the request asks for
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Facebook.Unity;
using SocialArea;
using UnityEngine;

public class AvatarLoader : AbstractAvatarLoader
{
    private IEnumerator LoadAvatarIEnumerator(LoadAvatarData data)
    {
        // Skipped with no callback at all, so a listener waiting on this id receives nothing.
        if (string.IsNullOrEmpty(data.Url) || IsGif(data.Url))
        {
            yield break;
        }

        string path = GetAvatarPath(data);
        string directory = GetAvatarDirectory();

        if (!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }

        if (File.Exists(path))
        {
            byte[] buffer;

            using (FileStream file = new FileStream(path, FileMode.Open))
            {
                buffer = new byte[file.Length];
                file.Read(buffer, 0, (int) file.Length);
            }

            // LoadImage replaces the 64x64 starting size with the dimensions of the decoded image.
            Texture2D tmptex = new Texture2D(64, 64, TextureFormat.ARGB32, false);
            tmptex.LoadImage(buffer);

            FireOnAvatarLoadedEvent(tmptex, data.Id);
            yield break;
        }

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            FireOnAvatarLoadedEvent(null, data.Id);
            yield break;
        }

        WWW www = new WWW(data.Url);
        float timer = 0;
        // Polls once a second, so the limit is counted in whole steps; reaching 15 means no result
        // arrived in time.
        while (timer < 15 && !www.isDone)
        {
            yield return new WaitForSeconds(1);
            timer++;
        }

        if (timer >= 15)
        {
            FireOnAvatarLoadedEvent(null, data.Id);
            yield break;
        }

        if (string.IsNullOrEmpty(www.error) && www.texture != null)
        {
            // Only requests with Write set are cached. The texture is re-encoded as PNG at the
            // path built from network type and id.
            if (data.Write)
            {
                byte[] bytes = www.texture.EncodeToPNG();
                using (FileStream file = new FileStream(path, FileMode.Create))
                {
                    file.Write(bytes, 0, bytes.Length);
                }
            }

            FireOnAvatarLoadedEvent(www.texture, data.Id);
        }
        else
        {
            FireOnAvatarLoadedEvent(null, data.Id);
        }
    }

    public override void LoadAvatar(LoadAvatarData data)
    {
        StartCoroutine(LoadAvatarIEnumerator(data));
    }

    /// <summary>
    /// Compares the last four characters with .gif exactly, including case.
    /// </summary>
    public static bool IsGif(string url)
    {
        string str = url.Substring(url.Length - 4, 4);
        if (str == ".gif")
        {
            return true;
        }

        return false;
    }

    public override bool IsAvatarCached(LoadAvatarData data)
    {
        return File.Exists(GetAvatarPath(data));
    }

    /// <summary>
    /// Appends the network type's enum name directly followed by the id; for example, type X and id
    /// 42 give persistentDataPath/avatars/X42.png.
    /// </summary>
    private string GetAvatarPath(LoadAvatarData data)
    {
        StringBuilder pathStringBulder = GetDirectoryStringBuilder();
        pathStringBulder.Append("/");
        pathStringBulder.Append(data.NetworkType);
        pathStringBulder.Append(data.Id);
        pathStringBulder.Append(".png");
        return pathStringBulder.ToString();
    }

    private string GetAvatarDirectory()
    {
        return GetDirectoryStringBuilder().ToString();
    }

    private StringBuilder GetDirectoryStringBuilder()
    {
        StringBuilder pathStringBuider =  new StringBuilder();
        pathStringBuider.Append(Application.persistentDataPath);
        pathStringBuider.Append("/avatars");
        return pathStringBuider;
    }
}
