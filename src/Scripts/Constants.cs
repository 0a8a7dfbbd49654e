/*
 * Shared constants: an 8 by 8 field, the special season paired with
 * AppController.SPECIAL_SCENE_NAME, and display names for VK, OK and Facebook. None and UNDEFINED
 * have no name entry.
 */
using System.Collections.Generic;

public static class Constants
{
    public const int TILES_HORIZONTAL = 8;
    public const int TILES_VERTICAL = 8;

    public static readonly KeyValuePair<SpecialSeasonMode, string> SPECIAL_SEASON_MODE =
        new KeyValuePair<SpecialSeasonMode, string>(SpecialSeasonMode.Lily2016, AppController.SPECIAL_SCENE_NAME);

    public static readonly Dictionary<SocialNetworkType, string> NETWORK_NAMES = new Dictionary<SocialNetworkType, string>
    {
        { SocialNetworkType.VK, "VK" },
        { SocialNetworkType.OK, "OK" },
        { SocialNetworkType.Facebook, "Facebook" }
    };
}
