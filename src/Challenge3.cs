/*
 * Defines an award-less challenge that is met when one run on a difficulty 2 level reaches a
 * distance of at least 2500, using the same single-run distance check as Challenge1 and
 * Challenge2.
 */
using UnityEngine;

public class Challenge3 : ChallengeBase
{
	public Challenge3()
	{
		challengeId = "Chl_single_2star_2500m";
		challengeDescription = "Travel 2.5km in a single run on a ** level!";

		hasAward = false;
		awardDescription = string.Empty;

		requiredAmount = 2500;

		requiredLevelDifficulty = 2;
	}
	
	public override bool IsFulllfilled( LevelData levelData, PlayerData fullPlayerData, PlayerData.PlayerStatistics playerDataLastLevel )
	{
		return ChallengeUtils.SingleLevelDistanceAtDifficultyCheck( this, levelData, fullPlayerData, playerDataLastLevel );
	}
}
