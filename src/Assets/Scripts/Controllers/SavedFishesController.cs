/*
 * Shows the seasons on pages of SEASON_PER_SCREEN, with one entry of groups for each page and one
 * shared set of season buttons. Start sets the scene points, opens the page holding the previous
 * season, hides every group, and then refreshes the current page. The arrow buttons hide the
 * current group, move _screenIndex and refresh again. A season button opens the map at its season
 * and sends analytics.
 */
using UnityEngine;

public class SavedFishesController : MonoBehaviour {

	[SerializeField]
	private SavedFishesGroup[] groups;

	[SerializeField]
	private SavedFishedButton[] _buttons;

	public tk2dUIItem ExitButton;

	public tk2dUIItem RightButton;
	public tk2dUIItem LeftButton;

	private Transform _transform;

	/// <summary>
	/// This is the page number, and it indexes groups. It starts at 0 unless a previous season is
	/// known.
	/// </summary>
	private int _screenIndex;

	public Transform WindowPoint;
	public Transform LoadingBackgroundPoint;

	/// <summary>
	/// SavedFishesGroup also uses this value, so both compute season = page * 4 + slot.
	/// </summary>
	public const int SEASON_PER_SCREEN = 4;

	private void Start()
	{
		SetCommonPointsAndDisableLoading();
		int curSeason = UserDataHolder.PreviousSeason;
		if(curSeason >= 0){
			// For example, previous season 9 gives page 2, which shows seasons 8 to 11. A negative
			// season leaves the page at 0.
			_screenIndex = curSeason / SEASON_PER_SCREEN;
			Debug.Log(curSeason / SEASON_PER_SCREEN);
		}
		// All groups are hidden first, so only the one that EnableIcons refreshes ends up visible,
		// because RefreshSeason turns its own group on.
		foreach(var group in groups)
		{
			group.DisableGroup();
		}
		_transform = transform;
		EnableIcons();
		SendViewData();
	}

	private void SetCommonPointsAndDisableLoading()
	{
		AppController app = AppController.GetInstance();
		app.WindowsController.SetWindowPoint(WindowPoint.position);
		app.SetBackgroundLoadingPoint(LoadingBackgroundPoint, false);
		app.SetActiveLoading(false);
	}

	private void SendViewData()
	{
		AnalyticsSender sender = AppController.GetAnalyticsSender();
		AnalyticsEvent ev = new AnalyticsEvent();
		ev.event_id = "7.11";
		ev.event_category = "screen view";
		ev.event_name = "achievements";
		ev.screen = "achievements list";
		ev.event_value = UserDataHolder.GetSeafriendsCount();
		sender.SendEvent(ev);
	}

	/// <summary>
	/// Refreshes the current group and hides each arrow at its end of the page range. Then each
	/// button i gets season page * 4 + i: Disabled when that season is at or past SEASONS_COUNT,
	/// otherwise Active or Locked depending on whether the season is open. For example, page 1
	/// gives button 2 the season 6.
	/// </summary>
	private void EnableIcons()
	{
		groups[_screenIndex].RefreshSeason(_screenIndex);
		if(_screenIndex == groups.Length - 1){
			RightButton.gameObject.SetActive(false);
		} else {
			RightButton.gameObject.SetActive(true);
		}
		if(_screenIndex == 0){
			LeftButton.gameObject.SetActive(false);
		} else{
			LeftButton.gameObject.SetActive(true);
		}
		for(int i = 0; i < _buttons.Length; ++ i)
		{
			int season = _screenIndex * SEASON_PER_SCREEN + i;
			SavedFishButtonMode mode = SavedFishButtonMode.Disabled;
			if(season < UserData.SEASONS_COUNT)
			{
				if(UserDataHolder.IsSeasonOpened(season))
				{
					mode = SavedFishButtonMode.Active;
				} else {
					mode = SavedFishButtonMode.Locked;
				}
			}
			_buttons[i].Refresh(mode, season);
		}
	}

	/// <summary>
	/// The handlers are added here and removed in OnDisable, so they are not added twice when the
	/// object is enabled again.
	/// </summary>
	private void OnEnable()
	{
		ExitButton.OnClickUIItem += OnExitButtonPressed;
		LeftButton.OnClickUIItem += OnLeftButtonPressed;
		RightButton.OnClickUIItem += OnRightButtonPressed;
		for(int i = 0; i < _buttons.Length; ++ i)
		{
			_buttons[i].OnButtonPressed += OnButtonPressed;
		}
	}

	private void OnDisable()
	{
		ExitButton.OnClickUIItem -= OnExitButtonPressed;
		LeftButton.OnClickUIItem -= OnLeftButtonPressed;
		RightButton.OnClickUIItem -= OnRightButtonPressed;
		for(int i = 0; i < _buttons.Length; ++ i)
		{
			_buttons[i].OnButtonPressed -= OnButtonPressed;
		}
	}

	private void OnButtonPressed(SavedFishedButton obj)
	{
		AppController.GetInstance().OpenMapWithSeason(obj.GetSeason());

		SendClickAnalytics(obj.GetSeason());
	}

	private void OnExitButtonPressed(tk2dUIItem obj)
	{
		AppController.GetInstance().LoadSceneAsync(AppController.MAP_SCENE_NAME);
	}

	/// <summary>
	/// The old group is hidden before the index changes. Otherwise the previous page would stay
	/// visible next to the new one.
	/// </summary>
	private void OnRightButtonPressed(tk2dUIItem obj)
	{
		if(_screenIndex < groups.Length - 1)
		{
			groups[_screenIndex].DisableGroup();
			_screenIndex ++;
			EnableIcons();
		}
	}

	private void OnLeftButtonPressed(tk2dUIItem obj)
	{
		if(_screenIndex > 0)
		{
			groups[_screenIndex].DisableGroup();
			_screenIndex--;
			EnableIcons();
		}
	}

	public SavedFishesGroup[] GetGroups()
	{
		return groups;
	}

	private void SendClickAnalytics(int seasonIndex)
	{
		AnalyticsEvent ev = new AnalyticsEvent();
		ev.event_id = "7.14";
		ev.event_name = "achievements";
		ev.event_category = "clik";
		// The season index is sent counting from 1.
		ev.value4 = seasonIndex + 1;
		ev.screen = "achievements list";
		AppController.GetAnalyticsSender().SendEvent(ev);
	}
}
