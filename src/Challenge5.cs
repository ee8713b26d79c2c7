/*
 * Defines an award-less challenge that is met when one run on a difficulty 3 level covers a
 * distance of at least 1000. A matching run on any other difficulty does not count.
 */
using UnityEngine;

public class Challenge5 : ChallengeBase
{
	public Challenge5()
	{
		challengeId = "Chl_single_3star_1000m";
		challengeDescription = "Travel 1km in a single run on a *** level!";
		
		hasAward = false;
		awardDescription = string.Empty;
		
		requiredAmount = 1000;
		
		requiredLevelDifficulty = 3;
	}
	
	public override bool IsFulllfilled( LevelData levelData, PlayerData fullPlayerData, PlayerData.PlayerStatistics playerDataLastLevel )
	{
		return ChallengeUtils.SingleLevelDistanceAtDifficultyCheck( this, levelData, fullPlayerData, playerDataLastLevel );
	}
}
