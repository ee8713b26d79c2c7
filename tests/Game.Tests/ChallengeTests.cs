/*
 * Checks the challenge rules and the challenge manager. Single-run challenges count only at their
 * level difficulty and from a run threshold upward. Lifetime challenges read the player's
 * accumulated totals, not the run. Won challenges are reported once, in registration order, marked
 * done so later checks skip them, and their awards applied to the game's level definitions. The
 * won list is consumed from the front until it is empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ChallengeTests : GameTest
{
    /// <summary>
    /// Only distance and knocked vehicles are set; every other statistic keeps its default, so a
    /// challenge on another counter can't pass by accident.
    /// </summary>
    static PlayerData.PlayerStatistics Run(int distance, int knocks)
    {
        return new PlayerData.PlayerStatistics { distanceTravelled = distance, numberOfKnockedVehicles = knocks };
    }

    [Fact]
    public void SingleRunChallengesCountOnlyAtTheRequiredDifficulty()
    {
        LevelData twoStars = new LevelData { difficulty = 2 };
        LevelData threeStars = new LevelData { difficulty = 3 };
        PlayerData total = new PlayerData();

        // The thresholds are inclusive: 500 m passes at two stars and 499 m fails. The same
        // challenge at three stars fails even at 5000 m.
        Assert.True(new Challenge1().IsFulllfilled(twoStars, total, Run(500, 0)));
        Assert.False(new Challenge1().IsFulllfilled(twoStars, total, Run(499, 0)));
        Assert.False(new Challenge1().IsFulllfilled(threeStars, total, Run(5000, 0)));
        Assert.True(new Challenge8().IsFulllfilled(threeStars, total, Run(0, 25)));
        Assert.False(new Challenge8().IsFulllfilled(threeStars, total, Run(0, 24)));
        // Challenge4 fails on 25 knocks at three stars, so it must rest on another rule than
        // Challenge8's.
        Assert.False(new Challenge4().IsFulllfilled(threeStars, total, Run(0, 25)));
    }

    [Fact]
    public void LifetimeChallengesReadTheTotals()
    {
        LevelData level = new LevelData();
        PlayerData total = new PlayerData();
        PlayerData.PlayerStatistics run = Run(0, 0);
        total.playerStatistics.numberOfBatteriesPicked = 500;
        total.playerStatistics.numberOfShieldsPickedUp = 300;
        // Batteries and shields are already met here, so 199 boosts alone decides the false result
        // and 200 the true one.
        total.playerStatistics.numberOfBoostsPickedUp = 199;
        Assert.False(new Challenge10().IsFulllfilled(level, total, run));
        total.playerStatistics.numberOfBoostsPickedUp = 200;
        Assert.True(new Challenge10().IsFulllfilled(level, total, run));

        // Update folds a whole run into the totals at once; the per-run argument stays empty, so
        // only the totals can satisfy Challenge9 to Challenge13.
        total.playerStatistics.Update(new PlayerData.PlayerStatistics { distanceTravelled = 50000, numberOfLevelCompletes = 10, numberOfBigRampJumps = 50, numberOfKnockedVehicles = 200, numberOfDestroyedSnowman = 99 });
        Assert.True(new Challenge9().IsFulllfilled(level, total, run));
        Assert.True(new Challenge11().IsFulllfilled(level, total, run));
        Assert.True(new Challenge12().IsFulllfilled(level, total, run));
        Assert.True(new Challenge13().IsFulllfilled(level, total, run));
        // 99 destroyed snowmen is one short of what Challenge14 needs in these totals.
        Assert.False(new Challenge14().IsFulllfilled(level, total, run));
    }

    [Fact]
    public void WonChallengesAreMarkedSkippedLaterAndTheirAwardsApplied()
    {
        // Awards reach the level list through the GameManager, so the locked Farm_Level definition
        // shows whether the award was applied.
        GameManager gameManager = new GameObject("GameManager").AddComponent<GameManager>();
        LevelData farm = new LevelData { levelKey = "Farm_Level", isLevelLocked = true };
        gameManager.levelDefinitions = new List<LevelData> { farm };
        ChallengeManager challenges = gameManager.GetChallengeManager();
        LevelData level = new LevelData { difficulty = 2 };

        List<ChallengeBase> won = challenges.CheckChallenges(level, new PlayerData(), Run(1000, 0));
        Assert.Equal(new[] { "Chl_single_2star_500m", "Chl_single_2star_1000m" }, won.Select(c => c.GetId()));
        Assert.False(farm.isLevelLocked);
        Assert.True(challenges.IsChallengeDone("Chl_single_2star_1000m"));
        Assert.False(challenges.IsChallengeDone("Chl_single_2star_2500m"));
        // The same 1000 m run wins nothing the second time, because both challenges were marked
        // done by the first check.
        Assert.Empty(challenges.CheckChallenges(level, new PlayerData(), Run(1000, 0)));
    }

    [Fact]
    public void TheWonListIsWalkedFromTheFront()
    {
        ChallengeManager challenges = new ChallengeManager();
        challenges.RegisterChallenges();
        // On an empty won list, GetNextWonChallenge gives null and RemoveCurrentWonChallenge must
        // not throw.
        Assert.Null(challenges.GetNextWonChallenge());
        challenges.RemoveCurrentWonChallenge();

        // One three-star run meets both the distance and the knock challenge, and they are queued
        // distance first.
        challenges.CheckChallenges(new LevelData { difficulty = 3 }, new PlayerData(), Run(1000, 25));
        Assert.Equal("Chl_single_3star_1000m", challenges.GetNextWonChallenge().GetId());
        challenges.RemoveCurrentWonChallenge();
        Assert.Equal("Chl_single_3star_25knocks", challenges.GetNextWonChallenge().GetId());
        challenges.RemoveCurrentWonChallenge();
        Assert.Null(challenges.GetNextWonChallenge());
        Assert.Empty(challenges.GetWonChallenges());
    }
}
