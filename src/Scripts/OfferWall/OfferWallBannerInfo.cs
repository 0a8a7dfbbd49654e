/*
 * Models offer-wall banners read from JSON: OfferWallBannerInfo fills its nested display and
 * format parts from sub-objects, and OfferWallBannerCompleteInfo pairs a banner with its sprite.
 * Both comparable types define a sort order, and any object of another type compares as equal.
 */
using System;

public class OfferWallBannerCompleteInfo : IComparable
{
    public OfferWallBannerInfo BannerInfo;
    public tk2dSprite Sprite;

    public OfferWallBannerCompleteInfo(OfferWallBannerInfo bannerInfo, tk2dSprite sprite)
    {
        BannerInfo = bannerInfo;
        Sprite = sprite;
    }

    /// <summary>
    /// Sorts wider banners first and, among equal widths, heavier ones first. Example: widths 510
    /// and 250 put the 510 banner first; two 250 banners weighted 3 and 7 put weight 7 first.
    /// </summary>
    public int CompareTo(object obj)
    {
        var info = obj as OfferWallBannerCompleteInfo;

        if (info != null)
        {
            if (BannerInfo.Format.Width == info.BannerInfo.Format.Width)
            {
                return info.BannerInfo.Weight - BannerInfo.Weight;
            }
            else
            {
                return info.BannerInfo.Format.Width - BannerInfo.Format.Width;
            }
        }

        return 0;
    }
}

public class OfferWallBannerDisplayInfo
{
    private const string PROTOCOL = "http:";

    public string path;
    public string remotePath;

    public OfferWallBannerDisplayInfo()
    {

    }

    /// <summary>
    /// The remote address is "http:" followed directly by the CDN string and the path, with no
    /// separators added.
    /// </summary>
    public void ReadFromJson(JsonObject.JSON json, string picutreCdn)
    {
        path = json.ToString("path");
        remotePath = PROTOCOL + picutreCdn + path;
    }
}

public class OfferWallBannerFormat
{
    public enum Size
    {
        Big510, //510
        Small250, //250
    }

    private const string BIG_BANNER = "mobile-offerwall-510";
    private const string SMALL_BANNER = "mobile-offerwall-250";

    public string Code;
    /// <summary>
    /// Used by OfferWallBannerCompleteInfo as the primary sort key.
    /// </summary>
    public int Width;
    public int Height;

    public OfferWallBannerFormat()
    {
    }

    public void ReadFromJson(JsonObject.JSON json)
    {
        Code = json.ToString("Code");
        Width = json.ToInt("Width");
        Height = json.ToInt("Height");
    }

    /// <summary>
    /// Maps the two known Code strings to sizes; any other code logs an error and is treated as
    /// Big510.
    /// </summary>
    public Size GetBannerType()
    {
        switch (Code)
        {
            case (BIG_BANNER):
                {
                    return Size.Big510;
                }
            case (SMALL_BANNER):
                {
                    return Size.Small250;
                }
            default:
                {
                    UnityEngine.Debug.LogError("cannot parse format code");
                    return Size.Big510;
                }
        }

    }
}

public class OfferWallBannerInfo : IComparable
{
    public int ID;
    public OfferWallBannerDisplayInfo DisplayInfo;
    public OfferWallBannerFormat Format;
    public int Weight;
    public int Application;
    public string ApplicationPlatform;
    public string ProjectSlug;
    public int ProjectId;
    public string Url;
    public bool StatsSendShow;
    public string CustomSchemeUrl;

    /// <summary>
    /// The nested objects are created here so ReadFromJson can fill them in place.
    /// </summary>
    public OfferWallBannerInfo()
    {
        DisplayInfo = new OfferWallBannerDisplayInfo();
        Format = new OfferWallBannerFormat();
    }

    public void ReadFromJson(JsonObject.JSON json, string pictureCdn)
    {
        ID = json.ToInt("ID");
        DisplayInfo.ReadFromJson(json.ToJSON("DisplayInfo"), pictureCdn);
        Format.ReadFromJson(json.ToJSON("Format"));
        Weight = json.ToInt("Weight");
        Application = json.ToInt("Application");
        ApplicationPlatform = json.ToString("ApplicationPlatform");
        ProjectSlug = json.ToString("ProjectSlug");
        ProjectId = json.ToInt("ProjectId");
        Url = json.ToString("Url");
        StatsSendShow = json.ToBoolean("StatsSendShow");
        CustomSchemeUrl = json.ToString("CustomSchemeUrl");
    }

    /// <summary>
    /// Negating the comparison sorts higher Weight first.
    /// </summary>
    public int CompareTo(object obj)
    {
        var info = obj as OfferWallBannerInfo;

        if (info != null)
        {
            return -Weight.CompareTo(info.Weight);
        }

        return 0;
    }
}
