/*
 * On each enable, fills the title from the localized pattern, with 2 as its argument.
 */
using UnityEngine;

public class BankUnlimButton : MonoBehaviour {
	[SerializeField] private TextMeshController _title;

	void OnEnable()
	{
		_title.SetText(string.Format(LangManager.GetText(LangElement.BankWindowUnlimButton), 2));
	}
}
