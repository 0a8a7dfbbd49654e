/*
 * A button for one season. Refresh sets its mode: Active is blue and clickable, Locked is grey and
 * not clickable, Disabled is hidden. It then stores the season, and in the visible modes it lays
 * out the shell count and the season label. A click raises OnButtonPressed with the button itself,
 * and the owner reads the season from GetSeason.
 */
using UnityEngine;
using System;

public class SavedFishedButton : MonoBehaviour {

	public event Action<SavedFishedButton> OnButtonPressed;

	[SerializeField]
	private TextMeshController _seasonText;
	[SerializeField]
	private TextMeshController _seashellText;
	[SerializeField]
	private Transform _seashellIcon;
	[SerializeField]
	private tk2dUIItem _button;

	private int _season;
	private SavedFishButtonMode _mode;

	[SerializeField]
	private tk2dBaseSprite _sprite;

	[SerializeField]
	private float _seashellIconOffset = 20;

	public void Refresh(SavedFishButtonMode mode, int season)
	{
		switch(mode){
			case SavedFishButtonMode.Active:
			gameObject.SetActive(true);
			_button.enabled = true;
			_sprite.SetSprite("Button_blue_small");
			break;
			case SavedFishButtonMode.Locked:
			gameObject.SetActive(true);
			_sprite.SetSprite("Grey_long");
			_button.enabled = false;
			break;
			case SavedFishButtonMode.Disabled:
			gameObject.SetActive(false);
			_button.enabled = false;
			break;
		}
		_season = season;
		_mode = mode;
		// A disabled button is hidden, so the text and icon are not laid out.
		if(mode != SavedFishButtonMode.Disabled){
			RefreshLayout();
		}
	}

	private void RefreshLayout()
	{
		int conches = UserDataHolder.GetConchesForSeason(_season);
		// The count is shown out of a fixed 120, for example "37/120".
		string conchesString = string.Format("{0}/{1}", conches, 120);
		_seashellText.ChangeFont(LangManager.GetCurrentFont());
		_seasonText.ChangeFont(LangManager.GetCurrentFont());
		_seashellText.Text = conchesString;
		_seashellText.Commit();
		float width = _seashellText.WidthTextWithoutChange(conchesString);
		// The icon sits half the text width plus the offset to the right of center. For example, a
		// width of 60 with an offset of 20 gives x = 50, and y and z stay as they were.
		_seashellIcon.localPosition = new UnityEngine.Vector3{
			x = width / 2 + _seashellIconOffset,
			y = _seashellIcon.localPosition.y,
			z = _seashellIcon.localPosition.z
		};
		// Seasons are shown counting from 1, so season 0 reads "1" followed by the label.
		_seasonText.Text = (_season + 1).ToString() + " " + LangManager.GetText(LangElement.SeafriendsSeasonLabel);
		_seasonText.Commit();
	}

	private void OnEnable()
	{
		_button.OnClickUIItem += OnMainButtonPressed;
	}

	private void OnDisable()
	{
		_button.OnClickUIItem -= OnMainButtonPressed;
	}

	private void OnMainButtonPressed(tk2dUIItem obj)
	{
		if(OnButtonPressed != null){
			OnButtonPressed(this);
		}
	}

	public int GetSeason(){return _season;}


}
