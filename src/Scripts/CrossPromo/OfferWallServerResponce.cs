/*
 * Parses the offer wall server's JSON reply into client info and a list of banner descriptions.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonObject;
using Debug = UnityEngine.Debug;

/// <summary>
/// Client and campaign identifiers from the reply's ClientInfo object; OfferWallLoader keeps them
/// for analytics events.
/// </summary>
public class OfferWallClientInfo
{
    public int Id;
    public string ProjectSlug;
    public int ProjectId;
    public string PlatformCode; //target OS
    public string SpaceTypeCode;
    public string CampaignSlug;
    public int CampaignId;
    public string CDNBaseUrl;
    public void ReadFromJson(JSON json)
    {
        Id = json.ToInt("Id");
        ProjectSlug = json.ToString("ProjectSlug");
        ProjectId = json.ToInt("ProjectId");
        PlatformCode = json.ToString("PlatformCode");
        SpaceTypeCode = json.ToString("SpaceTypeCode");
        CampaignSlug = json.ToString("CampaignSlug");
        CampaignId = json.ToInt("CampaignId");
        CDNBaseUrl = json.ToString("CDNBaseUrl");
    }
}


public class OfferWallServerResponce
{
    public OfferWallClientInfo ClientInfo;
    public List<OfferWallBannerInfo> Banners;
    
    public OfferWallServerResponce()
    {
        ClientInfo = new OfferWallClientInfo();
        Banners = new List<OfferWallBannerInfo>();
    }

    /// <summary>
    /// ClientInfo is read first because each banner is built with its CDNBaseUrl. Banners are
    /// appended to the existing list, so each instance should parse only one reply.
    /// </summary>
    public void ReadFromJson(JSON json)
    {
        ClientInfo.ReadFromJson(json.ToJSON("ClientInfo"));
        var rawBanners = json.ToArray<JSON>("Banners");
        foreach (var rawBanner in rawBanners)
        {
            var banner = new OfferWallBannerInfo();
            banner.ReadFromJson(rawBanner, ClientInfo.CDNBaseUrl);
            Banners.Add(banner);
        }
    }
}
