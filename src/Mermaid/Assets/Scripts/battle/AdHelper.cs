/*
 * Initializes the ad service, counts battle sessions toward an ad reward, and shows ads, routing
 * each result to a reward and to analytics. Init reads the session counter from saved data;
 * ReportSessionStarted raises it up to a cap of 3 and saves it back, and IsSessionReady is true
 * only at exactly 3. ShowAd picks the result callback by ad type, sends the start event, then
 * shows the ad. A finished coin ad gives coins, zeroes the counter and raises OnCoinRewardToken,
 * while a finished custom ad only raises OnCustomRewardToken. Both callbacks send the finish
 * analytics whatever the result.
 */
using UnityEngine;
using System;
using UnityEngine.Advertisements;

public static class AdHelper 
{
    public static event Action OnCoinRewardToken;
    public static event Action OnCustomRewardToken;

	/// <summary>
	/// Battle sessions since the last coin reward, kept between 0 and 3 by this class and mirrored
	/// to saved data.
	/// </summary>
	private static int _adSessions;
	
    public static void Init()
    {
		// The saved count is read first, so ReportSessionStarted continues from the stored value.
		_adSessions = PlayerPrefsSaver.ReadAdData ();
		TryInitAfterStart ();
        // Runs whether or not the ad service was initialized above, so the loading handlers are
        // subscribed in both cases.
        AdAnalyticsController.Init();
	}

    /// <summary>
    /// Initializes the ad service only when there is a connection, the service is not yet
    /// initialized and the platform is supported; on platforms other than Android and iOS no
    /// initialize call is made.
    /// </summary>
    public static void TryInitAfterStart()
    {
        var testMode = false;
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (!Advertisement.isInitialized)
            {
                if (Advertisement.isSupported)
                {
                    Advertisement.allowPrecache = true;
                    if (Application.platform == RuntimePlatform.Android)
                    {
                        Advertisement.Initialize("YOUR_UNITY_ADS_ANDROID_GAME_ID", testMode);
                    }
                    else if (Application.platform == RuntimePlatform.IPhonePlayer)
                    {
                        Advertisement.Initialize("YOUR_UNITY_ADS_IOS_GAME_ID", testMode);
                    }
                }
                else
                {
                    Debug.LogWarning("Unity ad not supported!");
                }
            }
            else
            {
                Debug.Log("init already start");
            }
        }
        else
        {
            Debug.Log("no internet - no init");
        }
    }

	public static void ReportSessionStarted()
	{
		// Example: counts 0, 1 and 2 become 1, 2 and 3; at 3 the count stays 3, but it is still
		// saved on every call.
		if (_adSessions < 3) 
		{
			_adSessions++;
		}

		PlayerPrefsSaver.WriteAdData(_adSessions);
	}

	public static bool IsSessionReady()
	{
		if (_adSessions == 3) 
		{
			return true;
		}
		return false;
	}

	public static int GetAdSessions()
	{
		return _adSessions;
	}


    public static void ShowAd(AdShowType type, AdShowCallReason callReason)
    {
        var options = new ShowOptions();
        // Pauses the game while the ad is shown.
        options.pause = true;
        if (type == AdShowType.DefaultCoinsReward)
        {
            options.resultCallback = OnAdShowEndsCoin;
        }
        else
        {
            options.resultCallback = OnAdShowEndsCustom;
        }
        // Sent before Show, so CallReason is already set when the result callback sends the finish
        // event.
        AdAnalyticsController.SendStartVideoEvent(callReason);
        // A null placement id shows the default placement.
        Advertisement.Show(null, options);
    }

    public static void OnAdShowEndsCoin(ShowResult result)
    {
        switch (result)
        {
            // Only a fully viewed ad grants coins; a skipped or failed ad only sends analytics.
            case ShowResult.Finished:
                GiveCoinReward();
                FireCoinRewardTokenEvent();
                break;
            default:
                break;
        }
        SendOnAdShowEndsAnalytics(result);
    }

    public static void OnAdShowEndsCustom(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                FireCustomRewardTokenEvent();
                break;
            default:
                break;
        }
        SendOnAdShowEndsAnalytics(result);
    }

    public static void GiveCoinReward()
    {
        UserDataHolder.GiveAdReward();
        // Zeroing the counter keeps IsSessionReady false until three more sessions are reported.
        _adSessions = 0;
        PlayerPrefsSaver.WriteAdData(_adSessions);
        AdAnalyticsController.SendGiveRewardEvent();
    }

    private static void SendOnAdShowEndsAnalytics(ShowResult result)
    {
        if (result == ShowResult.Finished)
        {
            // The paid-ad event goes out only for finished ads, but the finish event is sent for
            // every result.
            FBAnalyticsController.Instance.SendPaidAd();
        }
        AdAnalyticsController.SendVideoFinishedEvent(result);
    }

    private static void FireCoinRewardTokenEvent()
    {
        if (OnCoinRewardToken != null)
        {
            OnCoinRewardToken();
        }
    }

    private static void FireCustomRewardTokenEvent()
    {
        if (OnCustomRewardToken != null)
        {
            OnCustomRewardToken();
        }
    }

    public static string GetPluginName()
    {
        return "UnityAds";
    }
}
