/*
 * Shows one language's name and flag sprites on a button, and lights its radio mark when that
 * language is the current one.
 */
using UnityEngine;

public class LanguageButton : MonoBehaviour 
{
	private const string NAME_SPRITE = "lang_";
	private const string FLAG_SPRITE = "flag_";
	public tk2dSprite LangName;
	public tk2dSprite LangFlag;
	public GameObject RadioIndicator;

	private LangType _language;

	public void ChangeLanguage(LangType language)
	{
		_language = language;
		
		var name = LangManager.GetLanguageISO(language);
		// Sprite names are the prefix plus the language's ISO code, so each language needs
		// matching lang_ and flag_ sprites.
		var titleSprite = NAME_SPRITE + name;
		var flagSprite = FLAG_SPRITE + name;
		
		LangName.SetSprite(titleSprite);
		LangFlag.SetSprite(flagSprite);
		
		RadioIndicator.SetActive(language == LangManager.GetCurrentLanguage());
	}

	public LangType GetCurrentLang()
	{
		return _language;
	}
}
