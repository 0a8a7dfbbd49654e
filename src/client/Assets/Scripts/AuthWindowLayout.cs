/*
 * Base for one panel of an auth window. EnableLayout stores the language and network and shows or
 * hides the panel; when shown, it fills the message text from a localized pattern. Subclasses can
 * override how that text is built, and they raise LayoutEvent to report actions to the owning
 * window.
 */
using UnityEngine;

public class AuthWindowLayout : MonoBehaviour
{
	public event System.Action<object> LayoutEvent;

	[SerializeField] private TextMeshController _messsageTextMesh;
	[SerializeField] private LangElement _patternText;

	protected bool _isRU;

	private LangType _lang;
	private SocialNetworkType _network;

	public virtual void EnableLayout(LangType lang,SocialNetworkType network, bool isEnable, bool rewardAvaliable)
	{
		_lang =       lang;
		_network =    network;
		_isRU =       (lang == LangType.RU);
		gameObject.SetActive(isEnable);

		if(isEnable)
		{
			UpdateLangElement(_patternText);
		}
	}

	public virtual void UpdateLangElement(LangElement langElement)
	{
		_patternText = langElement;
		_messsageTextMesh.Text = GetMessageText(_lang,_network,LangManager.GetText(langElement));
		_messsageTextMesh.Commit();
	}

	protected virtual string GetMessageText(LangType lang,SocialNetworkType network, string pattern)
	{
		// The pattern's {0} receives the network's display name, so a pattern that uses {1} or
		// higher makes string.Format throw.
		return string.Format(pattern,Constants.NETWORK_NAMES[network]);
	}

	protected void FireLayoutEvent(object obj)
	{
		if(LayoutEvent != null)
		{
			LayoutEvent(obj);
		}
	}
}
