using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class GameManager : MonoBehaviour {

	public static GameManager instance;

	public bool clearStoredDataAtStartup = false;		//used to determine whether to clear stored player data on startup

	private PlayerData playerData = new PlayerData();	//the player's data; maintained across the game (not just for the current session)
	private PlayerData.PlayerStatistics lastLevelData;	//the player statistics for the last level

	private string activeLevelKey = string.Empty;		//the environment the player chose (an index into the list of avaiable levels)

	private string currentMenuState = string.Empty;		//used to determine which menu is currently active so we can process 'return'
	private string requestedState = "MainMenu";			//used to determine which menu state is requested
	private ChallengeManager challengeManager = new ChallengeManager();

	public List<LevelData> levelDefinitions;			//some default level choices (for testing and to demonstrate level choice menu); loaded in from file at start up

	private LevelSetup activeLevelSetup;				//the level setup for the active level

	//player settings
	private bool muteMusic = false;
	private bool muteSoundEffects = false;

	// Use this for initialization
	void Awake() {
		if (instance == null) {
			DontDestroyOnLoad (gameObject);	//the game manager is kept across levels 
			instance = this;
			challengeManager.RegisterChallenges ();
			if (clearStoredDataAtStartup) { 
				DataManager.UpdatePlayerSettingBool ("tutorialShown", false);
				DataManager.SaveData (null,null,null);
			}
			DataManager.LoadData (playerData, challengeManager.GetChallengeList(), levelDefinitions);
			//try to load player settings
			bool valueFromData = false;
			if (DataManager.GetPlayerSettingBool("muteMusic", out valueFromData)) {
				muteMusic = valueFromData;
			} else { //store the default value here
				DataManager.UpdatePlayerSettingBool ("muteMusic", muteMusic);
			}
			if (DataManager.GetPlayerSettingBool("muteSound", out valueFromData)) {
				muteSoundEffects = valueFromData;
			} else { //store the default value here
				DataManager.UpdatePlayerSettingBool ("muteSound", muteSoundEffects);
			}

			string valueFromDataString = string.Empty;
			if (DataManager.GetPlayerSettingString("activeLevelKey", out valueFromDataString)) {
				activeLevelKey = valueFromDataString;
			}

			DataManager.UpdatePlayerSettingInt ("numTriggersSinceLastAd", 0);
			DataManager.UpdatePlayerSettingFloat ("timeOfLastAd", Time.realtimeSinceStartup);


		} else {
			Destroy (gameObject);	//delete the new object that was only part of loading / awaking
		}
	}


	public void ProcessLevelData(PlayerData.PlayerStatistics playerLevelStatistics, bool isLevelComplete)
	{

		LevelData soloLevelData = FetchLevelDataByKey (activeLevelKey);
		if (playerLevelStatistics.distanceTravelled > soloLevelData.GetBestDistance ()) { //record best distance across all levels
			soloLevelData.UpdateBestDistancte (playerLevelStatistics.distanceTravelled);
		}

		playerData.playerStatistics.Update (playerLevelStatistics);		//update lifetime data

		lastLevelData = playerLevelStatistics;							//remember the data for the last played level

		//check for and register won challenges
		List<ChallengeBase> wonChallenges = challengeManager.CheckChallenges(soloLevelData, playerData, playerLevelStatistics);

		if (isLevelComplete) {
			//only if level not completed already
			if (!(soloLevelData.WasLevelCompleted ())) {
				soloLevelData.SetLevelCompleteState (true);
			}
		}

		//if level completed or some challenges have been won, save the results to storage
		DataManager.SaveData (playerData, challengeManager.GetChallengeList(), levelDefinitions);	

		if (isLevelComplete) {	//redirect to special Level Complete scene with special menu
			SceneManager.LoadScene ("Level_complete");
		} else { //opens the replay menu once everything is saved -> this handles replays of the same level
			if (wonChallenges.Count == 0) {
				instance.SetRequestedState ("ReplayMenu");
				SceneManager.LoadScene ("Menu");
			} else { //redirect to special Challenge Won scene with special menu
				SceneManager.LoadScene ("Challenge_complete");
			}
		}
	}


	public void SetRequestedState(string stateName ) {
		requestedState = stateName;
	}

	public string GetRequstedState() {
		return requestedState;
	}

	public void PrepareMenus(){

		GameObject canvas = GameObject.Find("menu_canvas");

		GameObject mainMenu = canvas.transform.Find ("main_menu").gameObject;
		GameObject replayMenu = canvas.transform.Find ("restart_menu").gameObject;
		GameObject routeMenu = canvas.transform.Find ("route_menu 3").gameObject;
		GameObject infoMenu = canvas.transform.Find ("info").gameObject;

		mainMenu.SetActive (false);
		replayMenu.SetActive (false);
		routeMenu.SetActive (false);
		infoMenu.SetActive (false);



		if (requestedState.Equals("MainMenu")) {

			mainMenu.SetActive (true);

			//set the toggle state of the music and sound settings from the stored data
			GameObject musicSetting = mainMenu.transform.Find ("music").gameObject;
			if (musicSetting != null && musicSetting.GetComponent<Toggle> () != null) {
				musicSetting.GetComponent<Toggle>().isOn = muteMusic;
			}
			GameObject soundSetting = mainMenu.transform.Find ("sound").gameObject;
			if (soundSetting != null && soundSetting.GetComponent<Toggle> () != null) {
				soundSetting.GetComponent<Toggle>().isOn = muteSoundEffects;
			}

			currentMenuState = requestedState;

		} else if (requestedState.Equals("ReplayMenu")) {


			string distanceString = lastLevelData.distanceTravelled.ToString () + "m";
			UiUtils.TrySetUiText (replayMenu, new string[]{ "score_panel", "dialogue_box_01" }, "text_distance", distanceString);
			string totalScoreString = playerData.playerStatistics.distanceTravelled.ToString () + "m";
			UiUtils.TrySetUiText (replayMenu, new string[]{ "score_panel", "dialogue_box_01", "dialogue_box_03" }, "total_score", totalScoreString);
			LevelData activeLevel = FetchLevelDataByKey (activeLevelKey);
			int bestDistanceActiveLevel = activeLevel.GetBestDistance ();
			string bestDistanceString = bestDistanceActiveLevel.ToString () + "m";
			UiUtils.TrySetUiText (replayMenu, new string[]{ "score_panel", "dialogue_box_01", "dialogue_box_02" }, "record_score", bestDistanceString);

			UiUtils.TrySetUiText (replayMenu, new string[]{ "dialogue_box_route_name" }, "route_name", activeLevel.levelNameForPlayer);

			UiUtils.TrySetUiText (replayMenu, new string[]{ "dialogue_box_knock" }, "knock_score", lastLevelData.numberOfKnockedVehicles.ToString());
			UiUtils.TrySetUiText (replayMenu, new string[]{ "dialogue_box_knock" }, "knock_total_score", playerData.playerStatistics.numberOfKnockedVehicles.ToString());

			UiUtils.TrySetUiText (replayMenu, new string[]{ "dialogue_box_ramp" }, "ramp_score", lastLevelData.numberOfBigRampJumps.ToString());
			UiUtils.TrySetUiText (replayMenu, new string[]{ "dialogue_box_ramp" }, "ramp_total_score", playerData.playerStatistics.numberOfBigRampJumps.ToString());

			UiUtils.TrySetUiText (replayMenu, new string[]{ "dialogue_box_collectables" }, "collectables_score", lastLevelData.GetNumberOfCollectables().ToString());
			UiUtils.TrySetUiText (replayMenu, new string[]{ "dialogue_box_collectables" }, "collectables_total_score", playerData.playerStatistics.GetNumberOfCollectables().ToString());

			//trigger an ad if contingency met
			TryTriggerAd ();

			//finally activate the menu
			replayMenu.SetActive (true);

			currentMenuState = requestedState;

		} else if (requestedState.Equals("RouteMenu")) {


			GameObject canvasObject = GameObject.Find("menu_canvas");
			//activate menu itself
			if (canvasObject != null) {
				Transform canvasTransform = canvasObject.transform.Find ("route_menu 3");

				if (canvasTransform != null) {
					canvasTransform.gameObject.SetActive (true);


					//update challenge badges
					Transform challengesListTransform = routeMenu.transform.FindChild ("trophy_list").FindChild ("Panel");

					for (int i = 0; i < challengesListTransform.childCount; ++i) {
						Transform challengeTransform = challengesListTransform.GetChild (i);

						ChallengeConnector challengeConnector = challengeTransform.GetComponent<ChallengeConnector> ();
						bool hasAward = false;
						bool challengeDone = false;
						if (challengeConnector != null) {

							ChallengeBase challenge = challengeManager.GetChallengeById (challengeConnector.challengeId);
							if (challenge != null) {
								hasAward = challenge.HasAward ();
								challengeDone = challenge.IsDone ();
								if (challengeDone) {
									hasAward = false; //if done, then award is automatically delivered
								}
							}

						}

						challengeTransform.FindChild ("medal").gameObject.SetActive (challengeDone);

						challengeTransform.FindChild ("gift_box").gameObject.SetActive (hasAward);
							
					}


					//update location slots
					Transform locationsListTransform = routeMenu.transform.FindChild ("route_list").FindChild ("Panel");

					for (int i = 0; i < locationsListTransform.childCount; ++i) {
						Transform locationsTransform = locationsListTransform.GetChild (i);

						LevelConnector connector;
						connector = locationsTransform.GetComponent<LevelConnector> ();
						bool isLevelDefined = false;
						if (connector != null) {
							bool levelLocked = false;

							if (connector.levelKey != null && connector.levelKey.Length > 0 && IsLevelLocked (connector.levelKey, out levelLocked)) {
								if (locationsTransform.FindChild ("env_icon") != null) {
									locationsTransform.FindChild ("env_icon").gameObject.SetActive (!levelLocked);
								}
								if (locationsTransform.FindChild ("env_icon_null") != null) {
									bool showNullIcon = levelLocked;
									LevelData slotLevel = FetchLevelDataByKey (connector.levelKey);
									if (slotLevel != null && slotLevel.isPlaceholder) {
										showNullIcon = true;
									}
									locationsTransform.FindChild ("env_icon_null").gameObject.SetActive (showNullIcon);
								}
								if (locationsTransform.FindChild ("locked_icon") != null) {
									locationsTransform.FindChild ("locked_icon").gameObject.SetActive (levelLocked);
								}
								locationsTransform.GetComponent<Button> ().interactable = !levelLocked;
								isLevelDefined = true;
							}


							if (connector.levelKey != null && connector.levelKey.Length > 0) {
								locationsTransform.FindChild ("trophy").gameObject.SetActive (IsLevelCompleted (connector.levelKey));
							}

						}

						//deactivate all slots that do not have a level defined to show
						if (!isLevelDefined) {
							locationsTransform.gameObject.SetActive (false);
						}

					}
				}
			}


			routeMenu.SetActive (true);

			currentMenuState = requestedState;

		} else if (requestedState.Equals("InfoMenu")) {

			infoMenu.SetActive (true);

			currentMenuState = requestedState;

		}

	}


	private string GetReturnState(string currentState) {

		switch (currentState)
		{
		case "MainMenu":
			return "MainMenu";
		case "ReplayMenu":
			return "MainMenu";
		case "RouteMenu":
			return "MainMenu";
		case "InfoMenu":
			return "MainMenu";
		default:
			return "MainMenu";
		}


	}

	//shows the menu state which is behind the current menu state (requestedState gets updated here)
	public void ReturnToPreviousMenu() {

		string nextState = GetReturnState (currentMenuState);

		SetRequestedState (nextState);

		PrepareMenus ();

	}

	public void TriggerGame() {

		bool valueFromData = false;
		DataManager.GetPlayerSettingBool ("tutorialShown", out valueFromData);

		if (!valueFromData) {
			SceneManager.LoadScene ("tutorial");
		} else {
			SceneManager.LoadScene ("Scene_prototype");
		}

	}

	public void ContinueToNextChallenge(bool fromAward) {

		ChallengeBase wonChallenge = challengeManager.GetNextWonChallenge ();

		if (wonChallenge != null && wonChallenge.HasAward() && !fromAward) {	//if challenge has an award display it 
			SceneManager.LoadScene ("Prize_unlocked");
		}else {	//if no award or we're coming from the award scene continue to next challenge or the replay menu if all challenges consumed
			challengeManager.RemoveCurrentWonChallenge ();

			if (challengeManager.GetWonChallenges ().Count > 0) {
				SceneManager.LoadScene ("Challenge_complete");
			} else {
				instance.SetRequestedState ("ReplayMenu");
				SceneManager.LoadScene("Menu");
			}
				
		}

	}

	public void ContinueFromLevelCompleteScreen() {
		if (challengeManager.GetWonChallenges ().Count > 0) {
			SceneManager.LoadScene ("Challenge_complete");
		} else {
			instance.SetRequestedState ("ReplayMenu");
			SceneManager.LoadScene("Menu");
		}
	}


	public void SetActiveLevelKey(string levelKey) {
		activeLevelKey = levelKey;
		//save this key to storage
		DataManager.UpdatePlayerSettingString ("activeLevelKey", activeLevelKey);
	}


	public string GetActiveLevelKey() {
		return activeLevelKey;
	}

	public void SetActiveLevelSetup(LevelSetup levelSetup) {
		activeLevelSetup = levelSetup;
	}

	public LevelSetup GetActiveLevelSetup() {
		return activeLevelSetup;
	}

	private void TryTriggerAd() {
		
		float timeSinceLastAd = 0f;
		float timeOfLastAd;
		if (DataManager.GetPlayerSettingFloat("timeOfLastAd", out timeOfLastAd)) {
			timeSinceLastAd = Time.realtimeSinceStartup - timeOfLastAd;
		}

		int triggersSinceLastAd = 0;
		int internalTriggersSinceLastAd = 0;
		if (DataManager.GetPlayerSettingInt("numTriggersSinceLastAd", out internalTriggersSinceLastAd)) {
			triggersSinceLastAd = internalTriggersSinceLastAd;
		}
		triggersSinceLastAd++; //increase count of triggers

		//store the new number of triggers since last ad
		DataManager.UpdatePlayerSettingInt ("numTriggersSinceLastAd", triggersSinceLastAd);
		
		if(triggersSinceLastAd >= 3 || timeSinceLastAd >= (60 * 3)) {	//range of trigger: between 3 and 4  runs depending where we are
			// Check if UnityAds ready before calling Show method:
			if (Advertisement.IsReady()) {
				Advertisement.Show("video", new ShowOptions(){ //the optional callback then calls the update storage functions
						resultCallback = HandleAdResult	//function to use for notification about the result
					});

				//reset talies independent of successful show or not
				DataManager.UpdatePlayerSettingInt ("numTriggersSinceLastAd", 0);
				DataManager.UpdatePlayerSettingFloat ("timeOfLastAd", Time.realtimeSinceStartup);
			}
			
		}

	}

	//optional callback function for informing about the end state of the result
	private void HandleAdResult(ShowResult result) {
		switch (result) {
		case ShowResult.Finished:
			if(Debug.isDebugBuild) {
				Debug.Log("Ad finished");
			}
			break;
		case ShowResult.Skipped:
			if(Debug.isDebugBuild) {
				Debug.Log("Ad skipped");
			}
			break;
		case ShowResult.Failed:
			if(Debug.isDebugBuild) {
				Debug.Log("Ad failed");
			}
			break;
		}
	}



	public ChallengeManager GetChallengeManager () {
		return challengeManager;
	}



	public void ToggleMusic(bool state) {
		muteMusic = state;
		//save info to storage
		DataManager.UpdatePlayerSettingBool ("muteMusic", muteMusic);
	}

	public void ToggleSound(bool state) {
		muteSoundEffects = state;
		//save info to storage
		DataManager.UpdatePlayerSettingBool ("muteSound", muteSoundEffects);
	}

	public bool IsMusicEnabled() {
		return !muteMusic;
	}

	public bool IsSoundEnabled() {
		return !muteSoundEffects;
	}


	public void ContinueFromTutorialScene1 () {
		SceneManager.LoadScene ("Tutorial_02");
	}

	public void ContinueFromTutorialScene2 () {
		DataManager.UpdatePlayerSettingBool ("tutorialShown", true);
		SceneManager.LoadScene ("Scene_prototype");
	}


	public LevelSetup FetchLevelSetupByKey(string key) {

		foreach (LevelData l in levelDefinitions) {
			if (l.levelKey.Equals (key)) {
				return l.LevelSetup;
			}
		}
		return null;
	}

	public LevelData FetchLevelDataByKey(string key) {
		foreach (LevelData l in levelDefinitions) {
			if (l.levelKey.Equals (key)) {
				return l;
			}
		}
		return null;
	}

	public bool IsLevelLocked(string levelKey, out bool levelLocked) {
		foreach (LevelData l in levelDefinitions) {
			if (l.levelKey.Equals (levelKey)) {
				levelLocked = l.isLevelLocked;
				return true;
			}
		}
		levelLocked = false;
		return false;
	}

	public bool UnlockLevel(string levelKey) {
		foreach (LevelData l in levelDefinitions) {
			if (l.levelKey.Equals (levelKey)) {
				l.isLevelLocked = false;
				return true;
			}
		}
		return false;
	}

	public bool IsLevelCompleted(string levelKey) {
		foreach (LevelData l in levelDefinitions) {
			if (l.levelKey.Equals (levelKey)) {
				return l.WasLevelCompleted ();
			}
		}
		return false;
	}



}
