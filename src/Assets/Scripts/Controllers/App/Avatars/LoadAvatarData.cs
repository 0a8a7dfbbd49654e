/*
 * Describes one avatar request: the id, image URL, social network type and whether to cache the
 * download. The two constructors copy these from a social profile or a displayed person.
 */
using Facebook.Unity;
using SocialArea;
using UnityEngine;

public class LoadAvatarData
{
    public string Id;
    public string Url;
    public bool Write;
    public SocialNetworkType NetworkType;

    public LoadAvatarData()
    {
    }

    public LoadAvatarData(SocialProfile profile, bool write)
    {
        Id = profile.Uid;
        Url = profile.PictureUrl;
        NetworkType = profile.NetworkType;
        Write = write;
    }

    public LoadAvatarData(PersonDispalyData person, bool write)
    {
        Id = person.Id;
        Url = person.PictureUrl;
        NetworkType = person.NetworkType;
        Write = write;
    }
}
