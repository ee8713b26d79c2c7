/*
 * Keeps the registered challenges and, after a level, checks each unfinished one against the level
 * and player data. Newly met challenges are marked done, awarded if they carry an award, and
 * queued in wonChallenges. Callers drain that queue front to back with GetNextWonChallenge and
 * RemoveCurrentWonChallenge. Lookups and checks find nothing until RegisterChallenges has filled
 * the list.
 */
using System.Collections.Generic;

public class ChallengeManager
{
	private List< ChallengeBase > challenges = new List<ChallengeBase>();

	private List< ChallengeBase > wonChallenges;

	public List< ChallengeBase > GetChallengeList()
	{
		return challenges;
	}

	public List< ChallengeBase > CheckChallenges( LevelData levelData, PlayerData fullPlayerData, PlayerData.PlayerStatistics playerDataLastLevel )
	{
		List< ChallengeBase > result = new List< ChallengeBase >();

		foreach( ChallengeBase chl in challenges )
		{
			// Skipping challenges already done keeps each one from being won or awarded twice.
			if( !chl.IsDone() )
			{
				if( chl.IsFulllfilled( levelData, fullPlayerData, playerDataLastLevel ) )
				{
					chl.MarkAsDone();

					result.Add( chl );

					if( chl.HasAward() )
					{
						chl.ApplyAward();
					}
				}
			}
		}

		// Each check replaces the queue, so wins not yet consumed from an earlier call are
		// dropped.
		wonChallenges = result;

		return wonChallenges;
	}

	public ChallengeBase GetNextWonChallenge()
	{
		if( wonChallenges == null ||  wonChallenges.Count == 0 )
		{
			return null;
		}
		else
		{
			return wonChallenges[ 0 ];
		}
	}

	public void RemoveCurrentWonChallenge()
	{
		if( wonChallenges == null || wonChallenges.Count == 0 )
		{
			return;
		}

		wonChallenges.RemoveAt( 0 );
	}

	public List< ChallengeBase > GetWonChallenges()
	{
		return wonChallenges;
	}

	public ChallengeBase GetChallengeById( string challengeId )
	{
		foreach( ChallengeBase chl in challenges )
		{
			// Returns the first match, comparing ids with exact, case-sensitive string equality.
			if( chl.GetId().Equals( challengeId ) )
			{
				return chl;
			}
		}
		return null;
	}

	public bool IsChallengeDone( string challengeId )
	{
		foreach( ChallengeBase chl in challenges )
		{
			if( chl.GetId().Equals( challengeId ) && chl.IsDone() )
			{
				return true;
			}
		}
		return false;
	}

	public void RegisterChallenges()
	{
		// Calling this more than once adds a second instance of every challenge.
		challenges.Add( new Challenge1() );
		challenges.Add( new Challenge2() );
		challenges.Add( new Challenge3() );
		challenges.Add( new Challenge4() );
		challenges.Add( new Challenge5() );
		challenges.Add( new Challenge6() );
		challenges.Add( new Challenge7() );
		challenges.Add( new Challenge8() );
		challenges.Add( new Challenge9() );
		challenges.Add( new Challenge10() );
		challenges.Add( new Challenge11() );
		challenges.Add( new Challenge12() );
		challenges.Add( new Challenge13() );
		challenges.Add( new Challenge14() );
	}
}
