/*
 * Sets up Google Play Games as the social platform and drives sign-in, remembering through
 * PlayerPrefsSaver whether the first prompt was shown and whether any sign-in has succeeded. Init
 * must run first, because it activates the platform and loads the saved flags that TryAuth and
 * ForceAuth read. TryAuth prompts only on the first attempt or for users who have signed in
 * before, while ForceAuth always prompts. Both callbacks send an end analytics event, save the
 * flags and raise OnAuthFinished with the result.
 */
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GameCenterInitailzer
{
	/// <summary>
	/// Raised with the sign-in result after the flags are saved.
	/// </summary>
	public event Action<bool> OnAuthFinished;

	private GameCenterData _data;

	public void Init()
	{
		// A failure to set up the platform is only logged; the saved flags still load.
		try
		{
			var config = new PlayGamesClientConfiguration.Builder().Build();
			PlayGamesPlatform.InitializeInstance(config);
			PlayGamesPlatform.Activate();
		}
		catch (Exception ex)
		{
			Debug.LogException(ex);
		}
		_data = PlayerPrefsSaver.ReadGameCenterData();
	}

	public void TryAuth()
	{
		// Prompts a new user once, then only users who have signed in at least once; someone who
		// dismissed the first prompt and never signed in is not asked again.
		if (!_data.FirstAuthShowed || _data.WasLoginedBefore)
		{
			if (!_data.FirstAuthShowed)
			{
				// Marked and saved before the prompt, so the prompt counts as shown even if
				// sign-in never completes.
				_data.FirstAuthShowed = true;
				WriteData();
			}
			SendStartTryAuth(_data.WasLoginedBefore);
			Social.localUser.Authenticate(TryAuthFinishedCallback);
		}
	}

	public void ForceAuth()
	{
		SendStartForceAuth(_data.WasLoginedBefore);
		Social.localUser.Authenticate(ForceAuthFinishedCallback);
	}

	private void TryAuthFinishedCallback(bool success)
	{
		SendEndTryAuth(_data.WasLoginedBefore, success);
		AuthFinishedCallback (success);
	}

	private void ForceAuthFinishedCallback(bool success)
	{
		SendEndForceAuth(_data.WasLoginedBefore, success);
		AuthFinishedCallback (success);
	}

	private void AuthFinishedCallback(bool success)
	{
		// A failed sign-in never clears an earlier success.
		if (success)
		{
			_data.WasLoginedBefore = true;
		}
		
		WriteData();
		if (OnAuthFinished != null)
		{
			OnAuthFinished(success);
		}

	}

	private void WriteData()
	{
		PlayerPrefsSaver.WriteGameCenterData(_data);
	}

	public bool IsPlayGamesAvaliable()
	{
		// Same test as the achievement helper's reporting check: an active Play Games platform and
		// a signed-in user.
		if ((Social.Active != null) && (PlayGamesPlatform.Instance == Social.Active) && (Social.localUser.authenticated))
		{
			return true;
		}
		return false;
	}

	public static bool IsGameCenterAvaliabeOnPlatform()
	{
		// True on Android and in the editor.
		return Application.platform == RuntimePlatform.Android || Application.isEditor;
	}

	#region analytics

	private void SendStartTryAuth(bool silentMode)
	{
		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		// silentMode carries WasLoginedBefore: a returning user is logged as the auto-login event
		// with value 0, and a first-time user as the auto-open event with value 1.
		if (silentMode) 
		{
			analyticsEvent.event_id = "10.38";
			analyticsEvent.event_label = "start";
			analyticsEvent.event_name = "auto login game services";
			analyticsEvent.event_value = 0;
		}
		else
		{
			analyticsEvent.event_id = "10.39";
			analyticsEvent.event_label = "open";
			analyticsEvent.event_name = "auto open game services";
			analyticsEvent.event_value = 1;
		}
		analyticsEvent.event_category = "system";
		analyticsEvent.screen = "game services";
		AppController.GetInstance().AnalyticsSender.SendEvent(analyticsEvent);
	}

	/// <summary>
	/// Picks the id, name and value the same way as the start event, with the label recording
	/// success or failure.
	/// </summary>
	private void SendEndTryAuth(bool silentMode, bool success)
	{
		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		if (silentMode) {
			analyticsEvent.event_id = "10.38";
			analyticsEvent.event_name = "auto login game services";
			analyticsEvent.event_value = 0;
		} else {
			analyticsEvent.event_id = "10.39";
			analyticsEvent.event_name = "auto open game services";
			analyticsEvent.event_value = 1;
		}
		analyticsEvent.event_category = "system";
		if (success) {
			analyticsEvent.event_label = "success";
		} else {
			analyticsEvent.event_label = "fail";
		}
		analyticsEvent.screen = "game services";
		AppController.GetInstance().AnalyticsSender.SendEvent(analyticsEvent);
	}

	/// <summary>
	/// The click event keeps one id for both kinds of user; only the value tells a returning user
	/// (0) from a new one (1).
	/// </summary>
	private void SendStartForceAuth(bool silentMode)
	{
		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		analyticsEvent.event_id = "10.40";
		analyticsEvent.event_name = "click login game services";
		analyticsEvent.event_category = "system";
		analyticsEvent.event_label = "click";
		if (silentMode) {
			analyticsEvent.event_value = 0;
		} else {
			analyticsEvent.event_value = 1;
		}
		analyticsEvent.screen = "game services";
		AppController.GetAnalyticsSender ().SendEvent (analyticsEvent);
	}

	private void SendEndForceAuth(bool silentMode, bool success)
	{
		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		analyticsEvent.event_id = "10.40";
		analyticsEvent.event_name = "click login game services";
		analyticsEvent.event_category = "system";
		if (success) {
			analyticsEvent.event_label = "success";
		} else {
			analyticsEvent.event_label = "fail";
		}
		if (silentMode) {
			analyticsEvent.event_value = 0;
		} else {
			analyticsEvent.event_value = 1;
		}
		analyticsEvent.screen = "game services";
		AppController.GetAnalyticsSender ().SendEvent (analyticsEvent);
	}

	#endregion
}
