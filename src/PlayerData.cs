/// <summary>
/// Holds the player's statistics as plain integer counters, used both for a single run and for
/// lifetime totals. After a run, GameManager merges that run's PlayerStatistics into the lifetime
/// instance here by adding the counters.
/// </summary>
public class PlayerData{

	//store summary statistic over player lifetime

	public PlayerStatistics playerStatistics = new PlayerStatistics ();

	public class PlayerStatistics
	{
		public int distanceTravelled;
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
		/// Adds each counter of the given run into this instance; passing the same object twice
		/// counts it twice.
		/// </summary>
		public void Update(PlayerStatistics statisticsUpdate)
		{
			distanceTravelled += statisticsUpdate.distanceTravelled;
			numberOfLevelCompletes += statisticsUpdate.numberOfLevelCompletes;
			numberOfJumps += statisticsUpdate.numberOfJumps;
			numberOfBatteriesPicked += statisticsUpdate.numberOfBatteriesPicked;
			numberOfRampJumps += statisticsUpdate.numberOfRampJumps;
			numberOfBigRampJumps += statisticsUpdate.numberOfBigRampJumps;
			numberOfFailedJumps += statisticsUpdate.numberOfFailedJumps;
			numberOfShieldsPickedUp += statisticsUpdate.numberOfShieldsPickedUp;
			numberOfShieldsUsed += statisticsUpdate.numberOfShieldsUsed;
			numberOfBoostsPickedUp += statisticsUpdate.numberOfBoostsPickedUp;
			numberOfKnocks += statisticsUpdate.numberOfKnocks;
			numberOfKnockedVehicles += statisticsUpdate.numberOfKnockedVehicles;
			numberOfDestroyedObjects += statisticsUpdate.numberOfDestroyedObjects;
			numberOfDestroyedSnowman += statisticsUpdate.numberOfDestroyedSnowman;
		}

		/// <summary>
		/// Counts batteries, shields and boosts picked up as collectables; for example, 2, 1 and 3
		/// give 6.
		/// </summary>
		public int GetNumberOfCollectables() {
			return numberOfBatteriesPicked + numberOfShieldsPickedUp + numberOfBoostsPickedUp;
		}
	}
}
