/*
 * Defines an award-less challenge that is met once the player's lifetime count of destroyed
 * snowmen reaches 100, as ChallengeUtils.TotalDestroyedSnowman compares it with requiredAmount.
 */
using UnityEngine;

public class Challenge14 : ChallengeBase
{
	public Challenge14()
	{
		challengeId = "Chl_total_100snowmen";
		challengeDescription = "Break 100 snowmen!";
		
		hasAward = false;
		awardDescription = string.Empty;
		
		requiredAmount = 100;
		
		requiredLevelDifficulty = -1;
	}
	
	public override bool IsFulllfilled( LevelData levelData, PlayerData fullPlayerData, PlayerData.PlayerStatistics playerDataLastLevel )
	{
		return ChallengeUtils.TotalDestroyedSnowman( this, levelData, fullPlayerData, playerDataLastLevel );
	}
}
