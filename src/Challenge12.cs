/*
 * Defines an award-less challenge that is met once the player's lifetime count of big ramp jumps
 * reaches 50, as ChallengeUtils.TotalRampJumpsCheck compares it with requiredAmount.
 */
using UnityEngine;

public class Challenge12 : ChallengeBase
{
	public Challenge12()
	{
		challengeId = "Chl_total_50rampjumps";
		challengeDescription = "Execute 50 truck jumps in total!";
		
		hasAward = false;
		awardDescription = string.Empty;
		
		requiredAmount = 50;
		
		requiredLevelDifficulty = -1;
	}
	
	public override bool IsFulllfilled( LevelData levelData, PlayerData fullPlayerData, PlayerData.PlayerStatistics playerDataLastLevel )
	{
		return ChallengeUtils.TotalRampJumpsCheck( this, levelData, fullPlayerData, playerDataLastLevel );
	}
}
