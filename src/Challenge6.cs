/*
 * Defines an award-less challenge that is met when one run on a difficulty 3 level covers a
 * distance of at least 2500. The comparison is inclusive, so a run of exactly 2500 qualifies.
 */
using UnityEngine;

public class Challenge6 : ChallengeBase
{
	public Challenge6()
	{
		challengeId = "Chl_single_3star_2500m";
		challengeDescription = "Travel 2.5km in a single run on a *** level!";

		hasAward = false;
		awardDescription = string.Empty;

		requiredAmount = 2500;

		requiredLevelDifficulty = 3;
	}
	
	public override bool IsFulllfilled( LevelData levelData, PlayerData fullPlayerData, PlayerData.PlayerStatistics playerDataLastLevel )
	{
		return ChallengeUtils.SingleLevelDistanceAtDifficultyCheck( this, levelData, fullPlayerData, playerDataLastLevel );
	}
}
