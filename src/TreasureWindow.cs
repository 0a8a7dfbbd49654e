/*
 * Shows chest rewards with an optional share-to-wall checkbox and a take button. Initalize fills
 * the panel, shows and ticks the checkbox only when online and logged in (always in test mode),
 * and sends the opening analytics event. Taking with the box ticked builds a per-network wall
 * post, sends share analytics, starts the async indicator and posts; an unticked box closes the
 * window at once. After a post, the window closes only when the indicator animation finishes with
 * success. Test mode replaces the real post with a one-second coroutine that returns a preset
 * result.
 */
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TreasureWindow : WindowWithClose, ITestWindow
{
    [SerializeField]
    private BaseAsyncIndication _indication;

    [SerializeField]
    private tk2dUIToggleButton _shareCheckbox;

    [SerializeField]
    private RewardPanel _panel;

    [SerializeField]
    private tk2dUIItem _takeButton;

    /// <summary>
    /// Fetched once in OnEnable and kept; OnDisable relies on it already being set.
    /// </summary>
    private SocialWorker _socialWorker;

    /// <summary>
    /// The post in flight; OnShareFinished ignores results whose data is not this object.
    /// </summary>
    private PostWallData _postWallData;

    /// <summary>
    /// Set only through PrepareTest. It skips the reachability and login checks and replaces the
    /// real post.
    /// </summary>
    private bool _testMode;

    private bool _testSuccess;

    public void Initalize(List<RewardNodeItem> rewards)
    {
        this._panel.RefreshPanel(rewards);
        bool active = true;
        if (!this._testMode)
        {
            active = Application.internetReachability != NetworkReachability.NotReachable && Integration.IsLogined();
        }
        this._shareCheckbox.gameObject.SetActive(active);
        // Ticked whenever it is shown, so sharing is on unless the player unticks it.
        this._shareCheckbox.IsOn = active;
        this.SendStartData();
    }

    private void FindSocialWorker()
    {
        if (this._socialWorker == null)
        {
            this._socialWorker = AppController.GetInstance().SocialWorker;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        this.FindSocialWorker();
        this._socialWorker.OnPostFinished += this.OnShareFinished;
        this._takeButton.OnClickUIItem += this.OnTakeButtonPressed;
        this._indication.OnAnimationFinished += this.OnIndicationAnimationFinished;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        this._socialWorker.OnPostFinished -= this.OnShareFinished;
        this._takeButton.OnClickUIItem -= this.OnTakeButtonPressed;
        this._indication.OnAnimationFinished -= this.OnIndicationAnimationFinished;
    }

    /// <summary>
    /// A failed share leaves the window open with the take button still subscribed.
    /// </summary>
    private void OnIndicationAnimationFinished(bool success)
    {
        if (success)
        {
            base.CloseWithEvent();
        }
    }

    private void OnTakeButtonPressed(tk2dUIItem obj)
    {
        this.TryShareAndCloseWindow();
    }

    private void TryShareAndCloseWindow()
    {
        if (this._shareCheckbox.IsOn)
        {
            // One message text serves every network. The default link and picture come from the
            // current network, and per-network entries are filled in below.
            string text = LangManager.GetText(LangElement.ChestOpenPostMessage);
            string chestPicture = PostWallPictures.GetChestPicture(this._socialWorker.GetCurrentType());
            PostWallData postWallData = new PostWallData(text, "https://apps.facebook.com/mermaidgame/", chestPicture);
            postWallData.LinkSet.Add(SocialNetworkType.Facebook, "https://apps.facebook.com/mermaidgame/");
            postWallData.LinkSet.Add(SocialNetworkType.OK, "http://ok.ru/game/mermaid");
            postWallData.LinkSet.Add(SocialNetworkType.VK, "http://vk.com/appVK_APP_ID");
            postWallData.MessageSet.Add(SocialNetworkType.Facebook, text);
            postWallData.MessageSet.Add(SocialNetworkType.OK, text);
            postWallData.MessageSet.Add(SocialNetworkType.VK, text);
            postWallData.PictureSet.Add(SocialNetworkType.Facebook, PostWallPictures.GetChestPicture(SocialNetworkType.Facebook));
            postWallData.PictureSet.Add(SocialNetworkType.OK, PostWallPictures.GetChestPicture(SocialNetworkType.OK));
            postWallData.PictureSet.Add(SocialNetworkType.VK, PostWallPictures.GetChestPicture(SocialNetworkType.VK));
            // Only Facebook gets a caption entry.
            postWallData.CaptionSet.Add(SocialNetworkType.Facebook, LangManager.GetText(LangElement.FriendHelperDefaultName));
            postWallData.AdditionalData.Add(AdditionalPostDataType.AppTitle, LangManager.GetText(LangElement.OkPostTitle));
            // Stored before posting so OnShareFinished can match the worker's callback to this
            // post.
            this._postWallData = postWallData;
            this.SendShareData();
            // The indicator starts before the post, so a result reported during PostWall still
            // finds the operation started.
            this._indication.ReportOperationStart();
            if (this._testMode)
            {
                base.StartCoroutine(this.TestShare());
            }
            else
            {
                // Passes no callback; the result arrives through the OnPostFinished event
                // subscribed in OnEnable.
                this._socialWorker.PostWall(postWallData, null);
            }
        }
        else
        {
            base.CloseWithEvent();
        }
    }

    private void OnShareFinished(bool result, PostWallData data)
    {
        if (this._postWallData != null && data == this._postWallData)
        {
            this._indication.ReportOperationEnd(result);
        }
    }

    /// <summary>
    /// Expects at least two booleans, test mode first and then the result the fake share reports.
    /// Fewer entries, or entries of another type, throw.
    /// </summary>
    public void PrepareTest(params object[] data)
    {
        this._testMode = (bool)data[0];
        this._testSuccess = (bool)data[1];
    }

    private IEnumerator TestShare()
    {
        yield return new WaitForSeconds(1f);
        this.OnShareFinished(this._testSuccess, this._postWallData);
    }

    private void SendStartData()
    {
        AppController instance = AppController.GetInstance();
        AnalyticsEvent analyticsEvent = new AnalyticsEvent();
        analyticsEvent.event_name = "bag with coins";
        analyticsEvent.event_category = "app gift";
        analyticsEvent.event_label = "get coins";
        analyticsEvent.screen = "bag with coins";
        analyticsEvent.event_id = "7.5";
        // The coin amount is the bonus level reward for the current level.
        analyticsEvent.coin_operations = UserDataHolder.GetBonusLevelRevard(instance.currentLevel);
        analyticsEvent.value5 = 120;
        instance.AnalyticsSender.SendEvent(analyticsEvent);
    }

    private void SendShareData()
    {
        AppController instance = AppController.GetInstance();
        AnalyticsEvent analyticsEvent = new AnalyticsEvent();
        analyticsEvent.event_name = "bag with coins";
        analyticsEvent.event_category = "wall post";
        analyticsEvent.screen = "bag with coins";
        analyticsEvent.event_id = "7.6";
        analyticsEvent.value5 = 120;
        analyticsEvent.value2 = UserDataHolder.GetBonusLevelRevard(AppController.GetInstance().currentLevel);
        // The current viral id tags this event and is then advanced, so the next share event gets
        // the next number.
        analyticsEvent.event_count = instance.AnalyticsSender.GetViralId();
        instance.AnalyticsSender.IncreaseViralId();
        instance.AnalyticsSender.SendEvent(analyticsEvent);
    }
}
