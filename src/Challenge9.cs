/*
 * Defines an award-less challenge that is met once the distance in the full player data's
 * statistics reaches 50000. The last level's statistics play no part in the check.
 */
using UnityEngine;

public class Challenge9 : ChallengeBase
{
	public Challenge9()
	{
		challengeId = "Chl_total_50000m";
		challengeDescription = "Travel 50km in total!";
		
		hasAward = false;
		awardDescription = string.Empty;
		
		requiredAmount = 50000;
		
		requiredLevelDifficulty = -1;
	}
	
	public override bool IsFulllfilled( LevelData levelData, PlayerData fullPlayerData, PlayerData.PlayerStatistics playerDataLastLevel )
	{
		return ChallengeUtils.TotalDistanceCheck( this, levelData, fullPlayerData, playerDataLastLevel );
	}
}
