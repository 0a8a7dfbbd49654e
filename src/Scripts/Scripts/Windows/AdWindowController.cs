/*
 * Offers a rewarded video for a coin, move or time reward and tells the caller through a bool
 * callback whether the reward was earned. Init sets the header, icon and amount and chooses the ad
 * type. While enabled, the window listens for AdHelper's two reward-token events and reacts only
 * to the one that matches that ad type, passing true and closing. The close button passes false.
 * The click event given to Init is sent on each ad button press.
 */
using System;

public class AdWindowController : BaseInfoWindow {
    public tk2dUIItem AdButton;
    public TextMeshController Header;
    public TextMeshController Count;
    public tk2dSprite Icon;
    private AdShowType _adType;
    private Action<bool> _callback;
    private RewardType _rewardType;
    private TaskController _taskController;
    private AnalyticsEvent _videoClickEvent;
    private AdShowCallReason _callReason;

    public void Init(RewardData data, AnalyticsEvent clickEvent, AdShowCallReason callReason, Action<bool> callback = null) {
        // Coins keep the default coin-reward ad; steps and time switch to the custom-reward ad
        // below.
        _adType = AdShowType.DefaultCoinsReward;
        _callReason = callReason;
        var list = data.GetRewards();
        // Each entry overwrites the header, icon, count and reward type, so with several rewards
        // the last one wins. An unsupported type logs an error and returns at once, before the
        // callback and click event are stored.
        foreach (var reward in list) {
            switch (reward.Key) {
                case RewardType.Coins:
                    Header.Text = LangManager.GetText(LangElement.AdWindowHeader);
                    Icon.SetSprite("lot_01");
                    break;
                case RewardType.Steps:
                    Header.Text = LangManager.GetText(LangElement.VideoWindowFreeMoves);
                    Icon.SetSprite("icon_moves");
                    _adType = AdShowType.CustomReward;
                    break;
                case RewardType.Time:
                    Header.Text = LangManager.GetText(LangElement.VideoWindowFreeTime);
                    Icon.SetSprite("icon_time");
                    _adType = AdShowType.CustomReward;
                    break;
                default:
                    UnityEngine.Debug.LogError("cannot change window for reward: " + reward.Key);
                    return;
            }
            Header.ChangeFont(LangManager.GetCurrentFont());
            Header.Commit();
            Count.ChangeFont(LangManager.GetCurrentFont());
            Count.Text = reward.Value.ToString();
            Count.Commit();
            _rewardType = reward.Key;
        }
        _callback = callback;
        _videoClickEvent = clickEvent;

    }

    protected override void OnEnable() {
        base.OnEnable();
        AdButton.OnClickUIItem += OnAdButtonPressed;
        AdHelper.OnCustomRewardToken += OnCustomRewardToken;
        AdHelper.OnCoinRewardToken += OnCoinsRewardToken;
    }

    protected override void OnDisable() {
        base.OnDisable();
        AdButton.OnClickUIItem -= OnAdButtonPressed;
        AdHelper.OnCustomRewardToken -= OnCustomRewardToken;
        AdHelper.OnCoinRewardToken -= OnCoinsRewardToken;
    }

    private void OnCustomRewardToken() {
        // Checking the ad type stops a coin-ad reward from closing a moves or time offer, and the
        // other way round.
        if (_adType == AdShowType.CustomReward) {
            if (_callback != null) {
                _callback(true);
            }
            OnWindowClose();
        }
    }

    private void OnCoinsRewardToken() {
        if (_adType == AdShowType.DefaultCoinsReward) {
            if (_callback != null) {
                _callback(true);
            }
            OnWindowClose();
        }
    }

    private void OnAdButtonPressed(tk2dUIItem obj) {
        AdHelper.ShowAd(_adType, _callReason);
        SendClickAnalytics();
    }

    protected override void OnButtonClosePressed(tk2dUIItem obj) {
        if (_callback != null) {
            _callback(false); 
        }
        base.OnButtonClosePressed(obj);
    }

    private void SendClickAnalytics() {
        if (_videoClickEvent != null) {
            AppController.GetAnalyticsSender().SendEvent(_videoClickEvent);
        }
    }
}
