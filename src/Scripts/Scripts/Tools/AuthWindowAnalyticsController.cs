/*
 * Keeps the screen the auth window was opened from in a static field and turns it into analytics
 * labels. AuthWindow uses these labels for its view event and for its first-login reward event.
 * Both events read _source when they are sent, so they report whichever source SetAuthWindowSource
 * stored last; until then they report the enum's default.
 */
using UnityEngine;

public class AuthWindowAnalyticsController {
    #region private fields
    private static AuthWindowSource _source;
    #endregion

    public static void SetAuthWindowSource(AuthWindowSource source) {
        _source = source;
    }

    public static string GetSourceSceen() {
        switch (_source) {
            case AuthWindowSource.Start:
                return "appstart";
            case AuthWindowSource.StartWindowMiniTop:
                return "start game-minitop"; 
            case AuthWindowSource.WinWindowMiniTop:
                return "win game-minitop";
            case AuthWindowSource.WinWindowShare:
                return "level win";
            case AuthWindowSource.MapInviteButton:
                return "join friends from map";
            case AuthWindowSource.FriendPanel:
                return "friends panel";
            case AuthWindowSource.Quest:
                return "app task";
            case AuthWindowSource.SpecialOffer:
                return "special offer";
            case AuthWindowSource.RequestLives:
                return "get attempts";
            case AuthWindowSource.RequestMoves:
                return "get moves";
            case AuthWindowSource.RequestTime:
                return "get time";
			case AuthWindowSource.Paywall:
				return "season unlock";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Groups sources into three text3 labels. The start and win-window entries are "standard".
    /// Map, friends panel, quest and special offer are "no motivation". Requests for lives, moves
    /// or time, and the paywall, are "motivation". Any other source gives an empty string, as in
    /// GetSourceSceen.
    /// </summary>
    public static string GetSourceText3() {
        switch (_source) {
            case AuthWindowSource.Start:
            case AuthWindowSource.StartWindowMiniTop:
            case AuthWindowSource.WinWindowMiniTop:
            case AuthWindowSource.WinWindowShare:
                return "standard";
            case AuthWindowSource.MapInviteButton:
            case AuthWindowSource.FriendPanel:
            case AuthWindowSource.Quest:
            case AuthWindowSource.SpecialOffer:
                return "no motivation";
            case AuthWindowSource.RequestLives:
            case AuthWindowSource.RequestMoves:
            case AuthWindowSource.RequestTime:
			case AuthWindowSource.Paywall:
                return "motivation";
            default:
                return string.Empty;
        }
    }

    public static void SendAuthWindowView() {
        AnalyticsEvent e = new AnalyticsEvent();
        e.event_id = "10.62";
        e.event_name = "auth-window";
        e.event_category = "screen view";
        e.text3 = GetSourceText3();
        e.screen = GetSourceSceen();
        AppController.GetAnalyticsSender().SendEvent(e);
    }

    public static void SendAuthRewardTake(string socialPrefix) {
        AnalyticsEvent e = new AnalyticsEvent();
        e.event_id = "10.63";
        e.event_name = "get-user-data";
        e.event_category = "app gift";
        e.event_label = "get coins";
        // 1000 matches the coin reward AuthWindow grants on a first login.
        e.coin_operations = 1000;
        // text1 carries the prefix AuthWindow passes in from the SocialWorker's current social
        // network.
        e.text1 = socialPrefix;
        e.text3 = GetSourceText3();
        e.screen = GetSourceSceen();
        AppController.GetAnalyticsSender().SendEvent(e);
    }
}
