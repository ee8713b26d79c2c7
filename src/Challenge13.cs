/*
 * Defines a challenge that is met once the player's lifetime count of knocked vehicles reaches
 * 200. Because hasAward is true, ChallengeManager then calls ApplyAward, which unlocks the level
 * named SnowyRoad_Level.
 */
using UnityEngine;

public class Challenge13 : ChallengeBase
{
	public Challenge13()
	{
		challengeId = "Chl_total_200knockedvehicles";
		challengeDescription = "Knock 200 vehicles in total!";
		
		hasAward = true;
		awardDescription = "Snow Road unlocked!";
		
		requiredAmount = 200;
		
		requiredLevelDifficulty = -1;
	}
	
	public override bool IsFulllfilled( LevelData levelData, PlayerData fullPlayerData, PlayerData.PlayerStatistics playerDataLastLevel )
	{
		return ChallengeUtils.TotalKnockedVehicles( this, levelData, fullPlayerData, playerDataLastLevel );
	}
	
	public override void ApplyAward()
	{
		GameManager.instance.UnlockLevel( "SnowyRoad_Level" );
	}
}
