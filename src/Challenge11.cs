/*
 * Defines an award-less challenge that is met once the player's lifetime number of level completes
 * reaches 10, as ChallengeUtils.TotalLevelEndsCheck compares it with requiredAmount.
 */
using UnityEngine;

public class Challenge11 : ChallengeBase
{
	public Challenge11()
	{
		challengeId = "Chl_total_10finishlevel";
		challengeDescription = "Earn 10 checkered flags in total!";
		
		hasAward = false;
		awardDescription = string.Empty;
		
		requiredAmount = 10;
		
		requiredLevelDifficulty = -1;
	}
	
	public override bool IsFulllfilled( LevelData levelData, PlayerData fullPlayerData, PlayerData.PlayerStatistics playerDataLastLevel )
	{
		return ChallengeUtils.TotalLevelEndsCheck( this, levelData, fullPlayerData, playerDataLastLevel );
	}
}
