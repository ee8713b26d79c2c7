/*
 * Provides the fulfilment tests that the challenge classes delegate to. Single-run tests require
 * the level's difficulty to equal the challenge's required difficulty, and then compare the last
 * level's statistics with the required amount. Total tests ignore the level and compare the
 * statistics held in the full player data. Every comparison is inclusive (>=).
 */
using UnityEngine;

public static class ChallengeUtils
{
	public static bool SingleLevelDistanceAtDifficultyCheck( ChallengeBase challenge, LevelData levelData, PlayerData fullPlayerData, PlayerData.PlayerStatistics playerDataLastLevel )
	{
		// For example, a challenge with difficulty 2 and amount 500 passes for a run of 500 or
		// more on a difficulty 2 level, but fails for a 600 run on a difficulty 3 level.
		if( challenge.GetRequiredLevelDifficulty() == levelData.difficulty )
		{
			if( playerDataLastLevel.distanceTravelled >= challenge.GetRequiredAmount() )
			{
				return true;
			}
		}
		return false;
	}

	public static bool SingleLevelNumKnockedCarsAtDifficultyCheck( ChallengeBase challenge, LevelData levelData, PlayerData fullPlayerData, PlayerData.PlayerStatistics playerDataLastLevel )
	{
		if( challenge.GetRequiredLevelDifficulty() == levelData.difficulty )
		{
			// This uses the same difficulty gate as the distance check, but counts knocked
			// vehicles from the last level only.
			if( playerDataLastLevel.numberOfKnockedVehicles >= challenge.GetRequiredAmount() )
			{
				return true;
			}
		}
		return false;
	}

	public static bool TotalDistanceCheck( ChallengeBase challenge, LevelData levelData, PlayerData fullPlayerData, PlayerData.PlayerStatistics playerDataLastLevel )
	{
		// This reads the full player data's statistics rather than the last level's, so levelData
		// and playerDataLastLevel are unused.
		if( fullPlayerData.playerStatistics.distanceTravelled >= challenge.GetRequiredAmount() )
		{
			return true;
		}
		return false;
	}

	public static bool TotalPowerupsPickedCheck( ChallengeBase challenge, LevelData levelData, PlayerData fullPlayerData, PlayerData.PlayerStatistics playerDataLastLevel )
	{
		// Batteries, shields and boosts count equally toward the sum. For example, 400 + 300 + 300
		// = 1000 meets a requirement of 1000.
		int result = fullPlayerData.playerStatistics.numberOfBatteriesPicked + fullPlayerData.playerStatistics.numberOfShieldsPickedUp  + fullPlayerData.playerStatistics.numberOfBoostsPickedUp;

		if( result >= challenge.GetRequiredAmount() )
		{
			return true;
		}
		return false;
	}

	public static bool TotalLevelEndsCheck( ChallengeBase challenge, LevelData levelData, PlayerData fullPlayerData, PlayerData.PlayerStatistics playerDataLastLevel )
	{
		if( fullPlayerData.playerStatistics.numberOfLevelCompletes >= challenge.GetRequiredAmount() )
		{
			return true;
		}
		return false;
	}

	public static bool TotalRampJumpsCheck( ChallengeBase challenge, LevelData levelData, PlayerData fullPlayerData, PlayerData.PlayerStatistics playerDataLastLevel )
	{
		if( fullPlayerData.playerStatistics.numberOfBigRampJumps >= challenge.GetRequiredAmount() )
		{
			return true;
		}
		return false;
	}

	public static bool TotalKnockedVehicles( ChallengeBase challenge, LevelData levelData, PlayerData fullPlayerData, PlayerData.PlayerStatistics playerDataLastLevel )
	{
		if( fullPlayerData.playerStatistics.numberOfKnockedVehicles >= challenge.GetRequiredAmount() )
		{
			return true;
		}
		return false;
	}

	public static bool TotalDestroyedSnowman( ChallengeBase challenge, LevelData levelData, PlayerData fullPlayerData, PlayerData.PlayerStatistics playerDataLastLevel )
	{
		if( fullPlayerData.playerStatistics.numberOfDestroyedSnowman >= challenge.GetRequiredAmount() )
		{
			return true;
		}
		return false;
	}
}
