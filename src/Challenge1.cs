/*
 * Defines an award-less challenge that is met when a single run on a difficulty 2 level covers a
 * distance of at least 500, judged by the shared single-run distance check.
 */
using UnityEngine;

public class Challenge1 : ChallengeBase
{
	public Challenge1()
	{
		challengeId = "Chl_single_2star_500m";
		challengeDescription = "Travel 500m in a single run on a ** level!";

		hasAward = false;
		awardDescription = string.Empty;

		requiredAmount = 500;

		requiredLevelDifficulty = 2;
	}

	public override bool IsFulllfilled( LevelData levelData, PlayerData fullPlayerData, PlayerData.PlayerStatistics playerDataLastLevel )
	{
		return ChallengeUtils.SingleLevelDistanceAtDifficultyCheck( this, levelData, fullPlayerData, playerDataLastLevel );
	}
}
