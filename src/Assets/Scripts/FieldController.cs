/*
 * Runs a match-three board: it builds the main and back item grids at scene start, turns a swap of
 * two adjacent items into combos, and drives a cascade of destroying combos, dropping items,
 * spawning new ones and rescanning until no combo is left. Each stage starts the next through
 * callbacks handed to ItemsMoveController.StartMove or TilesDestroyer, so the order of calls is
 * fixed by those callbacks rather than by the call stack. When a real player move settles,
 * ExecuteMechanics runs the board creatures and hazards in a set order, then either arms the idle
 * hint or reshuffles the board. The _mainField grid is the shared state behind all of this: any
 * code that moves an item must update both the array cell and the item's Coords together. Bonus
 * tools such as tornado, dolphin, hoop and selection mode join the same cascade through
 * OnFieldMixed or OnCombosDestroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Grid cells are indexed [i, j], with i running across TILES_HORIZONTAL columns and j across
/// TILES_VERTICAL rows. Larger j is lower on the board: MoveButtom slides items toward larger j,
/// and IsOnBottom looks at j + 1 and beyond.
/// </summary>
public class FieldController : MonoBehaviour
{
    #region Constants

    /// <summary>
    /// Seconds of idle time, counted by Update through Time.deltaTime, before the armed hint starts
    /// its jump animation.
    /// </summary>
    private const float HINT_TIME = 5;

    /// <summary>
    /// Base camera zoom. GetCleanZoomFactor clamps any enlarged zoom between this value and
    /// MAX_CAMERA_FACTOR.
    /// </summary>
    private const float DEFAULT_CAMERA_FACTOR = 0.96f;
    private const float MAX_CAMERA_FACTOR = 1.25f;

    #endregion


    #region Privates variables

    /// <summary>
    /// First item the player tapped, waiting for a partner; null when no selection is pending.
    /// OnItemSelect and OnSelectableItemMouseEnter clear it as soon as they attempt a swap.
    /// </summary>
    private SelectableItem _selectedItem;
    /// <summary>
    /// Gameplay grid. A null cell means empty, and MoveButtom refills every null cell it finds,
    /// including cells under fixed items.
    /// </summary>
    private BaseItem[,] _mainField;
    /// <summary>
    /// Second grid of the same size, filled by FieldGenerator and handed to TilesDestroyer; this
    /// class never reads it after that.
    /// </summary>
    private BaseItem[,] _backField;
    /// <summary>
    /// The pair from the last successful Swap. OnSwapEnded reads them to pick special combinations,
    /// AddToHolder prefers them as combo centers, and they are swapped back when no combo results.
    /// </summary>
    public SelectableItem _firstSwapItem;
    public SelectableItem _secondSwapItem;

    #endregion

    #region Public variables

    public TilePoolController PoolController;
    public TaskController TaskController;
    public FieldGenerator FieldGenerator;
    public FieldParticlesController ParticlesController;
    public FieldWindowsHelper WindowsHelper;
    private TilesDestroyer _tilesDestroyer;
    public Transform FieldParent;
    public HintController hintController;

    /// <summary>
    /// Hint state machine: StartHint sets started and zeroes the timer, Update sets showed once the
    /// jump begins, and StopHint clears both flags.
    /// </summary>
    private bool _isHintStarted;
    private bool _isHintShowed;
    private float _hintTimer;

    private int _oilStepsCounter;
    /// <summary>
    /// Set through OnOilDamaged or OnSeaweedDamaged during a turn and reset in OnSwapEnded; while
    /// set, CreateOil or CreateSeaweed does not spread that hazard at the end of the turn.
    /// </summary>
    private bool _isOilDamagedInThisTurn;
    private bool _isSeaweedDamagedInThisTurn;
    /// <summary>
    /// Set true only when a swap produces combos. ExecuteMechanics clears it on its first full
    /// pass, so creature steps run once per player move even though the cascade can reach
    /// ExecuteMechanics again.
    /// </summary>
    private bool _isFirstMechanicsIteration;

    /// <summary>
    /// Set by the TaskController.OnLevelWin event. From then on OnItemsGenerated detonates the
    /// remaining special items before running mechanics.
    /// </summary>
    private bool _isWinMode = false;

    public tk2dCamera FieldCamera;
    public tk2dSprite BackgroundSprite;

    #endregion

    #region Selection mode

    private ItemsMoveController _itemsMoveController;
    /// <summary>
    /// While true, the next tap is passed to _selectionModeCallback instead of starting a swap.
    /// </summary>
    private bool _isSelectionMode;
    /// <summary>
    /// Receives the chosen item, or null when selection is cancelled through EndSelectionMode.
    /// </summary>
    private Action<BaseItem> _selectionModeCallback;
    #endregion

    #region Turtle vars

    /// <summary>
    /// Cooldown gate for DamageOctopus. It is false for 0.1 seconds after a hit, so several cells
    /// of one blast landing on the same 2x2 boss count as a single hit.
    /// </summary>
    private bool _isCanDamageOctopus = true;
    /// <summary>
    /// Number of turtles still allowed to spawn this turn. RefreshTurtles sets it to the board
    /// limit minus the turtles present, and GenerateNewTurtles counts it down.
    /// </summary>
    private int _turtlesToGenerateCount;
    private int _turtlesMaxOnField;

    #endregion

    #region Echinus vars

    /// <summary>
    /// Update accumulates this timer and, every 3 seconds, resets it and plays the idle animation
    /// on one echinus colour.
    /// </summary>
    private float _echinusAnimationTimer;
    private bool _echinusAnimated;

    #endregion

    public Tornado Tornado;
    public FieldTutorialsContoller TutorialsContoller;

    public AudioSource MainAudioSource;
    public SoundData[] Sounds;

    /// <summary>
    /// True while an echinus explosion effect plays; GetInputLockedState reports input locked until
    /// OnEhinusEffectFinihes clears it.
    /// </summary>
    private bool _echinusEffect;

    /// <summary>
    /// Written by the echinus window callback and polled each frame by EchinusLogic while it equals
    /// WaitPurhcase.
    /// </summary>
    private EchinusLogicStatus _echinusStatus;

    /// <summary>
    /// Level description returned by FieldGenerator in Start; InitCrabs, InitEels, InitOctopus and
    /// OctopusLogic read their layouts from it.
    /// </summary>
    private LevelFieldData data;

    /// <summary>
    /// Replaced on every DestoyCombos call with the coordinates of all items in the combo being
    /// destroyed. DestroyedThisComboCrossAndLong is passed into that same call as the list to fill.
    /// </summary>
    public List<ItemCoords> DestroyedThisCombo = new List<ItemCoords>();
    public List<ItemCoords> DestroyedThisComboCrossAndLong = new List<ItemCoords>();

    #region Crabs

    private List<Crab> _crabs;

    #endregion

    #region Eels

    private List<Eel> _eels;

    #endregion

    #region Bosses

    private List<BaseBoss> _bosses;

    #region BombToss
    /// <summary>
    /// Serves both as the index of the next unused entry in _bombTossPool and as the count of
    /// tosses in flight. OctopusLogic waits until it is back to zero, so whatever finishes a toss
    /// has to decrement it.
    /// </summary>
    public int BombTossCounter;
    private List<BombToss> _bombTossPool;
    #endregion

    #endregion

    #region Bonus

    /// <summary>
    /// Set by UseTornado, UseDolphin and UseHoop. While true, ExecuteMechanics skips the turtle and
    /// creature steps; at the end of that pass it is cached, reset, and reported through
    /// TaskController.ReportStepFinished.
    /// </summary>
    public bool IsBonusUsed;

    #endregion

    /// <summary>
    /// Re-entrancy guard for ExecuteMechanics. Its WaitField calls restart the drop cascade, and
    /// that cascade can reach ExecuteMechanics again.
    /// </summary>
    private bool _isMechanicsExecuting;

    private bool _isMechanicDebug = false;

    #region Input lock state

    /// <summary>
    /// Input is locked while any item moves, TilesDestroyer animates, the level is won or lost, an
    /// echinus effect plays, or mechanics run. Update also checks this before showing a hint or
    /// animating echinuses.
    /// </summary>
    public bool GetInputLockedState()
    {
        return _itemsMoveController.GetMoveState() ||
                _tilesDestroyer.IsAnimated() ||
                TaskController.GetIsWinState() ||
                TaskController.GetIsLooseState() ||
                _echinusEffect ||
                _isMechanicsExecuting;
    }

    public bool GetSelectionModeState()
    {
        return _isSelectionMode;
    }
    #endregion


    #region Selection

    public BaseItem GetSelectedItem()
    {
        return _selectedItem;
    }

    #endregion

    #region Start game
    /// <summary>
    /// Scene setup. The order matters: sounds load before anything plays, GenerateField creates the
    /// grids before TilesDestroyer captures them, and data must exist before the zoom, task,
    /// analytics and mechanics steps read it.
    /// </summary>
    void Start()
    {
        //cache prev to map screen
        MapGUIController.PrevSeneName = "game";

        FreeLivesController.Instance.IsFreeLivesUsedInThisGame = false;

        int season = AppController.GetInstance().currentSeason;
        int level = AppController.GetInstance().currentLevel;
        LevelType version = AppController.GetInstance().currentLevelVersion;
        SpecialSeasonMode mode = AppController.GetInstance().SpecialMode;

        SoundManager.Init(MainAudioSource);
        foreach (var sound in Sounds)
        {
            SoundManager.LoadSound(sound);
        }

        _itemsMoveController = new ItemsMoveController();

        // Pre-creates 32 * 4 = 128 pooled items. MoveButtom later takes refill items from this
        // pool.
        PoolController.Prepare(32*4);

        data = GenerateField();

        _tilesDestroyer = new TilesDestroyer(this, _mainField, _backField);

        // The logical zoom drives tutorial layout, while the screen zoom also folds in the aspect
        // ratio. For example, logic 0.96 on a screen whose aspect factor is 0.5 gives 0.48.
        float factorLogic = GetCleanZoomFactor(data, season, level, version, mode);
        float factorScreen = factorLogic * GetAspectFactor();

        FieldCamera.ZoomFactor = factorScreen;
        float inverseFactor = 1f;
        // Guards the reciprocal against a zero zoom and falls back to scale 1.
        if (factorScreen != 0)
        {
            inverseFactor = 1 / factorScreen;
        }
        // Scaling the background by the inverse zoom cancels the camera zoom for the background.
        // For example, zoom 0.8 gives scale 1.25.
        BackgroundSprite.scale = new Vector3(inverseFactor, inverseFactor, inverseFactor);

        var tutorialInitResult = TutorialsContoller.Init(factorLogic, season, level, version, mode);

        TaskController.Init(data.Task, factorScreen);

        // The first hint-or-mix check runs 0.1 seconds later, from a coroutine, rather than inside
        // Start.
        StartCoroutine(HintOrMixWithDelay(0.1f));
        SoundManager.PlaySound(SoundType.LevelStart);

        UserDataHolder.IncreaseAttemtps();

        SendStartLevelAnalytics(data);
        AppController.GetAnalyticsSender().IncreaseGamesCount();

        _turtlesMaxOnField = data.MaxTurtles;

        // Must run after _turtlesMaxOnField is set, because RefreshTurtles computes the spawn
        // quota from it.
        InitMechanics();

        GameTasksPanel panel = null;

        // Special season modes use a separate tasks panel window type; both are initialised with
        // the same task data and tutorial callback.
        if (AppController.GetInstance().SpecialMode != SpecialSeasonMode.Disabled)
        {
            panel = AppController.GetInstance().WindowsController.ShowWindow<GameTasksPanel>(WindowType.GameTasksPanelSpecial);
        }
        else
        {
            panel = AppController.GetInstance().WindowsController.ShowWindow<GameTasksPanel>(WindowType.GameTasksPanel);
        }
        panel.Init(data.Task, TutorialsContoller.OnTaskPanelFinished);
        _isMechanicsExecuting = false;

        OffersShowController.Instance.Conditions.IsUserLaunchedGame = true;
    }

    /// <summary>
    /// RefreshTurtles runs first, and InitOctopus also builds the bomb toss pool that OctopusLogic
    /// depends on.
    /// </summary>
    private void InitMechanics()
    {
        RefreshTurtles();
        InitEels();
        InitCrabs();
        InitOctopus();
    }

    /// <summary>
    /// data.Crab stores lives per cell; any value above zero places a crab with that many lives.
    /// </summary>
    private void InitCrabs()
    {
        _crabs = new List<Crab>();

        for (int i = 0; i < Constants.TILES_HORIZONTAL; ++i)
        {
            for (int j = 0; j < Constants.TILES_VERTICAL; ++j)
            {
                if (data.Crab[i, j] > 0)
                {
                    AddCrab(new ItemCoords(i, j), data.Crab[i, j]);
                }
            }
        }
    }

    /// <summary>
    /// The crab sits at z = -2 so it draws over the item below it. The fish or lifebuoy under it is
    /// flagged as carrying a crab and as sandy; other item types get no flags.
    /// </summary>
    private void AddCrab(ItemCoords coords, int lives)
    {
        Crab crab = FieldGenerator.GenerateCrab();
        crab.SetLives(lives);
        Vector3 localPosition = crab.GetLocalPosition(coords);
        crab.InitAtPosition(coords, new Vector3(localPosition.x, localPosition.y, -2f), FieldParent, ItemType.Crab, this); //-2 for draw over fish 
        _crabs.Add(crab);
        if (_mainField[coords.I, coords.J] is Fish)
        {
            (_mainField[coords.I, coords.J] as Fish).SetCrabState(true);
            (_mainField[coords.I, coords.J] as Fish).SetSandState(true);
        }
        else if (_mainField[coords.I, coords.J] is Lifebuoy)
        {
            (_mainField[coords.I, coords.J] as Lifebuoy).SetCrabState(true);
            (_mainField[coords.I, coords.J] as Lifebuoy).SetSandState(true);
        }
    }

    /// <summary>
    /// Waits for the board to settle, then moves each crab once. Each candidate step is tried at
    /// double length first: with a crab at (3,3) and a chosen move to (4,3), the doubled target is
    /// (5,3), and if the crab can stand there the skipped cell (4,3) is sanded and the crab lands
    /// on (5,3). Otherwise it stops at (4,3).
    /// </summary>
    private IEnumerator CrabLogic()
    {
        // WaitField also restarts the drop cascade, so crabs move over a filled, still board.
        yield return StartCoroutine(WaitField(0.1f));


        _itemsMoveController.Prepare();
        foreach (Crab crab in _crabs)
        {
            // Step is called for every crab, including stunned ones; only crabs with IsStunned
            // above zero skip the move that follows.
            crab.Step();
            if (crab.IsStunned > 0) continue;
            List<ItemCoords> deltaCoords = crab.GetAllPossibleMoves();
            List<ItemCoords> possibleMoves = new List<ItemCoords>();
            foreach (ItemCoords delta in deltaCoords)
            {
                ItemCoords newCoords = new ItemCoords(crab.Coords.I + delta.I, crab.Coords.J + delta.J);
                // A candidate must lie on the board and be a cell this crab accepts through
                // CanStepOn; a crab with no candidates stays where it is.
                if (newCoords.I >= 0 && newCoords.I < Constants.TILES_HORIZONTAL && newCoords.J >= 0 && newCoords.J < Constants.TILES_VERTICAL && crab.CanStepOn(_mainField[newCoords.I, newCoords.J]))
                {
                    possibleMoves.Add(newCoords);
                }
            }
            if (possibleMoves.Count > 0)
            {
                int index = UnityEngine.Random.Range(0, possibleMoves.Count);
                ItemCoords move = possibleMoves[index];

                // Doubling the chosen delta gives the two-step target, for example delta (0,-1)
                // becomes (0,-2).
                ItemCoords curDeltaCoords = new ItemCoords((move.I - crab.Coords.I)*2, (move.J - crab.Coords.J) *2 );
                ItemCoords curCoords = new ItemCoords(crab.Coords.I + curDeltaCoords.I, crab.Coords.J + curDeltaCoords.J);
                if (curCoords.I < 0) curCoords.I = 0;
                if (curCoords.J < 0) curCoords.J = 0;
                // Clamps each index of the doubled target into 0..7, so an off-board two-step
                // collapses to an on-board cell before CanStepOn is asked.
                if (curCoords.I >= 8) curCoords.I = 7;
                if (curCoords.J >= 8) curCoords.J = 7;

                // The two-step landing is taken only if CanStepOn accepts that cell; only then is
                // the cell passed over marked sandy.
                if (crab.CanStepOn(_mainField[curCoords.I, curCoords.J]))
                {
                    if (_mainField[move.I, move.J] is Fish)
                    {
                        (_mainField[move.I, move.J] as Fish).SetSandState(true);
                    }
                    if (_mainField[move.I, move.J] is Lifebuoy)
                    {
                        (_mainField[move.I, move.J] as Lifebuoy).SetSandState(true);
                    }
                    move = curCoords;
                }

                MoveInfo info = new MoveInfo(crab, move);

                // The old cell loses its crab flag before the new cell gains it, so at most one
                // item shows a given crab.
                if (_mainField[crab.Coords.I, crab.Coords.J] is Fish)
                {
                    (_mainField[crab.Coords.I, crab.Coords.J] as Fish).SetCrabState(false);
                }
                else if (_mainField[crab.Coords.I, crab.Coords.J] is Lifebuoy)
                {
                    (_mainField[crab.Coords.I, crab.Coords.J] as Lifebuoy).SetCrabState(false);
                }

                // The landing item gets its crab flag at once, but its sand flag only after the
                // 0.25 second delay in SandWithDelay.
                if (_mainField[info.Position.I, info.Position.J] is Fish)
                {
                    StartCoroutine(SandWithDelay(_mainField[info.Position.I, info.Position.J] as Fish));
                    (_mainField[info.Position.I, info.Position.J] as Fish).SetCrabState(true);
                }
                if (_mainField[info.Position.I, info.Position.J] is Lifebuoy)
                {
                    StartCoroutine(SandWithDelay(_mainField[info.Position.I, info.Position.J] as Lifebuoy));
                    (_mainField[info.Position.I, info.Position.J] as Lifebuoy).SetCrabState(true);
                }

                // Coords is updated here, while the visible move is queued on _itemsMoveController
                // and runs only when StartMove is called after the loop.
                crab.Coords = info.Position;
                crab.AnimateWalk();
                _itemsMoveController.AddItemToMove(info);
            }
        }
        // The hint is stopped because the queued moves change the board under any highlighted
        // pair.
        StopHint();
        // The move finishes with an empty callback; the WaitField that follows polls the move
        // controller until the animation ends.
        _itemsMoveController.StartMove(() => { });
        yield return StartCoroutine(WaitField(0.1f));
    }
    #endregion

    /// <summary>
    /// Collects every actinia and every plain fish free of echinus, star, oil and conch, lets each
    /// actinia place stars among those candidates, then waits for each actinia's particles one
    /// after another.
    /// </summary>
    private IEnumerator ActiniaLogic()
    {
        yield return StartCoroutine(WaitField(0.1f));
        List<Actinia> actinias = new List<Actinia>();
        List<Fish> candidates = new List<Fish>();
        for (int i = 0; i < Constants.TILES_HORIZONTAL; i++)
        {
            for (int j = 0; j < Constants.TILES_VERTICAL; j++)
            {
                if (_mainField[i, j] != null)
                {
                    if (_mainField[i, j].Type == ItemType.Actinia)
                    {
                        actinias.Add(_mainField[i, j] as Actinia);
                    }

                    if (IsFish(_mainField[i, j].Type))
                    {
                        Fish fish = _mainField[i, j] as Fish;
                        // Only Simple fish with no echinus, star, oil or conch qualify. All
                        // actinias draw from this one shared candidate list.
                        if (fish != null && !fish.IsEchinus() && !fish.IsOnStar() && !fish.IsInOil() && !fish.IsInConch() && fish.GetSuperType() == FigureType.Simple)
                        {
                            candidates.Add(fish);
                        }
                    }
                }
            }
        }

        // All actinias create their stars before any waiting starts, so their particle effects
        // overlap.
        foreach (var actinia in actinias)
        {
            actinia.CreateStars(candidates);
        }

        foreach (var actinia in actinias)
        {
            yield return StartCoroutine(actinia.WaitParticles());
        }
    }

    private IEnumerator SandWithDelay(Fish fish)
    {
        yield return new WaitForSeconds(0.25f);
        fish.SetSandState(true);
    }

    private IEnumerator SandWithDelay(Lifebuoy lifebuoy)
    {
        yield return new WaitForSeconds(0.25f);
        lifebuoy.SetSandState(true);
    }

    /// <summary>
    /// Side codes map to deltas: 0 is +I, 1 is +J, 2 is -I, 3 is -J. For each side the crab prefers
    /// the cell two steps away and falls back to the adjacent one, and one valid landing is picked
    /// at random. If no side works on the first call, it retries once with all four sides.
    /// </summary>
    public void PushCrab(Crab crab, List<int> pushSides, bool isSecondCall = false)
    {
        List<ItemCoords> points = new List<ItemCoords>();
        // An empty side list only logs; points then stays empty, so the retry with all four sides
        // below still runs.
        if (pushSides.Count == 0)
        {
            Debug.Log("check this log");
        }
        else
        {
            foreach (int pushSide in pushSides)
            {
                // Any side code outside 0..3 leaves the delta at (0,0), so the candidate is the
                // crab's own cell, subject to CanStepOn.
                ItemCoords delta = new ItemCoords(0, 0);
                if (pushSide == 0)
                {
                    delta.I = 1;
                }
                if (pushSide == 1)
                {
                    delta.J = 1;
                }
                if (pushSide == 2)
                {
                    delta.I = -1;
                }
                if (pushSide == 3)
                {
                    delta.J = -1;
                }
                ItemCoords pushItemCoords = new ItemCoords(crab.Coords.I + delta.I, crab.Coords.J + delta.J);
                // The adjacent cell must be on the board and accepted by CanStepOn before the
                // two-step cell is considered at all.
                if (pushItemCoords.OnField())
                {
                    if (crab.CanStepOn(_mainField[pushItemCoords.I, pushItemCoords.J]))
                    {
                        // When the two-step cell is off the board or refused, the adjacent cell is
                        // used instead. For a crab at (6,2) pushed +I, (8,2) is off the board, so
                        // it lands on (7,2).
                        ItemCoords moveToItemCoords = new ItemCoords(crab.Coords.I + delta.I * 2, crab.Coords.J + delta.J * 2);
                        if (moveToItemCoords.OnField())
                        {
                            if (crab.CanStepOn(_mainField[moveToItemCoords.I, moveToItemCoords.J]))
                            {
                                points.Add(new ItemCoords(crab.Coords.I + delta.I * 2, crab.Coords.J + delta.J * 2));
                            }
                            else
                            {
                                points.Add(new ItemCoords(crab.Coords.I + delta.I, crab.Coords.J + delta.J));
                            }
                        }
                        else
                        {
                            points.Add(new ItemCoords(crab.Coords.I + delta.I, crab.Coords.J + delta.J));
                        }
                    }
                }
            }
        }

        // When no landing was found and this is already the retry, the crab stays put and nothing
        // changes.
        if (points.Count != 0)
        {
            ItemCoords pushToCoord = points[UnityEngine.Random.Range(0, points.Count)];
            // The push is abandoned if either the crab's current cell or the landing cell is
            // empty, so the flags below always have an item to act on.
            if (_mainField[crab.Coords.I, crab.Coords.J] == null || _mainField[pushToCoord.I, pushToCoord.J] == null)
                return;

            if (_mainField[crab.Coords.I, crab.Coords.J] is Fish)
            {
                (_mainField[crab.Coords.I, crab.Coords.J] as Fish).SetCrabState(false);
            }
            else if (_mainField[crab.Coords.I, crab.Coords.J] is Lifebuoy)
            {
                (_mainField[crab.Coords.I, crab.Coords.J] as Lifebuoy).SetCrabState(false);
            }

            // The averaged coordinates pick the cell to sand. For a two-step push from (3,3) to
            // (5,3) this is (4,3), the cell jumped over. For a one-step push, integer division
            // gives (3+4)/2 = 3, the start cell, but (3+2)/2 = 2, the landing cell.
            if (_mainField[(pushToCoord.I + crab.Coords.I) / 2, (pushToCoord.J + crab.Coords.J) / 2] is Fish)
            {
                (_mainField[(pushToCoord.I + crab.Coords.I) / 2, (pushToCoord.J + crab.Coords.J) / 2] as Fish).SetSandState(true);
            }
            else if (_mainField[(pushToCoord.I + crab.Coords.I) / 2, (pushToCoord.J + crab.Coords.J) / 2] is Lifebuoy)
            {
                (_mainField[(pushToCoord.I + crab.Coords.I) / 2, (pushToCoord.J + crab.Coords.J) / 2] as Lifebuoy).SetSandState(true);
            }

            // After PushTo, crab.Coords is read again to flag the item at the crab's new cell.
            crab.PushTo(pushToCoord);

            if (_mainField[crab.Coords.I, crab.Coords.J] is Fish)
            {
                (_mainField[crab.Coords.I, crab.Coords.J] as Fish).SetCrabState(true);
                (_mainField[crab.Coords.I, crab.Coords.J] as Fish).SetSandState(true);
            }
            else if (_mainField[crab.Coords.I, crab.Coords.J] is Lifebuoy)
            {
                (_mainField[crab.Coords.I, crab.Coords.J] as Lifebuoy).SetCrabState(true);
                (_mainField[crab.Coords.I, crab.Coords.J] as Lifebuoy).SetSandState(true);
            }
        }
        else
        {
            // isSecondCall limits the retry to one level of recursion.
            if (!isSecondCall)
            {
                PushCrab(crab, new List<int>(new int[] { 0, 1, 2, 3 }), true);
            }
        }
    }

    /// <summary>
    /// Linear search over all crabs. It returns the last crab on the cell, or null when no crab is
    /// there.
    /// </summary>
    public Crab GetCrab(ItemCoords coords)
    {
        Crab result = null;
        foreach (var crab in _crabs)
        {
            if (crab.Coords.I == coords.I && crab.Coords.J == coords.J)
            {
                result = crab;
            }
        }
        return result;
    }

    /// <summary>
    /// Clears the crab flag on the item below and drops the crab from the per-turn list. The crab
    /// object itself is not destroyed here.
    /// </summary>
    public void ReleaseCrab(Crab crab)
    {
        if (_mainField[crab.Coords.I, crab.Coords.J] is Fish)
        {
            (_mainField[crab.Coords.I, crab.Coords.J] as Fish).SetCrabState(false);
        }
        else if (_mainField[crab.Coords.I, crab.Coords.J] is Lifebuoy)
        {
            (_mainField[crab.Coords.I, crab.Coords.J] as Lifebuoy).SetCrabState(false);
        }
        _crabs.Remove(crab);
    }

    /// <summary>
    /// Each positive data.OctopusHP entry anchors a boss covering the 2x2 block from (i, j) to
    /// (i+1, j+1), and all four items in that block are flagged. Level data must keep i+1 and j+1
    /// on the board with all four cells filled, or the indexing below fails.
    /// </summary>
    private void InitOctopus()
    {
        _isCanDamageOctopus = true;
        _bosses = new List<BaseBoss>();
        for (int i = 0; i < Constants.TILES_HORIZONTAL; ++i)
        {
            for (int j = 0; j < Constants.TILES_VERTICAL; ++j)
            {
                if (data.OctopusHP[i, j] > 0)
                {
                    var boss = FieldGenerator.GenerateLilyBoss();
                    boss.Init(new ItemCoords(i, j), FieldParent, ItemType.Octopus, this);
                    boss.SetMaxHP(data.OctopusHP[i, j]);
                    _bosses.Add(boss);
                    _mainField[i + 0, j + 0].SetOctopus(true);
                    _mainField[i + 1, j + 0].SetOctopus(true);
                    _mainField[i + 0, j + 1].SetOctopus(true);
                    _mainField[i + 1, j + 1].SetOctopus(true);
                }
            }
        }
        InitBombTossPool();
    }

    /// <summary>
    /// Finds the boss whose 2x2 block contains c and takes one life from it. When its lives reach
    /// zero, the four cells are unflagged, the task controller is told, and the boss is removed and
    /// destroyed. The 0.1 second cooldown starts before the lookup, so it also applies when no boss
    /// is found.
    /// </summary>
    public void DamageOctopus(ItemCoords c)
    {
        if (_isCanDamageOctopus)
        {
            _isCanDamageOctopus = false;
            StartCoroutine(OctopusDamageCooldown());
            BaseBoss boss = FindOctopus(c);

            if (boss != null)
            {
                boss.DamageBoss();
                // A boss is removed only when CurLives equals exactly zero.
                if (boss.CurLives == 0)
                {
                    var coords = boss.Coords;
                    _mainField[coords.I, coords.J].SetOctopus(false);
                    _mainField[coords.I + 1, coords.J].SetOctopus(false);
                    _mainField[coords.I, coords.J + 1].SetOctopus(false);
                    _mainField[coords.I + 1, coords.J + 1].SetOctopus(false);

                    TaskController.ReportBossDestoyed(boss);
                    _bosses.Remove(boss);
                    GameObject.Destroy(boss.gameObject);
                }
            }
            else
            {
                // The cooldown was already started above, so a miss still blocks hits for 0.1
                // seconds.
                Debug.Log("[Critical Error]: Dont found Octopus");
            }
        }
    }

    /// <summary>
    /// Two inactive tosses are created up front. OctopusLogic indexes this pool with
    /// BombTossCounter, so the tosses launched before the counter falls back to zero are bounded by
    /// the pool size.
    /// </summary>
    private void InitBombTossPool()
    {
        _bombTossPool = new List<BombToss>(4);
        for (int i = 0; i < 2; i++)
        {
            var bToss = FieldGenerator.GenerateBombToss();
            _bombTossPool.Add(bToss);
            bToss.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns the first boss whose 2x2 block, from its Coords to Coords + (1,1), contains c; null
    /// when none does.
    /// </summary>
    private BaseBoss FindOctopus(ItemCoords c)
    {
        foreach (BaseBoss boss in _bosses)
        {
            ItemCoords bc = boss.Coords;
            if (c.I == bc.I && c.J == bc.J)
            {
                return boss;
            }
            if (c.I == bc.I + 1 && c.J == bc.J)
            {
                return boss;
            }
            if (c.I == bc.I && c.J == bc.J + 1)
            {
                return boss;
            }
            if (c.I == bc.I + 1 && c.J == bc.J + 1)
            {
                return boss;
            }
        }

        return null;
    }

    /// <summary>
    /// Re-enables octopus damage 0.1 seconds after a hit.
    /// </summary>
    private IEnumerator OctopusDamageCooldown()
    {
        yield return new WaitForSeconds(0.1f);
        _isCanDamageOctopus = true;
    }

    /// <summary>
    /// For each generator, picks a random free fish and launches a bomb toss at it from the boss
    /// covering the generator's position, if the generator allows it given the bombs on the board
    /// and the remaining moves. After launching, it waits each frame until every toss has brought
    /// BombTossCounter back to zero.
    /// </summary>
    private IEnumerator OctopusLogic()
    {
        bool mechanicUsed = false;
        if(_isMechanicDebug)
        {
            Debug.Log("[Mechanic]: Octopus Logic");
        }
        foreach (BombTossGenerator btGenerator in data.BombTossGenerators)
        {
            if (_isMechanicDebug)
            {
                Debug.Log("[Mechanic]: generator logic");
            }
            // A target is drawn separately for each generator, so two generators can aim at the
            // same fish.
            Fish target = GetRandomFreeFish();
            var pPos = btGenerator.GetPos();
            BaseBoss boss = FindOctopus(pPos);

            // A generator whose position lies in no boss block, for example one whose boss is
            // already destroyed, is skipped.
            if(boss == null)
            {
                continue;
            }
            // Nothing is launched when the board holds no plain, non-echinus fish.
            if (target != null && btGenerator.CanGenerate(GetBombsOnField(), TaskController.GetAmountMoves()))
            {
                boss.PlayTossAnimation();
                yield return new WaitForSeconds(0.3f);
                // 0.3 seconds after the toss animation starts, the next pooled toss is placed at
                // the generator cell at z = -1, above fish and below crabs.
                BombToss bToss = _bombTossPool[BombTossCounter];
                Vector3 pos = bToss.GetLocalPosition(pPos);
                bToss.InitAtPosition(pPos, new Vector3(pos.x, pos.y, -1f), FieldParent, ItemType.BombToss, this); //-1f for draw over fish and under crab 
                // Shifts the toss's start point by a fixed offset from the cell's position.
                bToss.transform.localPosition += new Vector3(80f, -40f, 0f);
                bToss.target = target;

                ItemType type = btGenerator.GetRandomizedType();
                bToss.SetTarget(target, btGenerator.getMoves(type),type);
                // Counting the launch here is what makes the wait loop below hold until the toss
                // finishes.
                BombTossCounter++;
                mechanicUsed = true;
            }
        }

        // The wait runs only if at least one toss launched this turn.
        if (mechanicUsed)
        {
            while (BombTossCounter > 0)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Picks uniformly among Simple, non-echinus fish; returns null on a board without any.
    /// </summary>
    private Fish GetRandomFreeFish()
    {
        List<Fish> candidates = new List<Fish>(Constants.TILES_HORIZONTAL * Constants.TILES_VERTICAL);

        for (int i = 0; i < Constants.TILES_HORIZONTAL; i++)
        {
            for (int j = 0; j < Constants.TILES_VERTICAL; j++)
            {
                if (_mainField[i, j] != null)
                {
                    if (_mainField[i, j] is Fish
                        && (_mainField[i, j] as Fish).IsSimple()
                        && !(_mainField[i, j] as Fish).IsEchinus())
                    {
                        candidates.Add(_mainField[i, j] as Fish);
                    }
                }
            }
        }

        if (candidates.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, candidates.Count);
            return candidates[index];
        }
        return null;
    }

    /// <summary>
    /// Counts echinus fish that are not in a conch. OctopusLogic passes this to CanGenerate.
    /// </summary>
    public int GetBombsOnField()
    {
        int result = 0;
        for (int i = 0; i < Constants.TILES_HORIZONTAL; i++)
        {
            for (int j = 0; j < Constants.TILES_VERTICAL; j++)
            {
                if (_mainField[i, j] != null)
                {
                    Fish fish = _mainField[i, j] as Fish;
                    if (fish != null && fish.IsEchinus() && !fish.IsInConch())
                    {
                        result += 1;
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Waits for a still board, then moves each eel once to a random accepted neighbour and waits
    /// for every jump animation in turn. An eel on a fish that Eel.IsBlockedBy rejects does not
    /// move.
    /// </summary>
    private IEnumerator EelLogic()
    {
        yield return StartCoroutine(WaitField(0.1f));


        List<Eel> movingEels = new List<Eel>();
        foreach (Eel eel in _eels)
        {
            // The blocked check runs before the nest check, so a blocked eel leaves its nest's
            // turn untouched.
            if (_mainField[eel.Coords.I, eel.Coords.J] is Fish && Eel.IsBlockedBy(_mainField[eel.Coords.I, eel.Coords.J] as Fish))
            {
                continue;
            }
            // An eel sitting on a nest makes that nest skip its next turn, whether or not the eel
            // then moves.
            if (_mainField[eel.Coords.I, eel.Coords.J] is EelNest)
            {
                (_mainField[eel.Coords.I, eel.Coords.J] as EelNest).SkipNextTurn();
            }
            List<ItemCoords> deltaCoords = eel.GetAllPossibleMoves();
            List<ItemCoords> possibleMoves = new List<ItemCoords>();
            foreach (ItemCoords delta in deltaCoords)
            {
                ItemCoords newCoords = new ItemCoords(eel.Coords.I + delta.I, eel.Coords.J + delta.J);
                if (newCoords.I >= 0 && newCoords.I < Constants.TILES_HORIZONTAL && newCoords.J >= 0 && newCoords.J < Constants.TILES_VERTICAL && eel.CanStepOn(_mainField[newCoords.I, newCoords.J]))
                {
                    possibleMoves.Add(newCoords);
                }
            }
            // The old fish loses its eel flag only when a move exists, so an eel with no legal
            // step keeps its flag.
            if (possibleMoves.Count > 0)
            {
                if (_mainField[eel.Coords.I, eel.Coords.J] is Fish)
                {
                    (_mainField[eel.Coords.I, eel.Coords.J] as Fish).SetEelState(false);
                }

                int index = UnityEngine.Random.Range(0, possibleMoves.Count);
                ItemCoords targetCoords = possibleMoves[index];

                (_mainField[targetCoords.I, targetCoords.J] as Fish).SetEelState(true);
                eel.Coords = targetCoords;
                eel.AnimateJump();
                movingEels.Add(eel);
            }
        }
        // Animations started in the loop above run at the same time; these waits just hold the
        // coroutine until the slowest one has finished.
        foreach (Eel eel in movingEels)
        {
            if (_isMechanicDebug)
            {
                Debug.Log("[Mechaincs] : wait eel: "+ eel.Coords);
            }
            yield return StartCoroutine(eel.WaitAnimation());
        }
        yield return StartCoroutine(WaitField(0.1f));
    }



    public Eel GetEel(ItemCoords coords)
    {
        Eel result = null;
        foreach (var eel in _eels)
        {
            if (eel.Coords.I == coords.I && eel.Coords.J == coords.J)
            {
                result = eel;
            }
        }
        return result;
    }

    /// <summary>
    /// At most one eel per cell: if one is already there, nothing is created and null is returned.
    /// New eels draw at z = -2, over fish.
    /// </summary>
    public Eel AddEel(ItemCoords coords, int level = 1)
    {
        if (GetEel(coords) == null)
        {
            Eel eel = FieldGenerator.GenerateEel();
            eel.EelLevel = level;
            Vector3 localPosition = eel.GetLocalPosition(coords);
            eel.InitAtPosition(coords, new Vector3(localPosition.x, localPosition.y, -2f), FieldParent, ItemType.Eel, this); //-2f for draw over fish
            _eels.Add(eel);
            if (_mainField[coords.I, coords.J] is Fish)
            {
                (_mainField[coords.I, coords.J] as Fish).SetEelState(true);
            }

            return eel;
        }

        return null;
    }

    /// <summary>
    /// Clears the eel flag on the item under it, then removes and destroys the eel.
    /// </summary>
    public void DestroyEel(Eel eel)
    {
        (_mainField[eel.Coords.I, eel.Coords.J] as Fish).SetEelState(false);
        _eels.Remove(eel);
        GameObject.Destroy(eel.gameObject);
    }

    /// <summary>
    /// data.Eel stores the eel level per cell; any value above zero creates an eel of that level.
    /// </summary>
    private void InitEels()
    {
        _eels = new List<Eel>();
        for (int i = 0; i < Constants.TILES_HORIZONTAL; ++i)
        {
            for (int j = 0; j < Constants.TILES_VERTICAL; ++j)
            {
                if (data.Eel[i, j] > 0)
                {
                    AddEel(new ItemCoords(i, j), data.Eel[i, j]);
                }
            }
        }

    }

    #region Eel Nest Logic
    /// <summary>
    /// Steps every nest on the board. Only nests whose NestStep reports a new eel are collected and
    /// awaited.
    /// </summary>
    private IEnumerator EelNestLogic()
    {
        List<EelNest> activeNests = new List<EelNest>();
        for (int i = 0; i < Constants.TILES_HORIZONTAL; i++)
        {
            for (int j = 0; j < Constants.TILES_VERTICAL; j++)
            {
                if (_mainField[i, j] is EelNest)
                {
                    EelNest candidate = _mainField[i, j] as EelNest;
                    bool isEelGenerated = candidate.NestStep();
                    if (isEelGenerated)
                    {
                        activeNests.Add(candidate);
                    }
                }
            }
        }

        if(_isMechanicDebug)
        {
            Debug.Log("[Mechainc]: wait nest animation");
        }
        foreach (var nest in activeNests)
        {
            yield return StartCoroutine(nest.WaitAnimation());
        }

        if (_isMechanicDebug)
        {
            Debug.Log("[Mechainc]: end wait nest animation");
        }
    }
    #endregion

    /// <summary>
    /// Advances to the next level, rolling over into the next season at the last level, then
    /// reloads the current scene.
    /// </summary>
    IEnumerator WaitAndLoadNext()
    {
        var ac = AppController.GetInstance();
        Debug.Log(string.Format("season: {0}, level: {1}", ac.currentSeason, ac.currentLevel));
        yield return null;
        // With LEVELS_COUNT levels per season, level index LEVELS_COUNT - 1 is the last one, so
        // that case moves to level 0 of the next season.
        if (ac.currentLevel + 1 >= PlayerData.LEVELS_COUNT)
        {
            ac.currentSeason++;
            ac.currentLevel = 0;
        }
        else
        {
            ac.currentLevel++;
        }

        // Reloading the loaded scene runs Start again with the updated season and level.
        Application.LoadLevel(Application.loadedLevel);
    }

    /// <summary>
    /// Sends one level-start event: a new game when the level was never played, otherwise a replay
    /// labelled with the replay reason plus the attempt count and a passed flag.
    /// </summary>
    private void SendStartLevelAnalytics(LevelFieldData data)
    {
        var ac = AppController.GetInstance();
        var ae = new AnalyticsEvent();
        ae.screen = "level";

        // The check compares with false, so only a first play gets the new game branch.
        if (UserDataHolder.IsLevelPlayedBefore(ac.currentSeason, ac.currentLevel, ac.currentLevelVersion) == false)
        {
            ae.event_name = "new game";
            ae.event_category = "start game";
            ae.event_count = 1;
            ae.event_id = "2.4";
        }
        else
        {
            ae.event_name = "replay game";
            ae.event_category = "start game";
            ae.event_id = "2.5";
            switch (ac.AnalyticsSender.FReplayReason)
            {
                case FieldReplayReason.FromMap:
                    ae.event_label = "replay from map";
                    break;
                case FieldReplayReason.MovesEnd:
                    ae.event_label = "replay after moves end";
                    break;
                case FieldReplayReason.TimeEnd:
                    ae.event_label = "replay after time out";
                    break;
            }
            ae.event_count = UserDataHolder.GetLevelAttempt(ac.currentSeason, ac.currentLevel, ac.currentLevelVersion);
            ae.value2 = UserDataHolder.IsLevelPassed(ac.currentSeason, ac.currentLevel, ac.currentLevelVersion) ? 1 : 0;
        }

        if (ac.currentLevelVersion == LevelType.Time)
        {
            ae.value4 = data.Task.Terms.Time;
        }
        else
        {
            ae.value4 = data.Task.Terms.Moves;
        }

        // Packs three task numbers into one integer as t0 + 10000 * t1 + 1000000 * t2. For example
        // 25, 3 and 1 give 25 + 30000 + 1000000 = 1030025. The fields stay separable only while t0
        // is below 10000 and t1 is below 100.
        int value = TaskController.GetTermTaskNumber(0);

        value += 10000 * TaskController.GetTermTaskNumber(1);

        value += 1000000 * TaskController.GetTermTaskNumber(2);

        ae.value6 = value;

        // Sent as a one-based season number.
        ae.value5 = AppController.GetInstance().currentSeason + 1;
        // Overwrites the earlier screen value with the quest label, then clears the label so it is
        // attached to this single event only.
        ae.screen = AnalyticsSender.LevelStartQuestLabel;
        AnalyticsSender.LevelStartQuestLabel = string.Empty;
        ac.AnalyticsSender.SendEvent(ae);
    }

    #region Camera zoom
    /// <summary>
    /// Zooms in only on the first five levels of season zero, when the level is not a bonus and no
    /// special mode is on; every other case uses DEFAULT_CAMERA_FACTOR.
    /// </summary>
    private float GetCleanZoomFactor(LevelFieldData data, int season, int level, LevelType version, SpecialSeasonMode mode)
    {
        float result = DEFAULT_CAMERA_FACTOR;
        // The board's longer side sets the zoom, so a wide board and a tall board of the same size
        // zoom the same.
        if (season == 0 && level < 5 && version != LevelType.Bonus && mode == SpecialSeasonMode.Disabled)
        {
            int maxSide = Mathf.Max(data.Columns, data.Rows);
            // Ratio of 640 units to the board's longest side in world units. If that side spans
            // 320 units the ratio is 2, giving 1.92, which the clamp below caps at 1.25.
            float requiredSize = (640f / (maxSide * BaseItem.ITEM_STEP));
            // Any ratio of 1 or less still results in the default 0.96, because the clamp's lower
            // bound equals DEFAULT_CAMERA_FACTOR.
            float requiredFactor = Mathf.Clamp(requiredSize * DEFAULT_CAMERA_FACTOR, DEFAULT_CAMERA_FACTOR, MAX_CAMERA_FACTOR);
            result = requiredFactor;
        }
        return result;
    }

    /// <summary>
    /// Scales the zoom down on screens whose height-to-width ratio is under 1.5. For example
    /// 1920x1080 in portrait gives 1.78 and factor 1, while 1024 high by 768 wide gives 1.333 / 1.5
    /// = 0.889.
    /// </summary>
    private float GetAspectFactor()
    {
        float scale = (float)Screen.height / (float)Screen.width;
        // Landscape screens also fall here. For example 768 high by 1024 wide gives 0.75, so the
        // factor is 0.5.
        if (scale < 1.5f)
        {
            return scale / 1.5f;
        }
        return 1f;
    }
    #endregion

    #region Scene init and deinit
    /// <summary>
    /// The win subscription exists only while the component is enabled; OnDisable removes it and
    /// clears loaded sounds.
    /// </summary>
    void OnEnable()
    {
        TaskController.OnLevelWin += OnWinLevel;
    }

    /// <summary>
    /// Unsubscribing here keeps a destroyed controller from receiving later win events.
    /// </summary>
    void OnDisable()
    {
        TaskController.OnLevelWin -= OnWinLevel;
        SoundManager.Clear();
    }

    private void OnWinLevel()
    {
        _isWinMode = true;
    }
    #endregion

    #region Auto hint generate
    private IEnumerator HintOrMixWithDelay(float time)
    {
        yield return new WaitForSeconds(time);
        HintOrMix();
    }
    #endregion

    #region Field movements scenarios
    #region OnFiledMixed
    /// <summary>
    /// Settles the board after a shuffle. New combos are destroyed first; otherwise, if there is
    /// still no legal move, it shuffles again and comes back here; otherwise it starts the
    /// drop-and-refill step, which ends in OnItemsGenerated.
    /// </summary>
    private void OnFieldMixed()
    {
        ComboInfoContainer info = CalculateField();
        if (info.IsHasCombos())
        {
            CollectBottomItems();
            DestoyCombos(info, OnCombosDestroyed);
        }
        else
        {
            // The shuffle loop ends only when a combo or a legal move appears.
            if (!CheckPossibleMoves())
            {
                MixField(OnFieldMixed);
            }
            else
            {
                OnCombosDestroyed();
            }
        }
    }
    #endregion

    #region Mix field
    /// <summary>
    /// Collects every movable fish and run fish with their coordinates, randomises the order of the
    /// coordinates, then assigns each item a target by swapping cell contents and Coords. All moves
    /// are queued and played together, and onFieldMixed fires when they finish.
    /// </summary>
    private void MixField(Action onFieldMixed)
    {
        _itemsMoveController.Prepare();
        List<MovingItem> possibleItems = new List<MovingItem>();
        List<ItemCoords> possibleCoords = new List<ItemCoords>();
        for (int i = 0; i < Constants.TILES_HORIZONTAL; i++)
        {
            for (int j = 0; j < Constants.TILES_VERTICAL; j++)
            {
                // CheckCanMove excludes fish held by aquarium, conch, oil, eel or seaweed, so
                // those stay where they are during a shuffle.
                if (CheckCanMove(i, j))
                {
                    if (IsFish(_mainField[i, j].Type) || _mainField[i, j].Type == ItemType.RunFish)
                    {
                        possibleItems.Add(_mainField[i, j] as MovingItem);
                        possibleCoords.Add(_mainField[i, j].Coords);
                    }
                }
            }
        }
        //Mix possible item coords
        for (int i = 0; i < possibleCoords.Count; i++)
        {
            // Swaps each coordinate with one at a random index; possibleItems and possibleCoords
            // hold the same number of entries.
            int newIndex = UnityEngine.Random.Range(0, possibleItems.Count);
            ItemCoords tmp = possibleCoords[i];
            possibleCoords[i] = possibleCoords[newIndex];
            possibleCoords[newIndex] = tmp;
        }
        //Create move info
        for (int i = 0; i < possibleItems.Count; i++)
        {
            // The move is queued before the grid swap, toward the target coordinate read from the
            // shuffled list.
            MoveInfo info = new MoveInfo(possibleItems[i], possibleCoords[i]);
            _itemsMoveController.AddItemToMove(info);
            ItemCoords tmp = possibleItems[i].Coords;
            BaseItem tmpItem = _mainField[tmp.I, tmp.J];
            // Swaps both the Coords values and the array cells of the two items involved, keeping
            // grid and item coordinates in agreement.
            _mainField[tmp.I, tmp.J].Coords = _mainField[possibleCoords[i].I, possibleCoords[i].J].Coords;
            _mainField[possibleCoords[i].I, possibleCoords[i].J].Coords = tmp;
            _mainField[tmp.I, tmp.J] = _mainField[possibleCoords[i].I, possibleCoords[i].J];
            _mainField[possibleCoords[i].I, possibleCoords[i].J] = tmpItem;
        }
        // Any hint is cleared because it points at pre-shuffle positions.
        StopHint();
        _itemsMoveController.StartMove(onFieldMixed);
    }
    #endregion
    #endregion

    #region Bonus items scenario
    #region Tornado
    /// <summary>
    /// Marks a bonus turn and starts the tornado and the shuffle together. The shuffle tells the
    /// tornado when its moves finish; when the tornado's callback fires, the caller's callback runs
    /// and then OnFieldMixed settles the shuffled board.
    /// </summary>
    public void UseTornado(Action callback)
    {
        IsBonusUsed = true;
        StopHint();

        SoundManager.PlaySound(SoundType.Tornado);
        // The caller's callback runs before OnFieldMixed, so the caller is told the tornado ended
        // before the board cascade starts.
        Tornado.Activate(() =>
        {
            callback.Invoke();
            OnFieldMixed();
        });
        // The shuffle's callback only reports to the tornado; settling waits for the tornado
        // callback.
        MixField(() =>
        {
            Tornado.ReportFieldMixed();
        });
    }

    private void OnTornadoUseEnds()
    {
        OnFieldMixed();
    }
    #endregion

    #region SelectionMode
    /// <summary>
    /// Any pending selection is dropped with its indicator turned off, so the next tap goes only to
    /// the callback.
    /// </summary>
    public void PrepareSelectionMode(Action<BaseItem> callback)
    {
        if (_selectedItem != null)
        {
            _selectedItem.EnableSelectionIndicator(false);
            _selectedItem = null;
        }

        _isSelectionMode = true;
        _selectionModeCallback = callback;
    }

    /// <summary>
    /// Cancelling invokes the callback with null, which is how the caller learns that nothing was
    /// picked.
    /// </summary>
    public void EndSelectionMode()
    {
        _isSelectionMode = false;
        if (_selectionModeCallback != null)
            _selectionModeCallback.Invoke(null);
    }
    #endregion

    /// <summary>
    /// Returns possible destroyed items
    /// </summary>
    public List<BaseItem> UseDolphin(ItemCoords coords, Dolphin dolphin)
    {
        // Collects the vertical line and run fish affected at coords, prepares a destroy sequence
        // that calls the dolphin back, and returns those items. Damage is applied later, item by
        // item, through ReportDolphinCollides, and the sequence ends with ReportDolphinFinished.
        IsBonusUsed = true;
        StopHint();

        List<BaseItem> possibleItems = new List<BaseItem>();
        _tilesDestroyer.GetVerticalAndRun(coords, possibleItems);
        _tilesDestroyer.PrepareDestroySequence(possibleItems, dolphin.OnTilesDestroyed);
        return possibleItems;
    }

    /// <summary>
    /// Damages one item from the prepared sequence as the dolphin reaches it.
    /// </summary>
    public void ReportDolphinCollides(BaseItem item)
    {
        _tilesDestroyer.DamageItemInSequence(item);
    }

    /// <summary>
    /// Starts the drop-and-refill cascade, then ends the damage sequence.
    /// </summary>
    public void ReportDolphinFinished()
    {
        OnCombosDestroyed();
        _tilesDestroyer.EndDamageSequence();
    }

    /// <summary>
    /// Prepares a single-cell destroy sequence, including run fish from GetSingleAndRun, with the
    /// hoop's callback. Damage happens only when UseHoop is called.
    /// </summary>
    public void PrepareHoop(BaseItem item, Hoop hoop)
    {
        StopHint();

        List<BaseItem> possibleItems = new List<BaseItem>();
        _tilesDestroyer.GetSingleAndRun(item.Coords, possibleItems);
        _tilesDestroyer.PrepareDestroySequence(possibleItems, hoop.OnTileDestroyed);
    }

    /// <summary>
    /// A crab standing on the targeted fish is stunned rather than removed, then every item in the
    /// prepared sequence is damaged.
    /// </summary>
    public void UseHoop(BaseItem item)
    {
        IsBonusUsed = true;

        // Unity's bool conversion of the cast is true only for a live Fish, so other item types
        // skip the crab check.
        if ((item as Fish) && (item as Fish).IsOnCrab())
        {
            Crab c = GetCrab(item.Coords);
            if (c != null)
                c.Stun();
        }

        // Must follow PrepareHoop, which set up the sequence this call damages.
        _tilesDestroyer.DamageAllItemsInSequence();
    }

    public void EndHoop()
    {
        OnCombosDestroyed();
        _tilesDestroyer.EndDamageSequence();
    }
    #endregion

    #region Update cycle

    /// <summary>
    /// Runs the idle hint timer, and every 3 seconds plays the idle animation on all echinus fish
    /// of one randomly chosen colour.
    /// </summary>
    void Update()
    {
        // Once the timer has passed HINT_TIME, the hint waits frame by frame until input is
        // unlocked, then shows once.
        if (_isHintStarted && !_isHintShowed)
        {
            if (_hintTimer < HINT_TIME)
            {
                _hintTimer += Time.deltaTime;
            }
            else
            {
                // While input is locked the timer stays past its limit, so the hint appears on the
                // first unlocked frame.
                if (!GetInputLockedState())
                {
                    hintController.StartJumpAnimation();
                    _isHintShowed = true;
                }
            }
        }

        // The timer resets every 3 seconds even when input is locked, which skips that cycle's
        // animation.
        if (_echinusAnimationTimer < 3.0f)
        {
            _echinusAnimationTimer += Time.deltaTime;
        }
        else
        {
            _echinusAnimationTimer = 0.0f;

            // Groups echinus fish that are not already animating by colour type, picks one colour
            // at random, and animates only that group.
            if (!GetInputLockedState())
            {
                Dictionary<ItemType, List<Fish>> animatedFishes = new Dictionary<ItemType, List<Fish>>();

                for (int i = 0; i < Constants.TILES_HORIZONTAL; i++)
                {
                    for (int j = 0; j < Constants.TILES_VERTICAL; j++)
                    {
                        if (_mainField[i, j] != null && IsFish(_mainField[i, j].Type))
                        {
                            Fish fish = _mainField[i, j] as Fish;
                            if (fish.IsEchinus() && !fish.IsEchinusAnimated())
                            {
                                if (!animatedFishes.ContainsKey(fish.Type))
                                {
                                    animatedFishes.Add(fish.Type, new List<Fish>());
                                }
                                animatedFishes[fish.Type].Add(fish);
                            }
                        }
                    }
                }

                if (animatedFishes.Count > 0)
                {
                    // Each colour present has an equal chance, however many fish it has.
                    List<ItemType> possibleTypes = new List<ItemType>(animatedFishes.Keys);
                    int randomIndex = UnityEngine.Random.Range(0, possibleTypes.Count);
                    foreach (var fish in animatedFishes[possibleTypes[randomIndex]])
                    {
                        fish.AnimateEchinus(0.5f, 0.1f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each modifier check accepts either the left or the right key.
    /// </summary>
    private bool IsControlPressed()
    {
        return Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
    }

    private bool IsShiftPressed()
    {
        return Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
    }

    private bool IsAltPressed()
    {
        return Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
    }
    #endregion

    #region Generation
    /// <summary>
    /// Allocates fresh grids sized by the board constants. The generator fills both and returns the
    /// level description.
    /// </summary>
    private LevelFieldData GenerateField()
    {
        _mainField = new BaseItem[Constants.TILES_HORIZONTAL, Constants.TILES_VERTICAL];
        _backField = new BaseItem[Constants.TILES_HORIZONTAL, Constants.TILES_VERTICAL];
        LevelFieldData data = FieldGenerator.GenerateField(_mainField, _backField);
        return data;
    }
    #endregion

    #region Input
    /// <summary>
    /// Returns true only when the tapped item becomes the pending selection. In selection mode,
    /// fish, run fish, turtles and lifebuoys go to the callback, and any other item cancels the
    /// mode.
    /// </summary>
    public bool OnItemSelect(SelectableItem item)
    {
        if (_isSelectionMode)
        {
            // Passing an item to the callback leaves selection mode without sending the null
            // cancel signal.
            if (IsFish(item.Type) || item.Type == ItemType.RunFish || item.Type == ItemType.Turtle || item is Lifebuoy)
            {
                _selectionModeCallback(item);
                _isSelectionMode = false;
                return false;
            }
            else
            {
                EndSelectionMode();
                return false;
            }
        }
        else
        {
            // The first tap only stores the item and clicks. The caller uses the true result; this
            // method does not switch on the selection indicator.
            if (_selectedItem == null)
            {
                _selectedItem = item;
                SoundManager.PlaySound(SoundType.Click);
                return true;
            }
            else
            {
                // The second tap always clears the selection, even when Swap rejects a
                // non-adjacent pair.
                Swap(_selectedItem, item, OnSwapEnded);
                _selectedItem = null;
                return false;
            }
        }
    }

    /// <summary>
    /// Handles taps on items that are not selectable. Only an actinia is accepted in selection
    /// mode; the result is always false.
    /// </summary>
    public bool OnAnotherItemSelect(BaseItem item)
    {
        if (_isSelectionMode)
        {
            if (item.Type == ItemType.Actinia)
            {
                _selectionModeCallback(item);
                _isSelectionMode = false;
                return false;
            }
            else
            {
                EndSelectionMode();
                return false;
            }
        }

        return false;
    }

    /// <summary>
    /// Drag-to-swap: moving onto a different item while one is selected tries the swap and clears
    /// the selection.
    /// </summary>
    public void OnSelectableItemMouseEnter(SelectableItem item)
    {
        if (_selectedItem != item && _selectedItem != null)
        {
            Swap(_selectedItem, item, OnSwapEnded);
            _selectedItem = null;
        }
    }

    /// <summary>
    /// Swaps two items only when they are orthogonal neighbours exactly one cell apart; diagonal
    /// pairs and the same cell are rejected. The grid and Coords are updated before the animation
    /// starts, so OnSwapFinished sees the swapped board.
    /// </summary>
    private void Swap(SelectableItem item1, SelectableItem item2, Action OnSwapFinished)
    {
        bool canSwap = false;
        // Same column needs a row distance of 1, and same row needs a column distance of 1. For
        // example (2,3) and (2,4) pass, while (2,3) and (3,4) do not.
        if (item1.Coords.I == item2.Coords.I)
        {
            if (Mathf.Abs(item1.Coords.J - item2.Coords.J) == 1)
            {
                canSwap = true;
            }
        }
        else if (item1.Coords.J == item2.Coords.J)
        {
            if (Mathf.Abs(item1.Coords.I - item2.Coords.I) == 1)
            {
                canSwap = true;
            }
        }

        if (canSwap)
        {
            SoundManager.PlaySound(SoundType.Swap);
            StopHint();
            _itemsMoveController.Prepare();
            _itemsMoveController.AddItemToMove(new MoveInfo(item1, item2.Coords));
            _itemsMoveController.AddItemToMove(new MoveInfo(item2, item1.Coords));

            _firstSwapItem = item1;
            _secondSwapItem = item2;

            // item1 is held aside because the next assignment overwrites its cell.
            BaseItem tmpItem = item1;

            _mainField[item1.Coords.I, item1.Coords.J] = _mainField[item2.Coords.I, item2.Coords.J];
            _mainField[item2.Coords.I, item2.Coords.J] = tmpItem;

            // The old coordinates are captured first, because item1.Coords is overwritten on the
            // next line.
            ItemCoords tmpCoords = item1.Coords;

            item1.Coords = item2.Coords;
            item2.Coords = tmpCoords;
            // The first item's indicator is always switched off, including when the swap is
            // rejected.
            _itemsMoveController.StartMove(OnSwapFinished);
        }

        // The first item's selection indicator is switched off here whether or not the swap went
        // ahead.
        item1.EnableSelectionIndicator(false);
    }
    #endregion

    #region Field logic
    /// <summary>
    /// Chooses what a swap triggers, in order: two super fish clear two colours; one super fish
    /// clears the partner's colour; two long fish become two crosses; cross with cross gives an
    /// eight star; cross with long gives a six star; otherwise the board is scanned for ordinary
    /// lines. Without a combo, the pair is swapped back.
    /// </summary>
    private void OnSwapEnded()
    {
        TutorialsContoller.ReportSwapEnded();
        ComboInfoContainer info = new ComboInfoContainer();
        bool item1Super = false;
        bool item2Super = false;

        bool item1Cross = false;

        bool item2Cross = false;

        bool item1LongVertical = false;
        bool item2LongVertical = false;

        bool item1LongHorizontal = false;
        bool item2LongHorizontal = false;

        // Either swapped item may not be a fish, in which case all of its special flags stay
        // false.
        Fish item1 = _firstSwapItem as Fish;
        Fish item2 = _secondSwapItem as Fish;

        if (item1 != null)
        {
            item1Super = IsSuperLong(item1);
            item1LongHorizontal = IsLongHorizontal(item1);
            item1LongVertical = IsLongVertical(item1);
            item1Cross = IsCross(item1);
        }

        if (item2 != null)
        {
            item2Super = IsSuperLong(item2);
            item2LongHorizontal = IsLongHorizontal(item2);
            item2LongVertical = IsLongVertical(item2);
            item2Cross = IsCross(item2);
        }

        // Hole is passed as the no-previous-colour marker, and the second colour is drawn to
        // differ from the first whenever more than one colour exists.
        if (item1Super && item2Super)
        {
            ItemType sameItemType = GetAvaliableRandomItem(ItemType.Hole);
            ItemType sameItemType2 = GetAvaliableRandomItem(sameItemType);
            Debug.Log(sameItemType.ToString() + " " + sameItemType2.ToString());
            info = GetDoubleColorItems(_firstSwapItem, _secondSwapItem, sameItemType, sameItemType2);
        }
        else if (item1Super)
        {
            // A super fish swapped with a bottom item or a lifebuoy yields an empty container, so
            // the pair swaps back.
            if (!IsBottomItem(_secondSwapItem.Type) && !(_secondSwapItem is Lifebuoy))
            {
                info = GetSameColorsItems(_secondSwapItem, _firstSwapItem, true);
            }
        }
        else if (item2Super)
        {
            if (!IsBottomItem(_firstSwapItem.Type) && !(_firstSwapItem is Lifebuoy))
            {
                info = GetSameColorsItems(_firstSwapItem, _secondSwapItem, true);
            }
        }
        else
        {
            // The long-plus-long test comes before the cross tests, so this case wins whenever
            // both items are long.
            if ((item1LongHorizontal || item1LongVertical) && (item2LongHorizontal || item2LongVertical))
            {
                info = GetDoubleCrosses(item1, item2);
                Debug.Log("2 long");
            }
            else if (item1Cross && item2Cross)
            {
                Debug.Log("2 cross");
                info = GetEightStar(item1, item2);
            }
            else if (item1Cross && item2LongHorizontal)
            {
                Debug.Log("+ -");
                info = GetSixStarHorizontal(item1, item2);
            }
            else if (item1Cross && item2LongVertical)
            {
                Debug.Log("+ |");
                info = GetSixStarVertical(item1, item2);
            }
            else if (item2Cross && item1LongHorizontal)
            {
                Debug.Log("- +");
                info = GetSixStarHorizontal(item1, item2);
            }
            else if (item2Cross && item1LongVertical)
            {
                Debug.Log("| +");
                info = GetSixStarVertical(item1, item2);
            }
            else
            {
                info = CalculateField();
            }
        }

        // Only a swap that produced combos counts as a move: the per-turn flags reset and the step
        // is reported before destruction starts.
        if (info.IsHasCombos())
        {
            CollectBottomItems();

            // The turn flags reset here, at the start of a real player move, so end-of-turn oil
            // and seaweed checks see only this move's damage.
            _isOilDamagedInThisTurn = false;
            _isSeaweedDamagedInThisTurn = false;
            _isFirstMechanicsIteration = true;
            TaskController.ReportStepStarted();
            DestoyCombos(info, OnCombosDestroyed);
        }
        else
        {
            // Swapping back goes through Swap again, and OnReswapEnded only re-arms the hint, so a
            // failed swap does not count as a move.
            Swap(_firstSwapItem, _secondSwapItem, OnReswapEnded);
        }

    }

    private void OnReswapEnded()
    {
        StartHint();
    }

    /// <summary>
    /// Picks one sound for the combo when it has items besides boots: the same-colour sound, the
    /// explosion sound, or the generic combo sound when neither applies. It then records the
    /// destroyed coordinates and starts the destroy animation, which calls onCombosDestroyed when
    /// done.
    /// </summary>
    private void DestoyCombos(ComboInfoContainer comboItems, Action onCombosDestroyed)
    {
        // No sound is played when the combo holds only boots.
        if (comboItems.NoBootsLength() > 0)
        {
            bool playComboSound = true;

            if (comboItems.SameColor.Count > 0)
            {
                SoundManager.PlaySound(SoundType.Buttterfly);
                playComboSound = false;
            }
            if (comboItems.IsHasExplosion())
            {
                SoundManager.PlaySound(SoundType.Explosion);
                playComboSound = false;
            }

            if (playComboSound)
                SoundManager.PlayComboSound();
        }

        // Both lists are rebuilt here, before the destroy animation removes the items.
        DestroyedThisCombo = comboItems.GetAllItemsInComboCoords(DestroyedThisComboCrossAndLong);
        _tilesDestroyer.StartDestroyAnimation(comboItems, onCombosDestroyed);
    }

    /// <summary>
    /// Every completed destruction leads to a drop and refill, which ends in OnItemsGenerated; that
    /// closes the cascade loop.
    /// </summary>
    private void OnCombosDestroyed()
    {
        MoveButtom(OnItemsGenerated);
    }

    /// <summary>
    /// Applies gravity and refills. Rows are processed from the bottom upward, and each movable
    /// item slides to the lowest empty cell below it; then every empty cell gets a new random
    /// pooled item placed above and moved into place. itemsMoved fires when all moves finish.
    /// </summary>
    private void MoveButtom(Action itemsMoved)
    {
        _itemsMoveController.Prepare();
        // Starting at the bottom row means lower gaps are filled before the items above them are
        // processed.
        for (int j = 7; j >= 0; --j)
        {
            for (int i = 0; i < Constants.TILES_HORIZONTAL; ++i)
            {
                if (_mainField[i, j] != null)
                {
                    if (CheckCanMove(i, j))
                    {
                        // The search keeps the last empty row at or below j and does not stop at
                        // occupied cells, so an item can pass over a fixed item into a gap beneath
                        // it. For example, an item at row 5 with a blocker at row 6 and an empty
                        // row 7 moves to row 7.
                        int freeJ = j;
                        for (int k = j; k < Constants.TILES_VERTICAL; ++k)
                        {
                            if (_mainField[i, k] == null)
                            {
                                freeJ = k;
                            }
                        }
                        if (freeJ != j)
                        {
                            ItemCoords newCoords = new ItemCoords(i, freeJ);
                            MoveInfo item = new MoveInfo(_mainField[i, j] as MovingItem, newCoords);
                            _itemsMoveController.AddItemToMove(item);
                            _mainField[i, j].Coords = new ItemCoords(i, freeJ);
                            _mainField[i, freeJ] = _mainField[i, j];
                            _mainField[i, j] = null;
                        }
                    }
                }
            }
        }
        //fill free tiles
        int[] newTilesCount = new int[Constants.TILES_HORIZONTAL];
        bool[,] generateIndex = new bool[Constants.TILES_VERTICAL, Constants.TILES_HORIZONTAL];
        for (int i = 0; i < Constants.TILES_HORIZONTAL; ++i)
        {
            for (int j = 0; j < Constants.TILES_VERTICAL; ++j)
            {
                if (_mainField[i, j] == null)
                {
                    // Records the last empty row per column; new items start stacked above the
                    // board according to that count.
                    newTilesCount[i] = j;
                    generateIndex[i, j] = true;
                }
            }
        }
        for (int i = 0; i < Constants.TILES_HORIZONTAL; ++i)
        {
            for (int j = 0; j < Constants.TILES_VERTICAL; ++j)
            {
                if (generateIndex[i, j])
                {
                    BaseItem item = PoolController.GetFreeItem();
                    // The start height is (newTilesCount + 1 - j) * ITEM_STEP. With empty rows 0,
                    // 1 and 2 in a column, the new items start 3, 2 and 1 steps up and keep their
                    // spacing.
                    item.InitAtPosition(new ItemCoords(i, j), new Vector3(item.GetLocalPosition(new ItemCoords(i, j)).x, (newTilesCount[i] + 1 - j) * BaseItem.ITEM_STEP, 0), FieldParent, FieldGenerator.GetRandomizedItem(), this);
                    _mainField[i, j] = item;
                    _itemsMoveController.AddItemToMove(new MoveInfo(item as MovingItem, new ItemCoords(i, j)));
                }
            }
        }
        StopHint();
        _itemsMoveController.StartMove(itemsMoved);
    }

    /// <summary>
    /// After each refill, bottom items are collected and the board is scanned again. Any combo
    /// restarts the destroy loop; otherwise mechanics run, except in win mode, where remaining
    /// special items are detonated first.
    /// </summary>
    private void OnItemsGenerated()
    {
        SoundManager.PlaySound(SoundType.MouseOver);

        ComboInfoContainer info = CalculateField();
        // Collection runs before the combo check acts, so bottom items freed by this drop leave
        // the board now.
        CollectBottomItems();
        if (info.IsHasCombos())
        {
            DestoyCombos(info, OnCombosDestroyed);
        }
        else
        {
            // Outside win mode, a still board ends the cascade by starting the turn's mechanics.
            if (!_isWinMode)
            {
                StartCoroutine(ExecuteMechanics());
            }
            else
            {
                // In win mode the cascade keeps firing special items until GetSuperItems finds
                // none.
                info = GetSuperItems();
                if (info.IsHasCombos())
                {
                    DestoyCombos(info, OnCombosDestroyed);
                }
                else
                {
                    StartCoroutine(ExecuteMechanics());
                }
            }
        }
    }

    /// <summary>
    /// Clears each turtle's per-turn flags and recomputes the spawn quota. For example, a limit of
    /// 3 with 1 turtle on the board allows 2.
    /// </summary>
    public void RefreshTurtles()
    {
        for (int j = 7; j >= 0; --j)
        {
            for (int i = 0; i < Constants.TILES_HORIZONTAL; ++i)
            {
                if (_mainField[i, j] != null)
                {
                    if (_mainField[i, j] is Turtle)
                    {
                        Turtle turtle = _mainField[i, j] as Turtle;
                        turtle.WasUpdate = false;
                        turtle.CanMove = false;
                    }
                }
            }
        }
        // The quota goes below zero if the board already holds more turtles than the limit;
        // GenerateNewTurtles then spawns none.
        _turtlesToGenerateCount = _turtlesMaxOnField - GetTileCount(ItemType.Turtle);
    }

    /// <summary>
    /// Runs once per settled board. Turtles and creatures act only on the first pass after a real
    /// swap, while actinias act on every pass. It then resets the per-step state and either arms
    /// the hint or reshuffles.
    /// </summary>
    private IEnumerator ExecuteMechanics()
    {
        // Each mechanic's WaitField restarts the cascade, which can call this method again; those
        // nested calls stop here.
        if (_isMechanicsExecuting)
        {
            if (_isMechanicDebug)
            {
                Debug.Log("[Mechanic]: OnStepFinished break (Already started)");
            }
            yield break;
        }
        _isMechanicsExecuting = true;

        // Turtles step before actinias, and both come before the creatures below.
        if (_isFirstMechanicsIteration && !IsBonusUsed)
        {
            yield return StartCoroutine(TurtleLogic());
        }

        // Actinias also run after bonus moves and on later passes.
        yield return StartCoroutine(ActiniaLogic());

        if (_isFirstMechanicsIteration && !IsBonusUsed)
        {
            // Cleared before the creature steps, so any later pass of this turn skips them.
            _isFirstMechanicsIteration = false;
            yield return StartCoroutine(EelLogic());
            yield return StartCoroutine(EelNestLogic());
            yield return StartCoroutine(EchinusLogic());
            yield return StartCoroutine(OctopusLogic());
            yield return StartCoroutine(CrabLogic());
            // Oil and seaweed spread after all creatures have moved; RefreshTurtles then resets
            // turtles for the next turn.
            CreateOil();
            CreateSeaweed();
            RefreshTurtles();
            if (_isMechanicDebug)
            {
                Debug.Log("[Mechanic]: Mechanics finished");
            }
        }

        // The bonus flag is cached so the step report below still sees it after the reset.
        bool isBonusUsedCached = IsBonusUsed;
        IsBonusUsed = false;
        _isMechanicsExecuting = false;

        // The tutorial is told only when GetTutorialState is false, the same condition in which
        // HintOrMix does nothing.
        if (!TutorialsContoller.GetTutorialState())
            TutorialsContoller.ReportStepFinished();

        // When HintOrMix starts a shuffle, the step is not reported here; the shuffle's settle
        // path reaches this method again and reports then.
        if (!HintOrMix())
        {
            if (_isMechanicDebug)
            {
                Debug.Log("[Mechanic]: Step Finished");
            }
            TaskController.ReportStepFinished(isBonusUsedCached);
        }
    }

    /// <summary>
    /// Waits for the optional delay, restarts the drop cascade so gaps left by the last mechanic
    /// fill, then waits each frame until moves and destroy animations stop.
    /// </summary>
    private IEnumerator WaitField(float delay = 0)
    {
        if (_isMechanicDebug)
        {
            Debug.Log("[Mechanic]: Wait Field");
        }
        if (delay != 0)
        {
            yield return new WaitForSeconds(delay);
        }
        // The cascade ends in OnItemsGenerated and may call ExecuteMechanics, which returns at
        // once while _isMechanicsExecuting is set.
        OnCombosDestroyed();
        // Stops polling on the first frame where neither the move controller nor TilesDestroyer
        // reports activity.
        while (_itemsMoveController.GetMoveState() || _tilesDestroyer.IsAnimated())
        {
            yield return null;
        }
    }

    #region Hint or mix
    /// <summary>
    /// Returns true only when it started a shuffle. With a legal move it arms the hint and returns
    /// false; when GetTutorialState is false it does nothing and returns false.
    /// </summary>
    private bool HintOrMix()
    {
        if (TutorialsContoller.GetTutorialState())
        {
            if (CheckPossibleMoves())
            {
                StartHint();
                return false;
            }
            else
            {
                MixField(OnFieldMixed);
                return true;
            }
        }
        else
        {
            if(_isMechanicDebug)
            {
                Debug.Log("[FieldController]: hint or mix skip - tutorial");
            }
        }
        return false;
    }
    #endregion

    #region Field calculations
    /// <summary>
    /// From every combo-capable cell, collects the run of same-type fish to the right and downward.
    /// Runs of three or more are kept, minus items already in an earlier combo of the same
    /// direction. For example, a row with fish A at columns 2 to 5 yields one combo of four from
    /// column 2, and the run from column 3 adds nothing.
    /// </summary>
    private ComboInfoContainer CalculateField()
    {
        List<List<BaseItem>> combosH = new List<List<BaseItem>>();
        List<List<BaseItem>> combosV = new List<List<BaseItem>>();
        for (int j = 0; j < Constants.TILES_VERTICAL; j++)
        {
            for (int i = 0; i < Constants.TILES_HORIZONTAL; i++)
            {
                List<BaseItem> currentList = new List<BaseItem>();
                if (_mainField[i, j] != null)
                {
                    // Empty, non-fish, conch and oil cells neither start a run nor continue one.
                    if (CheckCanMakeCombo(i, j))
                    {
                        List<BaseItem> comboLineH = new List<BaseItem>();
                        List<BaseItem> comboLineV = new List<BaseItem>();
                        //Horisontal lines
                        for (int k = i; k < Constants.TILES_HORIZONTAL; k++)
                        {
                            if (_mainField[k, j] != null)
                            {
                                if (CheckCanMakeCombo(k, j))
                                {
                                    // Every item is compared with the run's starting cell, and the
                                    // first mismatch or blocked cell ends the run.
                                    if (_mainField[i, j].Type == _mainField[k, j].Type)
                                    {
                                        if (!comboLineH.Contains(_mainField[k, j]))
                                        {
                                            comboLineH.Add(_mainField[k, j]);
                                        }

                                        continue;
                                    }
                                }
                            }
                            break;
                        }
                        // A run shorter than three adds nothing, even when it contains items.
                        if (comboLineH.Count >= 3)
                        {
                            foreach (BaseItem item in comboLineH)
                            {
                                // The overlap check is per item, so only items not already in a
                                // combo of this direction are kept.
                                bool shouldAdd = true;
                                foreach (List<BaseItem> otherCombos in combosH)
                                {
                                    if (otherCombos.Contains(item))
                                    {
                                        shouldAdd = false;
                                        break;
                                    }
                                }
                                if (shouldAdd)
                                {
                                    currentList.Add(item);
                                }
                            }
                        }
                        if (currentList.Count > 0)
                        {
                            combosH.Add(currentList);
                        }

                        //Vertical lines
                        currentList = new List<BaseItem>();
                        // The vertical scan uses a fresh list, so a cell can be in one horizontal
                        // and one vertical combo at once; CalcualteFigureType then merges such
                        // overlaps into crosses.
                        for (int k = j; k < Constants.TILES_VERTICAL; k++)
                        {
                            if (_mainField[i, k] != null)
                            {
                                if (CheckCanMakeCombo(i, k))
                                {
                                    if (_mainField[i, j].Type == _mainField[i, k].Type)
                                    {
                                        if (!comboLineV.Contains(_mainField[i, k]))
                                        {
                                            comboLineV.Add(_mainField[i, k]);
                                        }

                                        continue;
                                    }
                                }
                            }
                            break;
                        }
                        if (comboLineV.Count >= 3)
                        {
                            foreach (BaseItem item in comboLineV)
                            {
                                bool shouldAdd = true;
                                foreach (List<BaseItem> otherCombos in combosV)
                                {
                                    if (otherCombos.Contains(item))
                                    {
                                        shouldAdd = false;
                                        break;
                                    }
                                }
                                if (shouldAdd)
                                {
                                    currentList.Add(item);
                                }
                            }
                        }
                        if (currentList.Count > 0)
                        {
                            combosV.Add(currentList);
                        }
                    }
                }
            }
        }
        // Raw lines are classified into figures before being returned.
        return CalcualteFigureType(combosH, combosV);
    }

    /// <summary>
    /// Turns raw lines into figures. A horizontal line crossing a vertical line becomes a cross
    /// centered on the shared item, or SuperLong when it has six or more other items. Plain lines
    /// become Simple at 3, Long at 4, and SuperLong at 5 or more.
    /// </summary>
    private ComboInfoContainer CalcualteFigureType(List<List<BaseItem>> combosH, List<List<BaseItem>> combosV)
    {
        List<List<BaseItem>> removers = new List<List<BaseItem>>();
        List<List<BaseItem>> HremoversFinal = new List<List<BaseItem>>();
        ComboInfoContainer info = new ComboInfoContainer();
        //Get Crosses
        foreach (List<BaseItem> comboH in combosH)
        {
            // Horizontal lines joined to an already merged vertical line are recorded in
            // HremoversFinal and skipped here, so one shape is not counted twice.
            if (!HremoversFinal.Contains(comboH))
            {
                bool isCross = false;
                BaseItem center = null;
                foreach (BaseItem item in comboH)
                {
                    foreach (List<BaseItem> comboV in combosV)
                    {
                        if (comboV.Contains(item))
                        {
                            foreach (BaseItem vItem in comboV)
                            {
                                foreach (List<BaseItem> comboHH in combosH)
                                {
                                    if (comboHH.Contains(vItem))
                                    {
                                        if (!HremoversFinal.Contains(comboHH))
                                        {
                                            HremoversFinal.Add(comboHH);
                                        }
                                    }
                                }
                            }
                            isCross = true;
                            center = item;
                            // Crossing vertical lines are gathered in removers and taken out of
                            // combosV below, so they are not also classified as plain vertical
                            // lines.
                            if (!removers.Contains(comboV))
                            {
                                removers.Add(comboV);
                            }
                            break;
                        }
                    }
                }
                // combosV is edited in this outer loop, never while it is being enumerated.
                foreach (List<BaseItem> remove in removers)
                {
                    if (combosV.Contains(remove))
                    {
                        combosV.Remove(remove);
                    }
                }
                if (isCross)
                {
                    CombinationInfo item = new CombinationInfo();
                    item.Center = center;
                    foreach (var i in comboH)
                    {
                        if (i != center && !item.Items.Contains(i))
                        {
                            item.Items.Add(i);
                        }
                    }
                    foreach (var v in removers)
                    {
                        foreach (var i in v)
                        {
                            if (i != center && !item.Items.Contains(i))
                            {
                                item.Items.Add(i);
                            }
                        }
                    }
                    // Counting the non-center items, a T of three across and three down has 4 and
                    // stays a cross, while five across and three down has 4 + 2 = 6 and becomes
                    // SuperLong.
                    if (item.Items.Count >= 6)
                    {
                        AddToHolder(item.Items, info, FigureType.SuperLong, center);
                    }
                    else
                    {
                        info.Crosses.Add(item);
                    }
                }
                else if (comboH.Count < 4)
                {
                    // A plain horizontal line of exactly three is Simple; four gives
                    // LongHorizontal and five or more gives SuperLong.
                    AddToHolder(comboH, info, FigureType.Simple);
                }
                else if (comboH.Count < 5)
                {
                    AddToHolder(comboH, info, FigureType.LongHorizontal);
                }
                else
                {
                    AddToHolder(comboH, info, FigureType.SuperLong);
                }
            }
        }
        // Only vertical lines not merged into a cross remain here.
        foreach (List<BaseItem> comboV in combosV)
        {
            if (comboV.Count < 4)
            {
                AddToHolder(comboV, info, FigureType.Simple);
            }
            else if (comboV.Count < 5)
            {
                AddToHolder(comboV, info, FigureType.LongVertical);
            }
            else
            {
                AddToHolder(comboV, info, FigureType.SuperLong);
            }
        }
        return info;
    }

    /// <summary>
    /// Builds one combination with a chosen center and files it by figure type. The center is the
    /// first swapped item if it is in the list, else the second, else the middle item: index 1 for
    /// three items, index 2 for four.
    /// </summary>
    private void AddToHolder(List<BaseItem> list, ComboInfoContainer container, FigureType type, BaseItem center = null)
    {
        CombinationInfo info = new CombinationInfo();
        // This overrides any center passed in, so a swapped item in a cross also becomes its
        // center.
        foreach (BaseItem item in list)
        {
            if (item == _firstSwapItem)
            {
                center = item;
                break;
            }
        }
        if (center == null)
        {
            foreach (BaseItem item in list)
            {
                if (item == _secondSwapItem)
                {
                    center = item;
                    break;
                }
            }
        }
        // Middle index is Count / 2 with integer division, for example 5 / 2 = 2.
        if (center == null)
        {
            int index = list.Count / 2;
            center = list[index];
        }
        // List items come from cells that CheckCanMakeCombo accepted, which are always Fish, so
        // the casts below hold.
        if (center is Fish)
        {
            Fish fish = center as Fish;
            if (fish.GetSuperType() != FigureType.Simple)
            {
                foreach (var item in list)
                {
                    if ((item as Fish).GetSuperType() == FigureType.Simple)
                    {
                        center = item;
                        break;
                    }
                }
            }
        }
        info.Center = center;
        foreach (BaseItem item in list)
        {
            if (item != center)
                info.Items.Add(item);
        }
        // If every item is already special, the center stays special and the combination is filed
        // as Simple whatever type was asked for.
        bool isSuperLong = false;
        if (center is Fish && (center as Fish).GetSuperType() != FigureType.Simple)
        {
            isSuperLong = true;
        }

        if (!isSuperLong)
        {
            switch (type)
            {
                case FigureType.Simple:
                    container.Simple.Add(info);
                    break;
                case FigureType.Cross:
                    container.Crosses.Add(info);
                    break;
                case FigureType.LongHorizontal:
                    container.LongHorizontal.Add(info);
                    break;
                case FigureType.LongVertical:
                    container.LongVertical.Add(info);
                    break;
                case FigureType.SuperLong:
                    container.SuperLong.Add(info);
                    break;
            }
        }
        else
        {
            container.Simple.Add(info);
        }
    }

    /// <summary>
    /// Gathers the partner item plus every combo-capable fish of its colour around the super item.
    /// When the partner is a cross or long fish, each gathered fish is turned into that special
    /// type, with true passed only for the first one.
    /// </summary>
    private ComboInfoContainer GetSameColorsItems(BaseItem item, BaseItem superItem, bool isSuperLongCombo = false)
    {
        ComboInfoContainer container = new ComboInfoContainer();
        CombinationInfo info = new CombinationInfo();
        info.Center = superItem;
        info.Items.Add(item);
        bool first = true;
        for (int i = 0; i < Constants.TILES_HORIZONTAL; i++)
        {
            for (int j = 0; j < Constants.TILES_VERTICAL; j++)
            {
                // Empty cells fail CheckCanMakeCombo before Type is read, so they are skipped
                // without a null access.
                if (_mainField[i, j] != item && _mainField[i, j] != superItem && CheckCanMakeCombo(i, j) && _mainField[i, j].Type == item.Type)
                {
                    info.Items.Add(_mainField[i, j]);
                    if (isSuperLongCombo && item is Fish)
                    {
                        FigureType type = (item as Fish).GetSuperType();
                        if (type == FigureType.Cross || type == FigureType.LongHorizontal || type == FigureType.LongVertical)
                        {
                            (_mainField[i, j] as Fish).ChangeSuperType(type, first);
                            first = false;
                        }
                    }
                }
            }
        }
        container.SameColor.Add(info);
        return container;
    }

    /// <summary>
    /// Used in win mode for each run fish: picks a random available colour and gathers every
    /// combo-capable fish of it.
    /// </summary>
    private CombinationInfo GetSameColorsItemsRandom(BaseItem superItem)
    {
        CombinationInfo info = new CombinationInfo();
        info.Center = superItem;
        ItemType type = GetAvaliableRandomItem(ItemType.Hole);
        for (int i = 0; i < Constants.TILES_HORIZONTAL; i++)
        {
            for (int j = 0; j < Constants.TILES_VERTICAL; j++)
            {
                if (CheckCanMakeCombo(i, j) && _mainField[i, j].Type == type)
                {
                    info.Items.Add(_mainField[i, j]);
                }
            }
        }
        return info;
    }

    /// <summary>
    /// Appends every fish of one random colour to listToAdd and returns how many were added. Unlike
    /// the combo helpers, this includes fish in conch or oil.
    /// </summary>
    public int GetRandomColorItems(List<BaseItem> listToAdd)
    {
        int result = 0;
        var type = GetAvaliableRandomItem(ItemType.Hole);
        for (int i = 0; i < Constants.TILES_HORIZONTAL; i++)
        {
            for (int j = 0; j < Constants.TILES_VERTICAL; j++)
            {
                if ((_mainField[i, j] != null) && IsFish(_mainField[i, j].Type) && _mainField[i, j].Type == type)
                {
                    listToAdd.Add(_mainField[i, j]);
                    result++;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Hole means no colour to avoid. Otherwise a random pick equal to prevType moves to the next
    /// index, or to the previous one at the end of the list. For example, with colours R, G, B and
    /// prevType B, a pick of index 2 becomes G. With a single colour, prevType comes back
    /// unchanged.
    /// </summary>
    private ItemType GetAvaliableRandomItem(ItemType prevType = 0)
    {
        var availableItems = FieldGenerator.GetAvailableFishColors();
        int r = UnityEngine.Random.Range(0, availableItems.Count);
        if (prevType == ItemType.Hole)
        {
            return availableItems[r];
        }
        else
        {
            if (prevType == availableItems[r])
            {
                if (r < availableItems.Count - 1)
                {
                    r++;
                }
                else if (r > 0)
                {
                    r--;
                }

                return availableItems[r];
            }
            else
            {
                return availableItems[r];
            }
        }
    }

    /// <summary>
    /// Gathers every combo-capable fish of either colour, plus the second swapped item, around the
    /// first item as center.
    /// </summary>
    private ComboInfoContainer GetDoubleColorItems(BaseItem firstItem, BaseItem secondItem, ItemType firstType, ItemType secondType)
    {
        ComboInfoContainer container = new ComboInfoContainer();
        CombinationInfo info = new CombinationInfo();
        info.Center = firstItem;
        info.Items.Add(secondItem);
        for (int i = 0; i < Constants.TILES_HORIZONTAL; i++)
        {
            for (int j = 0; j < Constants.TILES_VERTICAL; j++)
            {
                if (_mainField[i, j] != null && _mainField[i, j] != firstItem && _mainField[i, j] != secondItem && CheckCanMakeCombo(i, j))
                {
                    if (_mainField[i, j].Type == firstType)
                    {
                        info.Items.Add(_mainField[i, j]);
                    }
                    // A fish is never added twice, even when both types are the same.
                    if (_mainField[i, j].Type == secondType)
                    {
                        if (!info.Items.Contains(_mainField[i, j]))
                            info.Items.Add(_mainField[i, j]);
                    }
                }
            }
        }
        container.SameColor.Add(info);
        Debug.Log(container);
        return container;
    }

    /// <summary>
    /// Turns both long fish into crosses and queues each as a Simple combination holding only its
    /// center.
    /// </summary>
    private ComboInfoContainer GetDoubleCrosses(Fish firstItem, Fish SecondItem)
    {
        ComboInfoContainer container = new ComboInfoContainer();
        CombinationInfo first = new CombinationInfo();
        firstItem.ChangeSuperType(FigureType.Cross, true);
        first.Center = firstItem;
        CombinationInfo second = new CombinationInfo();
        SecondItem.ChangeSuperType(FigureType.Cross, true);
        second.Center = SecondItem;

        container.Simple.Add(first);
        container.Simple.Add(second);

        return container;
    }

    /// <summary>
    /// The first swapped fish becomes the six-star center and the second turns back to Simple. Both
    /// cross-with-long orders call this as (item1, item2), so the first swapped item always gets
    /// the star.
    /// </summary>
    private ComboInfoContainer GetSixStarHorizontal(Fish firstItem, Fish secondItem)
    {
        ComboInfoContainer container = new ComboInfoContainer();

        CombinationInfo info = new CombinationInfo();

        firstItem.ChangeSuperType(FigureType.SixStarHorizontal, true);
        secondItem.ChangeSuperType(FigureType.Simple, true);

        info.Center = firstItem;

        info.Items.Add(secondItem);

        container.SixStarsHorizontal.Add(info);

        return container;
    }

    private ComboInfoContainer GetSixStarVertical(Fish firstItem, Fish secondItem)
    {
        ComboInfoContainer container = new ComboInfoContainer();

        CombinationInfo info = new CombinationInfo();

        firstItem.ChangeSuperType(FigureType.SixStarVertical, true);
        secondItem.ChangeSuperType(FigureType.Simple, true);

        info.Center = firstItem;

        info.Items.Add(secondItem);

        container.SixStarsVertical.Add(info);

        return container;
    }

    /// <summary>
    /// The eight star goes into the Simple list, while six stars have their own lists in the
    /// container.
    /// </summary>
    private ComboInfoContainer GetEightStar(Fish firstItem, Fish secondItem)
    {
        ComboInfoContainer container = new ComboInfoContainer();

        CombinationInfo info = new CombinationInfo();

        firstItem.ChangeSuperType(FigureType.EigthStar, true);
        secondItem.ChangeSuperType(FigureType.Simple, true);

        info.Center = firstItem;

        info.Items.Add(secondItem);

        container.Simple.Add(info);

        return container;
    }

    /// <summary>
    /// Collects every special item left on the board for win mode: each run fish clears a random
    /// colour, and each long or cross fish is queued as a center-only Simple combination. SuperLong
    /// fish are not gathered here.
    /// </summary>
    private ComboInfoContainer GetSuperItems()
    {
        ComboInfoContainer container = new ComboInfoContainer();
        for (int i = 0; i < Constants.TILES_HORIZONTAL; i++)
        {
            for (int j = 0; j < Constants.TILES_VERTICAL; j++)
            {
                if (_mainField[i, j] != null)
                {
                    if (_mainField[i, j].Type == ItemType.RunFish)
                    {
                        container.SameColor.Add(GetSameColorsItemsRandom(_mainField[i, j]));
                    }
                    if (IsFish(_mainField[i, j].Type))
                    {
                        Fish item = _mainField[i, j] as Fish;
                        CombinationInfo info = null;
                        if (IsLongHorizontal(item))
                        {
                            info = new CombinationInfo();
                            info.Center = _mainField[i, j];
                        }
                        else if (IsLongVertical(item))
                        {
                            info = new CombinationInfo();
                            info.Center = _mainField[i, j];
                        }
                        else if (IsCross(item))
                        {
                            info = new CombinationInfo();
                            info.Center = _mainField[i, j];
                        }


                        if (info != null)
                        {
                            container.Simple.Add(info);
                        }
                    }
                }
            }
        }
        return container;
    }
    #endregion

    #region Helpers
    /// <summary>
    /// Depends on enum order: the fish colours must be contiguous from FishRed to FishWhite, so a
    /// new type declared between them would count as a fish.
    /// </summary>
    public static bool IsFish(ItemType type)
    {
        if (type >= ItemType.FishRed && type <= ItemType.FishWhite)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// These four types are collected by CollectBottomItems once nothing solid lies below them.
    /// </summary>
    public bool IsBottomItem(ItemType type)
    {
        return type == ItemType.Boot || type == ItemType.Bottle || type == ItemType.Wheel || type == ItemType.Anchor;
    }

    private bool IsSuperLong(Fish item)
    {
        if (item.GetSuperType() == FigureType.SuperLong)
        {
            return true;
        }
        return false;
    }

    private bool IsLongHorizontal(Fish item)
    {
        if (item.GetSuperType() == FigureType.LongHorizontal)
        {
            return true;
        }
        return false;
    }

    public bool IsLongVertical(Fish item)
    {
        if (item.GetSuperType() == FigureType.LongVertical)
        {
            return true;
        }
        return false;
    }

    public bool IsCross(Fish item)
    {
        if (item.GetSuperType() == FigureType.Cross)
        {
            return true;
        }
        return false;
    }
    #endregion
    #endregion




    /// <summary>
    /// Scans top to bottom and removes any bottom item with no solid item below it in its column,
    /// leaving the cell empty for the next refill. The drop sound plays once, however many were
    /// collected.
    /// </summary>
    private void CollectBottomItems()
    {
        bool soundPlayed = false;
        for (int j = 0; j < Constants.TILES_VERTICAL; ++j)
        {
            for (int i = 0; i < Constants.TILES_HORIZONTAL; ++i)
            {
                if (_mainField[i, j] != null)
                {
                    if (IsBottomItem(_mainField[i, j].Type))
                    {
                        bool isBlockedBelow = false;
                        // Only types accepted by IsBottomItemNotEmpty block collection; holes,
                        // empty cells and other types below do not.
                        for (int m = j + 1; m < Constants.TILES_VERTICAL; ++m)
                        {
                            if (_mainField[i, m] != null)
                            {
                                if (IsBottomItemNotEmpty(i, m))
                                {
                                    isBlockedBelow = true;
                                    break;
                                }
                            }
                        }
                        // Collect handles the item's own exit; the grid cell is cleared here so
                        // MoveButtom refills it.
                        if (!isBlockedBelow)
                        {
                            (_mainField[i, j] as CollectableItem).Collect();
                            _mainField[i, j] = null;
                            soundPlayed = true;
                        }

                    }
                }
            }
        }


        if (soundPlayed)
        {
            SoundManager.PlaySound(SoundType.Drop);
        }
    }

    /// <summary>
    /// Items that keep a bottom item from being collected: fish, boots, eel nests, coral, run fish
    /// and lifebuoys. Among the bottom item types, only Boot blocks.
    /// </summary>
    private bool IsBottomItemNotEmpty(int i, int m)
    {
        return IsFish(_mainField[i, m].Type) ||
                _mainField[i, m].Type == ItemType.Boot ||
                _mainField[i, m].Type == ItemType.EelNest ||
                _mainField[i, m].Type == ItemType.Coral ||
                _mainField[i, m].Type == ItemType.RunFish || _mainField[i, m] is Lifebuoy;
    }

    #region Checkers
    /// <summary>
    /// Looks for any legal move. For every cell and each on-board neighbour, it tests whether
    /// bringing that neighbour in would line up with two matching fish along the column or along
    /// the row, and whether two special fish are adjacent. It stops at the first hit, whose pair
    /// CheckMatching or CheckSuperLong has already sent to the hint controller.
    /// </summary>
    private bool CheckPossibleMoves()
    {
        int i = 0;
        int j = 0;
        for (i = 0; i < Constants.TILES_HORIZONTAL; i++)
        {
            for (j = 0; j < Constants.TILES_VERTICAL; j++)
            {
                // Each neighbour is tested with both orientations; empty or non-selectable
                // neighbours become null casts, which CheckMatching rejects.
                if (i < 7)
                {
                    if (CheckMatching(i, j, _mainField[i + 1, j] as SelectableItem, i + 1, j))
                    {
                        return true;
                    }
                }
                if (i > 0)
                {
                    if (CheckMatching(i, j, _mainField[i - 1, j] as SelectableItem, i - 1, j))
                    {
                        return true;
                    }
                }
                if (j < 7)
                {
                    if (CheckMatching(i, j, _mainField[i, j + 1] as SelectableItem, i, j + 1, true))
                    {
                        return true;
                    }
                }
                if (j > 0)
                {
                    if (CheckMatching(i, j, _mainField[i, j - 1] as SelectableItem, i, j - 1, true))
                    {
                        return true;
                    }
                }
                //Vertical
                if (i < 7)
                {
                    if (CheckMatching(i, j, _mainField[i + 1, j] as SelectableItem, i + 1, j, true))
                    {
                        return true;
                    }
                }
                if (i > 0)
                {
                    if (CheckMatching(i, j, _mainField[i - 1, j] as SelectableItem, i - 1, j, true))
                    {
                        return true;
                    }
                }
                if (j < 7)
                {
                    if (CheckMatching(i, j, _mainField[i, j + 1] as SelectableItem, i, j + 1))
                    {
                        return true;
                    }
                }
                if (j > 0)
                {
                    if (CheckMatching(i, j, _mainField[i, j - 1] as SelectableItem, i, j - 1))
                    {
                        return true;
                    }
                }

                // Special pairs are tried after the line checks, so a plain match is hinted in
                // preference at the same cell.
                if (CheckSuperLong(i, j, i, j + 1))
                {
                    return true;
                }
                if (CheckSuperLong(i, j, i + 1, j))
                {
                    return true;
                }
                if (CheckSuperLong(i, j, i, j - 1))
                {
                    return true;
                }
                if (CheckSuperLong(i, j, i - 1, j))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Detects a special swap: a SuperLong fish next to any movable fish, or a long or cross fish
    /// next to another long or cross fish. On success the pair becomes the hint and true is
    /// returned; an off-board neighbour returns false.
    /// </summary>
    public bool CheckSuperLong(int i, int j, int sI, int sJ)
    {
        List<BaseItem> items = new List<BaseItem>();
        if (sI >= 0 && sJ >= 0 && sI < Constants.TILES_HORIZONTAL && sJ < Constants.TILES_VERTICAL)
        {
            if (_mainField[i, j] != null)
            {
                if (_mainField[i, j] is Fish)
                {
                    Fish f1 = _mainField[i, j] as Fish;
                    switch (f1.GetSuperType())
                    {
                        // A SuperLong fish matches with any movable fish of any colour.
                        case FigureType.SuperLong:
                            if ((CheckCanMove(sI, sJ) && (IsFish(_mainField[sI, sJ].Type)) && (CheckCanMove(i, j))))
                            {
                                items.Add(f1);
                                items.Add(_mainField[sI, sJ]);
                                hintController.SetNewHintingItems(items);
                                return true;
                            }
                            break;
                        // Long and cross fish only pair with a fish that is itself long or cross.
                        case FigureType.LongHorizontal:
                        case FigureType.LongVertical:
                        case FigureType.Cross:
                            if ((CheckCanMove(sI, sJ) && CheckCanMove(i, j)) && ((_mainField[sI, sJ] is Fish)))
                            {
                                Fish f2 = _mainField[sI, sJ] as Fish;
                                if (f2.GetSuperType() == FigureType.Cross || f2.GetSuperType() == FigureType.LongVertical || f2.GetSuperType() == FigureType.LongHorizontal)
                                {
                                    items.Add(f1);
                                    items.Add(f2);
                                    hintController.SetNewHintingItems(items);
                                    return true;
                                }
                            }
                            break;
                    }
                }
            }
        }

        return false;
    }
    #region Common
    /// <summary>
    /// Tests whether moving item into (i, j) would complete a line of three. With vertical false it
    /// scans the column through (i, j); with true it scans the row. Both cells must be movable, and
    /// a hit stores the pair as the hint.
    /// </summary>
    private bool CheckMatching(int i, int j, SelectableItem item, int sI, int sJ, bool vertical = false)
    {
        List<BaseItem> items = new List<BaseItem>();
        BaseItem _item = _mainField[i, j];

        // A blocked cell on either side of the move rules it out before any scanning.
        if (!CheckCanMove(i, j))
            return false;

        if (!CheckCanMove(sI, sJ))
            return false;

        if (item == null || _item == null)
            return false;

        List<SelectableItem> sameTypes = new List<SelectableItem>();

        // Offsets -2, -1, 1, 2 run in order, and the count resets on any mismatch. Only the pairs
        // (-2,-1), (-1,1) and (1,2) can reach two, covering both ends and the middle of a line.
        if (!vertical)
        {
            for (int m = -2; m <= 2; m++)
            {
                if (m == 0) continue;

                // An empty on-board cell breaks the run.
                if (j + m >= 0 && j + m < Constants.TILES_VERTICAL && _mainField[i, j + m] == null)
                {
                    sameTypes = new List<SelectableItem>();
                }
                else
                {
                    // Off-board offsets neither add nor reset. For example, at j = 0 only offsets
                    // 1 and 2 are seen.
                    if (j + m >= 0 && j + m < Constants.TILES_VERTICAL)
                    {
                        if (!IsFish(_mainField[i, j + m].Type))
                        {
                            sameTypes = new List<SelectableItem>();
                            continue;
                        }
                        else
                        {
                            if (_mainField[i, j + m].Type == item.Type && _mainField[i, j + m] != item && CheckCanMakeCombo(i, j + m))
                            {
                                sameTypes.Add(_mainField[i, j + m] as SelectableItem);
                            }
                            else
                            {
                                sameTypes = new List<SelectableItem>();
                            }
                        }
                    }

                    // Stops as soon as two matches are found, so a later mismatch cannot reset
                    // them.
                    if (sameTypes.Count == 2)
                    {
                        break;
                    }
                }
            }
        }
        else
        {
            for (int m = -2; m <= 2; m++)
            {
                if (m == 0) continue;

                if (i + m >= 0 && i + m < Constants.TILES_HORIZONTAL && _mainField[i + m, j] == null)
                {
                    sameTypes = new List<SelectableItem>();
                }
                else
                {
                    if (i + m >= 0 && i + m < Constants.TILES_HORIZONTAL)
                    {
                        if (!IsFish(_mainField[i + m, j].Type))
                        {
                            sameTypes = new List<SelectableItem>();
                            continue;
                        }
                        else
                        {
                            if (_mainField[i + m, j].Type == item.Type && _mainField[i + m, j] != item && CheckCanMakeCombo(i + m, j))
                            {
                                sameTypes.Add(_mainField[i + m, j] as SelectableItem);
                            }
                            else
                            {
                                sameTypes = new List<SelectableItem>();
                            }
                        }
                    }

                    if (sameTypes.Count == 2)
                    {
                        break;
                    }
                }
            }
        }

        // The hint holds the moving item and the item at (i, j), the two cells the player would
        // swap.
        if (sameTypes.Count == 2)
        {
            items.Add(item);
            if (_mainField[i, j] is SelectableItem)
            {
                items.Add(_mainField[i, j] as SelectableItem);
            }
            hintController.SetNewHintingItems(items);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Decides whether the item at a cell may move. Empty cells count as movable; fish are held by
    /// aquarium, conch, oil, eel or seaweed; turtles use their CanMove flag; lifebuoys are held
    /// only by a conch.
    /// </summary>
    private bool CheckCanMove(int i, int j)
    {
        if (_mainField[i, j] == null)
        {
            return true;
        }
        if (_mainField[i, j] is Fish)
        {
            Fish fish = _mainField[i, j] as Fish;
            return !(fish.IsInAquarium() || fish.IsInConch() || fish.IsInOil() || fish.IsOnEel() || fish.IsOnSeaweed());
        }
        // Turtle and Lifebuoy are checked before the general MovingItem case, so their own rules
        // apply first.
        if (_mainField[i, j] is Turtle)
        {
            return (_mainField[i, j] as Turtle).CanMove;
        }
        if (_mainField[i, j] is Lifebuoy)
        {
            return !(_mainField[i, j] as Lifebuoy).IsInConch();
        }
        // Any other moving item can always move.
        if (_mainField[i, j] is MovingItem)
        {
            return true;
        }
        // Everything else, such as fixed obstacles, stays in place.
        return false;
    }

    /// <summary>
    /// Only fish outside conch and oil can join a line. Fish held by an eel, seaweed or aquarium
    /// still match even though they cannot be swapped.
    /// </summary>
    private bool CheckCanMakeCombo(int i, int j)
    {
        if (_mainField[i, j] != null)
        {
            if ((IsFish(_mainField[i, j].Type)) && (_mainField[i, j] is Fish))
            {
                Fish fish = _mainField[i, j] as Fish;
                return !(fish.IsInConch() || fish.IsInOil());
            }
        }

        return false;
    }
    #endregion
    #endregion

    #region Hint
    /// <summary>
    /// Stops any running jump and disarms the timer, so the hint stays off until StartHint is
    /// called.
    /// </summary>
    private void StopHint()
    {
        hintController.StopJumpAnimation();
        _isHintStarted = false;
        _isHintShowed = false;
    }

    /// <summary>
    /// Re-arms the hint to show HINT_TIME seconds from now.
    /// </summary>
    private void StartHint()
    {
        _isHintStarted = true;
        _hintTimer = 0;
        _isHintShowed = false;
    }
    #endregion






    /// <summary>
    /// Each turtle not yet updated this turn swaps places with the first pressable item below it,
    /// and the pressed items are destroyed. After the slowest tween, turtles with nothing but holes
    /// or empty cells below are removed, the board drops, and new turtles spawn.
    /// </summary>
    private IEnumerator TurtleLogic()
    {

        float maxDuration = 0;
        List<BaseItem> items = new List<BaseItem>();
        // Rows run from the bottom up, so lower turtles move before higher ones in the same
        // column.
        for (int j = 7; j >= 0; --j)
        {
            for (int i = 0; i < Constants.TILES_HORIZONTAL; ++i)
            {
                if (_mainField[i, j] != null)
                {
                    if (_mainField[i, j] is Turtle)
                    {
                        Turtle turtle = _mainField[i, j] as Turtle;
                        if (turtle.WasUpdate == false)
                        {
                            // Non-pressable items between the turtle and its target are passed
                            // over. For example, a turtle at row 2 with coral at row 3 and a fish
                            // at row 4 swaps with the fish.
                            for (int m = j; m < Constants.TILES_VERTICAL; m++)
                            {
                                if (j == m) continue;
                                if (_mainField[i, m] != null && Turtle.CanPress(_mainField[i, m]))
                                {
                                    BaseItem target = _mainField[i, m];

                                    ItemCoords turtleCoords = turtle.Coords;
                                    ItemCoords targetCoords = _mainField[i, m].Coords;

                                    // The grid cells and Coords are swapped together, keeping them
                                    // in agreement before the tween starts.
                                    _mainField[i, j] = target;
                                    _mainField[i, m] = turtle;

                                    turtle.Coords = targetCoords;
                                    target.Coords = turtleCoords;

                                    // Distance is capped at 5, so duration runs from 0.2 seconds
                                    // for one row to 0.4 seconds for five or more.
                                    int dif = Mathf.Min(m - j, 5);

                                    float duration = 0.15f + 0.05f * dif;

                                    if (duration > maxDuration)
                                    {
                                        maxDuration = duration;
                                    }
                                    turtle.transform.DOMove(target.transform.position, duration).SetEase(Ease.Linear);
                                    items.Add(target);
                                    ParticlesController.EmitBubbles(turtle.Coords);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        // Pressed items are destroyed with no callback; progress is driven by the wait below.
        _tilesDestroyer.PureDestroyItems(items, null);

        // Waiting for the longest tween lets every turtle arrive before the bottom check reads
        // positions.
        yield return new WaitForSeconds(maxDuration);

        List<BaseItem> turtles = new List<BaseItem>();

        for (int j = 7; j >= 0; --j)
        {
            for (int i = 0; i < Constants.TILES_HORIZONTAL; ++i)
            {
                if (_mainField[i, j] != null)
                {
                    if (_mainField[i, j] is Turtle)
                    {
                        Turtle turtle = _mainField[i, j] as Turtle;

                        // Only turtles with nothing but holes or empty cells below them leave the
                        // board.
                        if (IsOnBottom(turtle.Coords.I, turtle.Coords.J))
                        {
                            turtle.IsGetTask = false;
                            turtle.FastDestroy = true;
                            turtles.Add(turtle);
                            ParticlesController.EmitBubbles(turtle.Coords);
                        }
                    }
                }
            }
        }

        // Destroying the finished turtles starts a drop whose callback spawns new turtles, which
        // then resumes the cascade through FillFreeTilesWithTurtles.
        _tilesDestroyer.PureDestroyItems(turtles, () =>
        {
            MoveButtom(GenerateNewTurtles);
        });

        // WaitField then holds this coroutine until moves and destroy animations have stopped.
        yield return StartCoroutine(WaitField(0.1f));
    }

    /// <summary>
    /// Lists columns that may receive a turtle, shuffles them, and destroys the top item of one
    /// column per remaining quota slot. Every cell left empty is then filled with a turtle.
    /// </summary>
    private void GenerateNewTurtles()
    {
        List<int> freeCols = new List<int>();
        for (int i = 0; i < Constants.TILES_HORIZONTAL; ++i)
        {
            if (CanSpawnTurtleAtCol(i))
            {
                freeCols.Add(i);
            }
        }
        // Each pass is a Fisher-Yates shuffle, swapping index i with a random index from i up to
        // the end; three passes are run.
        for (int idx = 0; idx < 3; idx++)
        {
            for (int i = 0; i < freeCols.Count; ++i)
            {
                int tmp = freeCols[i];
                int rand = UnityEngine.Random.Range(i, freeCols.Count);
                freeCols[i] = freeCols[rand];
                freeCols[rand] = tmp;
            }
        }

        List<BaseItem> generates = new List<BaseItem>();
        // Columns whose top search finds no item use no quota.
        for (int i = 0; i < freeCols.Count; ++i)
        {
            if (_turtlesToGenerateCount > 0)
            {
                BaseItem top = GetTopItemInCol(freeCols[i]);
                if (top != null)
                {
                    generates.Add(top);
                    _turtlesToGenerateCount--;
                }
            }
        }
        // FillFreeTilesWithTurtles runs once the destroy finishes, so the freed cells are empty
        // when it scans.
        _tilesDestroyer.PureDestroyItems(generates, FillFreeTilesWithTurtles, true);
    }

    /// <summary>
    /// Fills every empty cell with a new turtle, positioned above the board the same way MoveButtom
    /// does, then resumes the cascade through OnItemsGenerated.
    /// </summary>
    private void FillFreeTilesWithTurtles()
    {
        _itemsMoveController.Prepare();
        int[] newTilesCount = new int[Constants.TILES_HORIZONTAL];
        bool[,] generateIndex = new bool[Constants.TILES_VERTICAL, Constants.TILES_HORIZONTAL];
        for (int i = 0; i < Constants.TILES_HORIZONTAL; ++i)
        {
            for (int j = 0; j < Constants.TILES_VERTICAL; ++j)
            {
                if (_mainField[i, j] == null)
                {
                    newTilesCount[i] = j;
                    generateIndex[i, j] = true;
                }
            }
        }
        for (int i = 0; i < Constants.TILES_HORIZONTAL; ++i)
        {
            for (int j = 0; j < Constants.TILES_VERTICAL; ++j)
            {
                if (generateIndex[i, j])
                {
                    Turtle item = FieldGenerator.GenerateTurtle();
                    // Marked as updated so a newly spawned turtle does not press an item on the
                    // turn it arrives.
                    item.WasUpdate = true;
                    item.InitAtPosition(new ItemCoords(i, j), new Vector3(item.GetLocalPosition(new ItemCoords(i, j)).x, (newTilesCount[i] + 1 - j) * BaseItem.ITEM_STEP, 0), FieldParent, ItemType.Turtle, this);
                    _mainField[i, j] = item;
                    _itemsMoveController.AddItemToMove(new MoveInfo(item, new ItemCoords(i, j)));
                }
            }
        }
        StopHint();
        // Finishing in OnItemsGenerated lets the new turtles take part in the usual combo rescan.
        _itemsMoveController.StartMove(
            OnItemsGenerated
            );
    }

    /// <summary>
    /// Counts cells holding the given type.
    /// </summary>
    private int GetTileCount(ItemType type)
    {
        int result = 0;
        for (int j = 0; j < Constants.TILES_VERTICAL; j++)
        {
            for (int i = 0; i < Constants.TILES_HORIZONTAL; i++)
            {
                if (_mainField[i, j] != null)
                {
                    if (_mainField[i, j].Type == type)
                    {
                        result++;
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// True when every cell below (I, J) is empty or a Hole; a cell in the bottom row is always on
    /// the bottom.
    /// </summary>
    public bool IsOnBottom(int I, int J)
    {
        bool value = true;
        for (int j = J + 1; j < Constants.TILES_VERTICAL; ++j)
        {
            if (_mainField[I, j] != null)
            {
                if (_mainField[I, j].Type != ItemType.Hole)
                    value = false;
            }
        }
        return value;
    }

    /// <summary>
    /// A column qualifies when it holds no turtle and its topmost non-hole item can be pressed. A
    /// column of only holes and empty cells also qualifies, but GetTopItemInCol then finds nothing
    /// to replace.
    /// </summary>
    private bool CanSpawnTurtleAtCol(int col)
    {
        bool value = true;

        //Check for no turtles on the one col!
        for (int i = 0; i < Constants.TILES_VERTICAL; ++i)
        {
            if (_mainField[col, i] != null)
            {
                if (_mainField[col, i].Type == ItemType.Turtle)
                    value = false;
            }
        }

        // Only the first non-hole item from the top is checked; the loop ends there.
        for (int i = 0; i < Constants.TILES_VERTICAL; ++i)
        {
            if (_mainField[col, i] != null)
            {
                if (_mainField[col, i].Type != ItemType.Hole)
                {
                    if (!Turtle.CanPress(_mainField[col, i]))
                        value = false;
                    break;
                }
            }
        }
        return value;
    }

    /// <summary>
    /// Scans from row 0, the top, and returns the first item that is not a Hole, or null.
    /// </summary>
    private BaseItem GetTopItemInCol(int col)
    {
        for (int i = 0; i < Constants.TILES_VERTICAL; ++i)
        {
            if (_mainField[col, i] != null)
            {
                if (_mainField[col, i].Type != ItemType.Hole)
                {
                    return _mainField[col, i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Gathers clean Simple fish orthogonally next to any oiled fish and oils one at random, unless
    /// oil was damaged this turn. A fish next to two oiled cells is listed twice, which doubles its
    /// chance.
    /// </summary>
    private void CreateOil()
    {
        List<Fish> candidates = new List<Fish>();
        for (int i = 0; i < Constants.TILES_HORIZONTAL; i++)
        {
            for (int j = 0; j < Constants.TILES_VERTICAL; j++)
            {
                if (_mainField != null && _mainField[i, j] is Fish)
                {
                    Fish fish = _mainField[i, j] as Fish;
                    if (fish.IsInOil())
                    {
                        GetNearFishClear(fish.Coords, candidates, false);
                    }
                }
            }
        }
        // With no candidates nothing spreads, whatever the damage flag says.
        if (candidates.Count > 0)
        {
            int selected = UnityEngine.Random.Range(0, candidates.Count);
            if (!_isOilDamagedInThisTurn)
            {
                SoundManager.PlaySound(SoundType.Sand);
                candidates[selected].SetOilState(true);
            }
        }
    }

    /// <summary>
    /// Spreads seaweed to one random clean fish next to an existing seaweed fish that is not in an
    /// aquarium. Only when there are none does it grow from a sheaf instead. Nothing spreads if
    /// seaweed was damaged this turn.
    /// </summary>
    private void CreateSeaweed()
    {
        List<Fish> candidates = new List<Fish>();
        List<BaseItem> sheafs = new List<BaseItem>();
        List<Fish> candidatesToSpawnFromSheaf = new List<Fish>();
        for (int i = 0; i < Constants.TILES_HORIZONTAL; i++)
        {
            for (int j = 0; j < Constants.TILES_VERTICAL; j++)
            {
                if (_mainField != null)
                {
                    if (_mainField[i, j] is Fish)
                    {
                        Fish fish = _mainField[i, j] as Fish;
                        if (fish.IsOnSeaweed() && !fish.IsInAquarium())
                        {
                            GetNearFishClear(fish.Coords, candidates, true);
                        }
                    }
                    else if (_mainField[i, j] as Sheaf)
                    {
                        // Sheaf neighbours are gathered every scan but used only when no seaweed
                        // fish has a free neighbour.
                        sheafs.Add(_mainField[i, j]);
                        GetNearFishClear(_mainField[i, j].Coords, candidatesToSpawnFromSheaf, true);
                    }
                }
            }
        }
        // At most one fish gains seaweed per turn.
        if (!_isSeaweedDamagedInThisTurn)
        {
            if (candidates.Count > 0)
            {
                SelectAndGenerateSeaweed(candidates);
            }
            else if (sheafs.Count > 0 && candidatesToSpawnFromSheaf.Count > 0)
            {
                SelectAndGenerateSeaweed(candidatesToSpawnFromSheaf);
            }
        }
    }

    /// <summary>
    /// Callers only pass a non-empty list. The chosen fish gains seaweed and the task controller is
    /// told.
    /// </summary>
    private void SelectAndGenerateSeaweed(List<Fish> candidates)
    {
        int selected = UnityEngine.Random.Range(0, candidates.Count);
        SoundManager.PlaySound(SoundType.Sand);
        candidates[selected].SetSeaweedState(true);
        TaskController.ReportSeaweedGenerated();
    }

    #region Echinus Logic

    /// <summary>
    /// Counts down every echinus. If any reaches its end, the player is offered a purchase: success
    /// adds 5 steps to every echinus, anything else explodes the echinus found last in the scan and
    /// locks input until the effect ends.
    /// </summary>
    private IEnumerator EchinusLogic()
    {
        bool isEchinusExplodes = false;

        List<Fish> echinuses = new List<Fish>();
        Fish echinusToExplode = null;
        ItemCoords explodeCoords = new ItemCoords(3, 3);

        for (int i = 0; i < Constants.TILES_HORIZONTAL; i++)
        {
            for (int j = 0; j < Constants.TILES_VERTICAL; j++)
            {
                if (_mainField != null && _mainField[i, j] is Fish)
                {
                    Fish fish = _mainField[i, j] as Fish;
                    if (fish.IsEchinus())
                    {
                        // When several echinuses reach zero in one turn, later cells in the scan
                        // overwrite the earlier ones, so only one of them explodes.
                        if (fish.DecreaseEchinus())
                        {
                            isEchinusExplodes = true;
                            explodeCoords = fish.Coords;
                            echinusToExplode = fish;
                        }
                        echinuses.Add(fish);
                    }
                }
            }
        }

        // Nothing waits or explodes when no counter reached its end.
        if (isEchinusExplodes)
        {
            _echinusStatus = EchinusLogicStatus.WaitPurhcase;
            WindowsHelper.ShowEchinus(OnEchinusWindowClosed);
            // Polls each frame; the coroutine and the turn continue only after
            // OnEchinusWindowClosed sets a status other than WaitPurhcase.
            while (_echinusStatus == EchinusLogicStatus.WaitPurhcase)
            {
                yield return null;
            }

            // A successful purchase adds 5 steps to every echinus collected this turn, not just
            // the one that ran out.
            if (_echinusStatus == EchinusLogicStatus.PurchaseSuccess)
            {
                foreach (var item in echinuses)
                {
                    item.AddEchinusSteps(5);
                }
            }
            else
            {
                // _echinusEffect is set before the effect starts, so input stays locked until the
                // effect's callback clears it.
                echinusToExplode.PrepareEchinusExplode();
                _echinusEffect = true;
                SoundManager.PlaySound(SoundType.ExplosionBomb);
                ParticlesController.ShowEchinusEffect(explodeCoords, OnEhinusEffectFinihes);
            }
        }
    }

    /// <summary>
    /// Window callback; setting the status releases the wait loop in EchinusLogic.
    /// </summary>
    private void OnEchinusWindowClosed(EchinusLogicStatus status)
    {
        _echinusStatus = status;
    }

    /// <summary>
    /// Unlocks input and reports the explosion once the effect finishes.
    /// </summary>
    private void OnEhinusEffectFinihes()
    {
        _echinusEffect = false;
        TaskController.ReportEchinusExplode();
    }
    #endregion

    /// <summary>
    /// True only for a non-empty cell holding a Simple fish.
    /// </summary>
    public bool IsClearFish(ItemCoords c)
    {
        if (_mainField[c.I, c.J] != null && _mainField[c.I, c.J] is Fish && (_mainField[c.I, c.J] as Fish).IsSimple())
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Adds orthogonal neighbour fish that can spread a hazard: they must be able to join a line,
    /// be outside any aquarium and free of sand. Seaweed accepts any fish that is not SuperLong and
    /// not already on seaweed, while oil accepts only Simple fish.
    /// </summary>
    private void GetNearFishClear(ItemCoords center, List<Fish> listToAdd, bool fromSeaweed)
    {
        List<Fish> nearFish = new List<Fish>();
        _tilesDestroyer.GetLittleCrossFish(center, nearFish);
        foreach (Fish fish in nearFish)
        {
            bool correctType = false;
            bool isInAquarium = false;
            if (fish != null)
            {
                // Seaweed can cover long and cross fish, while oil is limited to Simple fish.
                correctType = fromSeaweed ? fish.GetSuperType() != FigureType.SuperLong : fish.GetSuperType() == FigureType.Simple;

                if (fish.IsInAquarium())
                {
                    isInAquarium = true;
                }
            }
            bool isOnSeaweed = false;
            if (fromSeaweed)
            {
                isOnSeaweed = fish.IsOnSeaweed();
            }
            // CheckCanMakeCombo also drops fish in conch or already in oil.
            if (CheckCanMakeCombo(fish.Coords.I, fish.Coords.J) && correctType && !isInAquarium && !fish.IsOnSand() && !isOnSeaweed)
            {
                listToAdd.Add(fish);
            }
        }
    }

    /// <summary>
    /// Set when oil takes damage during the move; CreateOil then skips spreading this turn.
    /// </summary>
    public void OnOilDamaged()
    {
        _isOilDamagedInThisTurn = true;
    }

    public void OnSeaweedDamaged()
    {
        _isSeaweedDamagedInThisTurn = true;
    }

    /// <summary>
    /// Highlights the given cells and starts the jump at once, without waiting for the idle timer.
    /// Empty and non-selectable cells are left out.
    /// </summary>
    public void ForceHintItems(List<ItemCoords> coordList)
    {
        hintController.StopJumpAnimation();
        List<BaseItem> listToHint = new List<BaseItem>();
        foreach (var item in coordList)
        {
            // Coordinates are used as array indices directly, so each one must lie on the board.
            if (_mainField[item.I, item.J] != null)
            {
                SelectableItem it = _mainField[item.I, item.J] as SelectableItem;
                if (it != null)
                {
                    listToHint.Add(it);
                }
            }
        }
        // The hint flags are left as they are, so the next StopHint still ends this jump.
        hintController.SetNewHintingItems(listToHint);
        hintController.StartJumpAnimation();
    }

    /// <summary>
    /// For each of eight directions, counts the cells from c, not counting c itself, up to the
    /// board edge or the first coral: 0 up (decreasing J), 1 right, 2 down, 3 left, 4 up-right, 5
    /// down-right, 6 down-left, 7 up-left. For example, from (2,3) with no coral above, rows 3 to 0
    /// are walked, giving 3.
    /// </summary>
    public void GetTilesToSidesWithCoral(ItemCoords c, out int[] clamp, out int[] maxSize)
    {
        // clamp is filled with the board sizes, alternating vertical and horizontal; nothing below
        // changes it.
        clamp = new int[8] { Constants.TILES_VERTICAL, Constants.TILES_HORIZONTAL,
                            Constants.TILES_VERTICAL, Constants.TILES_HORIZONTAL,
                            Constants.TILES_VERTICAL, Constants.TILES_HORIZONTAL,
                            Constants.TILES_VERTICAL, Constants.TILES_HORIZONTAL };
        // Starting at -1 cancels the count for c itself. If c is coral, the loop breaks at once
        // and the result stays -1.
        maxSize = new int[8] { -1, -1, -1, -1, -1, -1, -1, -1 };

        //U - 0
        for (int j = c.J; j >= 0; --j)
        {
            if (_mainField[c.I, j] != null)
            {
                if (_mainField[c.I, j].Type == ItemType.Coral)
                    break;
            }
            // The count stops before the coral cell. With coral at (2,1) and c at (2,3), rows 3
            // and 2 are counted, giving 1.
            maxSize[0]++;
        }

        //R - 1
        for (int i = c.I; i < Constants.TILES_HORIZONTAL; ++i)
        {
            if (_mainField[i, c.J] != null)
            {
                if (_mainField[i, c.J].Type == ItemType.Coral)
                    break;
            }
            maxSize[1]++;
        }

        //D - 2
        for (int j = c.J; j < Constants.TILES_VERTICAL; ++j)
        {
            if (_mainField[c.I, j] != null)
            {
                if (_mainField[c.I, j].Type == ItemType.Coral)
                    break;
            }
            maxSize[2]++;
        }

        //L - 3
        for (int i = c.I; i >= 0; --i)
        {
            if (_mainField[i, c.J] != null)
            {
                if (_mainField[i, c.J].Type == ItemType.Coral)
                    break;
            }
            maxSize[3]++;
        }

        //RU - 4
        int locatedI = c.I;
        // Each diagonal loop assigns both indices inside its condition and ends as soon as either
        // leaves the board.
        int locatedJ = c.J;
        int iter = 0;
        while ((locatedI = c.I + iter) < Constants.TILES_HORIZONTAL && (locatedJ = c.J - iter) >= 0)
        {
            if (_mainField[locatedI, locatedJ] != null)
            {
                if (_mainField[locatedI, locatedJ].Type == ItemType.Coral) break;
            }
            maxSize[4]++;
            iter++;
        }

        //RD - 5
        locatedI = c.I;
        locatedJ = c.J;
        iter = 0;
        while ((locatedI = c.I + iter) < Constants.TILES_HORIZONTAL && (locatedJ = c.J + iter) < Constants.TILES_VERTICAL)
        {
            if (_mainField[locatedI, locatedJ] != null)
            {
                if (_mainField[locatedI, locatedJ].Type == ItemType.Coral) break;
            }
            maxSize[5]++;
            iter++;
        }

        //LD - 6
        locatedI = c.I;
        locatedJ = c.J;
        iter = 0;
        while ((locatedI = c.I - iter) >= 0 && (locatedJ = c.J + iter) < Constants.TILES_VERTICAL)
        {
            if (_mainField[locatedI, locatedJ] != null)
            {
                if (_mainField[locatedI, locatedJ].Type == ItemType.Coral) break;
            }
            maxSize[6]++;
            iter++;
        }

        //LU - 7
        locatedI = c.I;
        locatedJ = c.J;
        iter = 0;
        while ((locatedI = c.I - iter) >= 0 && (locatedJ = c.J - iter) >= 0)
        {
            if (_mainField[locatedI, locatedJ] != null)
            {
                if (_mainField[locatedI, locatedJ].Type == ItemType.Coral) break;
            }
            maxSize[7]++;
            iter++;
        }
    }
}
