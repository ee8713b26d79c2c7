/*
 * Shows the award text of the next won challenge when the menu starts, and moves on to the next
 * challenge when Continue is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrizeMenuHandler : MonoBehaviour {
	public GameObject descriptionText = null;
	ChallengeBase currentChallenge = null;

	public void Start() {
		currentChallenge = GameManager.instance.GetChallengeManager().GetNextWonChallenge();

		Text text = descriptionText.GetComponent<Text>(); 
		text.text = currentChallenge.GetAwardDescription();
	}

	public void ContinueClicked() {
		GameManager.instance.ContinueToNextChallenge( true );
	}
}
