/*
 * Pool row for the friend list that shows action buttons and reflects each person's ViralMode.
 * When the mode is None it shows the buttons with an invite or request label, during Progress it
 * shows a progress marker, and afterwards it shows a success or failure sprite. Refresh maps the
 * data to these states, and Update then fades the alpha of the chosen sprite through _alphaCurve
 * on a repeating cycle of about one second. Clicks are only subscribed while the row is enabled.
 * Each click is forwarded through FirePoolItemEvent with the data entry whose index matches the
 * clicked button in _buttons.
 */
namespace SelectFriend
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class ScrollableAreaItemButton : ScrollableAreaItem
    {
        [SerializeField]
        private List<tk2dUIItem> _buttons;
        [SerializeField]
        private TextMeshController _buttonText;
        [SerializeField]
        private tk2dSprite _succesIndication;
        [SerializeField]
        private tk2dSprite _failedInidcation;
        [SerializeField]
        private AnimationCurve _alphaCurve;
        [SerializeField]
        private GameObject _progress;

        /// <summary>
        /// Seconds into the current fade cycle. It restarts at zero when the sprite changes or when
        /// a cycle ends.
        /// </summary>
        private float _timer;
        private bool _isAnimationEnabled;
        /// <summary>
        /// Sprite being faded, or null before any result was shown. ResetAnimation and the Progress
        /// case hide it through this reference.
        /// </summary>
        private tk2dSprite _currentSprite;
        private ViralMode _prevMode;

        /// <summary>
        /// Refreshes item with new data.
        /// </summary>
        /// <param name="data">
        /// Data.
        /// </param>
        public override void Refresh(ScrollableAreaPoolItemData data)
        {
            base.Refresh(data);

            // Each entry rewrites the same shared button, text and markers, so the state they end
            // up in comes from the last entry.
            for (int i = 0; i < _data.Count; i++)
            {
                var personData = _data[i] as PersonDisplayData;

                switch (personData.Mode)
                {
                    case ViralMode.None:
                        // Idle state: this stops the fade and restores full white on both sprites
                        // before the buttons come back.
                        this.ResetAnimation();
                        this.ChangeButtonState(true);
                        this.RefreshButtonText(personData.Invite);
                        _progress.gameObject.SetActive(false);
                        break;
                    case ViralMode.Progress:
                        // Only the person who started the send gets the progress marker. Every row
                        // hides its buttons while a send runs.
                        if (personData.Selected)
                        {
                            _progress.gameObject.SetActive(true);
                        }
                        else
                        {
                            _progress.gameObject.SetActive(false);
                        }

                        if (_currentSprite != null)
                        {
                            _currentSprite.gameObject.SetActive(false);
                        }

                        this.ChangeButtonState(false);
                        break;
                    case ViralMode.Success:
                        // A result sprite is shown and faded only on the selected row. Other rows
                        // just hide it.
                        if (personData.Selected)
                        {
                            this.ApplyAnimation(_succesIndication);
                        }
                        else
                        {
                            _succesIndication.gameObject.SetActive(false);
                        }
                        _progress.gameObject.SetActive(false);
                        this.ChangeButtonState(false);
                        break;
                    case ViralMode.Failed:
                        if (personData.Selected)
                        {
                            this.ApplyAnimation(_failedInidcation);
                        }
                        else
                        {
                            _failedInidcation.gameObject.SetActive(false);
                        }
                        _progress.gameObject.SetActive(false);
                        this.ChangeButtonState(false);
                        break;
                }
            }

            // Commits again because the Progress, Success and Failed cases change no text and do
            // not commit it themselves.
            _buttonText.Commit();
        }

        /// <summary>
        /// Switches on buttons on enable.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();

            for (int i = 0; i < _buttons.Count; i++)
            {
                _buttons[i].OnClickUIItem += OnButtonClick;
            }
        }

        /// <summary>
        /// Switches off buttons on disable.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();

            for (int i = 0; i < _buttons.Count; i++)
            {
                _buttons[i].OnClickUIItem -= OnButtonClick;
            }
        }

        private void OnButtonClick(tk2dUIItem obj)
        {
            // Relies on _buttons and _data sharing indices. A button that is not in the list gives
            // -1, and the indexer throws for it.
            var index = _buttons.IndexOf(obj);
            this.FirePoolItemEvent(_data[index]);
        }

        private void RefreshButtonText(bool invite)
        {
            if (invite)
            {
                _buttonText.Text = LangManager.GetText(LangElement.ButtonLabelInvite);
            }
            else
            {
                _buttonText.Text = LangManager.GetText(LangElement.RequestWindowButton);
            }

            _buttonText.Commit();
        }

        private void ChangeButtonState(bool isEnabled)
        {
            for (int i = 0; i < _buttons.Count; i++)
            {
                _buttons[i].gameObject.SetActive(isEnabled);
            }
        }

        private void ApplyAnimation(tk2dSprite sprite)
        {
            // The timer is reset only when switching to a different sprite, so repeated refreshes
            // of the same result do not restart the fade.
            if (_currentSprite != sprite)
            {
                _timer = 0;
                _currentSprite = sprite;
            }

            if (!_currentSprite.gameObject.activeSelf)
            {
                _currentSprite.gameObject.SetActive(true);
            }

            _currentSprite = sprite;
            _isAnimationEnabled = true;
        }

        private void ResetAnimation()
        {
            _succesIndication.color = Color.white;
            _failedInidcation.color = Color.white;

            if (_currentSprite != null)
            {
                _currentSprite.gameObject.SetActive(false);
            }

            _isAnimationEnabled = false;
        }

        private void Update()
        {
            if (_isAnimationEnabled)
            {
                // The curve is sampled from 0 up to just past 1. For example, at 60 frames per
                // second one cycle takes about 60 frames, and then the timer wraps to 0 and the
                // fade repeats until ResetAnimation.
                if (_timer < 1f)
                {
                    _timer += Time.deltaTime;
                    // Only alpha changes; the colour channels are kept from the sprite.
                    _currentSprite.color = new Color()
                                               {
                                                   r = _currentSprite.color.r,
                                                   g = _currentSprite.color.g,
                                                   b = _currentSprite.color.b,
                                                   a = _alphaCurve.Evaluate(_timer)
                                               };
                }
                else
                {
                    _timer = 0;
                }
            }
        }
    }
}
