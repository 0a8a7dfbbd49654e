/*
 * Counts destroyed tiles per item type during a match and reports them as incremental Google Play
 * Games achievements, and keeps a win streak that unlocks win-count achievements. SendItemsLoop,
 * run as a coroutine, flushes one type's pending count every two seconds until EndBattle marks the
 * match over; EndBattle then flushes all remaining counts. ReportLevelStart sets NeedReset before
 * a level and only a reported win clears it, so a level that never reaches a reported win resets
 * the streak on the next start. The streak data is loaded and written through PlayerPrefsSaver.
 */
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GameAchievementsHelper
{
	/// <summary>
	/// Maps each fish item type to its achievement id; types not listed here are counted but never
	/// sent.
	/// </summary>
	private Dictionary<ItemType, string> _itemsAchievements;
	/// <summary>
	/// Pending destroyed-tile counts per type; SendAchievement sends a count and then zeroes it.
	/// </summary>
	private Dictionary<ItemType, int> _itemProgress;

	#region debug

	private Dictionary<ItemType, int> _itemProgressTotal;
	private Dictionary<ItemType, int> _sended;

	#endregion

	/// <summary>
	/// Win-streak thresholds mapped to their achievement ids.
	/// </summary>
	private Dictionary<int, string> _levelAchievemets;
	private GameAchievementsData _data;
	private bool _isMatchEnds;
	private bool _debug;

	public GameAchievementsHelper()
	{
		_itemProgress = new Dictionary<ItemType, int>();
		_itemsAchievements = new Dictionary<ItemType, string>();
		_itemsAchievements.Add(ItemType.FishRed, "ACHIEVEMENT_ID_FISH_RED");
		_itemsAchievements.Add(ItemType.FishGreen, "ACHIEVEMENT_ID_FISH_GREEN");
		_itemsAchievements.Add(ItemType.FishBlue, "ACHIEVEMENT_ID_FISH_BLUE");
		_itemsAchievements.Add(ItemType.FishYellow, "ACHIEVEMENT_ID_FISH_YELLOW");
		_itemsAchievements.Add(ItemType.FishPurple, "ACHIEVEMENT_ID_FISH_PURPLE");
		_itemsAchievements.Add(ItemType.FishOrange, "ACHIEVEMENT_ID_FISH_ORANGE");
		_itemsAchievements.Add(ItemType.FishWhite, "ACHIEVEMENT_ID_FISH_WHITE");

		_levelAchievemets = new Dictionary<int, string>();
		_levelAchievemets.Add(5, "ACHIEVEMENT_ID_WINS_5");
		_levelAchievemets.Add(10, "ACHIEVEMENT_ID_WINS_10");
		_levelAchievemets.Add(15, "ACHIEVEMENT_ID_WINS_15");
		_levelAchievemets.Add(20, "ACHIEVEMENT_ID_WINS_20");
		_levelAchievemets.Add(30, "ACHIEVEMENT_ID_WINS_30");

		_data = PlayerPrefsSaver.ReadGameAchievementsData();

		if (_debug)
		{
			_itemProgressTotal = new Dictionary<ItemType, int>();
			_sended = new Dictionary<ItemType, int>();
		}
	}

	public void OnTileDestroyed(ItemType type)
	{
		if (_debug)
		{
			Debug.Log("[GameAchievementsHelper]: OnTileDestroyed" + type);
		}
		// A type seen for the first time starts at zero before the increment.
		if (!_itemProgress.ContainsKey(type))
		{
			_itemProgress.Add(type, 0);
		}

		if (_debug)
		{
			if (!_itemProgressTotal.ContainsKey(type))
			{
				_itemProgressTotal.Add(type, 0);
			}
			_itemProgressTotal[type]++;
		}
		_itemProgress[type]++;
	}

	public void ReportLevelStart()
	{
		// A previous start that was not followed by a reported win drops the streak to zero.
		if (_data.NeedReset)
		{
			if (_debug)
			{
				Debug.Log("[GameAchievementsHelper]: reset wins in row");
			}
			_data.WinInRow = 0;
		}
		// Set before every level; only a reported win in EndBattle clears it.
		_data.NeedReset = true;
		WriteData();
	}
	
	public void EndBattle(EndBattleResult result)
	{
		// Makes SendItemsLoop stop at its next check.
		_isMatchEnds = true;
		// Keys are copied to a list because SendAchievement writes into the dictionary, which
		// would invalidate an enumerator over its live keys.
		var types = new List<ItemType>(_itemProgress.Keys);
		foreach(var type in types)
		{
			if (_itemProgress[type] > 0)
			{
				SendAchievement(type);
			}
		}
		// debug
		if (_debug)
		{
			foreach(var type in types)
			{
				Debug.Log(string.Format("{0}: {1}, {2}", type, _itemProgressTotal[type], _sended[type]));
			}
		}
		// The streak and NeedReset change only when reporting is possible, so a match played while
		// signed out leaves both as they were.
		if (CanReportAchievement()					 )
		{
			if (result.levelWinData.IsWin)
			{
				// level achievement
				_data.WinInRow++;
				// Every threshold at or below the streak is reported at full progress, so a streak
				// of 12 reports the 5 and 10 ids again on each win.
				foreach (var item in _levelAchievemets)
				{
					if (_data.WinInRow >= item.Key)
					{
						if (_debug)
						{
							Debug.Log("[GameAchievementsHelper]: add level achievement : " + item.Value);
						}
						Social.ReportProgress(item.Value, 100.0f, null);
					}
				}
				_data.NeedReset = false;
			}
			else
			{
				_data.WinInRow = 0;
			}
			WriteData();
		}
	}

	private string GetAchievementNameWithItemType(ItemType type)
	{
		if (_itemsAchievements.ContainsKey(type))
		{
			return _itemsAchievements[type];
		}
		return string.Empty;
	}

	/// <summary>
	/// True only when Google Play Games is the active social platform and the local user is signed
	/// in.
	/// </summary>
	private bool CanReportAchievement()
	{
		if ((Social.Active != null) && (PlayGamesPlatform.Instance == Social.Active) && (Social.localUser.authenticated))
		{
			return true;
		}
		return false;
	}

	private void WriteData()
	{
		PlayerPrefsSaver.WriteGameAchievementsData (_data);
	}

	/// <summary>
	/// Sends the pending count of at most one type per pass: the first type with a count above
	/// zero, in the dictionary's enumeration order. It then waits two seconds, and it ends once
	/// EndBattle has run.
	/// </summary>
	public IEnumerator SendItemsLoop()
	{
		while (true) 
		{
			if (!_isMatchEnds) 
			{
				var types = new List<ItemType>(_itemProgress.Keys);
				foreach(var type in types)
				{
					if (_itemProgress[type] > 0)
					{
						SendAchievement(type);
						break;
					}
				}
				yield return new WaitForSeconds(2.0f);
			} 
			else 
			{
				break;
			}
		}
	}

	private void SendAchievement(ItemType type)
	{
		// While signed out, the counts stay pending for a later call.
		if (!CanReportAchievement ()) 
		{
			return;
		}
		var achievement = GetAchievementNameWithItemType(type);
		if (!string.IsNullOrEmpty(achievement))
		{
			// The whole pending amount goes as one increment, with no callback.
			PlayGamesPlatform.Instance.IncrementAchievement (achievement, _itemProgress [type], null);
		}
		
		if (_debug){
			if (!_sended.ContainsKey(type))
			{
				_sended.Add(type, 0);
			}
			_sended[type] += _itemProgress[type];
			Debug.Log("[GameAchievementsHelper]: try report achievement: " + type + " - " + _itemProgress[type]);
		}
		// Zeroed even for types with no achievement id, so their counts are dropped.
		_itemProgress[type] = 0;
	}
}
