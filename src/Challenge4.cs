/*
 * Defines an award-less challenge that is met when one run on a difficulty 2 level knocks at least
 * 25 vehicles. The check reads the last level's statistics, not the lifetime totals.
 */
using UnityEngine;

public class Challenge4 : ChallengeBase
{
	public Challenge4()
	{
		challengeId = "Chl_single_2star_25knocks";
		challengeDescription = "Knock 25 vehicles in a single run on a ** level!";
		
		hasAward = false;
		awardDescription = string.Empty;
		
		requiredAmount = 25;
		
		requiredLevelDifficulty = 2;
	}
	
	public override bool IsFulllfilled( LevelData levelData, PlayerData fullPlayerData, PlayerData.PlayerStatistics playerDataLastLevel )
	{
		return ChallengeUtils.SingleLevelNumKnockedCarsAtDifficultyCheck( this, levelData, fullPlayerData, playerDataLastLevel );
	}
}
