/*
 * Holds a serializable snapshot of the player's lifetime statistics plus per-challenge and
 * per-level progress. ReadFrom copies the live PlayerData statistics, challenge list and level
 * list into plain fields and string-keyed dictionaries before saving, and WriteTo copies them back
 * onto the live objects after loading. Challenges are matched by their id and levels by levelKey,
 * so restoring progress depends on those keys staying the same between saves.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// The Serializable attribute lets the binary formatter in DataManager write and read this class
/// with all its public fields.
/// </summary>
[Serializable]
public class PermanentPlayerData
{
	public int totalDistanceTravelled;
	
	public int numberOfLevelCompletes;
	

	public int numberOfJumps;

	public int numberOfBatteriesPicked;

	public int numberOfRampJumps;

	public int numberOfBigRampJumps;

	public int numberOfFailedJumps;
	
	public int numberOfShieldsPickedUp;

	public int numberOfShieldsUsed;

	public int numberOfBoostsPickedUp;

	public int numberOfKnocks;

	public int numberOfKnockedVehicles;

	public int numberOfDestroyedObjects;

	public int numberOfDestroyedSnowman;
	
	
	/// <summary>
	/// Maps each challenge id to whether that challenge is done.
	/// </summary>
	public Dictionary<string, bool> challengeInfos = new Dictionary<string, bool>();
	
	
	
	/// <summary>
	/// Maps each levelKey to the level's isLevelLocked flag, so true means locked.
	/// </summary>
	public Dictionary<string, bool> levelInfos = new Dictionary<string, bool>();

	public Dictionary<string, bool> levelCompletedInfos = new Dictionary<string, bool>();

	/// <summary>
	/// Maps each levelKey to the value GetBestDistance returned when the snapshot was taken.
	/// </summary>
	public Dictionary<string, int> levelBestDistanceInfos = new Dictionary<string, int>();


	public void ReadFrom(PlayerData playerData, List<ChallengeBase> challengeData, List<LevelData> levelData)
	{
		// Returns without changes only when all three inputs are null.
		if (playerData == null && challengeData == null && levelData == null)
		{
			return;
		}
		
		totalDistanceTravelled = playerData.playerStatistics.distanceTravelled;
		numberOfLevelCompletes = playerData.playerStatistics.numberOfLevelCompletes;
		numberOfJumps = playerData.playerStatistics.numberOfJumps;
		numberOfBatteriesPicked = playerData.playerStatistics.numberOfBatteriesPicked;
		numberOfRampJumps = playerData.playerStatistics.numberOfRampJumps;
		numberOfBigRampJumps = playerData.playerStatistics.numberOfBigRampJumps;
		numberOfFailedJumps = playerData.playerStatistics.numberOfFailedJumps;
		numberOfShieldsPickedUp = playerData.playerStatistics.numberOfShieldsPickedUp;
		numberOfShieldsUsed = playerData.playerStatistics.numberOfShieldsUsed;
		numberOfBoostsPickedUp = playerData.playerStatistics.numberOfBoostsPickedUp;
		numberOfKnocks = playerData.playerStatistics.numberOfKnocks;
		numberOfKnockedVehicles = playerData.playerStatistics.numberOfKnockedVehicles;
		numberOfDestroyedObjects = playerData.playerStatistics.numberOfDestroyedObjects;
		numberOfDestroyedSnowman = playerData.playerStatistics.numberOfDestroyedSnowman;
		
		// Clearing first lets the same instance be filled again; Dictionary.Add still throws if
		// two challenges report the same id.
		challengeInfos.Clear();
		foreach (ChallengeBase challenge in challengeData)
		{
			challengeInfos.Add(challenge.GetId(), challenge.IsDone());
		}
		
		
		// Each level adds one entry to all three level dictionaries under the same levelKey, so
		// after this loop the three maps share one key set.
		levelInfos.Clear();
		levelCompletedInfos.Clear();
		levelBestDistanceInfos.Clear();
		foreach (LevelData level in levelData)
		{
			levelInfos.Add(level.levelKey, level.isLevelLocked);
			levelCompletedInfos.Add(level.levelKey, level.WasLevelCompleted());
			levelBestDistanceInfos.Add(level.levelKey, level.GetBestDistance());
		}
	}
	
	
	public void WriteTo(PlayerData playerData, List<ChallengeBase> challengeData, List<LevelData> levelData)
	{
		playerData.playerStatistics.distanceTravelled = totalDistanceTravelled;
		playerData.playerStatistics.numberOfLevelCompletes = numberOfLevelCompletes;
		playerData.playerStatistics.numberOfJumps = numberOfJumps;
		playerData.playerStatistics.numberOfBatteriesPicked = numberOfBatteriesPicked;
		playerData.playerStatistics.numberOfRampJumps = numberOfRampJumps;
		playerData.playerStatistics.numberOfBigRampJumps = numberOfBigRampJumps;
		playerData.playerStatistics.numberOfFailedJumps = numberOfFailedJumps;
		playerData.playerStatistics.numberOfShieldsPickedUp = numberOfShieldsPickedUp;
		playerData.playerStatistics.numberOfShieldsUsed = numberOfShieldsUsed;
		playerData.playerStatistics.numberOfBoostsPickedUp = numberOfBoostsPickedUp;
		playerData.playerStatistics.numberOfKnocks = numberOfKnocks;
		playerData.playerStatistics.numberOfKnockedVehicles = numberOfKnockedVehicles;
		playerData.playerStatistics.numberOfDestroyedObjects = numberOfDestroyedObjects;
		playerData.playerStatistics.numberOfDestroyedSnowman = numberOfDestroyedSnowman;
		
		// Only challenges whose id appears in the saved data are updated; a challenge absent from
		// the save keeps its current state.
		foreach (ChallengeBase challenge in challengeData)
		{
			bool done = false;
			if (challengeInfos.TryGetValue(challenge.GetId(), out done))
			{
				challenge.SetState(done);
			}
		}
		
		// The three level lookups are independent, so a level missing from one dictionary still
		// receives the values held in the others.
		foreach (LevelData levelInfo in levelData)
		{
			bool isLocked = false;
			if (levelInfos.TryGetValue(levelInfo.levelKey, out isLocked))
			{
				levelInfo.isLevelLocked = isLocked;
			}
			bool isCompleted = false;
			if (levelCompletedInfos.TryGetValue(levelInfo.levelKey, out isCompleted))
			{
				levelInfo.SetLevelCompleteState(isCompleted);
			}
			int bestDistance = 0;
			if (levelBestDistanceInfos.TryGetValue(levelInfo.levelKey, out bestDistance))
			{
				levelInfo.UpdateBestDistancte(bestDistance);
			}
		}
	}
}
