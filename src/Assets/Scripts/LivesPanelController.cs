/*
 * Shows the player's lives, a refill or unlimited-period timer and a matching icon, redrawing on
 * LivesController events. Awake subscribes to LivesController.Instance, so that instance must
 * already exist, and OnDestroy unsubscribes; Start draws once and can then hide the panel. With
 * IsFakeLives set, the displayed count is one higher, capped at 5, until a level loss clears the
 * flag.
 */
using System;
using UnityEngine;

public class LivesPanelController : MonoBehaviour
{
    #region Serealized fields
    [SerializeField]
    private TaskController TaskController;
    [SerializeField]
    private TextMeshController LivesCount;
    [SerializeField]
    private bool TurnOffAtStart;
    [SerializeField]
    private TextMeshController Timer;

    [SerializeField]
    private bool IsFakeLives;

    [SerializeField]
    private tk2dSprite PearlIcon;
    [SerializeField]
    private GameObject PlusIcon;
    #endregion

    private void Start()
    {
        UpdateGraphics();
        if (TurnOffAtStart)
        {
            gameObject.SetActive(false);
        }
    }

    #region Subscribe/Unsubscribe

    private void Awake()
    {
        // подписываемся на события
        if(TaskController != null)
        {
            TaskController.OnLevelLoose += OnLevelLoose;
        }
        // Subscribed in Awake, so updates keep arriving even while the panel is inactive after
        // Start.
        LivesController.Instance.OnLivesCountChanged += OnLivesCountChanged;
        LivesController.Instance.OnTimerTicked += UpdateTimer;
        LivesController.Instance.OnLivesTimerTypeChanged += OnLivesTimerTypeChanged;
    }

    private void OnDestroy()
    {
        // отписываемся от событий
        if(TaskController != null)
        {
            TaskController.OnLevelLoose -= OnLevelLoose;
        }
        LivesController.Instance.OnLivesCountChanged -= OnLivesCountChanged;
        LivesController.Instance.OnTimerTicked -= UpdateTimer;
        LivesController.Instance.OnLivesTimerTypeChanged -= OnLivesTimerTypeChanged;
    }

    #endregion

    #region Callback

    private void OnLivesCountChanged()
    {
        UpdateGraphics();
    }

    private void OnLivesTimerTypeChanged(LivesTimerType timerType)
    {
        UpdateGraphics();
    }

    /// <summary>
    /// Drops the extra displayed life once a level is lost.
    /// </summary>
    private void OnLevelLoose()
    {
        IsFakeLives = false;
        UpdateGraphics();
    }

    #endregion

    #region Update graphics

    /// <summary>
    /// Unlimited mode hides the count and the plus icon and moves the timer to x 160 instead of
    /// 135; the timer hidden here at 5 lives has its state set again by UpdateTimer.
    /// </summary>
    private void UpdateGraphics()
    {
        var isUnlimited = LivesController.Instance.IsUnlimitedLives();
        LivesCount.gameObject.SetActive(!isUnlimited);
        PlusIcon.gameObject.SetActive(!isUnlimited);
        PearlIcon.SetSprite(isUnlimited ? "LivesPearlUnlimited" : "LivesPearlLimited");
        Timer.transform.localPosition = isUnlimited ?
            new Vector3(160, 0, -22) :
            new Vector3(135, 0, -22);
        LivesCount.SetText(GetLivesCount().ToString());
        if (GetLivesCount() == 5)
        {
            Timer.gameObject.SetActive(false);
        }

        UpdateTimer(LivesController.Instance.GetTimer());
    }

    /// <summary>
    /// Limited mode shows mm:ss only below 5 lives, for example 754 seconds as 12:34, and otherwise
    /// an empty, hidden text; unlimited mode always shows the TimerHelper format.
    /// </summary>
    private void UpdateTimer(int timerSeconds)
    {
        var minutes = timerSeconds / 60;
        var seconds = timerSeconds % 60;
        if (!LivesController.Instance.IsUnlimitedLives())
        {
            Timer.gameObject.SetActive(GetLivesCount() < 5);
            var timeAsText = String.Empty;
            if (GetLivesCount() < 5)
            {
                timeAsText = String.Format("{0}:{1}", minutes.ToString("D2"), seconds.ToString("D2"));
            }
            Timer.SetText(timeAsText);
        }
        else
        {
            Timer.gameObject.SetActive(true);
            var time = TimeSpan.FromSeconds(timerSeconds);
            var timeAsText = TimerHelper.FormatTimer(time);
            Timer.SetText(timeAsText);
        }
    }

    #endregion

    /// <summary>
    /// Example: 4 real lives show as 5, and 5 stay 5.
    /// </summary>
    private int GetLivesCount()
    {
        return IsFakeLives ? Mathf.Min(LivesController.Instance.GetLivesCount() + 1, 5) : LivesController.Instance.GetLivesCount();
    }
}
