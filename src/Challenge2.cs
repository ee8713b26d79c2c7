/*
 * Defines a challenge that is met when one run on a difficulty 2 level covers a distance of at
 * least 1000. Because hasAward is true, ChallengeManager calls ApplyAward, which unlocks the level
 * named Farm_Level.
 */
using UnityEngine;

public class Challenge2 : ChallengeBase
{
	public Challenge2()
	{
		challengeId = "Chl_single_2star_1000m";
		challengeDescription = "Travel 1km in a single run on a ** level!";

		hasAward = true;
		awardDescription = "Farm Road unlocked!";

		requiredAmount = 1000;

		requiredLevelDifficulty = 2;
	}

	public override bool IsFulllfilled( LevelData levelData, PlayerData fullPlayerData, PlayerData.PlayerStatistics playerDataLastLevel )
	{
		return ChallengeUtils.SingleLevelDistanceAtDifficultyCheck( this, levelData, fullPlayerData, playerDataLastLevel );
	}

	public override void ApplyAward()
	{
		GameManager.instance.UnlockLevel( "Farm_Level" );
	}
}
