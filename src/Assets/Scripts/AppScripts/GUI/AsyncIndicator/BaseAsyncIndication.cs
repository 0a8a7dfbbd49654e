/*
 * Shows a progress group while an operation runs, then blinks a success or failure sprite before
 * raising OnAnimationFinished with the result. Callers call ReportOperationStart and later
 * ReportOperationEnd; Update then steps whichever blink is active, one frame at a time. When
 * _showEndStateAnimation is off, the end report raises the event at once with no blink. Subclasses
 * override OnAnimationEnds to restore their own objects before the event is raised.
 */
using UnityEngine;


public class BaseAsyncIndication : MonoBehaviour 
{
    [SerializeField]
    protected GameObject ProgressGroup;

    public tk2dSprite Success;
    public tk2dSprite Failed;

    [SerializeField]
    private bool _showEndStateAnimation = true;

    public virtual void Init()
    {
        ProgressGroup.SetActive(false);
        Success.gameObject.SetActive(false);
        Failed.gameObject.SetActive(false);
    }

    protected virtual void Start()
    {
        ProgressGroup.SetActive(false);
        Success.gameObject.SetActive(false);
        Failed.gameObject.SetActive(false);
    }

    public virtual void ReportOperationStart()
    {
        ProgressGroup.SetActive(true);

        Failed.gameObject.SetActive(false);
        Success.gameObject.SetActive(false);
    }

    public virtual void ReportOperationEnd(bool result)
    {
        if (_showEndStateAnimation)
        {
            // The end state is animated only if the progress group is still showing. An end report
            // without a preceding start, or a second report, neither blinks nor raises the event.
            if (ProgressGroup.activeInHierarchy)
            {
                ProgressGroup.SetActive(false);
                // Each blink starts by fading out from the full white set just below.
                _addAlpha = false;
                if (result)
                {
                    Success.gameObject.SetActive(true);
                    Success.color = Color.white;
                    _animationCounter = 0;
                    _isSuccessAnimation = true;
                }
                else
                {
                    Failed.gameObject.SetActive(true);
                    Failed.color = Color.white;
                    _animationCounter = 0;
                    _isFailedAnimation = true;
                }
            }
        }
        else
        {
            FireOnAnimationFinished(result);
        }
    }

    public event System.Action<bool> OnAnimationFinished;

    private void Update()
    {
        SuccessAnimation();
        FailedAnimation();
    }

    /// <summary>
    /// Fades alpha down by ALPHA_SPEED per second until it is no longer above 0, then back up until
    /// it reaches 1, which counts one blink. After REPEATS blinks the animation stops. At 2 per
    /// second each half takes about 0.5 s, so two blinks last about 2 s.
    /// </summary>
    private void SuccessAnimation()
    {
        if (_isSuccessAnimation)
        {
            // Keeps the progress group hidden for the whole blink.
            ProgressGroup.SetActive(false);
            if (!_addAlpha)
            {
                if (Success.color.a > 0)
                {
                    Success.color -= new Color(0, 0, 0, ALPHA_SPEED) * Time.deltaTime;
                }
                else
                {
                    _addAlpha = true;
                }
            }
            else
            {
                if (Success.color.a < 1)
                {
                    Success.color += new Color(0, 0, 0, ALPHA_SPEED) * Time.deltaTime;
                }
                else
                {
                    _animationCounter++;
                    if (_animationCounter == REPEATS)
                    {
                        _isSuccessAnimation = false;
                        OnAnimationEnds(true);
                    }
                    else
                    {
                        _addAlpha = false;
                    }
                }
            }
        }
    }

    private void FailedAnimation()
    {
        if (_isFailedAnimation)
        {
            ProgressGroup.SetActive(false);
            if (!_addAlpha)
            {
                if (Failed.color.a > 0)
                {
                    Failed.color -= new Color(0, 0, 0, ALPHA_SPEED) * Time.deltaTime;
                }
                else
                {
                    _addAlpha = true;
                }
            }
            else
            {
                if (Failed.color.a < 1)
                {
                    Failed.color += new Color(0, 0, 0, ALPHA_SPEED) * Time.deltaTime;
                }
                else
                {
                    _animationCounter++;
                    if (_animationCounter == REPEATS)
                    {
                        _isFailedAnimation = false;
                        OnAnimationEnds(false);
                    }
                    else
                    {
                        _addAlpha = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hides progress and both result sprites, then notifies listeners; overrides should call this
    /// base so the event is still raised.
    /// </summary>
    protected virtual void OnAnimationEnds(bool result)
    {
        ProgressGroup.SetActive(false);
        Success.gameObject.SetActive(false);
        Failed.gameObject.SetActive(false);
        FireOnAnimationFinished(result);
    }

    protected void FireOnAnimationFinished(bool result)
    {
        if (OnAnimationFinished != null)
        {
            OnAnimationFinished(result);
        }
    }

    /// <summary>
    /// False during the end blink, because ReportOperationEnd hides the progress group before the
    /// blink starts.
    /// </summary>
    public bool IsInProgressNow()
    {
        return ProgressGroup.activeInHierarchy;
    }

    private bool _isSuccessAnimation;
    private bool _isFailedAnimation;
    /// <summary>
    /// Fade direction shared by both animations: false while fading out, true while fading in.
    /// </summary>
    private bool _addAlpha;
    private int _animationCounter;

    private const int REPEATS = 2;
    private const float ALPHA_SPEED = 2f;
}
