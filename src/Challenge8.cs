/*
 * Defines an award-less challenge that is met when one run on a difficulty 3 level knocks at least
 * 25 vehicles. A 25-knock run on a difficulty 2 level meets only Challenge4 instead.
 */
using UnityEngine;

public class Challenge8 : ChallengeBase
{
	public Challenge8()
	{
		challengeId = "Chl_single_3star_25knocks";
		challengeDescription = "Knock 25 vehicles in a single run on a *** level!";
		
		hasAward = false;
		awardDescription = string.Empty;
		
		requiredAmount = 25;
		
		requiredLevelDifficulty = 3;
	}
	
	public override bool IsFulllfilled( LevelData levelData, PlayerData fullPlayerData, PlayerData.PlayerStatistics playerDataLastLevel )
	{
		return ChallengeUtils.SingleLevelNumKnockedCarsAtDifficultyCheck( this, levelData, fullPlayerData, playerDataLastLevel );
	}
}
