/*
 * Tracks one level's progress: the moves or seconds left, the score, the star thresholds, and the
 * goal counters that must all reach zero to win. Init copies the task's goals into _taskValues and
 * requests friends' scores. The Report*Destroyed methods lower those counters as the field reports
 * destroyed pieces, add points and send particles whose callback refreshes the panel.
 * CalculateTask then sets the win flag, and the next ReportStepFinished runs FinalLevel and
 * EndLevel, which save the result and open the win windows. Running out of moves or time opens an
 * end-moves window that either grants more or records a loss.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Needs a TaskPanelController on the same GameObject, because Init fetches it with GetComponent.
/// </summary>
public class TaskController : MonoBehaviour
{
	/// <summary>
	/// Holds the level's goal targets. GetTermTaskNumber reads them as the baseline when computing
	/// how many of each goal were achieved.
	/// </summary>
	private TaskData _currentTask;
	/// <summary>
	/// Holds the remaining goal counts. They are decremented as pieces are destroyed, raised only
	/// by seaweed generation, and the level is won when every value is zero.
	/// </summary>
	private TaskData _taskValues;
	/// <summary>
	/// Holds the seconds left as a float. A positive Terms.Time makes the level timed for display,
	/// bonuses and the end-moves window.
	/// </summary>
	private float _time;
	/// <summary>
	/// Holds the moves left, including gift moves. ReportStepStarted decrements it once per move.
	/// </summary>
	private int _steps;
	/// <summary>
	/// Chooses which branch ReportStepFinished takes: in a moves level it checks for running out of
	/// moves, otherwise it starts the countdown.
	/// </summary>
	private bool _isHasSteps;
	private int _points;

    /// <summary>
    /// Counts the moves spent. It goes into the level-end data and analytics.
    /// </summary>
    public int UsedSteps = 0;

    /// <summary>
    /// Counts the seconds ticked by CountSeconds. It goes into the level-end data and analytics.
    /// </summary>
    public int UsedTime = 0;

	/// <summary>
	/// Holds the number shown in StepsText while leftover moves are turned into stars.
	/// ReportStarEmmited counts it down.
	/// </summary>
	private int _fakeSteps;

	/// <summary>
	/// Shows either moves or seconds, whichever the level uses.
	/// </summary>
	public TextMesh StepsText;
	public TextMesh PointsText;

	public FieldController FieldController;

    public TextMeshController StepsLabel;

	public FieldWindowsHelper WindowsHelper;

//Win-Loose
	public tk2dUIItem LooseButton;
	/// <summary>
	/// Clicking this button forces a win through FinalLevel, provided the field input is not
	/// locked.
	/// </summary>
	public tk2dUIItem WinButton;
	/// <summary>
	/// Set by CalculateTask or WinButton. Once set, it stops further win checks and ends the
	/// CountSeconds loop.
	/// </summary>
	private bool _isWin;
	/// <summary>
	/// Set when an echinus explodes or the end-moves window is canceled. It ends the CountSeconds
	/// loop.
	/// </summary>
	private bool _isLoose;

	/// <summary>
	/// Makes sure the CountSeconds coroutine is started at most once per level.
	/// </summary>
	private bool _isTimerStarted = false;

	public Transform[] Stars;
	/// <summary>
	/// Holds three sprites: index 0 is bronze, 1 is silver and 2 is gold.
	/// </summary>
	public tk2dSprite[] StarsSprites;
	public TaskStarEmmiter Emmiter;

	public Transform FieldTaskGUIPoint;
	public TaskParticlesController ParticlesController;

	private int _openedModeInfo;
	private SocialWorker _socialWorker;
	/// <summary>
	/// Friends' scores for this level, filled by OnFriendScoreRecieved. EndLevel uses them for the
	/// champion check.
	/// </summary>
	private List<FriendProgress> _friendScore; 

    /// <summary>
    /// Окно "Добавить пять ходов"
    /// </summary>
    private bool _isBuyTimeWindowShowed = false;
    /// <summary>
    /// The result returned by UserDataHolder.EndBattle on a win. It is handed to achievements and
    /// to the win windows.
    /// </summary>
    private EndBattleResult _endBattleResult;

    public int Points { get { return _points; } }

    private TaskPanelController _taskPanelController;

    private GameAchievementsHelper _achievementsHelper;

    private bool _isGameNextScene;

    /// <summary>
    /// When set, goal counters and moves are not decremented and the timer does not count down.
    /// </summary>
    private bool _isInfinityMode;

    /// <summary>
    /// OnLevelWin is raised from CalculateTask at most once, when every counter first reaches zero.
    /// OnLevelLoose is raised in FireOnLevelLooseEvent.
    /// </summary>
    public event Action OnLevelWin;
    public event Action OnLevelLoose;

	void OnEnable()
	{
        // The social worker must be looked up before the subscription below dereferences it.
        FindSocialWorker();

		LooseButton.OnClickUIItem += LooseButton_OnClickUIItem;
		WinButton.OnClickUIItem += WinButton_OnClickUIItem;

		_socialWorker.OnFriendScoreRecieved += OnFriendScoreRecieved;
    }

    /// <summary>
    /// Receives the answer to the GetFriendsScore request made in Init. If it never arrives, the
    /// list stays empty and the player cannot be champion.
    /// </summary>
    private void OnFriendScoreRecieved(FriendsLevelScore score)
    {
        _friendScore = score.Friends;
    }

	/// <summary>
	/// Removes the same handlers OnEnable added, so re-enabling the component does not subscribe
	/// them twice.
	/// </summary>
	void OnDisable()
	{
		LooseButton.OnClickUIItem -= LooseButton_OnClickUIItem;
		WinButton.OnClickUIItem -= WinButton_OnClickUIItem;

		_socialWorker.OnFriendScoreRecieved -= OnFriendScoreRecieved;
	}

    /// <summary>
    /// Called from both OnEnable and Init. The lookup runs only while the field is still null.
    /// </summary>
    private void FindSocialWorker()
    {
        if (_socialWorker == null)
        {
            _socialWorker = AppController.GetInstance().SocialWorker;
        }
    }

	/// <summary>
	/// Forces a loss. In a timed level _time becomes 1, so the countdown (started here if not yet
	/// running) reaches zero after one tick and then calls TryLoose. In a moves level _steps
	/// becomes 0, so ReportStepFinished goes straight to TryLoose when IsHasMoves is set.
	/// </summary>
	private void LooseButton_OnClickUIItem(tk2dUIItem obj)
	{
		if (!FieldController.GetInputLockedState())
		{
			if (_currentTask.Terms.Time > 0)
			{
				_time = 1;
				RefreshTimeText();
			}
			else
			{
				_steps = 0;
				RefreshStepsText();
			}

			ReportStepFinished(false);

		}
	}

	/// <summary>
	/// Sets _isWin before FinalLevel, so CalculateTask never fires OnLevelWin afterwards. A forced
	/// win therefore skips that event.
	/// </summary>
	private void WinButton_OnClickUIItem(tk2dUIItem obj)
	{
		if (!FieldController.GetInputLockedState())
		{
			if (!_isWin)
			{
				_isWin = true;
				FinalLevel();
			}
			
		}
	}
	#region Init
	public void Init(TaskData task, float scale)
	{
        _currentTask = task;
		// Counters are lowered in this copy, while _currentTask.Tasks stays as the target. Their
		// difference gives the achieved counts in EndLevel.
		_taskValues = task.CloneTaskItems();
		// Adds whatever ConsumeEverydayGiftMoves returns to the level's moves, for example 20
		// moves plus 5 gives 25.
		_steps = _currentTask.Terms.Moves + UserDataHolder.ConsumeEverydayGiftMoves();
		_time = _currentTask.Terms.Time;

		_isHasSteps = _currentTask.Terms.IsHasMoves;

		// A positive time makes StepsText and its label show seconds. Otherwise they show turns.
		if (_time > 0)
		{
			RefreshTimeText();
			StepsLabel.Text = LangManager.GetText(LangElement.Time);
			StepsLabel.ChangeFont(LangManager.GetCurrentFont());
			StepsLabel.Commit();
		}
		else
		{
			RefreshStepsText();
			StepsLabel.Text = LangManager.GetText(LangElement.Turns);
			StepsLabel.ChangeFont(LangManager.GetCurrentFont());
			StepsLabel.Commit();
		}

        // Must be fetched before DetectTask, which initializes the panel from _currentTask.
        _taskPanelController = GetComponent<TaskPanelController>();

		DetectTask();

		// The maximum particle count passed to ParticlesController.Init together with the scale.
		int maxParticles = 64;
		
		ParticlesController.Init(maxParticles, scale);
        firstLoose = true;

        // Cleared before the new request so scores from an earlier level are not reused.
        _friendScore = new List<FriendProgress>();

        FindSocialWorker();
        int season = AppController.GetInstance().currentSeason;
        int level = AppController.GetInstance().currentLevel;

        // The answer is delivered through OnFriendScoreRecieved, which OnEnable subscribes.
        _socialWorker.GetFriendsScore(season, level);

		PointsText.text = _points.ToString();

        _wc = AppController.GetInstance().WindowsController;

        _achievementsHelper = new GameAchievementsHelper();
        _achievementsHelper.ReportLevelStart();
        // Runs the achievements send loop as a coroutine on this component.
        StartCoroutine(_achievementsHelper.SendItemsLoop()); 
	}

    /// <summary>
    /// Stars are counted everywhere except Jar and Time levels. FinalLevel uses this to decide
    /// whether leftover moves become star emissions.
    /// </summary>
    private bool IsCountStars()
    {
        return ((AppController.GetInstance().currentLevelVersion != LevelType.Jar) &&
            (AppController.GetInstance().currentLevelVersion != LevelType.Time));
    }

    private void DetectTask()
    {
        _taskPanelController.Init(_currentTask);
	}
	#endregion

    /// <summary>
    /// Ticks once per second until a win or a loss. While _time is positive it decrements and
    /// UsedTime grows. After it hits zero, each tick calls TryLoose unless the end window is open.
    /// For example, from 2 seconds the ticks give 1, then 0, and the third tick opens the window. A
    /// purchase or a free bonus clears the window flag, and counting resumes from the new time.
    /// </summary>
    private IEnumerator CountSeconds()
    {
        while (!_isWin && !_isLoose)
        {
            yield return new WaitForSeconds(1);

            if (_time > 0 && !_isInfinityMode)
            {
                _time--;
                UsedTime++;
            }
            else
            {
                // The window flag keeps TryLoose from reopening the window every second while it
                // is already shown.
                if (!_isWin && !_isBuyTimeWindowShowed)
                {                    
                    TryLoose(false);
                }
            }
            RefreshTimeText();
        }
    }


    /// <summary>
    /// Maps each fish colour to its TaskColor. Any other item type gives none.
    /// </summary>
    public TaskColor GetTaskColorFromItemType(ItemType type)
    {
        switch(type)
        {
            case ItemType.FishRed:
                return TaskColor.red;
            case ItemType.FishGreen:
                return TaskColor.green;
            case ItemType.FishBlue:
                return TaskColor.blue;
            case ItemType.FishYellow:
                return TaskColor.yellow;
            case ItemType.FishPurple:
                return TaskColor.purple;
            case ItemType.FishOrange:
                return TaskColor.orange;
            case ItemType.FishWhite:
                return TaskColor.white;
            default:
                return TaskColor.none;
        }
    }

    public TaskData GetCurrentTask()
    {
        return _currentTask;
    }

    public int GetCurrentTime()
    {
        return (int)_time;
    }

    public int GetCurrentMoves()
    {
        return _steps;
    }

	/// <summary>
	/// Maps each fish colour to its TaskType. Any other item type gives anyColor, which
	/// ReportFishDestroyed never finds as a colour goal.
	/// </summary>
	public TaskType GetTaskTypeFromItemColor(ItemType type)
	{
		switch (type)
		{
			case ItemType.FishRed:
				return TaskType.red;
			case ItemType.FishGreen:
				return TaskType.green;
			case ItemType.FishBlue:
				return TaskType.blue;
			case ItemType.FishYellow:
				return TaskType.yellow;
			case ItemType.FishPurple:
				return TaskType.purple;
			case ItemType.FishOrange:
				return TaskType.orange;
			case ItemType.FishWhite:
				return TaskType.white;
			default:
				return TaskType.anyColor;
		}
	}

	#region Score
	#region Standart score progress
	/// <summary>
	/// A normal fish scores 100 points by default. It first consumes an any-colour goal without
	/// changing the score. A matching colour goal replaces the score with 500, and package and star
	/// goals add 1000 each. For example, a red fish on a star, with red and star goals still open,
	/// scores 500 + 1000 = 1500.
	/// </summary>
	public void ReportFishDestroyed(Fish item)
	{
        if (!item.IsEchinus())
        {
            _achievementsHelper.OnTileDestroyed(item.Type);

            int score = 100;
            TaskType type = GetTaskTypeFromItemColor(item.Type);

            // The key is checked on _currentTask but read from _taskValues. This relies on both
            // holding the same keys.
            if (_currentTask.HasTaskItem(TaskType.anyColor))
            {
                if (_taskValues.Tasks[TaskType.anyColor] > 0)
                {
                    if (!_isInfinityMode)
                        _taskValues.Tasks[TaskType.anyColor]--;

                    // Simple fish fly a particle to the panel and refresh it from the callback.
                    // Other shapes refresh the panel at once.
                    if (item.GetSuperType() == FigureType.Simple)
                    {
                        // The particle carries the fish's colour, but the any-colour callback
                        // refreshes the anyColor slot instead.
                        ParticlesController.EmmitParticle(item.Coords, type, _taskPanelController.GetTargetPos(TaskType.anyColor), DicreaseDisplayNumberAnyColor);
                    }
                    else
                    {
                        DicreaseDisplayNumberAnyColor(type);
                    }
                }
            }

            if (_currentTask.HasTaskItem(type))
            {
                if (_taskValues.Tasks[type] > 0)
                {
                    // This is an assignment, not an addition, so a colour match scores 500 instead
                    // of 600.
                    score = 500;

                    if (!_isInfinityMode)
                        _taskValues.Tasks[type]--;

                    if (item.GetSuperType() == FigureType.Simple)
                    {
                        ParticlesController.EmmitParticle(item.Coords, type, _taskPanelController.GetTargetPos(type), DicreaseDispalyedNumber);
                    }
                    else
                    {
                        DicreaseDispalyedNumber(type);
                    }
                }
            }

            if (_currentTask.HasTaskItem(TaskType.package))
            {
                if (item.IsInPackage() && _taskValues.Tasks[TaskType.package] > 0)
                {
                    if (!_isInfinityMode)
                        _taskValues.Tasks[TaskType.package]--;

                    score += 1000;
                    ParticlesController.EmmitParticle(item.Coords, TaskType.package, _taskPanelController.GetTargetPos(TaskType.package), DicreaseDispalyedNumber);
                }
            }

            if (_currentTask.HasTaskItem(TaskType.star))
            {
                if (item.IsOnStar() && _taskValues.Tasks[TaskType.star] > 0)
                {
                    if (!_isInfinityMode)
                        _taskValues.Tasks[TaskType.star]--;

                    score += 1000;
                    ParticlesController.EmmitParticle(item.Coords, TaskType.star, _taskPanelController.GetTargetPos(TaskType.star), DicreaseDispalyedNumber);
                }
            }

            // Limits the score sound to once per 0.3 seconds, which WaitScoreSound re-enables.
            if (score > 0 && _isCanPlayScoreSound)
            {
                SoundManager.PlaySound(SoundType.Score);
                _isCanPlayScoreSound = false;
                StartCoroutine(WaitScoreSound());
            }
            _points += score;

            CalculateTask();
            UpdateScoreNStars();
        }
        else
        {
            // ЭТО уничтоженный ёж

            int score = 0;

            if (_currentTask.HasTaskItem(TaskType.package))
            {
                if (item.IsInPackage() && _taskValues.Tasks[TaskType.package] > 0)
                {
                    if (!_isInfinityMode)
                        _taskValues.Tasks[TaskType.package]--;

                    score += 1000;
                    ParticlesController.EmmitParticle(item.Coords, TaskType.package, _taskPanelController.GetTargetPos(TaskType.package), DicreaseDispalyedNumber);
                }
            }

            if (_currentTask.HasTaskItem(TaskType.star))
            {
                if (item.IsOnStar() && _taskValues.Tasks[TaskType.star] > 0)
                {
                    if (!_isInfinityMode)
                        _taskValues.Tasks[TaskType.star]--;

                    score += 1000;
                    ParticlesController.EmmitParticle(item.Coords, TaskType.star, _taskPanelController.GetTargetPos(TaskType.star), DicreaseDispalyedNumber);
                }
            }

            if (score > 0 && _isCanPlayScoreSound)
            {
                SoundManager.PlaySound(SoundType.Score);
                _isCanPlayScoreSound = false;
                StartCoroutine(WaitScoreSound());
            }
            _points += score;

            CalculateTask();
            UpdateScoreNStars();
        }
    }

    /// <summary>
    /// Re-enables the score sound after 0.3 seconds.
    /// </summary>
    private IEnumerator WaitScoreSound()
    {
        yield return new WaitForSeconds(0.3f);
        _isCanPlayScoreSound = true;
    }

	/// <summary>
	/// Boot, bottle, wheel and anchor follow the same pattern: 5000 points while their counter is
	/// above zero. CalculateTask and the score refresh run even when no goal applies.
	/// </summary>
	public void ReportBootDestroyed(Boot item)
	{
		if (_currentTask.HasTaskItem(TaskType.boot))
		{
			if (_taskValues.Tasks[TaskType.boot] > 0)
			{
                if (!_isInfinityMode)
                    _taskValues.Tasks[TaskType.boot]--;

				_points += 5000;
				ParticlesController.EmmitParticle(item.Coords, TaskType.boot, _taskPanelController.GetTargetPos(TaskType.boot), DicreaseDispalyedNumber);
			}
			
		}

		CalculateTask();
		UpdateScoreNStars();
	}


    /// <summary>
    /// Returns true whenever the level has a crab goal, even after its counter has reached zero.
    /// Points (25000) are awarded only while the counter is positive.
    /// </summary>
    public bool ReportCrabDestroyed(Crab crab)
    {
        bool ok = false;
        if (_currentTask.HasTaskItem(TaskType.crab))
        {
            if (_taskValues.Tasks[TaskType.crab] > 0)
            {
                if (!_isInfinityMode)
                    _taskValues.Tasks[TaskType.crab]--;

                _points += 25000;
                ParticlesController.EmmitParticle(crab.Coords, TaskType.crab, _taskPanelController.GetTargetPos(TaskType.crab), DicreaseDispalyedNumber);
            }
            ok = true;
        }
        CalculateTask();
        UpdateScoreNStars();

        return ok;
    }

	/// <summary>
	/// An eel of level 1 counts as eel for 3000 points. Any other level counts as royal eel for
	/// 4000 points.
	/// </summary>
	public void ReportEelDestroyed(Eel eel)
	{
		TaskType type = TaskType.none;
		int score = 0;

		if (eel.EelLevel == 1)
		{
			type = TaskType.eel;
			score = 3000;
		}
		else
		{
			type = TaskType.eel_royal;
			score = 4000;
		}

		if (_currentTask.HasTaskItem(type))
		{
			if (_taskValues.Tasks[type] > 0)
			{
				if (!_isInfinityMode)
					_taskValues.Tasks[type]--;

				_points += score;
				ParticlesController.EmmitParticle(eel.Coords, type, _taskPanelController.GetTargetPos(type), DicreaseDispalyedNumber);
			}
		}

		CalculateTask();
		UpdateScoreNStars();
	}

	public void ReportBottleDestroyed(Bottle item)
	{
		if (_currentTask.HasTaskItem(TaskType.bottle))
		{
			if (_taskValues.Tasks[TaskType.bottle] > 0)
			{
                if (!_isInfinityMode)
                    _taskValues.Tasks[TaskType.bottle]--;

				_points += 5000;
				ParticlesController.EmmitParticle(item.Coords, TaskType.bottle, _taskPanelController.GetTargetPos(TaskType.bottle), DicreaseDispalyedNumber);
			}
			
		}

		CalculateTask();
		UpdateScoreNStars();
	}

	public void ReportWheelDestroyed(Wheel item)
	{
		if (_currentTask.HasTaskItem(TaskType.wheel))
		{
			if (_taskValues.Tasks[TaskType.wheel] > 0)
			{
                if (!_isInfinityMode)
                    _taskValues.Tasks[TaskType.wheel]--;

				_points += 5000;
				ParticlesController.EmmitParticle(item.Coords, TaskType.wheel, _taskPanelController.GetTargetPos(TaskType.wheel), DicreaseDispalyedNumber);
			}
			
		}

		CalculateTask();
		UpdateScoreNStars();
	}

	public void ReportAnchorDestroyed(FieldAnchor item)
	{
		if (_currentTask.HasTaskItem(TaskType.anchor))
		{
			if (_taskValues.Tasks[TaskType.anchor] > 0)
			{
                if (!_isInfinityMode)
                    _taskValues.Tasks[TaskType.anchor]--;

				_points += 5000;
				ParticlesController.EmmitParticle(item.Coords, TaskType.anchor, _taskPanelController.GetTargetPos(TaskType.anchor), DicreaseDispalyedNumber);
			}
			
		}

		CalculateTask();
		UpdateScoreNStars();
	}

    /// <summary>
    /// A jar is worth 1000 points while its counter is above zero.
    /// </summary>
    public void ReportJarDestroyed(Jar item)
    {
        if (_currentTask.HasTaskItem(TaskType.jar))
        {
            if (_taskValues.Tasks[TaskType.jar] > 0)
            {
                if (!_isInfinityMode)
                    _taskValues.Tasks[TaskType.jar]--;

                _points += 1000;
                ParticlesController.EmmitParticle(item.Coords, TaskType.jar, _taskPanelController.GetTargetPos(TaskType.jar), DicreaseDispalyedNumber);
            }

        }

        CalculateTask();
        UpdateScoreNStars();
    }

    /// <summary>
    /// Unlike most goals, the turtle particle is emitted even when the counter is already zero. The
    /// 5000 points are still awarded only while the counter is positive.
    /// </summary>
    public void ReportTurtleDestroyed(Turtle item)
    {
        if (_currentTask.HasTaskItem(TaskType.turtle))
        {
            ParticlesController.EmmitParticle(item.Coords, TaskType.turtle, _taskPanelController.GetTargetPos(TaskType.turtle), DicreaseDispalyedNumber);
            if (_taskValues.Tasks[TaskType.turtle] > 0)
            {
                if (!_isInfinityMode)
                    _taskValues.Tasks[TaskType.turtle]--;

                _points += 5000;

            }

        }

        CalculateTask();
        UpdateScoreNStars();
    }

    /// <summary>
    /// The boss particle is emitted whenever the goal exists, and 25000 points are awarded only
    /// while the counter is positive.
    /// </summary>
    public void ReportBossDestoyed(BaseBoss boss)
    {
        if (_currentTask.HasTaskItem(TaskType.bossSpecial))
        {
            ParticlesController.EmmitParticle(boss.Coords, TaskType.bossSpecial, _taskPanelController.GetTargetPos(TaskType.bossSpecial), DicreaseDispalyedNumber);
            if (_taskValues.Tasks[TaskType.bossSpecial] > 0)
            {
                if (!_isInfinityMode)
                    _taskValues.Tasks[TaskType.bossSpecial]--;

                _points += 25000;

            }

        }

        CalculateTask();
        UpdateScoreNStars();
    }

    /// <summary>
    /// Latched once the seaweed counter reaches zero, so later seaweed growth cannot reopen the
    /// goal.
    /// </summary>
    private bool _isSeaweedTaskCompleted = false;

    /// <summary>
    /// Each seaweed gives 500 points. Reaching zero latches completion, which stops
    /// ReportSeaweedGenerated from raising the counter again.
    /// </summary>
    public void ReportSeaweedDestroyed(Fish item)
    {
        if (_currentTask.HasTaskItem(TaskType.seaweed))
        {
            if (_taskValues.Tasks[TaskType.seaweed] > 0)
            {
                ParticlesController.EmmitParticle(item.Coords, TaskType.seaweed, _taskPanelController.GetTargetPos(TaskType.seaweed), DicreaseDispalyedNumber);

                if (!_isInfinityMode)
                    _taskValues.Tasks[TaskType.seaweed]--;

                if (_taskValues.Tasks[TaskType.seaweed] == 0)
                {
                    _isSeaweedTaskCompleted = true;
                }

                _points += 500;
            }

        }

        CalculateTask();
        UpdateScoreNStars();
    }

    /// <summary>
    /// Each new seaweed adds one to the remaining count and refreshes the panel immediately, until
    /// the goal has been completed once.
    /// </summary>
    public void ReportSeaweedGenerated()
    {
        if (_isSeaweedTaskCompleted)
            return;

        if (_taskValues.HasTaskItem(TaskType.seaweed))
        {
            _taskValues.Tasks[TaskType.seaweed]++;

            _taskPanelController.RefreshText(TaskType.seaweed, _taskValues.Tasks[TaskType.seaweed]);
        }
    }

    /// <summary>
    /// Returns the remaining count for a goal, read from _taskValues.
    /// </summary>
    public int GetTaskCount(TaskType ttype)
    {
        return _taskValues.Tasks[ttype];
    }

    /// <summary>
    /// An echinus explosion is an immediate loss with no end-moves window. Setting _isLoose first
    /// makes repeated reports do nothing and ends the timer loop.
    /// </summary>
    public void ReportEchinusExplode()
    {
        if (!_isLoose)
        {
            _isLoose = true;
            TryLoose(true);
        }
    }

    public void ReportLifebuoyDestroyed(Lifebuoy item)
	{
		// Any lifebuoy type not matched below counts as red.
		TaskType type = TaskType.lifebuoy_red;

		switch (item.GetLifebuoyType())
		{
			case LifebuoyType.Red:
                type = TaskType.lifebuoy_red;
				break;
			case LifebuoyType.Blue:
                type = TaskType.lifebuoy_blue;
				break;
		}
        if (_currentTask.HasTaskItem(type) && _taskValues.Tasks[type] > 0)
        {
            if (!_isInfinityMode)
                _taskValues.Tasks[type]--;

            _points += 500;
            ParticlesController.EmmitParticle(item.Coords, type, _taskPanelController.GetTargetPos(type), DicreaseDispalyedNumber);
        }


		CalculateTask();
		UpdateScoreNStars();
	}

	/// <summary>
	/// Each star sprite is full once the score reaches its threshold. For example, with Bronze
	/// 1000, Silver 3000, Gold 5000 and 3200 points, the first two are full.
	/// </summary>
	private void UpdateScoreNStars()
	{
		PointsText.text = _points.ToString();

		const string star = "star_";

		string starName_Full = star + "full";
		string starName_Empty = star + "empty";

		StarsSprites[0].SetSprite((_points < _currentTask.Terms.Bronze) ? starName_Empty : starName_Full);
		StarsSprites[1].SetSprite((_points < _currentTask.Terms.Silver) ? starName_Empty : starName_Full);
		StarsSprites[2].SetSprite((_points < _currentTask.Terms.Gold) ? starName_Empty : starName_Full);
	}
	#endregion

	#region Task
	/// <summary>
	/// Функция проверки выполнения всех заданий. Если все значения словаря заданий = 0, вызывает событие OnLevelWin
	/// </summary>
	private void CalculateTask()
	{
		// Once won, the counters are not checked again, so OnLevelWin fires at most once.
		if (_isWin)
		    return;

		bool res = true;

		// Counters never go below zero, so the level is won only when every value is zero. A task
		// with no goals wins on the first check.
		foreach (KeyValuePair<TaskType, int> val in _taskValues.Tasks)
		{
			if (val.Value != 0)
            {
				res = false;
			}
		}

		if (res == true)
		{
			_isWin = true;
			FireOnWinLevelEvent();
		}
	}
	#endregion
	#endregion

	#region WinLoose
    private void FireOnWinLevelEvent()
	{
		if (OnLevelWin != null)
		{
			OnLevelWin.Invoke();
		}
	}

	/// <summary>
	/// In star-counting levels with moves left, one star is emitted per leftover move. The interval
	/// argument is 1.0f divided by the moves, so 4 moves give 0.25. EndLevel runs as the callback
	/// once emission ends. Otherwise EndLevel runs directly.
	/// </summary>
	private void FinalLevel()
	{
		if (IsCountStars() && _steps > 0)
        {
            _fakeSteps = _steps;
			Emmiter.StartEmmision(_steps, 1.0f / _steps, EndLevel);
        }
        else
        {
            EndLevel();
        }
	}

    /// <summary>
    /// Task numbers are the target minus the remaining count, that is, the achieved amount of the
    /// first three goals in enumeration order. Points stay at 1 unless the level is Normal or
    /// Bonus. Jar levels record the moves left, and Time levels record the seconds left.
    /// </summary>
    private void EndLevel()
    {
        LevelEndData model = new LevelEndData();
        model.IsWin = true;
		model.Type = AppController.GetInstance().currentLevelVersion;
		model.Points = 1;
        model.Season = AppController.GetInstance().currentSeason;
        model.LevelNumber = AppController.GetInstance().currentLevel;
        model.Terms = _currentTask.Terms;

        model.Task1Number = GetTermTaskNumber(0) - GetTaskNumber(0);
        model.Task2Number = GetTermTaskNumber(1) - GetTaskNumber(1);
        model.Task3Number = GetTermTaskNumber(2) - GetTaskNumber(2);

        model.UsedMoves = UsedSteps;
        model.UsedTime = UsedTime;

		int stars = 0;

		switch (model.Type)
		{
			case LevelType.Jar:
				model.Moves = _steps;
				break;
			case LevelType.Time:
                // Records at least 1 second, so a win with under a second left still stores a
                // positive time.
                if (_time < 1)
                    model.Time = 1;
                else
				    model.Time = (int)_time;
				break;
			case LevelType.Normal:
			case LevelType.Bonus:
				if (_points >= _currentTask.Terms.Bronze)
					stars++;
				if (_points >= _currentTask.Terms.Silver)
					stars++;
				if (_points >= _currentTask.Terms.Gold)
					stars++;

				model.Stars = stars;
				model.Points = _points;
				break;
		}

        // Sends the reached level only when winning the furthest opened Normal level. The number
        // is season × LEVELS_COUNT + level + 1, so with LEVELS_COUNT 20, season 1, level 4 sends
        // 25.
        if (model.Type == LevelType.Normal)
        {
            var openedlevel = UserDataHolder.GetOpenedLevel();
            if (openedlevel.OpenedSeason == model.Season &&
                openedlevel.OpenedLevel == model.LevelNumber)
            {
                FBAnalyticsController.Instance.SendAchievedLevel(model.Season*PlayerData.LEVELS_COUNT +
                                                                 model.LevelNumber + 1);
            }
        }
        _endBattleResult = UserDataHolder.EndBattle(model);


        // The champion flag is set only outside special seasons and only for Normal levels. It
        // needs at least one friend score, a score strictly above every friend's, and at least
        // 6000 points. For example, with friends at 5000 and 7000, 7500 wins the title but 7000
        // does not.
        if (AppController.GetInstance().SpecialMode == SpecialSeasonMode.None)
        {
            bool isChampion = false;

            if (_friendScore != null && model.Type == LevelType.Normal)
            {
                if (_friendScore.Count > 0)
                    isChampion = true;

                foreach (var score in _friendScore)
                {
                    isChampion &= (_points > score.Score);
                }
                if (_points < 6000)
                    isChampion = false;
            }

            _endBattleResult.IsChampion = isChampion;
        }



        if (AppController.GetInstance().SpecialMode != SpecialSeasonMode.None)
            _endBattleResult.IsSpecialSeason = true;

        // analytics
        SendWinLevelAnalytics(_endBattleResult.levelWinData.Stars, _endBattleResult);

        _achievementsHelper.EndBattle(_endBattleResult);
        WindowsHelper.StartWinWindowsSequence(_endBattleResult);
        SoundManager.PlaySound(SoundType.LevelWin);
    }

    /// <summary>
    /// value6 packs the achieved counts as task1 + task2 × 10000 + task3 × 1000000, so 3, 2 and 1
    /// give 1020003. value5 is the season counted from 1. The star label is sent only for Normal
    /// levels.
    /// </summary>
    private void SendWinLevelAnalytics(int stars, EndBattleResult endBattle)
    {
        var appController = AppController.GetInstance();

        var data = new AnalyticsEvent();

        data.event_name = "win game";
        data.event_category = "end game";
        data.screen = "level win";
        data.event_id = "2.6";
        if (appController.currentLevelVersion == LevelType.Normal)
            data.event_label = stars + " stars";
        data.event_count = UserDataHolder.GetLevelAttempt(appController.currentSeason, appController.currentLevel,
                                                          appController.currentLevelVersion);

        if (appController.currentLevelVersion == LevelType.Time)
        {
            data.value2 = endBattle.levelWinData.UsedTime;
            data.value4 = endBattle.levelWinData.Terms.Time;
        }
        else
        {
            data.value2 = endBattle.levelWinData.UsedMoves;
            data.value4 = endBattle.levelWinData.Terms.Moves;
        }
        data.value3 = UserDataHolder.GetConchesForSeason(appController.currentSeason);

        data.value6 = endBattle.levelWinData.Task1Number + endBattle.levelWinData.Task2Number*10000 +
                      endBattle.levelWinData.Task3Number*1000000;

        data.value5 = AppController.GetInstance().currentSeason + 1;

        data.event_value = endBattle.levelWinData.Points;

        appController.AnalyticsSender.SendEvent(data);

    }

	/// <summary>
	/// Raises the loss event and plays the loss sound. It then records the result with achieved
	/// counts but no stars or champion check, and passes that result to the loss windows.
	/// </summary>
	private void FireOnLevelLooseEvent()
	{
		if (OnLevelLoose != null)
		{
			OnLevelLoose.Invoke();
		}

        SoundManager.PlaySound(SoundType.LevelLoose);

        LevelEndData model = new LevelEndData();
        model.IsWin = false;
        model.Type = AppController.GetInstance().currentLevelVersion;
        model.Points = 1;
        model.Season = AppController.GetInstance().currentSeason;
        model.LevelNumber = AppController.GetInstance().currentLevel;
        model.Terms = _currentTask.Terms;

        model.UsedMoves = UsedSteps;
        model.UsedTime = UsedTime;

        model.Task1Number = GetTermTaskNumber(0) - GetTaskNumber(0);
        model.Task2Number = GetTermTaskNumber(1) - GetTaskNumber(1);
        model.Task3Number = GetTermTaskNumber(2) - GetTaskNumber(2);

        var data = UserDataHolder.EndBattle(model);

        SendLooseLevelAnalyctis(model);

        WindowsHelper.ShowLooseWindowSequence(data);
	}

    /// <summary>
    /// Sends the current score and the same packed achieved counts as the win analytics, recomputed
    /// here from the counters.
    /// </summary>
    private void SendLooseLevelAnalyctis(LevelEndData data)
    {
        var appController = AppController.GetInstance();

        var anData = new AnalyticsEvent();

        anData.event_name = "lose game";
        anData.event_category = "end game";
        anData.screen = "level lose";
        anData.event_id = "2.7";

        anData.event_count = UserDataHolder.GetLevelAttempt(appController.currentSeason, appController.currentLevel,
                                                          appController.currentLevelVersion);

        anData.event_value = _points;

        if (appController.currentLevelVersion == LevelType.Time)
        {
            anData.value2 = data.UsedTime;
            anData.value4 = data.Terms.Time; 
        }
        else
        {
            anData.value2 = data.UsedMoves;
            anData.value4 = data.Terms.Moves; 
        }
        anData.value3 = UserDataHolder.GetConchesForSeason(appController.currentSeason);

        anData.value6 = GetTermTaskNumber(0) - GetTaskNumber(0);
        anData.value6 += (GetTermTaskNumber(1) - GetTaskNumber(1)) * 10000;
        anData.value6 += (GetTermTaskNumber(2) - GetTaskNumber(2)) * 1000000;

        anData.value5 = AppController.GetInstance().currentSeason + 1;

        appController.AnalyticsSender.SendEvent(anData);
    }

    private bool _isCanPlayScoreSound = true;
    /// <summary>
    /// Makes the all-targets sound play only once per level.
    /// </summary>
    private bool _isCanPlayTargetsAllSound = true;

    /// <summary>
    /// Shows the current remaining count, not the count minus one, so it is correct whenever the
    /// particle callback arrives. The first refresh after the win plays the all-targets sound.
    /// </summary>
    private void DicreaseDispalyedNumber(TaskType type)
	{
		_taskPanelController.RefreshText(type, _taskValues.Tasks[type]);
        if (_isCanPlayTargetsAllSound && _isWin)
        {
            SoundManager.PlaySound(SoundType.TargetsAll);
            _isCanPlayTargetsAllSound = false;
        }
	}

    /// <summary>
    /// Ignores the fish colour and refreshes the anyColor slot.
    /// </summary>
    private void DicreaseDisplayNumberAnyColor(TaskType type)
    {
        DicreaseDispalyedNumber(TaskType.anyColor);
    }

	private void RefreshStepsText()
	{
		StepsText.text = _steps.ToString();
	}

	/// <summary>
	/// The float time is written with ToString.
	/// </summary>
	private void RefreshTimeText()
	{
		StepsText.text = _time.ToString();
	}


    private bool firstLoose = true;

	/// <summary>
	/// Called after a move resolves. After a win it finishes the level. In a moves level, zero or
	/// fewer moves leads to TryLoose. In other levels the first finished move that is not a bonus
	/// starts the countdown.
	/// </summary>
	public void ReportStepFinished(bool isBonusUsed = false)
	{
        if (_isWin)
        {
            FinalLevel();
        }
        else
		{
			if (_isHasSteps)
			{
				if (_steps <= 0)
				{
					TryLoose(false);
				}
			}
			else
			{
                if (_time > 0 && !_isTimerStarted && !isBonusUsed)
                {
					StartCoroutine(CountSeconds());
					_isTimerStarted = true;
				}
			}
		}
	}

    /// <summary>
    /// An echinus loss ends the level at once. Any other loss opens the end-moves window; for
    /// Normal levels this goes through TryLooseNormalMode, which also clears firstLoose.
    /// </summary>
    private void TryLoose(bool echinus)
    {
        if (!echinus)
        {
            if (AppController.GetInstance().currentLevelVersion == LevelType.Normal)
            {
                TryLooseNormalMode();
            }
            else
            {
                ShowEndMovesWindow();
            }
        }
        else
        {
            FireOnLevelLooseEvent();
        }
    }

    private void TryLooseNormalMode()
    {
        ShowEndMovesWindow();
        firstLoose = false;
        
    }

    private void ShowStepsFromFriendWindow()
    {
        var wnd = AppController.GetInstance().WindowsController.ShowWindow(WindowType.StepsFromFriend) as StepsFromFriendWindow;

        wnd.Init(OnFriendStepsWindowClosed, AppController.GetInstance().currentSeason);
    }

    private WindowsController _wc;


    /// <summary>
    /// Special seasons use their own window type. The reason shown is Time when the level has a
    /// time limit. The open flag pauses the loss check in CountSeconds.
    /// </summary>
    private void ShowEndMovesWindow()
    {
        WindowType windowType = WindowType.EndMoves;
        if (AppController.GetInstance().SpecialMode != SpecialSeasonMode.None)
        {
            windowType = WindowType.EndMovesWindowSpecial;
        }

        var wnd = AppController.GetInstance().WindowsController.ShowWindow(windowType) as EndMovesWindow;
        LooseReason reason = (_currentTask.Terms.Time > 0) ? LooseReason.Time : LooseReason.Steps;
        wnd.Init(reason, OnEndMovesWindowClosed);        
        _isBuyTimeWindowShowed = true;
    }

    private void OnInviteFriendsWindowClosed(InviteData data)
    {
        ShowEndMovesWindow();
    }
	
	/// <summary>
	/// Canceled records the loss. Purchase sets the time to 30 seconds (replacing what was left) or
	/// adds the bought quantity of moves. Free adds 15 seconds or 5 moves. Both of these clear the
	/// window flag so the countdown can resume.
	/// </summary>
	private void OnEndMovesWindowClosed(EndMovesWindowResut result)
	{
		switch (result.Type)
		{
			case EndMovesWindowResutType.Canceled:
				
				_isLoose = true;
				FireOnLevelLooseEvent();

				break;
			case EndMovesWindowResutType.Purchase:

				if (_currentTask.Terms.Time > 0)
				{
					_time = 30;
					RefreshTimeText();
				}
				else
				{
                    _steps += result.Quantity;
					RefreshStepsText();
				}
                _isBuyTimeWindowShowed = false;
				break;
			case EndMovesWindowResutType.Free:
				if (_currentTask.Terms.Time > 0)
				{
					_time += 15;
					RefreshTimeText();
				}
				else
				{
                    _steps += 5;
					RefreshStepsText();
				}
                _isBuyTimeWindowShowed = false;
				break;
		}
	}

    /// <summary>
    /// Success adds 3 moves. Otherwise the end-moves window opens.
    /// </summary>
    private void OnFriendStepsWindowClosed(bool success)
    {
        if (success)
        {
            _steps += 3;
            RefreshStepsText();
        }
        else
        {
            ShowEndMovesWindow();
        }
    }

	/// <summary>
	/// A move is spent when it starts, not when it finishes. The text is refreshed only in moves
	/// levels, so the time display is not overwritten.
	/// </summary>
	public void ReportStepStarted()
	{
        if (_isHasSteps && !_isInfinityMode)
        {
            _steps--;
            UsedSteps++;
        }

		if (_currentTask.Terms.Time == 0)
			RefreshStepsText();
	}

    public bool GetIsWinState()
    {
        return _isWin;
    }

    public bool GetIsLooseState()
    {
        return _isLoose;
    }
	#endregion

    /// <summary>
    /// Adds the given points and refreshes the stars, without running the win check.
    /// </summary>
    public void ReportStarDeleted(int score)
    {
        _points += score;
        UpdateScoreNStars();
    }

    public TermsData GetTerms()
    {
        return _currentTask.Terms;
    }

    public int GetCurrentScore()
    {
        return _points;
    }

	/// <summary>
	/// Counts the star-emission display down, never going below zero.
	/// </summary>
	public void ReportStarEmmited()
	{
		if (_fakeSteps > 0)
		{
			_fakeSteps--;
		}

		StepsText.text = _fakeSteps.ToString();
	}

	#region Terms
	/// <summary>
	/// Returns the target count of the goal at the given position in enumeration order, or 0 when
	/// the index is past the end. For example, with goals red 10 and star 5, index 1 gives 5 and
	/// index 2 gives 0.
	/// </summary>
	public int GetTermTaskNumber(int taskIndex)
	{
		if (_currentTask.Tasks.Count > taskIndex)
		{
			int i = 0;
			TaskType type = TaskType.none;

			foreach (KeyValuePair<TaskType, int> item in _currentTask.Tasks)
            {
				if (i == taskIndex)
				{
					type = item.Key;
					break;
				}

				i++;
			}
			if (_currentTask.HasTaskItem(type))
            {
				return _currentTask.Tasks[type];
			}
			else
				return 0;
		}
		else
			return 0;
	}

	/// <summary>
	/// Returns the remaining count at the same position. This pairs with GetTermTaskNumber only
	/// while both collections enumerate their keys in the same order.
	/// </summary>
	public int GetTaskNumber(int taskIndex)
	{
		if (_taskValues.Tasks.Count > taskIndex)
		{
			int i = 0;
			TaskType type = TaskType.none;

			foreach (KeyValuePair<TaskType, int> item in _taskValues.Tasks)
			{
				if (i == taskIndex)
				{
					type = item.Key;
					break;
				}

				i++;
			}
			if (_taskValues.HasTaskItem(type))
			{
				return _taskValues.Tasks[type];
			}
			else
				return 0;
		}
		else
			return 0;
	}
	#endregion

    /// <summary>
    /// Returns the moves spent so far, not the moves remaining.
    /// </summary>
    public int GetAmountMoves()
    {
        return UsedSteps;
    }

}
