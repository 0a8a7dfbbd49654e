/*
 * Configures the social panel of a level window per mode. Each mode indexes a layout that switches
 * child items on or off, places the invite button and sets the background height. Offline mode
 * shows the player's score, reward icons and language-specific layouts, while Online mode fills
 * the mini top. Button clicks become OnInvitePressed or OnLoginPressed events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LevelWindowSocialPanelLayout
{
    /// <summary>
    /// Holds one flag per entry of _layoutItems, in the same order, so it needs at least that many
    /// entries.
    /// </summary>
    public bool[] State;
    public float BackgroundLength;
    public float InvitePosition;
}

public class LevelWindowSocialPanel : MonoBehaviour
{
    public event Action<bool> OnInvitePressed;
    public event Action<SocialNetworkType> OnLoginPressed;

    [SerializeField]
    private GameObject[] _layoutItems;

    /// <summary>
    /// Indexed by the integer value of LevelWindowSocialMode.
    /// </summary>
    [SerializeField]
    private LevelWindowSocialPanelLayout[] _layouts;

    [SerializeField]
    private tk2dSlicedSprite _background;

    [SerializeField]
    private TextMeshController _scoreTextMesh;

    [SerializeField]
    private GameObject[] _localizedLayouts;

    [SerializeField]
    private MiniTopController _miniTopController;

    [SerializeField]
    private tk2dUIItem[] _ruAuthButtons;

    [SerializeField]
    private tk2dUIItem _enAuthButton;

    private tk2dUIItem _inviteButton;

    [SerializeField]
    private float _scoreOffset = 50f;

    [SerializeField]
    private GameObject[] _rewardIcons;

    private LevelWindowSocialMode _mode;

    /// <summary>
    /// True while the localized layouts sit moved up by _scoreOffset because no score is shown.
    /// </summary>
    private bool _localizedLayoutsShifted;

    public void RefreshPanel(LevelWindowSocialMode mode, List<FriendProgress> progress, SocialProfile player, int score, bool isRewardAvaliable = false)
    {
        _mode = mode;
        float backLengthOffset = 0;
        var modeIndex = (int)mode;

        ApplyLayout(modeIndex);

        if (mode == LevelWindowSocialMode.Offline)
        {
            for (int i = 0; i < _rewardIcons.Length; i++)
            {
                _rewardIcons[i].SetActive(isRewardAvaliable);
            }

            // Without a score the text hides and the background shrinks by _scoreOffset; a layout
            // length of 300 with an offset of 50 gives 250.
            if (score > 0)
            {
                _scoreTextMesh.gameObject.SetActive(true);
                _scoreTextMesh.Text = LangManager.GetText(LangElement.TopPlayerStub) + ": " + score;
                _scoreTextMesh.Commit();
            }
            else
            {
                _scoreTextMesh.gameObject.SetActive(false);
                backLengthOffset = -_scoreOffset;
            }

            var curLang = LangManager.GetCurrentLanguage();

            // The first localized layout is for Russian and the second for every other language.
            // The flag is updated only after both calls, so both compare against the same previous
            // state.
            ChangeLocalizedLayout(_localizedLayouts[0], curLang == LangType.RU, score > 0);
            ChangeLocalizedLayout(_localizedLayouts[1], curLang != LangType.RU, score > 0);
            _localizedLayoutsShifted = score <= 0;
        }
        else if (mode == LevelWindowSocialMode.Online)
        {
            _miniTopController.RefreshMiniTop(progress, player, score);
        }

        _background.dimensions = new Vector2(_background.dimensions.x, _layouts[modeIndex].BackgroundLength + backLengthOffset);
    }

    private void ChangeLocalizedLayout(GameObject obj, bool active, bool scoreEnabled)
    {
        obj.SetActive(active);

        // Moves the object only when the score state changes. Starting unshifted, a zero score
        // moves it up by _scoreOffset, a later positive score moves it back down, and repeating
        // the same state moves nothing.
        if (scoreEnabled == _localizedLayoutsShifted)
        {
            obj.GetComponent<Transform>().position += new Vector3(0f, scoreEnabled ? -_scoreOffset : _scoreOffset, 0f);
        }
    }

    private void ApplyLayout(int index)
    {
        var count = _layoutItems.Length;

        for (int i = 0; i < count; i++)
        {
            _layoutItems[i].SetActive(_layouts[index].State[i]);
        }

        // Layout item 1 is also the invite button, whose y position comes from the layout.
        var inviteT = _layoutItems[1].GetComponent<Transform>();
        var inviteP = inviteT.localPosition;

        inviteT.localPosition = new Vector3(inviteP.x, _layouts[index].InvitePosition, inviteP.z);
    }

    void OnEnable()
    {
        for (int i = _ruAuthButtons.Length; i-- > 0; )
        {
            _ruAuthButtons[i].OnClickUIItem += RuAuthButtonOnClick;
        }

        _enAuthButton.OnClickUIItem += EnAuthButtonClick;

        // Fetched lazily, here and in OnDisable, from the same layout item that ApplyLayout uses.
        if (_inviteButton == null)
        {
            _inviteButton = _layoutItems[1].GetComponent<tk2dUIItem>();
        }

        _inviteButton.OnClickUIItem += OnInviteButttonPressed;
    }

    void OnDisable()
    {
        for (int i = _ruAuthButtons.Length; i-- > 0; )
        {
            _ruAuthButtons[i].OnClickUIItem -= RuAuthButtonOnClick;
        }

        _enAuthButton.OnClickUIItem -= EnAuthButtonClick;

        if (_inviteButton == null)
        {
            _inviteButton = _layoutItems[1].GetComponent<tk2dUIItem>();
        }

        _inviteButton.OnClickUIItem -= OnInviteButttonPressed;
    }

    private void OnInviteButttonPressed(tk2dUIItem obj)
    {
        if (OnInvitePressed != null)
        {
            // The flag tells listeners whether the panel is in Invite mode.
            OnInvitePressed(_mode == LevelWindowSocialMode.Invite);
        }
    }

    private void RuAuthButtonOnClick(tk2dUIItem obj)
    {
        int type = 0;
        var count = _ruAuthButtons.Length;

        for (int i = 0; i < count; i++)
        {
            if (_ruAuthButtons[i] == obj)
            {
                // Button i maps to network value i + 1; a sender not found in the array yields 0.
                type = i + 1;
                break;
            }
        }

        var network = (SocialNetworkType)type;

        FireLoginPressedEvent(network);
    }

    private void FireLoginPressedEvent(SocialNetworkType type)
    {
        if (OnLoginPressed != null)
        {
            OnLoginPressed(type);
        }
    }

    private void EnAuthButtonClick(tk2dUIItem obj)
    {
        // This button always requests one fixed network type.
        FireLoginPressedEvent(SocialNetworkType.Facebook);
    }
}
