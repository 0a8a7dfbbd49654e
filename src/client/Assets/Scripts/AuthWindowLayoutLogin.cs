/*
 * Login panel that shows either the Russian-language buttons or the other button set, toggles its
 * reward icons, and reports the network of a clicked auth button through LayoutEvent.
 */
using UnityEngine;

public class AuthWindowLayoutLogin : AuthWindowLayout
{
	[SerializeField] private GameObject _ruButtons;
	[SerializeField] private GameObject _anotherButtons;
	[SerializeField] private tk2dUIItem[] _authButtons;
	[SerializeField] private GameObject[] _rewardIcon;

	public override void EnableLayout(LangType lang,SocialNetworkType network, bool isEnable, bool rewardAvaliable)
	{
		base.EnableLayout(lang, network, isEnable, rewardAvaliable);

		_ruButtons.SetActive(_isRU);
		_anotherButtons.SetActive(!_isRU);

		for(int i = 0; i < _rewardIcon.Length; i++)
		{
			_rewardIcon[i].SetActive(rewardAvaliable);
		}
	}

	void OnEnable()
	{
		for(int i = 0; i < _authButtons.Length;i++)
		{
			_authButtons[i].OnClickUIItem += OnAuthButtonClick;
		}
	}

	void OnDisable()
	{
		for(int i = 0; i < _authButtons.Length;i++)
		{
			_authButtons[i].OnClickUIItem -= OnAuthButtonClick;
		}
	}

	void OnAuthButtonClick (tk2dUIItem obj)
	{
		// The clicked button's Unity tag must spell a SocialNetworkType member exactly, or
		// Enum.Parse throws; for example, the tag Facebook fires SocialNetworkType.Facebook.
		SocialNetworkType network = (SocialNetworkType)System.Enum.Parse(typeof(SocialNetworkType), obj.tag);
		FireLayoutEvent(network);
	}

	protected override string GetMessageText(LangType lang,SocialNetworkType network, string pattern)
	{
		// Russian text is used as written; every other language is formatted with the Facebook
		// name, whatever network was passed in.
		if(_isRU)
		{
			return pattern;
		}
		else
		{
			return base.GetMessageText(lang,SocialNetworkType.Facebook,pattern);
		}
	}


}
