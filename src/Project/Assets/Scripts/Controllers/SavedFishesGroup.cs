/*
 * One page of season subgroups. RefreshSeason turns on the group and each subgroup, giving
 * subgroup i the season page * SEASON_PER_SCREEN + i. DisableGroup hides the whole page.
 */
using UnityEngine;

public class SavedFishesGroup : MonoBehaviour {
	
	public SavedFishesSubgroup[] subgroups;

	public void RefreshSeason(int screenIndex)
	{
		for(int i = 0; i < subgroups.Length; ++ i)
		{
			// For example, screen 2 gives subgroup 1 the season 9.
			int season = screenIndex * SavedFishesController.SEASON_PER_SCREEN + i;

			gameObject.SetActive(true);
			subgroups[i].gameObject.SetActive(true);
			subgroups[i].EnableItem(season);
		}
	}

	public void DisableGroup()
	{
		gameObject.SetActive(false);
	}
	
	public SavedFishesSubgroup[] GetSubgroups(){ return subgroups; }
}
