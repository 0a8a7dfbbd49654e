/*
 * Builds analytics events for cross-promo popup and offer-wall views and clicks and sends them
 * through the app's analytics sender. It also builds JSON payloads for the event tracker. Views
 * use event id 10.1 with category "screen view", and clicks use 10.2 with category "open app".
 * Labels carry the project slug plus a platform suffix, except for the offer-wall view.
 */
using System.Collections.Generic;

public class CrossPromoAnalytics
{
	/// <summary>
	/// Only an empty slug suppresses the event; null is not equal to string.Empty, so a null slug
	/// still sends. Source values outside the three listed cases leave screen unset.
	/// </summary>
	public static void SendPopup(bool clickPlay, string ProjectSlug, CrossPromoSource source)
	{
		if (!(ProjectSlug == string.Empty))
		{
			AppController instance = AppController.GetInstance();
			AnalyticsEvent analyticsEvent = new AnalyticsEvent();
			analyticsEvent.event_name = "app cross promo";
			analyticsEvent.event_id = "10.1";
			analyticsEvent.event_category = "screen view";
			if (clickPlay)
			{
				analyticsEvent.event_category = "open app";
				analyticsEvent.event_id = "10.2";
			}
			analyticsEvent.event_label = ProjectSlug;
			AddPlatformToLabel(analyticsEvent);
			switch (source)
			{
			case CrossPromoSource.Default:
				analyticsEvent.screen = "win first level session";
				break;
			case CrossPromoSource.Lives:
				analyticsEvent.screen = "end attempts";
				break;
			case CrossPromoSource.Paywall:
				analyticsEvent.screen = "season unlock";
				break;
			}
			instance.AnalyticsSender.SendEvent(analyticsEvent);
		}
	}

	/// <summary>
	/// The number of banners goes into value6, and the label is a plain "offerwall" without a
	/// platform suffix.
	/// </summary>
	public static void SendOfferWallView(int bannersCount)
	{
		AppController instance = AppController.GetInstance();
		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		analyticsEvent.event_id = "10.1";
		analyticsEvent.event_name = "app cross promo";
		analyticsEvent.event_category = "screen view";
		analyticsEvent.event_label = "offerwall";
		analyticsEvent.value6 = bannersCount;
		analyticsEvent.screen = "offerwall";
		instance.AnalyticsSender.SendEvent(analyticsEvent);
	}

	/// <summary>
	/// Carries the clicked slug with a platform suffix and the banner count in value6.
	/// </summary>
	public static void SendOfferWallClick(string slug, int bannersCount)
	{
		AppController instance = AppController.GetInstance();
		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		analyticsEvent.event_id = "10.2";
		analyticsEvent.event_name = "app cross promo";
		analyticsEvent.event_category = "open app";
		analyticsEvent.event_label = slug;
		analyticsEvent.value6 = bannersCount;
		AddPlatformToLabel(analyticsEvent);
		analyticsEvent.screen = "offerwall";
		instance.AnalyticsSender.SendEvent(analyticsEvent);
	}

	/// <summary>
	/// "game" becomes "game-Android" on Android or "game-iOS" on iPhone; other platforms leave the
	/// label unchanged.
	/// </summary>
	private static void AddPlatformToLabel(AnalyticsEvent aEvent)
	{
		if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
		{
			aEvent.event_label += "-Android";
		}
		else if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
		{
			aEvent.event_label += "-iOS";
		}
	}

	/// <summary>
	/// Produces the same keys as CrossPromo's event JSON, but from typed info objects. The version
	/// literal equals CrossPromo.CROSSPROMO_VERSION, and gender is added only for Sex 0, 1 or 2
	/// when a profile exists.
	/// </summary>
	public static string GetEventJson(string event_name, OfferWallClientInfo cachedClientInfo, OfferWallBannerInfo cachedBanner)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("app", "crosspromo");
		dictionary.Add("client_ads_version", "U.1.0");
		dictionary.Add("event", event_name);
		dictionary.Add("client_space_id", cachedClientInfo.Id);
		dictionary.Add("client_project", cachedClientInfo.ProjectSlug);
		dictionary.Add("client_project_id", cachedClientInfo.ProjectId);
		dictionary.Add("client_platform", cachedClientInfo.PlatformCode);
		dictionary.Add("space_type", cachedClientInfo.SpaceTypeCode);
		dictionary.Add("campaign_id", cachedClientInfo.CampaignId);
		dictionary.Add("campaign", cachedClientInfo.CampaignSlug);
		dictionary.Add("ad_project", cachedBanner.ProjectSlug);
		dictionary.Add("ad_project_id", cachedBanner.ProjectId);
		dictionary.Add("ad_platform", cachedBanner.ApplicationPlatform);
		dictionary.Add("banner_id", cachedBanner.ID);
		dictionary.Add("format_code", cachedBanner.Format.Code);
		SocialProfile userProfile = Integration.GetUserProfile();
		if (userProfile != null)
		{
			dictionary.Add("user_country_app", userProfile.Country);
			dictionary.Add("user_city_app", userProfile.City);
			dictionary.Add("user_age_app", userProfile.Age);
			switch (userProfile.Sex)
			{
			case 0:
				dictionary.Add("user_gender_app", "z");
				break;
			case 1:
				dictionary.Add("user_gender_app", "f");
				break;
			case 2:
				dictionary.Add("user_gender_app", "m");
				break;
			}
		}
		return new JsonObject.JSON
		{
			fields = dictionary
		}.serialized;
	}

	public static void SendEvent(string jsonString)
	{
		EventTracker.Instance.Send(jsonString);
	}
}
