/*
 * An offer window whose connect button starts a social login. While the window is enabled it
 * listens for login results. A result with code 10 raises the static OnAuth. Both handlers are
 * attached on enable and removed on disable.
 */
using System;
using UnityEngine;

public class MakeWord2016OfferWindow : BaseOfferWindow
{
	private const int SUCCESS_CODE = 10;

	// Raised when the player connects a social network from this window (the map then syncs the progress).
	public static Action OnAuth;

	[SerializeField]
	private tk2dUIItem _connectButton;

	protected override void OnEnable()
	{
		base.OnEnable();
		_connectButton.OnClickUIItem += OnConnectButtonPressed;
		// Any login that finishes while the window is enabled counts, not only one started from
		// this button.
		AppController.GetInstance().SocialWorker.OnLoginFinishedEvent += OnLoginFinished;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		_connectButton.OnClickUIItem -= OnConnectButtonPressed;
		AppController.GetInstance().SocialWorker.OnLoginFinishedEvent -= OnLoginFinished;
	}

	private void OnConnectButtonPressed(tk2dUIItem obj)
	{
		AppController.GetInstance().SocialWorker.SimpleLogin();
	}

	private void OnLoginFinished(LoginResponse response)
	{
		// OnAuth is raised only on code 10 and only when something is subscribed to it; other
		// codes are ignored.
		if (response.Code == SUCCESS_CODE && OnAuth != null)
		{
			OnAuth();
		}
	}
}
