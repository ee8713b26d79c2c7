using UnityEngine.Advertisements;

[System.Serializable]
public class LevelData {
	
	public string levelKey = "TestLevel";		//the key through which we'll access the data associated with this level
	public string levelNameForPlayer = string.Empty;
	public bool isLevelLocked = false;
	public bool isPlaceholder = false;
	public int difficulty = 1;					//the difficulty level of this level; default to 1 (easiest)
	public LevelSetup LevelSetup;				//the environment associated with this level

	//level data to be stored in storage
	private bool wasCompleted = false;			//has the level been completed already successfully?
	private int bestDistance = 0;				//the highest distance (immediate level data)


	public void SetLevelCompleteState(bool wasLevelCompleted) {
		wasCompleted = wasLevelCompleted;
	}

	public bool WasLevelCompleted() {
		return wasCompleted;
	}

	public void UpdateBestDistancte(int distance) {

		bestDistance = distance;
	}


	public int GetBestDistance() {
		return bestDistance;
	}


}
