/*
 * Maps task and reward types to sprite names as plain string lookups. A type without a case
 * returns an empty string, so callers get "" rather than an error for an unmapped value.
 */
using UnityEngine;

public class SpriteHelper {
	
	public static string GetTaskSpriteName (TaskType type, SpecialSeasonMode mode) {
		switch (type) {
		case TaskType.anyColor:
			return "taskFishAny";
		case TaskType.package:
			return "taskPackage";
		case TaskType.jar:
			return "taskJar";
		case TaskType.boot:
			return "taskBoot";
		case TaskType.red:
			return "taskFishRed";
		case TaskType.green:
			return "taskFishGreen";
		case TaskType.blue:
			return "taskFishBlue";
		case TaskType.yellow:
			return "taskFishYellow";
		case TaskType.purple:
			return "taskFishPurple";
		case TaskType.orange:
			return "taskFishOrange";
		case TaskType.white:
			return "taskFishWhite";
		case TaskType.anchor:
			return "taskAnchor";
		case TaskType.bottle:
			return "taskBottle";
		case TaskType.wheel:
			return "taskWheel";
		case TaskType.star:
			return "taskStar";
		case TaskType.turtle:
			return "taskTurtle";
		case TaskType.crab:
			return "taskCrab";
		case TaskType.eel:
			// The special season mode matters only for the two eel types: under March2016 they use
			// the special eel sprites, and in any other mode the normal ones.
			return (mode == SpecialSeasonMode.March2016) ? "taskEelSpecial" : "taskEel";
		case TaskType.eel_royal:
			return (mode == SpecialSeasonMode.March2016) ? "taskEelSpecialRoyal" : "taskEelRoyal";
		case TaskType.bossSpecial:
			return "taskSpecialBoss";
		case TaskType.seaweed:
			return "taskSeaweed";
		case TaskType.lifebuoy_red:
			return "taskLifebuoy_red";
		case TaskType.lifebuoy_blue:
			return "taskLifebuoy_blue";
		default:
			return string.Empty;
		}
	}

	public static string GetRewardSpriteName (RewardType rewardType) {
		switch (rewardType) {
		case RewardType.Coins:
			return "coin_reward";
		case RewardType.Hoop:
			return "hoop_reward";
		case RewardType.Dolphin:
			return "dolphin_reward";
		case RewardType.Tornado:
			return "tornado_reward";
		// Steps rewards use the moves sprite; types without a case here, such as Time, get the
		// empty name.
		case RewardType.Steps:
			return "moves_reward";
		case RewardType.ScratchTicket:
			return "scratch_ticket_reward";
		default:
			return string.Empty;
		}
	}
}
