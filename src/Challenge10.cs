/*
 * Defines a challenge that is met once the player's lifetime total of picked batteries, shields
 * and boosts together reaches 1000. Completing it unlocks the level named Desert_Level through
 * GameManager.
 */
using UnityEngine;

public class Challenge10 : ChallengeBase
{
	public Challenge10()
	{
		challengeId = "Chl_total_1000powerups";
		challengeDescription = "Collect 1000 power-ups in total!";
		
		hasAward = true;
		awardDescription = "Rocky Desert unlocked!";
		
		requiredAmount = 1000;
		
		requiredLevelDifficulty = -1;
	}
	
	public override bool IsFulllfilled( LevelData levelData, PlayerData fullPlayerData, PlayerData.PlayerStatistics playerDataLastLevel )
	{
		return ChallengeUtils.TotalPowerupsPickedCheck( this, levelData, fullPlayerData, playerDataLastLevel );
	}

	public override void ApplyAward()
	{
		GameManager.instance.UnlockLevel( "Desert_Level" );
	}
}
