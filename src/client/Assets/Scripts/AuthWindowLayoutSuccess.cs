/*
 * Success panel whose confirm button, subscribed while enabled, fires LayoutEvent with true so the
 * owning window knows the user confirmed.
 */
using UnityEngine;

public class AuthWindowLayoutSuccess : AuthWindowLayout
{
	[SerializeField] private tk2dUIItem _confirmButton;

	void OnEnable()
	{
		_confirmButton.OnClickUIItem += OnConfirmPressed;
	}

	void OnDisable()
	{
		_confirmButton.OnClickUIItem -= OnConfirmPressed;
	}

	void OnConfirmPressed (tk2dUIItem obj)
	{
		FireLayoutEvent(true);
	}
}
