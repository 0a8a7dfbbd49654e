/*
 * Shows a quest with three tasks: opened levels, social-network login, and app friends. When all
 * three are done, a reward can be collected. `RefreshLayout` reads the quest state, draws capped
 * progress counters and task marks, sets the reward button's state and reports the view. It runs
 * from both `Start` and `OnEnable`. The buttons start a level, log in, open the invite window, or
 * close and raise `OnGet`. Each press sends a click event whose screen name comes from the source
 * set through `Init`.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestWindow : BaseInfoWindow
{
	/// <summary>
	/// Progress shown as "n/10" never goes above this number.
	/// </summary>
	private const int OPENED_LEVEL_MAX = 10;
	private const string DISPLAY_PATTERN = "{0}/{1}";
	/// <summary>
	/// The friends counter is shown out of 3 and capped there.
	/// </summary>
	private const int QUEST_DISPLAY_FRIENDS = 3;

	public TextMesh LevelCount;
	public TextMesh FriendsCount;

	public tk2dUIItem PlayButton;
	public tk2dUIItem LoginButton;
	public tk2dUIItem InviteButton;
	public tk2dUIItem GetButton;

	public UIStateController GetButtonStateController;
	public TextMeshController GetButtonTextController;
	public TextWithSpriteFormatter textWithSpriteFormatter;

	public List<UIStateCompleteController> TaskNodes;

    private SocialWorker _socialWorker;

    private FriendWindowData _friendWindowData;

    private ViralDataModel.ViralQuestData _viralQuestData;

    /// <summary>
    /// Raised when the reward button is pressed, after the window closes. Subscribers handle the
    /// reward itself.
    /// </summary>
    public event System.Action OnGet;

    private QuestWindowSource _source;

    /// <summary>
    /// The source only affects the screen name reported in analytics. It should be set before the
    /// layout is refreshed, which sends the first view event.
    /// </summary>
    public void Init(QuestWindowSource source)
    {
        _source = source;
    }

    private void Start()
	{
		RefreshLayout();
	}

	private void RefreshLayout()
	{
        _viralQuestData = ViralController.CheckViralQuest();

        OpenedLevelData data = UserDataHolder.GetOpenedLevel();

        // Flattens season and level into one count. For example, season 0, level 7 gives 7, shown
        // as "7/10". Larger values show as "10/10".
        int openedLevel = data.OpenedSeason * PlayerData.LEVELS_COUNT + data.OpenedLevel;

		int openedLevelCount = Mathf.Min(openedLevel, OPENED_LEVEL_MAX);

		LevelCount.text = string.Format(DISPLAY_PATTERN, openedLevelCount, OPENED_LEVEL_MAX);

		int friendsCount = Mathf.Min(AppController.GetInstance().SocialWorker.GetAppFriendsCount(), QUEST_DISPLAY_FRIENDS);

		FriendsCount.text = string.Format(DISPLAY_PATTERN, friendsCount, QUEST_DISPLAY_FRIENDS);

        // `TaskNodes` must hold at least three entries, ordered as levels, social network,
        // friends.
        TaskNodes[0].State = _viralQuestData.Levels ? UIElementCompleteState.Completed : UIElementCompleteState.NotCompleted;
        TaskNodes[1].State = _viralQuestData.SocialNet ? UIElementCompleteState.Completed : UIElementCompleteState.NotCompleted;
        TaskNodes[2].State = _viralQuestData.Friends ? UIElementCompleteState.Completed : UIElementCompleteState.NotCompleted;

		// Must run after the node states above are set, because `IsQuestCompleted` reads the nodes
		// rather than the quest data.
		GetButtonStateController.State = IsQuestCompleted() ? UIElementState.Active : UIElementState.Inactive;

		// The button label is the localized text followed by " 300". `FormatText` then runs after
		// `Commit`.
		GetButtonTextController.Text = LangManager.GetText(LangElement.BankWindowButton) + " 300";
		GetButtonTextController.Commit();
		textWithSpriteFormatter.FormatText();

        SendShowViewData(_viralQuestData);
        // Marks the quest as the source for any login window opened from here.
        AuthWindowAnalyticsController.SetAuthWindowSource(AuthWindowSource.Quest);
	}

	protected override void OnEnable()
	{
		base.OnEnable();

        RefreshLayout();
        // The worker is resolved before subscribing below. `RefreshLayout` reads the social worker
        // directly from `AppController`, so it does not depend on this call.
        FindSocialWorker();

        PlayButton.OnClickUIItem += OnPlayButtonPressed;
        LoginButton.OnClickUIItem += OnLoginButtonPressed;
        InviteButton.OnClickUIItem += OnInviteButtonPressed;
        GetButton.OnClickUIItem += OnGetButtonPressed;

        _socialWorker.FriendWindowFinished += InviteWindowFinished;
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		PlayButton.OnClickUIItem -= OnPlayButtonPressed;
		LoginButton.OnClickUIItem -= OnLoginButtonPressed;
		InviteButton.OnClickUIItem -= OnInviteButtonPressed;
		GetButton.OnClickUIItem -= OnGetButtonPressed;

        _socialWorker.FriendWindowFinished -= InviteWindowFinished;
	}

    /// <summary>
    /// Compares against the stored `_friendWindowData` reference, so results from friend windows
    /// this quest did not open are ignored.
    /// </summary>
    private void InviteWindowFinished(FriendWindowData data, bool success)
    {
        if (_friendWindowData == null || data != _friendWindowData)
            return;
    }

	/// <summary>
	/// Returns true only when every node is Completed. An empty list counts as completed.
	/// </summary>
	private bool IsQuestCompleted()
	{
		foreach (UIStateCompleteController currentTask in TaskNodes)
		{
			if (currentTask.State != UIElementCompleteState.Completed)
                return false;
		}

		return true;
	}

    /// <summary>
    /// Counts the true flags, giving 0 to 3. For example, Levels and Friends done gives 2.
    /// </summary>
    private int GetCompletedTask(ViralDataModel.ViralQuestData data)
    {
        int completed = 0;

        if (data.Levels)
            completed++;

        if (data.SocialNet)
            completed++;

        if (data.Friends)
            completed++;

        return completed;
    }

    private void OnPlayButtonPressed(tk2dUIItem obj)
    {
        AppController app = AppController.GetInstance();
        OpenedLevelData data = UserDataHolder.GetOpenedLevel();

        // The static quest label is set before `StartBattle`, so it is already in place when the
        // battle starts.
        AnalyticsSender.LevelStartQuestLabel = "app task";

        // The battle starts on the highest opened season and level, not on one the player chose.
        app.currentSeason = data.OpenedSeason;
        app.currentLevel = data.OpenedLevel;

        app.StartBattle();

        SendClickEvent("level");
    }

    private void OnLoginButtonPressed(tk2dUIItem obj)
    {
        // With no network, an info window is shown instead of a login attempt. The click event is
        // still sent in both cases.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            InfoWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Info) as InfoWindow;
            window.Init(LangElement.NoInternetHeader, LangElement.NoInternetMessage);
        }
        else
        {
            AppController.GetInstance().SocialWorker.SimpleLogin(SocialNetworkType.None);
        }

        SendClickEvent("auth");
    }

    private void OnInviteButtonPressed(tk2dUIItem obj)
    {
        SelectFriendData selectData = new SelectFriendData(SelectFriend.WindowMode.Invite, SelectFriendSource.Quest,GetCompletedTask(_viralQuestData));

        // Stored so that `InviteWindowFinished` can recognise this request.
        _friendWindowData = FriendWindowData.GetDummy(selectData);

        _socialWorker.ShowFriendWindow(_friendWindowData, null);

        SendClickEvent("invite");
    }

    private void OnGetButtonPressed(tk2dUIItem obj)
    {
        // The window closes before `OnGet` runs, so reward handlers work with this window already
        // closed.
        OnWindowClose();

        OnGet();

        SendClickEvent("reward");
    }

	private void FindSocialWorker()
	{
		if (_socialWorker == null)
		{
			_socialWorker = AppController.GetInstance().SocialWorker;
		}
	}

    private void SendShowViewData(ViralDataModel.ViralQuestData data)
    {
        AnalyticsSender sender = AppController.GetAnalyticsSender();

        AnalyticsEvent questView = new AnalyticsEvent();
        questView.event_id = "10.3";
        questView.event_name = "app task";
        questView.event_category = "get coins";
        questView.event_value = GetCompletedTask(data);
        // `event_value` is the number of completed tasks, and `value5` is the total of three.
        questView.value5 = 3;
        questView.screen = GetScreenForQuestAnalytics();

        sender.SendEvent(questView);
    }

    private void SendClickEvent(string eventLabel)
    {
        AnalyticsEvent ev = new AnalyticsEvent();
        ev.event_id = "10.61";
        ev.event_name = "app task";
        ev.event_category = "interface";
        ev.event_label = eventLabel;
        ev.screen = GetScreenForQuestAnalytics();

        AnalyticsSender sender = AppController.GetAnalyticsSender();
        sender.SendEvent(ev);
    }

    /// <summary>
    /// Maps the source to a screen name. Unknown values are logged and fall back to "app task".
    /// </summary>
    string GetScreenForQuestAnalytics()
    {
        switch (_source)
        {
            case QuestWindowSource.Default:
                return "app task";
            case QuestWindowSource.Paywall:
                return "season unlock";
            default:
                Debug.Log("No implementation for " + _source);
                return "app task";
        }
    }
}
