/*
 * Holds the data and done flag that every challenge shares. Subclasses fill the protected fields
 * in their constructors and supply IsFulllfilled, while ChallengeManager reads the getters and
 * sets the flag through MarkAsDone or SetState.
 */
using UnityEngine;

public abstract class ChallengeBase
{
	protected bool isDone = false;

	protected string challengeId = string.Empty;
	protected string challengeDescription = string.Empty;
	protected string awardDescription = string.Empty;

	protected bool hasAward = false;

	protected int requiredAmount = 1;
	/// <summary>
	/// Challenges whose checks ignore the level use -1 here. The single-run checks instead require
	/// this value to equal the level's difficulty.
	/// </summary>
	protected int requiredLevelDifficulty = -1;

	public abstract bool IsFulllfilled( LevelData levelData, PlayerData fullPlayerData, PlayerData.PlayerStatistics playerDataLastLevel );

	public virtual void ApplyAward()
	{
	}

	public bool HasAward()
	{
		return hasAward;
	}

	public string GetId()
	{
		return challengeId;
	}

	public string GetDescription()
	{
		return challengeDescription;
	}

	public string GetAwardDescription()
	{
		return awardDescription;
	}

	public int GetRequiredAmount()
	{
		return requiredAmount;
	}

	public int GetRequiredLevelDifficulty()
	{
		return requiredLevelDifficulty;
	}
	
	public bool IsDone()
	{
		return isDone;
	}

	public void MarkAsDone()
	{
		isDone = true;
	}

	public void SetState( bool state )
	{
		isDone = state;
	}
}
