/*
 * Announces a newly saved sea friend for the current season and level, and offers to post it to
 * the player's social wall. Init shows the friend's sprite, hides the post checkbox when offline
 * or logged out, and sends a view event. The take button either closes directly or starts a post
 * and the share indication, then waits for the social worker's OnPostFinished. When the indication
 * finishes, it calls OnShareEnds, which closes the window and runs the callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class SaveFriendWindow : BaseInfoWindow, IShareReciever
{
    /// <summary>
    /// Runs on every path that closes the window, before OnWindowClose.
    /// </summary>
    private System.Action _callback;
    public tk2dUIToggleButton CheckBox;
    public tk2dSprite FishSprite;
    /// <summary>
    /// Set only when a post starts; OnPostFinished matches results against it by reference.
    /// </summary>
    private PostWallData _postWallData;
    public tk2dUIItem CancelButton;
    private SocialWorker _socialWorker;
    public ShareIndication Indication;
    public TextWithSpriteFormatter textWithSpriteFormatter;
    public tk2dUIItem TakeButton;

    public void Init(System.Action callback)
    {
        _callback = callback;

        SocialWorker socialWorker = AppController.GetInstance().SocialWorker;
        // With the checkbox hidden and off, the take button just closes the window without
        // posting.
        if ((Application.internetReachability == NetworkReachability.NotReachable) || !socialWorker.IsLogined())
        {
            CheckBox.IsOn = false;
            CheckBox.gameObject.SetActive(false);
        }

        int levelNumber = AppController.GetInstance().currentLevel;
        int seasonNumber = AppController.GetInstance().currentSeason;

        FishSprite.SetSprite(SeafriendType.GetSeafriendId(seasonNumber, levelNumber));

        Indication.Init(this);

        this.SendViewData();
    }

    private void SendViewData()
    {
        var analytics = AppController.GetAnalyticsSender();

        var evt = new AnalyticsEvent();
        evt.event_id = "7.12";
        evt.event_name = "achievements";
        evt.event_category = "screen view";
        // The season index is reported one-based, so season 0 is sent as 1.
        evt.value4 = AppController.GetInstance().currentSeason + 1;
        evt.screen = "new achievement";
        evt.event_value = UserDataHolder.GetSeafriendsCount();

        analytics.SendEvent(evt);
    }

    /// <summary>
    /// Wired to the take button in OnEnable. The checkbox decides between posting and closing.
    /// </summary>
    protected override void OnButtonClosePressed(tk2dUIItem obj)
    {
        if (CheckBox.IsOn)
        {
            SocialWorker socialWorker = AppController.GetInstance().SocialWorker;

            int levelNumber = AppController.GetInstance().currentLevel;
            int seasonNumber = AppController.GetInstance().currentSeason;

            // The main picture follows the network type used last. The per-network sets below
            // carry a picture for each of the three types.
            var socType = socialWorker.GetPrevNetworkType();
            var picture = PostWallPictures.GetSeafriendPicture(seasonNumber, levelNumber, socType);

            var text = LangManager.GetText(LangElement.SaveFriendWindowHeader);

            // Each network type gets its own link, message and picture, but only one type gets a
            // caption.
            PostWallData wallData = new PostWallData(text, "https://apps.facebook.com/YOUR_APP_NAMESPACE/", picture);
            wallData.LinkSet.Add(SocialNetworkType.Facebook, "https://apps.facebook.com/YOUR_APP_NAMESPACE/");
            wallData.LinkSet.Add(SocialNetworkType.OK, "http://ok.ru/game/YOUR_APP_ID");
            wallData.LinkSet.Add(SocialNetworkType.VK, "http://vk.com/appYOUR_APP_ID");

            wallData.MessageSet.Add(SocialNetworkType.Facebook, text);
            wallData.MessageSet.Add(SocialNetworkType.OK, text);
            wallData.MessageSet.Add(SocialNetworkType.VK, text);

            var facebookPicture = PostWallPictures.GetSeafriendPicture(seasonNumber, levelNumber, SocialNetworkType.Facebook);
            var vkPicture = PostWallPictures.GetSeafriendPicture(seasonNumber, levelNumber, SocialNetworkType.VK);
            var okPicture = PostWallPictures.GetSeafriendPicture(seasonNumber, levelNumber, SocialNetworkType.OK);

            wallData.PictureSet.Add(SocialNetworkType.Facebook, facebookPicture);
            wallData.PictureSet.Add(SocialNetworkType.OK, okPicture);
            wallData.PictureSet.Add(SocialNetworkType.VK, vkPicture);

            wallData.CaptionSet.Add(SocialNetworkType.Facebook, LangManager.GetText(LangElement.FriendHelperDefaultName));

            wallData.AdditionalData.Add(AdditionalPostDataType.AppTitle, LangManager.GetText(LangElement.OkPostTitle));

            // The data is stored before posting so that a result arriving during PostWall still
            // finds it.
            _postWallData = wallData;

            socialWorker.PostWall(wallData);
            Indication.StartShare();

            // Analytics are sent when the post starts, not when it finishes.
            this.SendShareData();
        }
        else
        {
            CloseWindow();
        }
    }

    private void SendShareData()
    {
        var app = AppController.GetInstance();
        var evt = new AnalyticsEvent();
        evt.event_name = "achievements";
        evt.event_category = "wall post";
        evt.screen = "new achievement";
        evt.event_id = "7.13";
        // Takes the current viral id and then advances it, so each wall post gets the next id.
        evt.event_count = app.AnalyticsSender.GetViralId();
        evt.value4 = app.currentSeason + 1;
        evt.event_value = UserDataHolder.GetSeafriendsCount();
        app.AnalyticsSender.IncreaseViralId();
        app.AnalyticsSender.SendEvent(evt);
    }

    private IEnumerator WaitAndLoad()
    {
        yield return new WaitForSeconds(3f);
        Indication.OnShareFinished(false);
    }

    private void CloseWindow()
    {
        // The callback runs before the window closes, which is the reverse of RequestWindow's
        // order.
        if (_callback != null)
        {
            _callback();
        }

        OnWindowClose();
    }

    protected void Start()
    {
        this.textWithSpriteFormatter.FormatText();
    }

    protected override void OnEnable()
    {
        // The worker is looked up here because OnEnable is the first place it is used.
        this.FindSocialWorker();
        _socialWorker.OnPostFinished += this.OnPostFinished;

        CancelButton.OnClickUIItem += this.OnCancelButtonPressed;
        TakeButton.OnClickUIItem += this.OnButtonClosePressed;
        // Both the cancel button and the inherited close button close the window without posting.
        CloseButton.OnClickUIItem += this.OnCancelButtonPressed;
    }

    protected override void OnDisable()
    {
        _socialWorker.OnPostFinished -= this.OnPostFinished;

        CancelButton.OnClickUIItem -= this.OnCancelButtonPressed;
        TakeButton.OnClickUIItem -= this.OnButtonClosePressed;
        CloseButton.OnClickUIItem -= this.OnCancelButtonPressed;
    }

    private void OnPostFinished(bool result, PostWallData data)
    {
        // Results for other posts, or results arriving before any post, are ignored.
        if (_postWallData != null && data == _postWallData)
        {
            Indication.OnShareFinished(result);
        }
    }

    private void OnSuccessAnimationFinished()
    {
        this.CloseWindow();
    }

    private void FindSocialWorker()
    {
        if (_socialWorker == null)
        {
            _socialWorker = AppController.GetInstance().SocialWorker;
        }
    }

    private void OnCancelButtonPressed(tk2dUIItem button)
    {
        CloseWindow();
    }

    public void OnShareEnds()
    {
        CloseWindow();
    }
}
