/*
 * Idle state of the scratch window between rounds. Init turns manual scrolling back on and shows
 * the start button with its current ticket or price text. It also shows the close button and locks
 * every tile. Pressing start uses a free ticket if there is one; otherwise it buys a round for
 * coins, and if coins are short it opens the bank window instead of starting.
 */
using UnityEngine;

public class ScratchStartState : BaseScratchWindowState {

    public ScratchStartState(ScratchWindow scratchWindow) : base(scratchWindow) {

    }

    public override void Init() {
        _scratchWindow.rewardView.SetCustomScrollActive(true);
        _scratchWindow.UpdateStartButtonText();
        _scratchWindow.startGameButton.gameObject.SetActive(true);

        _scratchWindow.ChangeHintText(LangManager.GetText(LangElement.ScratchClickPlayButtonHint));

        _scratchWindow.ShowCloseButton();

        // Tiles stay locked until the game state's Init resets them, so none can be scratched
        // before a round is paid for.
        foreach (var tile in _scratchWindow.scratchTiles) {
            tile.SwitchCollider(false);
        }
    }

    public override void StartButtonClicked() {
        this.TryStartGame();
    }

    private void TryStartGame() {
        if (UserDataHolder.GetScratchTickets() > 0) {
            UserDataHolder.UseScratchTicket();
            _scratchWindow.soundManager.PlayBuyTicketSound();
            _scratchWindow.SetGameState();
        }
        else {
            // This price must match the one shown by ScratchWindow.UpdateStartButtonText.
            var coinsCost = 500;
            if (UserDataHolder.CheckCoins(coinsCost)) {
                UserDataHolder.UseScratchTicketWithCoins();
                _scratchWindow.soundManager.PlayBuyTicketSound();
                _scratchWindow.SetGameState();

                // Only the coin purchase is reported here; a start with a free ticket sends no buy
                // event.
                ScratchAnalytics.SendBuyTicketEvent(1);
            }
            else {
                // The reason is set before the bank window opens.
                AnalyticsSender.Reason = TransactionReason.ScratchTicket;
                var windowController = AppController.GetInstance().WindowsController;
                var bankWindow = windowController.ShowWindow(WindowType.Bank) as BankWindow;
                bankWindow.SetReason(BankWindowReason.Items);
            }
        }
    }
}
