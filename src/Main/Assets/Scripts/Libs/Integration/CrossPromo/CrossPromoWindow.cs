/*
 * Shows a cross-promotion banner. A click opens AppStoreURL on iPhone or GooglePlayURL elsewhere,
 * then closes the window. When the window is destroyed, it destroys the object of the sprite
 * collection given to SetPromoPicture and tells the SetCallback callback whether the banner was
 * clicked.
 */
using System;
using UnityEngine;

public class CrossPromoWindow : WindowWithClose
{
	public string GooglePlayURL;
	public string AppStoreURL;
	public string CustomSchemeUrl;

	[SerializeField]
	private tk2dUIItem _bannerButton;

	private tk2dSpriteCollectionData _promoPicture;
	private Action<bool> _callback;
	private bool _isClicked;

	public void SetPromoPicture(tk2dSpriteCollectionData promoPicture)
	{
		_promoPicture = promoPicture;
	}

	public void SetCallback(Action<bool> callback)
	{
		_callback = callback;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		_bannerButton.OnClickUIItem += OnBannerClick;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		_bannerButton.OnClickUIItem -= OnBannerClick;
	}

	private void OnBannerClick(tk2dUIItem item)
	{
		_isClicked = true;
		Application.OpenURL(Application.platform == RuntimePlatform.IPhonePlayer ? AppStoreURL : GooglePlayURL);
		CloseWithEvent();
	}

	private void OnDestroy()
	{
		if (_promoPicture != null)
		{
			Destroy(_promoPicture.gameObject);
		}

		if (_callback != null)
		{
			_callback(_isClicked);
		}
	}
}
