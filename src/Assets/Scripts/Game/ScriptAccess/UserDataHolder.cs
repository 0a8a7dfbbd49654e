/*
 * Keeps the loaded player profile in one static field and routes every read and change of it
 * through static methods: tutorial flags, per-level results and attempts, coins and boosters,
 * purchases, daily bonus, cross-promo tokens and timed offers. Most mutators edit the in-memory
 * profile, then call WriteUserData to save it through PlayerPrefsSaver, and coin changes usually
 * raise OnCoinsChanged so listeners can refresh. LoadUserData must run before almost every other
 * member, since nearly all of them dereference the profile without a null check. Time-based
 * features store timestamps as strings and compare them with the local clock when the profile is
 * loaded or the app resumes. Battle results enter through EndBattle, which updates level records
 * and drives the offer counters.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Holder for interacting with user data.
/// </summary>
public class UserDataHolder
{
    /// <summary>
    /// Raised after the coin balance changes; subscribers read the new value through GetCoins.
    /// FireOnCoinsChangedEvent raises it only when something is subscribed.
    /// </summary>
    public static event Action OnCoinsChanged;
    /// <summary>
    /// Raised when the offer flags may have changed: from TryStartOffers, IncreaseOfferTimer,
    /// ReportOfferPurchsed, or any caller of FireOnOffersStatusChanges.
    /// </summary>
    public static event Action OnOfferStatusChanges;
    /// <summary>
    /// Raised by IncreaseTimers after each offer timer step.
    /// </summary>
    public static event Action OnTimersChanged;

    /// <summary>
    /// The profile that every member reads and writes; null until LoadUserData runs, and replaced
    /// as a whole on each load.
    /// </summary>
    private static UserData _userData;

    /// <summary>
    /// Loaded and saved by LoadOptions and SaveOptions, separately from the profile.
    /// </summary>
    public static UserOptions Options;
    public static Vector3 PreviousMapPosition;
    
    public static int PreviousSeason = -1;

	/// <summary>
	/// Offer flags, held in memory only; each start sets one of them, chosen by the TotalPurchased
	/// tier, and CalcualteTimeOffer re-evaluates them on load and resume.
	/// </summary>
	private static bool _firstOffer;
	private static bool _secondOffer;
	private static bool _vipOffer;
	/// <summary>
	/// Seconds elapsed in the current offer window; counts up to 3600 before the window is checked
	/// again.
	/// </summary>
	private static float _offerTimer;
    /// <summary>
    /// Battle ends counted this session, capped at 3; a new offer window opens only once it reaches
    /// 3. It is not part of the profile, so it restarts at 0 with the process.
    /// </summary>
    private static int _offerSessionCounter;
    /// <summary>
    /// Set by CalcualteTimeOffer when no offer window is stored, or when the last one began 24
    /// hours or more ago.
    /// </summary>
    private static bool _isTimeReady;
    /// <summary>
    /// Cycles 0, 1, 2, 3 on each battle end; IsCanShowOfferWindow is true only at 3.
    /// </summary>
    private static int _offerGamesCount;

    public static bool IsSelectionTutorialComplete()
	{
		return _userData.TutorialSelectionComplete;
	}

	public static void ReportSelectionTutorialCompleted()
	{
		// Each report method sets its flag and saves straight away.
		_userData.TutorialSelectionComplete = true;
		WriteUserData ();
	}

	public static bool IsNormalModeCompleted()
	{
        // A recorded normal-mode win on season 0, level 0 counts as completion even when the
        // stored flag was never set.
        if (IsLevelPassed(0, 0, LevelType.Normal))
            return true;

		return _userData.TutorialNormalModeComplete;
	}

	public static void ReportNormalModeTutorialComplete()
	{
		_userData.TutorialNormalModeComplete = true;
		WriteUserData ();
	}

	public static bool IsJarModeCompleted()
	{
        // Same rule as IsNormalModeCompleted, using the jar-mode result stored in Moves.
        if (IsLevelPassed(0, 0, LevelType.Jar))
            return true;

		return _userData.TutorialJarModeComplete;
	}

	public static void ReportJarModeTutorialComplete()
	{
		_userData.TutorialJarModeComplete = true;
		WriteUserData ();
	}

	public static bool IsTimeModeTutorialComplete()
	{
        if (IsLevelPassed(0, 0, LevelType.Time))
            return true;
        
		return _userData.TutorialTimeModeComplete;
	}

	public static void ReportTimeModeTutorialComplete()
	{
		_userData.TutorialTimeModeComplete = true;
		WriteUserData ();
	}

    public static bool GetFirstAction()
    {
		return _firstOffer;
    }

    public static bool GetSecondAction()
    {
        return _secondOffer;
    }

	public static bool GetVipAction()
	{
		return _vipOffer;
	}

	public static bool IsAnyOfferAvaliable()
	{
		return _firstOffer || _secondOffer || _vipOffer;
	}

	public static float GetOfferTimer()
	{
		return _offerTimer;
	}

    /// <summary>
    /// Rebuilds the offer flags from the stored timestamps. While the last offer purchase is under
    /// 24 hours old, nothing changes. Otherwise the age of the last offer window decides: under
    /// 3600 seconds the window is still running, so the tier flag is set again and the timer
    /// resumes from the elapsed seconds; from one hour to under 24 hours all flags are cleared; at
    /// 24 hours or more, or with no window stored, the time is marked ready for a new one.
    /// </summary>
    public static void CalcualteTimeOffer()
    {
        _isTimeReady = false;
        if (!string.IsNullOrEmpty(_userData.PrevOfferStartTime))
        {
            if (IsLastOfferReady())
            {
                // Example: a window started 1800 seconds ago with TotalPurchased 5 sets
                // _secondOffer and puts the timer at 1800.
                DateTime time = DateTime.Parse(_userData.PrevOfferStartTime);
				TimeSpan span = DateTime.Now - time;

				// A start time in the future gives a negative span, which leaves the flags and
				// readiness unchanged.
				if (span.TotalSeconds > 0)
				{
					if (span.TotalHours < 24)
					{
						if (span.TotalSeconds < 3600)
						{
							// Tiers: no purchases gives the first offer, a total below 20 the
							// second, and 20 or more the VIP offer; TryStartOffers uses the same
							// split.
							if (_userData.TotalPurchased == 0)
							{
								_firstOffer = true;
                            }
                            else if (_userData.TotalPurchased < 20)
                            {
                                _secondOffer = true;
                            }
                            else
                            {
								_vipOffer = true;
							}
							
							_offerTimer = (float)span.TotalSeconds;
						}
						else
						{
							_firstOffer = false;
                            _secondOffer = false;
							_vipOffer = false;
						}
					}
					else
					{
                        _isTimeReady = true;
					}
				}
            }
        }
        else
        {
            _isTimeReady = true;
        }

        // A new window opens only after three battle ends this session, and only when no flag is
        // already set.
        if (_isTimeReady && _offerSessionCounter >= 3)
        {
            if (!IsAnyOfferAvaliable())
            {
                TryStartOffers();
            }
        }
    }

	/// <summary>
	/// Starts a new offer window now: sets one flag by tier, stamps PrevOfferStartTime and zeroes
	/// the timer. It does not save, so the stamp reaches storage with the next WriteUserData.
	/// </summary>
	private static void TryStartOffers()
	{
        if (_userData.TotalPurchased == 0)
        {
            _firstOffer = true;
        }
        else if (_userData.TotalPurchased < 20)
        {
            _secondOffer = true;
        }
        else
        {
            _vipOffer = true;
        }

        _userData.PrevOfferStartTime = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
        _offerTimer = 0;

        FireOnOffersStatusChanges();
    }

    /// <summary>
    /// Public so other code can announce offer changes; does nothing when there are no subscribers.
    /// </summary>
    public static void FireOnOffersStatusChanges()
    {
        if (OnOfferStatusChanges != null)
		{
			OnOfferStatusChanges();
		}
    }

    /// <summary>
    /// Called once per battle end by EndBattleNormal. Example: calls 1 and 2 raise the counter to 1
    /// and 2; the third and every later call holds it at 3 and opens an offer if none is active and
    /// the last CalcualteTimeOffer set _isTimeReady.
    /// </summary>
    public static void IncreaseOfferSessionCounter()
    {
        if (_offerSessionCounter < 2)
        {
            _offerSessionCounter++;
        }
        else
        {
            _offerSessionCounter = 3;
            if (!IsAnyOfferAvaliable())
            {
                if (_isTimeReady)
                {
                    TryStartOffers();
                }
            }
        }

        // Example: after calls 1, 2 and 3 the count is 3 and the offer window may show; call 4
        // resets it to 0, so it can show again after call 7.
        if (_offerGamesCount < 3)
        {
            _offerGamesCount++;
        }
        else
        {
            _offerGamesCount = 0;
        }
    }

    private static bool IsLastOfferReady()
    {
        // True when no offer purchase is stored or the stored one is more than 24 hours old by the
        // local clock.
        if (string.IsNullOrEmpty(_userData.LastOfferPurchaseTime))
        {
            return true;
        }

		DateTime checkTime = DateTime.Parse(_userData.LastOfferPurchaseTime);
		TimeSpan span = DateTime.Now - checkTime;

		if (span.TotalHours > 0 && span.TotalHours > 24)
		{
			return true;
		}
		else
		{
            return false;
		}
    }

	public static void IncreaseOfferTimer()
	{
        // Adds one per call while any offer is active. Once the value reaches 3600 it stops
        // counting, and each further call rechecks the window through CalcualteTimeOffer and then
        // notifies listeners.
        if (IsAnyOfferAvaliable())
		{
			if (_offerTimer < 3600)
			{
				_offerTimer++;
			}
			else
			{
                CalcualteTimeOffer();
                FireOnOffersStatusChanges();
			}
		}
	}

    private static void ReportOfferPurchsed()
    {
        // Clears all three flags and stamps LastOfferPurchaseTime first, so the recalculation that
        // follows finds IsLastOfferReady false and leaves the flags off until 24 hours have
        // passed.
        _firstOffer = false;
        _secondOffer = false;
        _vipOffer = false;
        _userData.LastOfferPurchaseTime = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");

        CalcualteTimeOffer();
		FireOnOffersStatusChanges();
    }

    public static bool IsCanShowOfferWindow()
    {
        return _offerGamesCount == 3;
    }

    public static void IncreaseTimers()
    {
        // Each step adds one to a value that CalcualteTimeOffer fills with elapsed seconds, so the
        // two agree only when steps come once per second.
        IncreaseOfferTimer();
        if (OnTimersChanged != null)
        {
            OnTimersChanged();
        }
    }

    /// <summary>
    /// Глобал онли нормал мод
    /// </summary>
    /// <returns>The opened level.</returns>
    public static OpenedLevelData GetOpenedLevel()
    {
        // Finds the furthest reachable normal-mode level and the conch count of each opened
        // season. Nothing is scanned unless season 0, level 0 has a score, so a fresh profile
        // returns season 0, level 0. Seasons and levels are walked in order and every scored level
        // overwrites the result, so the last scored level of the last opened season wins.
        int conches = 0;

        int openedLevel = 0;
        int openedSeason = 0;

        OpenedLevelData data = new OpenedLevelData();

        if (_userData.Seasons[0].Levels[0].Score != 0)
        {
            for (int season = 0; season < _userData.Seasons.Length; season++)
            {
                if (_userData.Seasons[season].IsOpened)
                {
                    conches = 0;
                    for (int level = 0; level < _userData.Seasons[season].Levels.Length; level++)
                    {
                        if (_userData.Seasons[season].Levels[level].Score != 0)
                        {
                            // Example: with scores only on levels 0 to 4 of season 0, level 4
                            // gives openedLevel 5 in season 0. For the last level of a season the
                            // result moves to level 0 of the next season if that season is opened,
                            // and otherwise stays on that last level.
                            int levelReal = level + 1;
                            int seasonReal = season + 1;
                            
                            if (levelReal < _userData.Seasons[season].Levels.Length)
                            {
                                openedLevel = levelReal;
                                openedSeason = season;
                            }
                            else
                            {
                                if (seasonReal < _userData.Seasons.Length)
                                {
                                    if (_userData.Seasons[seasonReal].IsOpened)
                                    {
                                        openedLevel = 0;
                                        openedSeason = seasonReal;
                                    }
                                    else
                                    {
                                        openedLevel = level;
                                        openedSeason = season;
                                    }
                                }
                                else
                                {
                                    openedLevel = level;
                                    openedSeason = season;
                                }                            
                            }
                            
                            // Conches per level: one each for a normal score, a jar result in
                            // Moves and a time result, so at most three; GetConchesForSeason
                            // counts the same way.
                            conches++;
                        }

                        if (_userData.Seasons[season].Levels[level].Moves > 0)
                        {
                            conches++;
                        }


                        if (_userData.Seasons[season].Levels[level].Time > 0)
                        {
						    conches++;
                        }
                    }

                    // Seasons that are not opened keep whatever Conches value OpenedLevelData
                    // starts with.
                    data.Conches[season] = conches;
                }

            }
        }

        data.OpenedLevel = openedLevel;
        data.OpenedSeason = openedSeason;
        
		// Paywall: the player sits on level index 39 with it scored, and the next season exists
		// but is locked. OpenedSeason + 1 is checked against the array length first, so the index
		// stays in range.
		if ((openedSeason + 1 < _userData.Seasons.Length) 
            && !_userData.Seasons[openedSeason + 1].IsOpened 
            && openedLevel == 39
            && _userData.Seasons[openedSeason].Levels[39].Score > 0)
        {

            data.PaywallReady = true;
        }

		// The result is also handed to AnalyticsSender on every call.
		AnalyticsSender.OLevelData = data;

		return data;
    }

    public static int GetSeasonNumberFromLevel(int levelNumber)
    {
        // Integer division truncates, so levels 0 to LEVELS_COUNT - 1 map to season 0.
        return levelNumber / PlayerData.LEVELS_COUNT;
    }

    public static LevelType GetOpenedLevelType(int season, int level)
    {
        // Picks the mode from stars and Moves. Example: Stars 2 gives Jar; Stars 3 with Moves 5
        // gives Time; Stars 3 with Moves 0 stays Jar; 0 or 1 star gives Normal.
        LevelType type = LevelType.Normal;
        if (_userData.Seasons[season].Levels[level].Stars > 1)
        {
            type = LevelType.Jar;
        }

        if (_userData.Seasons[season].Levels[level].Moves > 0 && _userData.Seasons[season].Levels[level].Stars > 2)
        {
            type = LevelType.Time;
        }

        return type;
    }

    public static bool IsSeasonOpened(int season)
    {
        return _userData.Seasons[season].IsOpened;
    }

    public static int GetSeashellsForLevel(int season, int level)
    {

        int count = 0;
        
        // One shell for each mode already passed on this level, so 0 to 3, using the same fields
        // as IsLevelPassed.
        if (_userData.Seasons[season].Levels[level].Score > 0)
        {
            count++;
        }


        if (_userData.Seasons[season].Levels[level].Moves > 0)
        {
            count++;
        }


        if (_userData.Seasons[season].Levels[level].Time > 0)
        {
            count++;
        }

        return count;
    }

    public static int GetConchesForSeason(int season)
    {
		int result = 0;

		for (int j = 0; j < _userData.Seasons[season].Levels.Length; j++)
		{
			if (_userData.Seasons[season].Levels[j].Score > 0)
			{
				result++;
			}


			if (_userData.Seasons[season].Levels[j].Moves > 0)
			{
				result++;
			}


			if (_userData.Seasons[season].Levels[j].Time > 0)
			{
				result++;
			}
		}

        return result;
    }

    public static int GetStarsForLevel(int season, int level)
    {
        return _userData.Seasons[season].Levels[level].Stars;
    }

    public static int GetStarsForSeason(int season)
    {
        int count = 0;
        // Unlike most readers here, this one returns 0 before the profile is loaded.
        if (_userData == null)
        {
            return count;
        }
        

        for (int i = 0; i < _userData.Seasons[season].Levels.Length; i++)
        {
            if (_userData.Seasons[season].Levels[i].Stars > 0)
            {
                count += _userData.Seasons[season].Levels[i].Stars;
            }
        }


        return count;
    }

	public static bool IsLevelPlayedBefore(int season, int level, LevelType type)
	{
		// These counters are raised by IncreaseAttemtps; a value of exactly 1 reads as not played
		// before, and Bonus or other types give false.
		switch (type)
		{
			case LevelType.Normal:
				return _userData.Seasons[season].Levels[level].NormalAttempts > 1;
			case LevelType.Jar:
				return _userData.Seasons[season].Levels[level].JarAttempts > 1;
			case LevelType.Time:
				return _userData.Seasons[season].Levels[level].TimeAttempts > 1;
		}

        return false;
	}

	public static int GetLevelAttempt(int season, int level, LevelType type)
	{
        switch (type)
        {
            case LevelType.Normal:
                return _userData.Seasons[season].Levels[level].NormalAttempts;
            case LevelType.Jar:
                return _userData.Seasons[season].Levels[level].JarAttempts;
            case LevelType.Time:
                return _userData.Seasons[season].Levels[level].TimeAttempts;
        }

        // Types without a counter, such as Bonus, report 1.
        return 1;    
	    
	}

	public static int GetLevelAttemptsTotal(int season, int level)
	{
		return _userData.Seasons[season].Levels[level].GetTotalAttempts();
	        
	}

	public static bool IsLevelPassed(int season, int level, LevelType type)
	{
        // Passed means the mode's result field is non-zero. EndBattleNormal raises a zero Moves or
        // Time result to 1, so a won jar or time level always counts here.
        switch (type)
        {
            case LevelType.Normal:
                return _userData.Seasons[season].Levels[level].Score > 0;
            case LevelType.Jar:
                return _userData.Seasons[season].Levels[level].Moves > 0;
            case LevelType.Time:
                return _userData.Seasons[season].Levels[level].Time > 0;
        }

        return false;
	}

    public static int GetScoreForLevel(int season, int level)
    {
        return _userData.Seasons[season].Levels[level].Score;
    }

	public static int GetSeafriendsCount()
	{
		int count = 0;

		for (int i = 0; i < _userData.Seasons.Length; i++)
		{
			// Counts normal-mode wins on level indices 9, 19, 29 and 39 of every season, up to
			// four per season; EndBattleNormal marks the same indices as FriendSecured.
			if (_userData.Seasons[i].Levels[9].Score > 0)
			{
				count++;
			}

			if (_userData.Seasons[i].Levels[19].Score > 0)
			{
				count++;
			}

			if (_userData.Seasons[i].Levels[29].Score > 0)
			{
				count++;
			}

			if (_userData.Seasons[i].Levels[39].Score > 0)
			{
				count++;
			}
		}

		return count;
	}

	public static bool GetChestState(int season, int level)
	{
		// True once the bonus level has any score.
		return !(_userData.Seasons[season].BonusLevels[level].Score == 0);
	}

    public static int GetConchesForBonusLevel(int level)
    {
        // Example: level 0 gives 20, and level 2 gives 60.
        return ((level + 1) * 20);
    }

    public static int GetScratchTickets()
    {
        return _userData.ScratchTickets;
    }

    public static void UseScratchTicketWithCoins()
    {
        // Takes a fixed 500 coins without checking the balance; CheckCoins(500) answers that
        // question separately.
        _userData.Coins -= 500;

		WriteUserData();
		FireOnCoinsChangedEvent();
    }

    public static void UseScratchTicket()
    {
        // Saves even when no ticket was left to take.
        if (_userData.ScratchTickets > 0)
        {
            _userData.ScratchTickets--;
        }

		WriteUserData();
    }

    public static void ConsumeScratchReward(ScratchRewardInfo[] data)
    {
        // Only coins and the three boosters are applied, and other reward types are skipped; the
        // profile is saved once, after the loop.
        foreach (var reward in data)
        {
            switch (reward.rewardType)
            {
                case RewardType.Coins:
                    _userData.Coins += reward.amount;
                    break;
                case RewardType.Hoop:
                    _userData.Hoops += reward.amount;
                    break;
                case RewardType.Dolphin:
                    _userData.Dolphins += reward.amount;
                    break;
                case RewardType.Tornado:
                    _userData.Tornados += reward.amount;
                    break;
            }
        }

        WriteUserData();
		FireOnCoinsChangedEvent();
    }

    public static int GetCoins()
    {
        // Returns 0 before the profile is loaded instead of failing; GetBonus does the same.
        if (_userData != null)
        {
            return _userData.Coins;
        }

        return 0;

    }

    public static int GetBonus(BonusTypes type)
    {
        if (_userData != null)
        {
            switch (type)
            {
                case BonusTypes.Dolphin:
                    return _userData.Dolphins;

                case BonusTypes.Hoop:
                    return _userData.Hoops;

                case BonusTypes.Tornado:
                    return _userData.Tornados;
            }
        }

        return 0;
    }

    public static void UseBonusWithCoins(BonusTypes type)
    {
        // Charges the GetBonusPrice amount and leaves booster counts unchanged, unlike UseBonus,
        // which spends a stored booster.
        int price = GetBonusPrice(type);
        _userData.Coins -= price;
        
		WriteUserData();
		FireOnCoinsChangedEvent();
    }

    public static int GetBonusPrice(BonusTypes type)
    {
        switch (type)
        {
            case BonusTypes.Hoop:
                return 300;

            case BonusTypes.Dolphin:
                return 400;

            case BonusTypes.Tornado:
                return 500;
        }

        return 0;
    }

    public static void UseBonus(BonusTypes type)
    {
        // Counts never go below zero; the profile is saved even when nothing was spent.
        switch (type)
        {
            case BonusTypes.Dolphin:
                if (_userData.Dolphins > 0)
                {
                    _userData.Dolphins--;
                }
                break;

            case BonusTypes.Hoop:
                if (_userData.Hoops > 0)
                {
                    _userData.Hoops--;
                }
                break;

            case BonusTypes.Tornado:
                if (_userData.Tornados > 0)
                {
                    _userData.Tornados--;
                }
                break;
        }

        WriteUserData();
    }

    public static void BuyBonusPackage(BonusPackageType type)
    {
        // Boosters and price both come from BonusPackageDataHolder, not from GetBonusPackagePrice.
        var data = BonusPackageDataHolder.GetDataForPackage(type);
        foreach (var booster in data.Rewards)
        {
            switch (booster.Key)
            {
                case BonusTypes.Dolphin:
                    _userData.Dolphins += booster.Value;
                    break;

                case BonusTypes.Hoop:
                    _userData.Hoops += booster.Value;
                    break;

                case BonusTypes.Tornado:
                    _userData.Tornados += booster.Value;
                    break;
            }
        }
        
        _userData.Coins -= data.CoinsPrice;
		FireOnCoinsChangedEvent();

        WriteUserData();
    }

	public static void BuyBonusPackageOffer(BonusPackageType type)
    {
       
    	// The package enum name is the lookup key for the offer data, its boosters, its coin price
    	// and the purchase report.
    	var data = OfferUserDataHolder.GetOfferDataForPurchaseName(type.ToString());
    
		var boosters = data.GetBoostersForItemName(type.ToString());
		foreach (var booster in boosters)
		{
			switch (booster.Key)
			{
				case BonusTypes.Dolphin:
					_userData.Dolphins += booster.Value;
					break;

				case BonusTypes.Hoop:
					_userData.Hoops += booster.Value;
					break;

				case BonusTypes.Tornado:
					_userData.Tornados += booster.Value;
					break;
			}
		}
        
        _userData.Coins -= data.GetCoinsForItemName(type.ToString());

        // Reports the purchase to the offer holder before the coin event and the save.
        OfferUserDataHolder.ReportOfferPurchased(type.ToString());
        FireOnCoinsChangedEvent();
        WriteUserData();
    }

    public static int GetBonusPackagePrice(BonusPackageType type)
    {
        int price = 0;

        switch (type)
        {
            case BonusPackageType.Package1:
                price = 3200;
                break;

            case BonusPackageType.Package2:
                price = 4300;
                break;

            case BonusPackageType.Package3:
                price = 5300;
                break;
            
            // Any other package type is priced like Package3.
            default:
                price = 5300;
                break;
        }
        return price;
    }

    public static void BuyMoves()
    {
        _userData.Coins -= 300;
        WriteUserData();
		FireOnCoinsChangedEvent();
    }

    public static void BuyEchinusSteps()
    {
        _userData.Coins -= 500;
        WriteUserData();
		FireOnCoinsChangedEvent();
    }

    public static void RestoreLives()
    {
        // Adds five lives through LivesController and charges 300 coins.
        LivesController.Instance.IncreaseLives(5);
        _userData.Coins -= 300;
        WriteUserData();
		FireOnCoinsChangedEvent();
    }

    public static bool CheckCoins(int price)
    {
        // An equal balance passes: 500 coins covers a price of 500.
        return _userData.Coins >= price;
    }

    public static bool CheckBonus(BonusTypes type)
    {
        switch (type)
        {
            case BonusTypes.Dolphin:
                return _userData.Dolphins > 0;

            case BonusTypes.Hoop:
                return _userData.Hoops > 0;

            case BonusTypes.Tornado:
                return _userData.Tornados > 0;
        }

        return false;
    }

    public static void LoadUserData()
    {
        // Order matters: the three checks after the read all dereference the new profile, and each
        // may rewrite timestamps and save.
        _userData = PlayerPrefsSaver.ReadUserData();
        CalculateDailyBonus();
		CalculateCrossPromo();
        CalcualteTimeOffer();
    }

    public static void WriteUserData()
    {
		PlayerPrefsSaver.WriteUserData(_userData);   
    }

	public static EndBattleResult EndBattle(LevelEndData data)
	{
        // A win returns one life when fewer than five remain, in every season mode, before the
        // result is recorded.
        BackLiveAtWin(data);

        // Special-season levels are recorded by SpecialSeasonUserDataHolder; only the normal mode
        // updates this profile's level data.
        if (AppController.GetInstance().SpecialMode == SpecialSeasonMode.Normal)
        {
		    return EndBattleNormal(data);   
        }
        else
        {
            return SpecialSeasonUserDataHolder.EndBattle(data);
        }
	}

    private static void BackLiveAtWin(LevelEndData data)
    {
        if (data.IsWin)
        {
            if (LivesController.Instance.GetLivesCount() < 5)
            {
                LivesController.Instance.IncreaseLives(1);
            }
        }
    }

	private static EndBattleResult EndBattleNormal(LevelEndData data)
	{
		var result = new EndBattleResult();

        // Counts every battle end toward offers, win or lose; a loss returns a default result and
        // nothing is saved.
        IncreaseOfferSessionCounter();
		
		if (data.IsWin)
		{
            result.levelWinData = data;

            // Winning level 0 of season 0 in a mode sets that tutorial flag; each report call
            // saves on its own.
            if (data.Season == 0 && data.LevelNumber == 0)
            {
                switch (data.Type)
                {
                    case LevelType.Normal:
                        ReportNormalModeTutorialComplete();
                        break;

                    case LevelType.Jar:
                        ReportJarModeTutorialComplete();
                        break;

                    case LevelType.Time:
                        ReportTimeModeTutorialComplete();
                        break;
                }
            }

			if (data.Type != LevelType.Bonus)
			{
				result.IsBonusLevel = false;
                switch (data.Type)
				{
					case LevelType.Normal:
						// A stored score of 0 before this update marks the first normal-mode win;
						// the new-level, new-season and paywall flags are only computed on that
						// first win.
						if (_userData.Seasons[data.Season].Levels[data.LevelNumber].Score == 0)
                        {
                            result.IsFirstWin = true;
                            int realLevel = data.LevelNumber + 1;
                            // Example: a first win on the last level of a season sets IsNewSeason
                            // when the next season is open and unplayed, IsPaywallReady when it is
                            // locked, and neither on the last season.
                            if (realLevel < _userData.Seasons[data.Season].Levels.Length)
                            {
                                if(_userData.Seasons[data.Season].Levels[realLevel].Score == 0)
                                {
                                    result.IsNewLevel = true;
                                }
                            }
                            else {
                                int realSeason = data.Season + 1;
                                if (realSeason < _userData.Seasons.Length)
                                {
                                    if (_userData.Seasons[realSeason].IsOpened)
                                    {
                                        if (_userData.Seasons[realSeason].Levels[0].Score == 0)
                                        {
                                            result.IsNewSeason = true;
                                        }
                                    }
                                    else
                                    {
                                        result.IsPaywallReady = true;
                                    }
                                }
                            }

                            result.Seashell = true;
							if (data.LevelNumber == 9 || data.LevelNumber == 19 || data.LevelNumber == 29 || data.LevelNumber == 39)
							{
								result.FriendSecured = true;
							}
						}

						// Stars and score only ever rise, so a weaker replay keeps the stored
						// best.
						if (data.Stars > _userData.Seasons[data.Season].Levels[data.LevelNumber].Stars)
						{
							_userData.Seasons[data.Season].Levels[data.LevelNumber].Stars = data.Stars;
						}
						if (data.Points > _userData.Seasons[data.Season].Levels[data.LevelNumber].Score)
						{
							_userData.Seasons[data.Season].Levels[data.LevelNumber].Score = data.Points;
						}
						break;
					case LevelType.Jar:
						if (_userData.Seasons[data.Season].Levels[data.LevelNumber].Moves == 0)
						{
                            result.Seashell = true;
						}
                        
                        // A zero result would leave the level looking unpassed, so it is stored as
                        // at least 1; Time below gets the same treatment.
                        if (data.Moves == 0)
                        {
                            data.Moves = 1;
                        }

						if (data.Moves > _userData.Seasons[data.Season].Levels[data.LevelNumber].Moves)
						{
							_userData.Seasons[data.Season].Levels[data.LevelNumber].Moves = data.Moves;
						}
						break;
					case LevelType.Time:
						if (_userData.Seasons[data.Season].Levels[data.LevelNumber].Time == 0)
						{
							result.Seashell = true;
						}

                        if (data.Time == 0)
                        {
                            data.Time = 1;
                        }

						if (data.Time > _userData.Seasons[data.Season].Levels[data.LevelNumber].Time)
						{
							_userData.Seasons[data.Season].Levels[data.LevelNumber].Time = data.Time;
						}
						break;
				}
                // Counted after the update, so it includes this win.
                result.SeashellCount = GetSeashellsForLevel(data.Season, data.LevelNumber);
			}
            else
            {
				result.IsBonusLevel = true;
				// The treasure, and its coins from GetBonusLevelRevard, are granted only on the
				// first scored bonus win.
				if (_userData.Seasons[data.Season].BonusLevels[data.LevelNumber].Score == 0)
				{
				    result.Treasure = true;
                    _userData.Coins += GetBonusLevelRevard(data.LevelNumber);
				}

				if (data.Points > _userData.Seasons[data.Season].BonusLevels[data.LevelNumber].Score)
					{
						_userData.Seasons[data.Season].BonusLevels[data.LevelNumber].Score = data.Points;
					}

					// Stars, moves and time are overwritten by the latest win, unlike the
					// best-score rule just above.
					_userData.Seasons[data.Season].BonusLevels[data.LevelNumber].Stars = data.Stars;
					_userData.Seasons[data.Season].BonusLevels[data.LevelNumber].Moves = data.Moves;
				    _userData.Seasons[data.Season].BonusLevels[data.LevelNumber].Time = data.Time;
            }

			WriteUserData();
		}

        // The treasure is the only coin change in this method, so only it fires OnCoinsChanged.
        if (result.Treasure)
        {
            
			FireOnCoinsChangedEvent();
        }

		return result;
	}

	private static void CalculateCrossPromo()
	{
		// Clears both cross-promo tokens and restamps the time once 1440 minutes (24 hours) have
		// passed, or when no time is stored. Saves on every call, whether anything changed or not.
		if (!string.IsNullOrEmpty(_userData.CrossPromoTime))
		{
			var checkTime = DateTime.Parse(_userData.CrossPromoTime);
			var span = DateTime.Now - checkTime;

			if (span.TotalMinutes >= 1440)
			{
                _userData.CrossPromoToken = false;
                _userData.CrossPromoGoodiesToken = false;
                _userData.CrossPromoTime = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
			}
		}
		else
		{
			_userData.CrossPromoToken = false;
            _userData.CrossPromoGoodiesToken = false;
			_userData.CrossPromoTime = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
		}

		WriteUserData();
	}

	public static void RefreshDataAfterUnpause()
	{
		// Runs the same checks as LoadUserData without rereading storage, then marks the
		// cross-promo popup as ready; that flag is not saved here.
		CalculateDailyBonus();
        CalculateCrossPromo();
		CalcualteTimeOffer();

        _userData.PopupReady = true;
	}

	public static void StartBattle()
	{
		// With no lives left nothing happens, not even the special-season start.
		if (LivesController.Instance.GetLivesCount() > 0)
		{
			LivesController.Instance.DecreaseLives();
            // Only normal-mode tries are counted for analytics.
            if (AppController.GetInstance().currentLevelVersion == LevelType.Normal)
            {
                AppController.GetAnalyticsSender().IncreaseNormalModeTriesCount();
            }

            if (AppController.GetInstance().SpecialMode != SpecialSeasonMode.Normal)
            {
                SpecialSeasonUserDataHolder.StartBattle();
            }

		}
	}

	public static void IncreaseAttemtps()
	{
		var app = AppController.GetInstance();
		// Raises the counter for the app's current season, level and mode in memory only; it
		// reaches storage with the next WriteUserData. Other modes, such as Bonus, are not
		// counted.
		switch (app.currentLevelVersion)
		{
			case LevelType.Normal:
				_userData.Seasons[app.currentSeason].Levels[app.currentLevel].NormalAttempts++;
				break;
			case LevelType.Jar:
				_userData.Seasons[app.currentSeason].Levels[app.currentLevel].JarAttempts++;
				break;
			case LevelType.Time:
				_userData.Seasons[app.currentSeason].Levels[app.currentLevel].TimeAttempts++;
				break;
		}
        
        
	}

	public static void ResetDailyBonus()
	{
        _userData.DailyGiftToken = false;
        // Backdates both stamps by 1440 minutes, so the next daily-bonus check sees a full day
        // elapsed.
        _userData.DailyBonusVistTime = (DateTime.Now - new TimeSpan(0, 1440, 0)).ToString("yyyy.MM.dd HH:mm:ss");
        _userData.DailyBonusRemoteTime = (DateTime.Now - new TimeSpan(0, 1440, 0)).ToString("yyyy.MM.dd HH:mm:ss");

        WriteUserData();
	}

	public static void AddPurchase(PurchaseType type)
	{
        Debug.Log(type.ToString() + " purchased");
		// Coins and boosters are looked up before the Unlimited check, so an Unlimited purchase
		// still runs those lookups but changes nothing.
		int coins = GetCoinsFromPurchaseType(type);
		Dictionary<BonusTypes, int> boosters = GetBoostersFromPurchaseType(type);

        if (type == PurchaseType.Unlimited)
        {
            return;
        }

        // Boosters come only from offer data; for purchases in the fixed table the dictionary is
        // empty, so only coins are added.
        _userData.Coins += coins;
        
		if (boosters.ContainsKey(BonusTypes.Hoop))
		{
			_userData.Hoops += boosters[BonusTypes.Hoop];
		}

		if (boosters.ContainsKey(BonusTypes.Dolphin))
		{
			_userData.Dolphins += boosters[BonusTypes.Dolphin];
		}

		if (boosters.ContainsKey(BonusTypes.Tornado))
		{
			_userData.Tornados += boosters[BonusTypes.Tornado];
		}

		WriteUserData();
		FireOnCoinsChangedEvent();
	}

	public static void OnSucessLoginedFirstTime()
	{
		_userData.Coins += 1000;
		WriteUserData();
		FireOnCoinsChangedEvent();
    }

    public static void GiveAdReward()
    {
        _userData.Coins += 50;
        WriteUserData();
        FireOnCoinsChangedEvent();
    }

	public static void GiveAdRewardFromDailyBonusWindow(int coinsCount)
	{
		_userData.Coins += coinsCount;
		WriteUserData();
		FireOnCoinsChangedEvent();
	}

	public static int GetCoinsFromPurchaseType(PurchaseType type)
	{
		switch (type)
		{
            case PurchaseType.CoinsPackage1:
                return 600;

            case PurchaseType.CoinsPackage2:
                return 1200;

            case PurchaseType.CoinsPackage3:
                return 7800;

            case PurchaseType.CoinsPackage4:
                return 26000;

            case PurchaseType.ActionFirst:
                return 2600;

            case PurchaseType.ActionSecond:
                return 4200;

            case PurchaseType.ActionVip:
                return 60000;

            case PurchaseType.Action39:
                return 8000;

            case PurchaseType.CoinsPackage5:
                return 700;

            case PurchaseType.CoinsPackage6:
                return 3500;

            case PurchaseType.CoinsPackage7:
                return 10500;

            case PurchaseType.CoinsPackage8:
                return 25000;

            case PurchaseType.Action3:
                return 700;

            case PurchaseType.Action4:
                return 3500;

            case PurchaseType.ActionVip2:
                return 25000;

            case PurchaseType.CristmasSale:
                return 5000;

            case PurchaseType.CristmasSaleBonus:
                return 5500;

            case PurchaseType.PatricOffer:
                return 4500;

            case PurchaseType.PatricOfferShared:
                return 5500;
                                                
            case PurchaseType.CoinsPackage9:
                return 7500;

			// Lookup order for other types: offer data by enum name, then the special-season table
			// when it gives more than 0, and otherwise a logged fallback of 600.
			default:
			    var data = OfferUserDataHolder.GetOfferDataForPurchaseType(type);
                if (data != null)
                {
                    return data.GetCoinsForItemName(type.ToString());
                }

                var coins = SpecialSeasonOfferDataHolder.GetCoinsForPurchaseType(type);
                if (coins > 0)
                {
                    return coins;
                }

                Debug.Log("[Critical Error]: The coins for purchase is not defined");

				return 600;
		}
	}

	public static Dictionary<BonusTypes, int> GetBoostersFromPurchaseType(PurchaseType type)
	{
		// Returns a new empty dictionary when no offer covers the type, so callers can test keys
		// without a null check.
		var data = OfferUserDataHolder.GetOfferDataForPurchaseType(type);
        if (data != null)
        {
            return data.GetBoostersForItemName(type.ToString());
        }

        return new Dictionary<BonusTypes, int>();
	}

    public static void LoadOptions()
    {
        Options = PlayerPrefsSaver.ReadUserOptions();
    }

    public static void SaveOptions()
    {
        PlayerPrefsSaver.WriteUserOptions(Options);
    }

    private static void FireOnCoinsChangedEvent()
	{
		// Fires only when something is subscribed.
		if (OnCoinsChanged != null)
		{
			OnCoinsChanged();
		}
	}

    public static NextLevelData GetNextLevel(int currentSeason, int currentLevel)
    {
        var result = new NextLevelData();

        // Example: finishing the last level of season 2 with season 3 opened gives level 0 of
        // season 3, capped at 52. If season 3 is locked, or season 2 is the last, level and season
        // stay the same and IsNextSeasonLocked is set; on the last season IsLastSeason is set as
        // well.
        int realLevel = currentLevel + 1;
        if (realLevel < _userData.Seasons[currentSeason].Levels.Length)
        {
            result.NextLevel = realLevel;
            result.NextSeason = currentSeason;
        }
        else
        {
            int realSeason = currentSeason + 1;

            result.IsLastSeason = (realSeason >= _userData.Seasons.Length);
            
            if (!result.IsLastSeason && _userData.Seasons[realSeason].IsOpened)
            {
                result.NextLevel = 0;
                result.NextSeason = Mathf.Min(realSeason, 52);
                
            }
            else
            {
                result.NextLevel = currentLevel;
                result.NextSeason = currentSeason;
                result.IsNextSeasonLocked = true;
            }
        }

        return result;
    }

    public static int GetBonusLevelRevard(int bonusLevelIndex)
    {
        // Index 0 pays 100, index 1 pays 200, indices 2 to 5 pay 300, and any other index pays 0.
        switch (bonusLevelIndex)
        {
            case 0:
                return 100;

            case 1:
                return 200;

            case 2:
                return 300;

            case 3:
                return 300;

            case 4:
                return 300;

            case 5:
                return 300;
        }

		return 0;
    }

	public static CrossPromoShowData GetCrossPromoShowData()
	{
		return new CrossPromoShowData(_userData.PopupReady);
	}

    public static void ReportPopUpShowed()
    {
        // Changed in memory only; the popup flag is not saved.
        _userData.PopupReady = false;
    }

    public static void ConsumeCrossPromo(CrossPromoType type)
	{
		// The tokens stay set until CalculateCrossPromo clears them a day after the stored
		// cross-promo time.
		switch (type)
		{
			case CrossPromoType.FunnyFarm:
                _userData.CrossPromoToken = true;
				break;

            case CrossPromoType.Goodies:
                _userData.CrossPromoGoodiesToken = true;
                break;
		}

		WriteUserData();
	}

    public static int ConsumeEverydayGiftMoves()
    {
        // Hands out the stored gift moves once and zeroes them; saves only when there was
        // something to give.
        if (_userData.ExtraMovesGift > 0)
        {
            int result = _userData.ExtraMovesGift;
            _userData.ExtraMovesGift = 0;
            WriteUserData();
            return result;
        }
        else
        {
            return 0;
        }
    }

    public static void OpenSeason(int season)
    {
        _userData.Seasons[season].IsOpened = true;
        // Season 1 opens for free and any other season costs 750 coins; the coin event fires
        // either way.
        if (season != 1)
        {
            _userData.Coins -= 750;
        }
        FireOnCoinsChangedEvent();
        WriteUserData();
    }

    public static void ReportPurchaseForAction(float price, PurchaseType type)
    {
        // Once the first-action flag is set, every later purchase stamps SpecialActionTime; before
        // that, only an ActionFirst purchase sets the flag, and no stamp is written.
        if (_userData.FistActionPurchased)
        {
            _userData.SpecialActionTime = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
        }
        else
        {
            switch (type)
            {
                case PurchaseType.ActionFirst:
                    _userData.FistActionPurchased = true;
                    break;
            }
        }

	    // These types end the running time offer. This happens before TotalPurchased grows below,
	    // so the recalculation inside still uses the old total.
	    if (type == PurchaseType.Action3 || type == PurchaseType.Action4 || type == PurchaseType.ActionVip2 || type == PurchaseType.CristmasSale || type == PurchaseType.CristmasSaleBonus)
	    {
	        ReportOfferPurchsed();
	    }

        OfferUserDataHolder.ReportOfferPurchased(type);
        SpecialSeasonOfferDataHolder.ReportOfferPurchased(type);

		// The total sets the offer tier: 0, below 20, or 20 and up.
		_userData.TotalPurchased += price;
		WriteUserData();
    }

    public static void OnQuestRewardCompleted()
    {
        _userData.Coins += 300;
        FireOnCoinsChangedEvent();
        WriteUserData();
    }

    public static void OnRequestSended()
    {
        _userData.Coins += 10;
        FireOnCoinsChangedEvent();
        WriteUserData();
    }

	public static void RefreshUserProgress(SyncHelper helper, ServerDataModel.SocialPlayerData remoteData)
	{
        // The helper merges remote progress into the profile first; a syncCoins value below 0
        // leaves the local coins as they are.
        helper.ChangeUserProgress(_userData, remoteData);
        if (remoteData.data.player.syncCoins >= 0)
        {
            _userData.Coins = remoteData.data.player.syncCoins;
            FireOnCoinsChangedEvent();
        }
        WriteUserData();
	}

    public static void PrepareMessage(SyncHelper helper, UserChangeType changeType, AuthenticationMessage message)
    {
        helper.PrepareMessage(_userData, message.@params);
    }

    public static void ResetProgress()
    {
        // Rebuilds all seasons with only season 0 opened and clears the tutorial flags; coins,
        // boosters, tickets and timers are kept.
        _userData.Seasons = new PlayerData.Season[UserData.SEASONS_COUNT];
        for (int i = 0; i < _userData.Seasons.Length; i++)
        {
            _userData.Seasons[i] = new PlayerData.Season();
            if (i == 0)
            {
                _userData.Seasons[i].IsOpened = true;
            }
        }

        _userData.TutorialSelectionComplete = false;
        _userData.TutorialNormalModeComplete = false;
        _userData.TutorialJarModeComplete = false;
        _userData.TutorialTimeModeComplete = false;

        WriteUserData();
    }

    public static void ConsumeCristmasSaleBonus()
    {
        _userData.Coins += 500;
        FireOnCoinsChangedEvent();
        WriteUserData();
    }

	private static void CalculateDailyBonus()
	{        
		// More than 1440 minutes since the stored visit clears the gift token and restamps the
		// visit; a missing stamp is set to now without touching the token. Saves only in those two
		// cases.
		if (!string.IsNullOrEmpty(_userData.DailyBonusVistTime))
		{
			var checkTime = DateTime.Parse(_userData.DailyBonusVistTime);
			var span = DateTime.Now - checkTime;

			if (span.TotalMinutes > 1440)
			{
				_userData.DailyGiftToken = false;
				_userData.DailyBonusVistTime = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
				WriteUserData();
			}
		}
		else
		{
		    _userData.DailyBonusVistTime = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
		    WriteUserData();
		}

		
	}

    public static int GetDailyBonusNumber()
    {
        return _userData.DailyBonusNumber;
    }

    public static void ConsumeDailyBonus(RewardData data)
    {
        _userData.DailyGiftToken = true;

        // DailyBonusNumber cycles from 0 to 13: at 13, 13 + 1 is not below 14, so it wraps to 0.
        if (_userData.DailyBonusNumber + 1 < 14)
        {
            _userData.DailyBonusNumber++;
        }
        else
        {
            _userData.DailyBonusNumber = 0;
        }

		foreach (var r in data.GetRewards())
		{
			switch (r.Key)
			{
				case RewardType.Coins:
					_userData.Coins += r.Value;
					break;

				case RewardType.Hoop:
					_userData.Hoops += r.Value;
					break;

				case RewardType.Dolphin:
					_userData.Dolphins += r.Value;
					break;

				case RewardType.Tornado:
					_userData.Tornados += r.Value;
					break;

				case RewardType.Steps:
					// Steps replaces the stored gift moves instead of adding to them.
					_userData.ExtraMovesGift = r.Value;
					break;

                case RewardType.ScratchTicket:
                    _userData.ScratchTickets += r.Value;
                    break;
			}
		}

		// Both stamps are set to now, so the local and remote checks each wait another 1440
		// minutes.
		_userData.DailyBonusRemoteTime = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
		_userData.DailyBonusVistTime = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
		WriteUserData();
		FireOnCoinsChangedEvent();
    }

    public static bool IsDailyBonusToken()
    {
        return _userData.DailyGiftToken;
    }

    public static bool IsDailyBonusAvaliableRemote(DateTime time)
    {
        // Compares against a time supplied by the caller rather than the local clock; strictly
        // more than 1440 minutes is needed, and a missing stamp means the bonus is available.
        if(string.IsNullOrEmpty(_userData.DailyBonusRemoteTime))
            return true;

        var checkTime = DateTime.Parse(_userData.DailyBonusRemoteTime);
        var span = time - checkTime;

        if (span.TotalMinutes > 1440)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

	public static void AddSpecialSeasonReward()
	{
        // Adds 500 coins and one of each booster.
        _userData.Coins += 500;
        _userData.Hoops ++;
        _userData.Dolphins ++;
        _userData.Tornados ++;
		
        FireOnCoinsChangedEvent();
        
        Debug.Log("AddMarchReward");
        WriteUserData();
	}

	public static void BuyMakeWord2016OfferChip()
	{
		// Takes 100 coins with no balance check here.
		_userData.Coins -= 100;
        WriteUserData();
        FireOnCoinsChangedEvent();
	}

}
