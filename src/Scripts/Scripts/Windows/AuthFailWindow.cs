/*
 * Shows a login failure with the failed network's icon and a retry button. Pressing retry sets a
 * flag and closes the window with its event. GetRetryState reports that flag, so a plain close
 * leaves it false.
 */
using UnityEngine;

public class AuthFailWindow : WindowWithClose {

    [SerializeField]
    private tk2dUIItem _retryButton;
    [SerializeField]
    private tk2dSprite _socialIcon;

    private bool _isRetry = false;

	public void Initalize(SocialNetworkType type) {
        // Types other than the three listed keep the VK icon.
        string spriteName = "vk_icon";
        switch (type) {
            case SocialNetworkType.Facebook:
                spriteName = "Fb_icon";
                break;
            case SocialNetworkType.OK:
                spriteName = "ok_icon";
                break;
            case SocialNetworkType.VK:
                spriteName = "vk_icon";
                break;
        }
        _socialIcon.SetSprite(spriteName);
	}

    protected override void OnEnable() {
        base.OnEnable();
        _retryButton.OnClickUIItem += OnRetryButtonPressed;
    }

    protected override void OnDisable() {
        base.OnDisable();
        _retryButton.OnClickUIItem -= OnRetryButtonPressed;
    }

    private void OnRetryButtonPressed(tk2dUIItem obj) {
        _isRetry = true;
        CloseWithEvent();
    }

    public bool GetRetryState() {
        return _isRetry;
    }
}
