/*
 * Decides whether to show the active special-offer window for a given reason; when it does, it
 * opens the window and records the show time. The offer id comes from OfferUserDataHolder and is
 * also used as a WindowType name. The timing rules read the last show times kept in
 * OffersShowDataHolder, and the after-game rule also needs one of the ConditionsForOffer flags,
 * which other game code sets. The static Instance and all fields are assigned in Start, so nothing
 * here works before Start has run.
 */
using System;
using UnityEngine;

public class OffersShowController : MonoBehaviour
{
    /// <summary>
    /// Minutes that must pass between two after-game shows.
    /// </summary>
    private const int PAUSE_BETWEEN_OFFERS_AFTER_GAME = 60;
    
    private static OffersShowController _instance;

    public static OffersShowController Instance
	{
		get { 
			return _instance;
		}
	}

    /// <summary>
    /// Flags set by other code during play; cleared after each after-game show.
    /// </summary>
    public ConditionsForOffer Conditions;

    private WindowsController _windowsController;
    private OffersShowDataHolder _dataHolder;

    /// <summary>
    /// Returns true only when a window was opened; callback is passed on to the window's Init. Any
    /// exception while opening, such as an offer id that is not a WindowType name, is logged and
    /// the result becomes false.
    /// </summary>
    public bool TryShowOfferWindow(OfferShowCallReason callReason, Action callback)
    {
        string offerId = OfferUserDataHolder.GetActiveOffer();

        if (!string.IsNullOrEmpty(offerId))
        {
            bool needShow = IsOfferWindowAvailable(callReason);

            if (needShow)
            {
                try
                {
                    WindowType type = (WindowType)Enum.Parse(typeof(WindowType), offerId);
                    BaseOfferWindowInitData initData = new BaseOfferWindowInitData
                    {
                        OfferId = offerId,
                        OfferData = OfferUserDataHolder.GetOfferData(offerId)
                    };

                    BaseOfferWindow window = _windowsController.ShowWindow<BaseOfferWindow>(type);
                    window.Init(initData, callback);
                    // The time is recorded only after the window is up, so a failed open does not
                    // restart the cooldown.
                    SetLastShowTime(callReason);

                    if (callReason == OfferShowCallReason.AfterGame)
                    {
                        Conditions.Reset();
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    needShow = false;
                }
            }

            return needShow;
        }
        
        Debug.Log("No active offer!");

        return false;
    }

    private void SetLastShowTime(OfferShowCallReason callReason)
    {
        switch (callReason)
        {
            case OfferShowCallReason.AfterGame:
                _dataHolder.Data.LastShowTimeAfterGame = DateTime.Now;
                break;

            case OfferShowCallReason.StartOrUnpause:
                _dataHolder.Data.LastShowTimeForCommonCondition = DateTime.Now;
                break;

            default:
                Debug.LogError("No implementation for " + callReason);
                break;
        }
        _dataHolder.WriteData();
    }

    private void SetLastShowTimeAfterGame()
    {
        _dataHolder.Data.LastShowTimeAfterGame = DateTime.Now;
        _dataHolder.WriteData();
    }

    /// <summary>
    /// StartOrUnpause needs a full day since the last such show, no open windows, and the
    /// IsLevelPassed(0, 9, Normal) check to pass. AfterGame needs 60 minutes since the last
    /// after-game show, the same level check, and a met condition; for example, a show 45 minutes
    /// ago blocks it. AfterPaywall is always allowed. Unknown reasons are logged and refused.
    /// </summary>
    private bool IsOfferWindowAvailable(OfferShowCallReason callReason)
    {
        switch (callReason)
        {
            case OfferShowCallReason.StartOrUnpause:
                if ((DateTime.Now - _dataHolder.Data.LastShowTimeForCommonCondition).TotalDays < 1 ||
                    _windowsController.GetWindowsCount() > 0 ||
                    !UserDataHolder.IsLevelPassed(0, 9, LevelType.Normal)) 
                {
                    return false;
                }
                return true;

            case OfferShowCallReason.AfterGame:
                if ((DateTime.Now - _dataHolder.Data.LastShowTimeAfterGame).TotalMinutes < PAUSE_BETWEEN_OFFERS_AFTER_GAME ||
                    !UserDataHolder.IsLevelPassed(0, 9, LevelType.Normal))
                {
                    return false;
                }
                return Conditions.IsAnyConditionsCompleted();

            case OfferShowCallReason.AfterPaywall:
                return true;

            default:
                Debug.LogError("No implementation for " + callReason);
                return false;
        }
    }

    void Start()
    {
        _instance = this;

        // Creating the data holder reads the saved show times from PlayerPrefs.
        _dataHolder = new OffersShowDataHolder();
        _windowsController = AppController.GetInstance().WindowsController;
        Conditions = new ConditionsForOffer();
    }

    public class ConditionsForOffer
    {
        public bool IsUserLaunchedGame;
        public bool IsUserBoughtBonus;
        public bool IsUserUsedBonus;
        public bool IsUserUsedLastBonus;
        public bool IsUserBoughtMoves;
        public bool IsUserCancelledBankForBonus;
        public bool IsUserCancelledBankForMoves;
        
        /// <summary>
        /// Any conditions from list except UserLaunchedGame must be completed with UserLaunchedGame
        /// </summary>
        public bool IsAnyConditionsCompleted()
        {
            if (!IsUserLaunchedGame)
            {
                return false;
            }

            // Requires a launched game plus at least one of these: a bonus both bought and used,
            // the last bonus used, moves bought while coins are below 300, or the bank cancelled
            // for a bonus or for moves. Example: launched, bought moves, 250 coins gives true; at
            // 300 coins that clause fails.
            return (IsUserBoughtBonus && IsUserUsedBonus) ||
                   IsUserUsedLastBonus ||
                   (IsUserBoughtMoves && UserDataHolder.GetCoins() < 300) ||
                   IsUserCancelledBankForBonus ||
                   IsUserCancelledBankForMoves;
        }

        public void Reset()
        {
            IsUserLaunchedGame = false;
            IsUserBoughtBonus = false;
            IsUserUsedBonus = false;
            IsUserUsedLastBonus= false;
            IsUserBoughtMoves = false;
            IsUserCancelledBankForBonus = false;
            IsUserCancelledBankForMoves = false;
        }
    }

}
