using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Xml.Serialization;

public class LevelManager : MonoBehaviour {


	// Use this for initialization
	public void Start () {

		//check the current active level against the ones available
		string currentLevelKey = GameManager.instance.GetActiveLevelKey ();
		if (GameManager.instance.levelDefinitions.Count > 0) {
			if (currentLevelKey.Length == 0 || !GameManager.instance.levelDefinitions.Exists (x => x.levelKey == currentLevelKey)) { //set the first level per default if not valid yet
				GameManager.instance.SetActiveLevelKey("Burbs_Level");
			}
		}
		
		//enable only the main menu on startup
		GameManager.instance.PrepareMenus ();

	}

	public void LoadScene(String Name) {
		GameManager.instance.SetActiveLevelSetup (GameManager.instance.FetchLevelSetupByKey (GameManager.instance.GetActiveLevelKey())); //the currently active level is chosen
		SceneManager.LoadScene(Name);
	}

	public void StartGame() {
		GameManager.instance.SetActiveLevelSetup (GameManager.instance.FetchLevelSetupByKey (GameManager.instance.GetActiveLevelKey()));	//the currently active level is chosen
		GameManager.instance.TriggerGame ();
	}

	public void SetLevel(string levelKey) {
		GameManager.instance.SetActiveLevelKey (levelKey);
		GameManager.instance.SetActiveLevelSetup (GameManager.instance.FetchLevelSetupByKey (GameManager.instance.GetActiveLevelKey()));	//the currently active level is chosen
		GameManager.instance.TriggerGame ();
	}


	public void ActivateRouteMenu() {
		GameManager.instance.SetRequestedState ("RouteMenu");
		GameManager.instance.PrepareMenus ();
	}

	public void ActivateInfoMenu() {
		GameManager.instance.SetRequestedState ("InfoMenu");
		GameManager.instance.PrepareMenus ();
	}

	public void CloseMenu() {
		GameManager.instance.ReturnToPreviousMenu ();
	}

	public void ToggleMusic (bool state) {
		GameManager.instance.ToggleMusic (state);
	}

	public void ToggleSound (bool state) {
		GameManager.instance.ToggleSound (state);
	}

	public void ExitApplication() {
		Application.Quit ();
	}


}
