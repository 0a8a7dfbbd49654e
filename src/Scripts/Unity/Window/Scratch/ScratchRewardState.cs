/// <summary>
/// Scratch window state that shows the won reward. Init blocks manual scrolling, frames the chosen
/// row and auto-scrolls to it with the completion event on. It picks the big-reward hint when any
/// reward in the row is not coins and the small-reward hint otherwise, then plays the reward sound.
/// When that scroll completes, RewardAnimationCompleted returns the window to its start state.
/// </summary>
public class ScratchRewardState : BaseScratchWindowState {
    public ScratchRewardState(ScratchWindow scratchWindow) : base(scratchWindow) {

    }

    public override void Init() {
        _scratchWindow.rewardView.SetCustomScrollActive(false);
        _scratchWindow.rewardView.TurnOnRewardFrame(_scratchWindow.GetCurrentRewardIndex());
        
        _scratchWindow.rewardView.StartAutoScroll(_scratchWindow.GetCurrentRewardIndex(), true, true);

        string hintText = string.Empty;
        var rewardInfo = _scratchWindow.rewardView.GetRewardInfo(_scratchWindow.GetCurrentRewardIndex());

        // check if reward is big
        foreach (var reward in rewardInfo) {
            if (reward.rewardType != RewardType.Coins) {
                hintText = LangManager.GetText(LangElement.ScratchBigReward);
                break;
            }
        }

        // if reward was small
        if (string.IsNullOrEmpty(hintText)) {
            hintText = LangManager.GetText(LangElement.ScratchSmallReward);
        }

        _scratchWindow.ChangeHintText(hintText);
        _scratchWindow.soundManager.PlayRewardSound();
    }

    public override void RewardAnimationCompleted() {
        _scratchWindow.SetStartState();
    }
}
