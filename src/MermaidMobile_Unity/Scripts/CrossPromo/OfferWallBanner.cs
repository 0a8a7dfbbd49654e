/*
 * A single banner tile in the offer wall. Init sets its sprite, the localized button text and the
 * banner data. A click either launches an app installed on the Android device or opens the
 * banner's URL, and then reports the click to analytics. The click handler is attached only while
 * the component is enabled.
 */
using System;
using UnityEngine;


public class OfferWallBanner : MonoBehaviour
{
    [SerializeField] 
    private tk2dBaseSprite _sprite;

    [SerializeField]
    private tk2dUIItem _button;

    [SerializeField] 
    private TextMeshController _text;

    private OfferWallBannerInfo _info;

    private int _bannersCount;

    private bool _isAppPaused;

    /// <summary>
    /// bannersCount is used only in the click analytics. A null data.Sprite leaves the prefab's
    /// current sprite in place.
    /// </summary>
    public void Init(OfferWallBannerCompleteInfo data, int bannersCount)
    {
        if (data.Sprite != null)
        {
            _sprite.SetSprite(data.Sprite.Collection, 0);
        }

        _info = data.BannerInfo;
        _text.Text = LangManager.GetText(LangElement.OfferWallDownloadButton);
        _text.Commit();
        _bannersCount = bannersCount;
    }


    private void OnEnable()
    {
        _button.OnClickUIItem += Ontk2dButtonClick;
    }


    private void OnDisable()
    {
        _button.OnClickUIItem -= Ontk2dButtonClick;
    }

    /// <summary>
    /// Asks the Android package manager for a launch intent for _info.CustomSchemeUrl. If the
    /// intent is null, or the call throws, Application.OpenURL(_info.Url) runs; otherwise the
    /// intent is started.
    /// </summary>
    private void Ontk2dButtonClick(tk2dUIItem obj)
    {
        bool needOpenLink = false;
        string customScheme = _info.CustomSchemeUrl;
        AndroidJavaClass unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject context = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
        
        AndroidJavaObject packageManager = context.Call<AndroidJavaObject>("getPackageManager");// getPackageManager: get android.app.NativeActivity.getPackageManager()
		AndroidJavaObject launchActivity = null;

		try
		{
        	launchActivity = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", customScheme);
        	needOpenLink = launchActivity == null;
        }
        catch(Exception e)
		{
			needOpenLink = true;
		}

        if(needOpenLink)
		{
			Application.OpenURL(_info.Url);
		}
		else
		{
			context.Call("startActivity", launchActivity);
		}

        // The Java proxies are released explicitly. launchActivity is null when the lookup failed,
        // so it is disposed only when set.
        unityClass.Dispose();
        context.Dispose();
        packageManager.Dispose();
        if(launchActivity != null)
            launchActivity .Dispose();

        CrossPromoAnalytics.SendOfferWallClick(_info.ProjectSlug, _bannersCount);

        CrossPromoAnalytics.SendEvent(CrossPromoAnalytics.GetEventJson("click", AppController.GetInstance().OfferWallLoader.ClientInfo, _info));
    }
}
