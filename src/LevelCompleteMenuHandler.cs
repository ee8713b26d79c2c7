/*
 * Passes the level-complete screen's continue click to GameManager, which chooses the next scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelCompleteMenuHandler : MonoBehaviour {

	// Use this for initialization
	public void Start () {
		
	}

	public void ContinueClicked() {
		GameManager.instance.ContinueFromLevelCompleteScreen ();
	}


}
