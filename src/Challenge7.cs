/*
 * Defines an award-less challenge that is met when one run on a difficulty 3 level reaches a
 * distance of at least 5000, judged from the last level's statistics by the shared distance check.
 */
using UnityEngine;

public class Challenge7 : ChallengeBase
{
	public Challenge7()
	{
		challengeId = "Chl_single_3star_5000m";
		challengeDescription = "Travel 5km in a single run on a *** level!";

		hasAward = false;
		awardDescription = string.Empty;

		requiredAmount = 5000;

		requiredLevelDifficulty = 3;
	}
	
	public override bool IsFulllfilled( LevelData levelData, PlayerData fullPlayerData, PlayerData.PlayerStatistics playerDataLastLevel )
	{
		return ChallengeUtils.SingleLevelDistanceAtDifficultyCheck( this, levelData, fullPlayerData, playerDataLastLevel );
	}
}
