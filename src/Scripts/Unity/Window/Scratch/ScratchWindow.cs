/*
 * Scratch lottery window that hands its events to one of three states: start, game and reward.
 * Start builds the reward table and the three states, wires tile and button events to the current
 * state, then enters the start state. Each SetXState call swaps the state and runs its Init. The
 * window also keeps the reward index that the game state stores on the third pick and the reward
 * state reads back, and it raises OnGameStarted once a round begins.
 */
using UnityEngine;
using System;

public class ScratchWindow : WindowWithClose {

    public ScratchSoundManager soundManager;
    public ScratchTile[] scratchTiles;
    public ScratchRewardView rewardView;
    public tk2dUIItem startGameButton;
    public TextMeshController startButtonText;
	public TextMeshController hint;

    private BaseScratchWindowState currentState;
    private ScratchStartState scratchStartState;
    private ScratchGameState scratchGameState;
    private ScratchRewardState scratchRewardState;

    private int currentRewardIndex;

    void StartButtonClicked() {
        currentState.StartButtonClicked();
    }

    /// <summary>
    /// With 2 free tickets the text is the localized ScratchFreeTickets format filled with 2. With
    /// none it reads "-500 " followed by the localized coins word, matching the price charged in
    /// ScratchStartState.
    /// </summary>
    public void UpdateStartButtonText() {
        var ticketsCount = UserDataHolder.GetScratchTickets();

        // free tickets
        if (ticketsCount > 0) {
            startButtonText.Text = string.Format(LangManager.GetText(LangElement.ScratchFreeTickets), ticketsCount);
        }
        else { // coins tickets
            var coinsCost = 500;
            startButtonText.Text = string.Format("-{0} {1}", coinsCost, LangManager.GetText(LangElement.Coins));
        }

        startButtonText.Commit();
    }

    void Start() {
        // Init must run before StartAutoScroll because it builds the row positions, and row 6
        // needs at least seven combinations. This opening scroll is slow and does not raise
        // OnScrollCompleted.
        rewardView.Init();
        rewardView.OnScrollCompleted += RewardAutoScrollCompleted;
        rewardView.StartAutoScroll(6, false, false);
        this.startGameButton.OnClick += StartButtonClicked;
        this.UpdateStartButtonText();

        scratchStartState = new ScratchStartState(this);
        scratchGameState = new ScratchGameState(this);
        scratchRewardState = new ScratchRewardState(this);

        foreach (var tile in scratchTiles) {
            tile.OnTileScratched += OnScratchTilePressed;
            tile.OnAnimationCompleted += OnScratchAnimationCompleted;
        }

        // The states must exist before the first SetStartState.
        this.SetStartState();
        rewardView.TurnOffRewardFrame();
    }

    public void SetStartState() {
        currentState = scratchStartState;
        currentState.Init();
    }

    public void SetGameState() {
        currentState = scratchGameState;
        currentState.Init();

        // Raised after the game state's Init. The ticket or coins were already spent, so listeners
        // see the updated count.
        if (OnGameStarted != null) {
            OnGameStarted();
        }
    }

    public void SetRewardState() {
        currentState = scratchRewardState;
        currentState.Init();
    }

    private void OnScratchTilePressed(ScratchTileType scratchType) {
        currentState.TileScratched(scratchType);
    }

    private void OnScratchAnimationCompleted(ScratchTile tile) {
        currentState.ScratchAnimationCompleted(tile);
    }

    #region respond to reward view methods

    void RewardAutoScrollCompleted() {
        currentState.RewardAnimationCompleted();
    }

    #endregion

    public void setCurrentRewardIndex(int rewardIndex) {
        currentRewardIndex = rewardIndex;
    }

    public int GetCurrentRewardIndex() {
        return currentRewardIndex;
    }

    public void ChangeHintText(string text) {
        hint.Text = text;
        hint.Commit();
    }

    public void HideCloseButton() {
        _closeButton.gameObject.SetActive(false);
    }

    public void ShowCloseButton() {
        _closeButton.gameObject.SetActive(true);
    }

    public event Action OnGameStarted;
}
