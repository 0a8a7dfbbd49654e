/*
 * Fills a network-to-link map with the game's default app link for Facebook, OK and VK, and leaves
 * any link already present.
 */
using System.Collections.Generic;

public static class InviteDataController
{
    private const string FB_APP_LINK = "https://apps.facebook.com/YOUR_APP_NAMESPACE/";
    private const string OK_APP_LINK = "http://ok.ru/game/YOUR_APP_ID";
    private const string VK_APP_LINK = "http://vk.com/appYOUR_APP_ID";

    // Adds the game's link for each network that has none in the set yet.
    public static void AddDefaultLinks(Dictionary<SocialNetworkType, string> linkSet)
    {
        AddLink(linkSet, SocialNetworkType.Facebook, FB_APP_LINK);
        AddLink(linkSet, SocialNetworkType.OK, OK_APP_LINK);
        AddLink(linkSet, SocialNetworkType.VK, VK_APP_LINK);
    }

    private static void AddLink(Dictionary<SocialNetworkType, string> linkSet, SocialNetworkType type, string link)
    {
        // The check keeps existing entries and avoids the exception Dictionary.Add throws on a
        // duplicate key, so repeated calls change nothing.
        if (!linkSet.ContainsKey(type))
        {
            linkSet.Add(type, link);
        }
    }
}
