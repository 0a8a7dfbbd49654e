/*
 * Reports app activation, registrations, level progress, invites, friend requests, checkouts and
 * purchases to the Facebook SDK's app-event log. Awake stores this component in the static
 * Instance and activates the app, and each return from pause activates it again. Initialize must
 * be called once the AppController's social worker and game-center initializer exist; it
 * subscribes the private handlers, which turn successful friend requests, invites, logins and
 * game-center sign-ins into events. Every event goes out through SendEvent or
 * SendEventForLogPurchase. The overload that takes a call reason records the last social network
 * in a private field.
 */
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

public class FBAnalyticsController : MonoBehaviour
{
    public static FBAnalyticsController Instance;
    public void Initialize()
    {
        // Each call adds another subscription to every source, so calling Initialize twice would
        // report each event twice.
        AppController.GetInstance().SocialWorker.OnFriendsRequestFinished += OnFriendsRequestFinished;
        AppController.GetInstance().SocialWorker.OnInviteFinished += OnInviteFinished;
        AppController.GetInstance().SocialWorker.OnLoginFinishedEvent += OnLoginFinished;
        AppController.GetInstance().GameCenterInitailzer.OnAuthFinished += OnGameCenterLoginFinished;
    }

	#region Initialize and pause

    public void ActivateFB()
    {
        // ActivateApp needs an initialized SDK, so when it is not ready FB.Init runs first and
        // activation happens in its completion callback.
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            FB.Init(() =>
            {
                FB.ActivateApp();
            });
        }
    }
	#endregion

    #region Send events

    /// <summary>
    /// Sends the complete-registration event with the login type as a short code in
    /// fb_registration_method, for example VK gives "vk". A type with no case only logs a message,
    /// and the event is still sent with an empty method.
    /// </summary>
    public void SendThirdPartyLogin(ThirdPartyLoginType loginType)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        string loginWay = string.Empty;

		switch(loginType)
		{
		    case ThirdPartyLoginType.FB:
		    loginWay = "fb";
		    break;
		    case ThirdPartyLoginType.OK:
		    loginWay = "ok";
		    break;
		    case ThirdPartyLoginType.VK:
		    loginWay = "vk";
		    break;
            case ThirdPartyLoginType.None:
            loginWay = "none";
            break;
            case ThirdPartyLoginType.GooglePlayGameService:
            loginWay = "gp_game_service";
            break;
		    default:
		    Debug.Log("No implementation for " + loginType);
		    break;
		}
        parameters.Add("fb_registration_method", loginWay);

        const string eventName = "fb_mobile_complete_registration";
        SendEvent(eventName, null, parameters);
    }

    /// <summary>
    /// With the FBFriends reason the social type is recorded and the event is still sent. With the
    /// Login reason the type is only recorded and nothing is sent. Any other reason sends the event
    /// without recording the type.
    /// </summary>
    public void SendThirdPartyLogin(SocialNetworkType socialType, ThirdPartyLoginCallReason callReason)
    {
        if(ThirdPartyLoginCallReason.FBFriends == callReason)
        {
            _lastSocialType = socialType;
        }

        if(ThirdPartyLoginCallReason.Login == callReason)
        {
            if(_lastSocialType != socialType)
            {
                _lastSocialType = socialType;
            }
            return;
        }

        // A social type outside these four cases sends nothing.
        switch (socialType)
        {
            case SocialNetworkType.VK:
                {
                    SendThirdPartyLogin(ThirdPartyLoginType.VK);
                }
                break;
            case SocialNetworkType.OK:
                {
                    SendThirdPartyLogin(ThirdPartyLoginType.OK);
                }
                break;
            case SocialNetworkType.Facebook:
                {
                    SendThirdPartyLogin(ThirdPartyLoginType.FB);
                }
                break;
            case SocialNetworkType.None:
                {
                    SendThirdPartyLogin(ThirdPartyLoginType.None);
                }
                break;
        }

    }

    public void SendAchievedLevel(int levelNumber)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("fb_level", levelNumber);

        const string eventName = "fb_mobile_level_achieved";
        SendEvent(eventName, null, parameters);
    }

    public void SendInvite(int count)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("fb_number_invited", count);

        const string eventName = "fb_invite";
        SendEvent(eventName, null, parameters);
    }

    public void SendRequest(int count)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("fb_number_request", count);

        const string eventName = "fb_request";
        SendEvent(eventName, null, parameters);
    }

    public void SendPaidAd()
    {
        const string eventName = "fb_paid_ad";
        SendEvent(eventName);
    }

    /// <summary>
    /// valueToSum becomes the event's numeric value; the content type comes from the shop-type
    /// mapping below.
    /// </summary>
    public void SendInitiatedCheckout(ShopTypes shopType, string id, string currency, float valueToSum)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("fb_content_type", GetInitiatedCheckoutType(shopType));
        parameters.Add("fb_content_id", id);
        parameters.Add("fb_currency", currency);

        const string eventName = "fb_mobile_initiated_checkout";
        SendEvent(eventName, valueToSum, parameters);
    }

    /// <summary>
    /// Purchases go through LogPurchase instead of LogAppEvent, with amount and currency passed as
    /// arguments and the content fields in the parameters.
    /// </summary>
    public void SendPurchased(ShopTypes shopType, string id, string currency, float valueToSum)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("fb_content_type", GetInitiatedCheckoutType(shopType));
        parameters.Add("fb_content_id", id);
        parameters.Add("fb_currency", currency);

        SendEventForLogPurchase(valueToSum, currency, parameters);
    }
    #endregion

    #region Implementation

    private void SendEvent(string name, float? valueToSum = null, Dictionary<string, object> @params = null)
    {
        FB.LogAppEvent(name, valueToSum, @params);
    }

    private void SendEventForLogPurchase(float valueToSum, string currency, Dictionary<string, object> @params)
    {
        FB.LogPurchase(valueToSum, currency, @params);
    }

    /// <summary>
    /// Coins1 to Coins9 map to Bank and Unlimited maps to Other. Any other shop type falls through
    /// to Offer.
    /// </summary>
    private InitiatedCheckoutType GetInitiatedCheckoutType(ShopTypes shopType)
    {
        switch (shopType)
        {
            case ShopTypes.Coins1:
            case ShopTypes.Coins2:
            case ShopTypes.Coins3:
            case ShopTypes.Coins4:
            case ShopTypes.Coins5:
            case ShopTypes.Coins6:
            case ShopTypes.Coins7:
            case ShopTypes.Coins8:
            case ShopTypes.Coins9:
                return InitiatedCheckoutType.Bank;
            case ShopTypes.Unlimited:
                return InitiatedCheckoutType.Other;
        }

        return InitiatedCheckoutType.Offer;
    }

    private void OnFriendsRequestFinished(bool isSuccess, InviteData data)
    {
        if (isSuccess)
        {
            // The number of user ids in the result is reported as the number of requests sent.
            SendRequest(data.UserIds.Length);
        }
    }

    private void OnInviteFinished(bool isSuccess, InviteData data)
    {
        if (isSuccess)
        {
            SendInvite(data.UserIds.Length);
        }
    }

    private void OnLoginFinished(LoginResponse response)
    {
        //code 10 is success
        if (response.Code == BaseResponse.CODE_SUCCESS)
        {
            // Because the reason is Login, this call only records response.Type and sends no
            // event.
            Instance.SendThirdPartyLogin(response.Type, ThirdPartyLoginCallReason.Login);
        }
    }

    private void OnGameCenterLoginFinished(bool isSuccess)
    {
        if (isSuccess)
        {
            // A successful game-center sign-in is reported as a Google Play game service
            // registration.
            Instance.SendThirdPartyLogin(ThirdPartyLoginType.GooglePlayGameService);
        }
    }

    #endregion

    private void Awake()
    {
        // The handlers call through Instance, so it has to be set before any subscribed event
        // fires.
        Instance = this;
        ActivateFB();
    }

    private void OnApplicationPause(bool isPaused)
    {
        // Only resuming reactivates; pausing sends nothing.
        if (!isPaused)
        {
            ActivateFB();
        }
    }

    /// <summary>
    /// Last social network passed with the FBFriends or Login reason; it is only written, never
    /// read here.
    /// </summary>
    private SocialNetworkType _lastSocialType;
}
