/*
 * Gives a player who has run out of moves or time three choices: buy MOVES_QUANTITY moves for
 * MOVES_PRICE coins, get them free through the friend window when free moves are available, or
 * give up. Each choice closes the window and passes an EndMovesWindowResut to the Init callback.
 * Without enough coins, the bank window opens and this window stays open. Friend window results
 * arrive through the social worker's FriendWindowFinished event, which is subscribed only while
 * the window is enabled.
 */
using System;
using SelectFriend;
using UnityEngine;

public class EndMovesWindow : WindowWithClose
{
    private const int MOVES_PRICE = 300;
    private const int MOVES_QUANTITY = 5;

    [SerializeField]
    private tk2dUIItem _buyButton;

    [SerializeField]
    private tk2dUIItem _freeButton;

    private LooseReason _reason;
    private Action<EndMovesWindowResut> _callback;
    private SocialWorker _socialWorker;
    private FriendWindowData _friendWindowData;

    public void Init(LooseReason reason, Action<EndMovesWindowResut> callback)
    {
        _reason = reason;
        _callback = callback;
        _freeButton.gameObject.SetActive(FreeMovesController.Instance.IsFreeMovesAvailable);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // The social worker is fetched once and kept, so OnDisable unsubscribes from the same
        // object it subscribed to.
        if (_socialWorker == null)
        {
            _socialWorker = AppController.GetInstance().SocialWorker;
        }
        _buyButton.OnClickUIItem += OnBuyButtonPressed;
        _freeButton.OnClickUIItem += OnFreeButtonPressed;
        _socialWorker.FriendWindowFinished += OnFriendWindowFinished;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        _buyButton.OnClickUIItem -= OnBuyButtonPressed;
        _freeButton.OnClickUIItem -= OnFreeButtonPressed;
        _socialWorker.FriendWindowFinished -= OnFriendWindowFinished;
    }

    private void OnBuyButtonPressed(tk2dUIItem obj)
    {
        if (UserDataHolder.CheckCoins(MOVES_PRICE))
        {
            UserDataHolder.BuyMoves();
            Close(new EndMovesWindowResut(EndMovesWindowResutType.Purchase, MOVES_QUANTITY));
        }
        else
        {
            AnalyticsSender.Reason = TransactionReason.Moves;
            BankWindow bankWindow = _windowsController.ShowWindow(WindowType.Bank) as BankWindow;
            bankWindow.SetReason(BankWindowReason.Moves);
        }
    }

    private void OnFreeButtonPressed(tk2dUIItem obj)
    {
        WindowMode mode = _reason == LooseReason.Time ? WindowMode.Time : WindowMode.Moves;
        _friendWindowData = FriendWindowData.GetDummy(new SelectFriendData(mode, SelectFriendSource.Unknown));
        _socialWorker.ShowFriendWindow(_friendWindowData);
    }

    private void OnFriendWindowFinished(FriendWindowData data, bool success)
    {
        // Only the request started by this window counts, since the event can report other friend
        // windows; a failed request leaves the window open.
        if (_friendWindowData != null && data == _friendWindowData && success)
        {
            FreeMovesController.Instance.IsFreeMovesUsedInThisGame = true;
            Close(new EndMovesWindowResut(EndMovesWindowResutType.Free));
        }
    }

    protected override void tk2dOnCloseButtonPressed(tk2dUIItem item)
    {
        // Giving up records why the field will be replayed: TimeEnd when the loss was by time,
        // otherwise MovesEnd.
        AppController.GetInstance().AnalyticsSender.FReplayReason = _reason == LooseReason.Time ? FieldReplayReason.TimeEnd : FieldReplayReason.MovesEnd;
        Close(new EndMovesWindowResut(EndMovesWindowResutType.Canceled));
    }

    private void Close(EndMovesWindowResut result)
    {
        OnWindowClose();
        if (_callback != null)
        {
            _callback(result);
        }
    }
}
