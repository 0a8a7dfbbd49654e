/*
 * Keeps a life count capped at 5 that refills one life per 1800 seconds, plus timed periods of
 * unlimited lives, all persisted through LivesDataHolder. LivesController holds one BaseLivesTimer
 * at a time: RecalculateTimer picks the limited or the unlimited one, and each runs a per-second
 * coroutine on the controller, reporting through OnTimerTicked and finishing through OnTimerEnded.
 * The limited timer saves when its countdown began, so Recalculate can credit lives that refilled
 * while the app was away. Awake builds the state and the timer, and Initialize hooks pause and
 * resume so a clock check and a rebuild run on resume.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class LivesController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; code that reads it in its own Awake depends on this Awake running first.
    /// </summary>
    public static LivesController Instance;

    /// <summary>
    /// вызывается при изменении кол-ва жизней
    /// </summary>
    public Action OnLivesCountChanged;
    /// <summary>
    /// вызывается каждый отчет таймера
    /// </summary>
    public Action<int> OnTimerTicked;
    /// <summary>
    /// вызвается при изменении типа таймера
    /// </summary>
    public Action<LivesTimerType> OnLivesTimerTypeChanged;

    private LivesDataHolder _dataHolder;
    /// <summary>
    /// Null until Awake calls RecalculateTimer; replaced only when the needed timer type changes.
    /// </summary>
    private BaseLivesTimer _timer;

    #region Public

    public void Initialize()
    {
        AppController.GetInstance().OnApplicationUnpaused += OnApplicationUnpaused;
        AppController.GetInstance().OnApplicationPaused += OnApplicationPaused;
    }

    /// <summary>
    /// At 5 it returns with no save, event or sound. Example: 3 lives plus 4 gives Math.Min(7, 5) =
    /// 5.
    /// </summary>
    public void IncreaseLives(int count)
    {
        if (_dataHolder.Data.LivesCount == 5)
        {
            return;
        }

        _dataHolder.Data.LivesCount = Math.Min(_dataHolder.Data.LivesCount + count, 5);
        _dataHolder.WriteData();
        InvokeOnLivesCountChangedEvent();

        PlayIncreasedLivesSound();
    }

    /// <summary>
    /// Below full, the running countdown is kept, because the start handed to StartTimer is now
    /// minus the seconds already elapsed. Example: at 3 lives with TimerValue 600, the start
    /// becomes now minus 1200 seconds.
    /// </summary>
    public void DecreaseLives()
    {
        if (_dataHolder.Data.LivesCount == 0 || _timer.TimerType == LivesTimerType.Unlimited)
        {
            return;
        }

        // стартуем таймер на 30 минут, т.к. юзер потерял жизни и это начало отсчета для восполнения жизней
        if (_dataHolder.Data.LivesCount == 5)
        {
            _timer.TimerValue = 1800;
        }
        _dataHolder.Data.LivesCount--;
        _dataHolder.WriteData();
        _timer.StartTimer(new LimitedLivesTimerParams(DateTime.UtcNow.AddSeconds(-(1800 - _timer.TimerValue))));
        InvokeOnLivesCountChangedEvent();
    }

    public int GetTimer()
    {
        return _timer.TimerValue;
    }

    public int GetLivesCount()
    {
        return _dataHolder.Data.LivesCount;
    }

    /// <summary>
    /// Example: 3 lives and a countdown begun 600 seconds ago give 2 * 1800 - 600 = 3000; at 5
    /// lives the result is zero or less.
    /// </summary>
    public int GetSecondsUntilFullLives()
    {
        var lastLivesCountProcessDate = _dataHolder.Data.LivesTimerStartTime;
        var currentDate = DateTime.UtcNow;
        return (5 - _dataHolder.Data.LivesCount) * 1800 -
            (int)(currentDate - lastLivesCountProcessDate).TotalSeconds;
    }

    /// <summary>
    /// After ResetUnlimitedLivesData the start lies a year back with zero duration, so this returns
    /// false.
    /// </summary>
    public bool IsUnlimitedLives()
    {
        return DateTime.UtcNow < _dataHolder.Data.UnlimitedLivesStartTimerTime.AddSeconds(_dataHolder.Data.UnlimitedLivesDuration);
    }

    /// <summary>
    /// A stored duration is extended without moving its start; with none stored, a period starts
    /// now. RecalculateTimer then switches to the unlimited timer.
    /// </summary>
    public void AddUnlimitedLivesPeriod(int seconds)
    {
        if (_dataHolder.Data.UnlimitedLivesDuration != 0)
        {
            _dataHolder.Data.UnlimitedLivesDuration += seconds;
        }
        else
        {
            _dataHolder.Data.UnlimitedLivesStartTimerTime = DateTime.UtcNow;
            _dataHolder.Data.UnlimitedLivesDuration = seconds;
        }
        _dataHolder.WriteData();
        SaveTimeToCheckRewind();
        RecalculateTimer();
    }

    #endregion

    #region Private

    private void PlayIncreasedLivesSound()
    {
        SoundManager.PlaySound(SoundType.LifeRestored);
    }

    /// <summary>
    /// The timer is stopped, then kept if its type still fits or else replaced with
    /// OnLivesTimerTypeChanged raised, and finally rebuilt by Recalculate. Limited mode clears
    /// leftover unlimited data first, so a later AddUnlimitedLivesPeriod starts from now rather
    /// than extending the expired period.
    /// </summary>
    private void RecalculateTimer()
    {
        // запускаем переодический расчет таймера
        if (_timer != null) { _timer.StopTimer(); }

        if (IsUnlimitedLives())
        {
            if (_timer == null || _timer.TimerType != LivesTimerType.Unlimited)
            {
                _timer = new UnlimitedLivesTimer(this, _dataHolder);
                _timer.OnTimerEnded = OnUnlimitedTimerEnded;
                if (OnLivesTimerTypeChanged != null)
                    OnLivesTimerTypeChanged(LivesTimerType.Unlimited);
            }
        }
        else
        {
            ResetUnlimitedLivesData();
            if (_timer == null || _timer.TimerType != LivesTimerType.Limited)
            {
                _timer = new LimitedLivesTimer(this, _dataHolder);
                _timer.OnTimerEnded = OnLimitedTimerEnded;
                if (OnLivesTimerTypeChanged != null)
                    OnLivesTimerTypeChanged(LivesTimerType.Limited);
            }
        }

        _timer.Recalculate();
    }

    private void ResetUnlimitedLivesData()
    {
        if (_dataHolder.Data.UnlimitedLivesDuration != 0)
        {
            _dataHolder.Data.UnlimitedLivesDuration = 0;
            _dataHolder.Data.UnlimitedLivesStartTimerTime = DateTime.UtcNow.AddYears(-1);
            _dataHolder.WriteData();
        }
    }

    #region Callback

    /// <summary>
    /// контроллер вызывает этот метод каждый раз, когда отсчет доходит до 0
    /// </summary>
    private void OnLimitedTimerEnded()
    {
        IncreaseLives(1);

        // если кол-во жизней меньше максимально возможного, то стартуем таймер заново
        if (_dataHolder.Data.LivesCount < 5)
        {
            _timer.TimerValue = 1800;
            _timer.StartTimer(new LimitedLivesTimerParams(DateTime.UtcNow));
        }
    }

    /// <summary>
    /// Clears the period and switches back to the limited timer, which credits lives from its saved
    /// start.
    /// </summary>
    private void OnUnlimitedTimerEnded()
    {
        ResetUnlimitedLivesData();
        RecalculateTimer();
    }

    /// <summary>
    /// The clock check runs first, so any reset or shortening of the unlimited period applies
    /// before the timer is rebuilt.
    /// </summary>
    private void OnApplicationUnpaused()
    {
        CheckForRewind();
        RecalculateTimer();
    }

    private void OnApplicationPaused()
    {
        SaveTimeToCheckRewind();
    }

    #endregion

    #region Check for cheat

    /// <summary>
    /// Acts only during unlimited lives. A clock before the period start clears the period; a clock
    /// 300 seconds before the saved TimeToCheckRewind cuts the duration by 300 seconds.
    /// </summary>
    private void CheckForRewind()
    {
        if (!IsUnlimitedLives())
        {
            return;
        }

        // если юзер перевел часы в прошлое, значит забаниваем
        if (DateTime.UtcNow < _dataHolder.Data.UnlimitedLivesStartTimerTime)
        {
            ResetUnlimitedLivesData();
        }
        else
        {
            var time = DateTime.UtcNow - _dataHolder.Data.TimeToCheckRewind;
            var seconds = time.TotalSeconds;
            if (seconds < 0)
            {
                _dataHolder.Data.UnlimitedLivesDuration += (int)seconds;
                _dataHolder.WriteData();
            }
        }
    }

    private void SaveTimeToCheckRewind()
    {
        _dataHolder.Data.TimeToCheckRewind = DateTime.UtcNow;
        _dataHolder.WriteData();
    }

    #endregion

    #endregion

    #region MonoBehaviour

    /// <summary>
    /// The clock is checked against the time saved in the last run before that time is overwritten,
    /// and the timer is built last.
    /// </summary>
    private void Awake()
    {
        Instance = this;

        _dataHolder = new LivesDataHolder();

        CheckForRewind();
        SaveTimeToCheckRewind();

        RecalculateTimer();
    }

    #endregion

    #region Invoke events

    private void InvokeOnLivesCountChangedEvent()
    {
        if (OnLivesCountChanged != null)
        {
            OnLivesCountChanged();
        }
    }

    #endregion
}

/// <summary>
/// TimerValue counts seconds down; OnTimerEnded is assigned by LivesController when it creates the
/// timer.
/// </summary>
public abstract class BaseLivesTimer
{
    public Action OnTimerEnded;
    public abstract int TimerValue { get; set; }
    public abstract LivesTimerType TimerType { get; }

    public abstract void StartTimer(BaseLivesTimerParams @params = null);
    public abstract void StopTimer();
    public abstract void Recalculate();
}

public class LimitedLivesTimer : BaseLivesTimer
{
    private readonly LivesController _controller;
    private readonly LivesDataHolder _dataHolder;
    private int _timerValue;
    private Coroutine _timerCoroutine;

    public LimitedLivesTimer(LivesController controller, LivesDataHolder dataHolder)
    {
        _controller = controller;
        _dataHolder = dataHolder;
    }

    #region BaseLivesTimer implementation

    public override int TimerValue
    {
        get { return _timerValue; }
        set { _timerValue = value; }
    }
    public override LivesTimerType TimerType { get { return LivesTimerType.Limited; } }

    /// <summary>
    /// Callers must pass LimitedLivesTimerParams, since the start time is read from the cast.
    /// StartCoroutine runs up to the first yield at once, so the first tick is reported inside this
    /// call.
    /// </summary>
    public override void StartTimer(BaseLivesTimerParams @params = null)
    {
        if (_dataHolder.Data.LivesCount == 5)
        {
            return;
        }

        _dataHolder.Data.LivesTimerStartTime = (@params as LimitedLivesTimerParams).TimerStartTime;
        _dataHolder.WriteData();
        StopTimer();
        _timerCoroutine = _controller.StartCoroutine(TimerCoroutine());
    }

    public override void StopTimer()
    {
        if (_timerCoroutine != null)
        {
            _controller.StopCoroutine(_timerCoroutine);
        }
    }

    /// <summary>
    /// Whole 1800-second intervals since the saved start become lives, and the remainder restarts
    /// the countdown. Example: a start 4000 seconds ago gives 2 lives and 400 seconds elapsed, so
    /// TimerValue is 1400. A future start is moved back in 1800-second steps: -100 becomes 1700,
    /// giving no life and a TimerValue of 100.
    /// </summary>
    public override void Recalculate()
    {
        var currentTime = DateTime.UtcNow;
        StopTimer();

        if (_dataHolder.Data.LivesCount < 5)
        {
            // выясняем, сколько прошло секунд с момента последнего запуска таймера
            var subtractTime = currentTime - _dataHolder.Data.LivesTimerStartTime;
            while (subtractTime.TotalSeconds < 0)
            {
                subtractTime = subtractTime.Add(TimeSpan.FromSeconds(1800));
            }
            var countToIncrement = (int)(subtractTime.TotalSeconds / 1800);
            if (countToIncrement > 0)
            {
                _controller.IncreaseLives(countToIncrement);
            }

            // запускаем таймер заново, чтобы додать недостающее количество секунд до 30
            if (_dataHolder.Data.LivesCount < 5)
            {
                TimerValue = 1800 - ((int)(subtractTime.TotalSeconds) % 1800);
                StartTimer(new LimitedLivesTimerParams(
                    DateTime.UtcNow.AddSeconds(-(1800 - TimerValue))));
            }
            else
            {
                StopTimer();
            }
        }
    }

    #endregion

    /// <summary>
    /// Decrementing before each tick makes a start of 1800 report 1799 at once; OnTimerEnded
    /// follows one second after the tick of 0, or at once if the value starts at 0 or below.
    /// </summary>
    private IEnumerator TimerCoroutine()
    {
        while (_timerValue > 0)
        {
            _timerValue--;
            InvokeOnTimerTickedEvent();
            yield return new WaitForSeconds(1);
        }

        if (OnTimerEnded != null)
        {
            OnTimerEnded();
        }
    }

    #region Invoke events

    private void InvokeOnTimerTickedEvent()
    {
        if (_controller.OnTimerTicked != null)
        {
            _controller.OnTimerTicked(_timerValue);
        }
    }

    #endregion
}
public class LimitedLivesTimerParams : BaseLivesTimerParams
{
    public DateTime TimerStartTime;

    public LimitedLivesTimerParams(DateTime timerStartTime)
    {
        this.TimerStartTime = timerStartTime;
    }
}

public class UnlimitedLivesTimer : BaseLivesTimer
{
    private readonly LivesController _controller;
    private readonly LivesDataHolder _dataHolder;
    private int _timerValue;
    private Coroutine _timerCoroutine;

    public UnlimitedLivesTimer(LivesController controller, LivesDataHolder dataHolder)
    {
        _controller = controller;
        _dataHolder = dataHolder;
    }

    #region BaseLivesTimer implementation

    public override LivesTimerType TimerType { get { return LivesTimerType.Unlimited; } }

    public override int TimerValue
    {
        get { return _timerValue; }
        set { _timerValue = value; }
    }

    public override void StartTimer(BaseLivesTimerParams @params = null)
    {
        StopTimer();
        _timerCoroutine = _controller.StartCoroutine(TimerCoroutine());
    }

    public override void StopTimer()
    {
        if (_timerCoroutine != null)
        {
            _controller.StopCoroutine(_timerCoroutine);
        }
    }

    /// <summary>
    /// Example: a 3600-second period begun 100 seconds ago gives TimerValue 3500. At 0 or less,
    /// OnTimerEnded runs during StartTimer.
    /// </summary>
    public override void Recalculate()
    {
        var currentTime = DateTime.UtcNow;
        StopTimer();

        // если кол-во жизней не максимальное, то устанавливем его таковым
        if (_dataHolder.Data.LivesCount != 5)
        {
            _dataHolder.Data.LivesCount = 5;
            _dataHolder.WriteData();
        }

        // расчитываем время до окончания безлимитных жизней
        TimerValue = (int)(_dataHolder.Data.UnlimitedLivesStartTimerTime.AddSeconds(
            _dataHolder.Data.UnlimitedLivesDuration) - currentTime).TotalSeconds;

        // стартуем таймер
        StartTimer();
    }

    #endregion

    private IEnumerator TimerCoroutine()
    {
        while (_timerValue > 0)
        {
            _timerValue--;
            InvokeOnTimerTickedEvent();
            yield return new WaitForSeconds(1);
        }

        if (OnTimerEnded != null)
        {
            OnTimerEnded();
        }
    }

    #region Invoke events

    private void InvokeOnTimerTickedEvent()
    {
        if (_controller.OnTimerTicked != null)
        {
            _controller.OnTimerTicked(_timerValue);
        }
    }

    #endregion
}
public class BaseLivesTimerParams
{
}
