/*
 * Shows the failure message named by the given language element and refreshes the localized text
 * at once.
 */
using UnityEngine;

public class AuthFailWindow2 : WindowWithClose
{

	[SerializeField]
	private GUILocalizedText _text;

	public void Initalize(SocialNetworkType type, LangElement langElement)
	{
		_text.Element = langElement;
		_text.UpdateText(null);
	}
}
