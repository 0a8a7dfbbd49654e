/*
 * Shows the reward for one day of the daily bonus and grants it when the window is closed. Init
 * picks the reward from a fixed 14-entry table and shows the day number. The take button and the
 * close button share one handler, which consumes the reward at most once and then closes.
 */
using UnityEngine;

public class DailyBonusWindow : WindowWithClose
{
    /// <summary>
    /// Indexed by day from 0. Day 0 gives 50 coins, and day 13, the last, gives two scratch
    /// tickets.
    /// </summary>
    private static readonly RewardData[] REWARDS =
    {
        new RewardData(RewardType.Coins, 50),
        new RewardData(RewardType.Coins, 100),
        new RewardData(RewardType.Hoop, 1),
        new RewardData(RewardType.Coins, 150),
        new RewardData(RewardType.Steps, 3),
        new RewardData(RewardType.Dolphin, 1),
        new RewardData(RewardType.ScratchTicket, 1),
        new RewardData(RewardType.Coins, 200),
        new RewardData(RewardType.Tornado, 1),
        new RewardData(RewardType.Coins, 250),
        new RewardData(RewardType.Steps, 5),
        new RewardData(RewardType.Hoop, 2),
        new RewardData(RewardType.Coins, 300),
        new RewardData(RewardType.ScratchTicket, 2)
    };

    [SerializeField]
    private tk2dUIItem _takeButton;

    [SerializeField]
    private TextMeshController _dayText;

    [SerializeField]
    private DailyRewardNode _rewardNode;

    private RewardData _reward;

    public void Init(int dayNumber)
    {
        // Out-of-range days are clamped. For example, day 20 gets index 13 (two scratch tickets)
        // and day -1 gets index 0.
        _reward = REWARDS[Mathf.Clamp(dayNumber, 0, REWARDS.Length - 1)];
        // The shown number is not clamped. For example, day 20 shows "21" with the day-14 reward.
        _dayText.Text = (dayNumber + 1).ToString();
        _dayText.Commit();
        // Shows the first node item the reward produces.
        _rewardNode.RefreshNode(_reward.ToNodeItems()[0]);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Take and close both claim the reward, so closing the window by either button grants it.
        _takeButton.OnClickUIItem += tk2dOnCloseButtonPressed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        _takeButton.OnClickUIItem -= tk2dOnCloseButtonPressed;
    }

    protected override void tk2dOnCloseButtonPressed(tk2dUIItem item)
    {
        // Cleared after consuming, so a second press cannot grant the reward twice. If Init never
        // ran, closing grants nothing.
        if (_reward != null)
        {
            UserDataHolder.ConsumeDailyBonus(_reward);
            _reward = null;
        }
        CloseWithEvent();
    }
}
