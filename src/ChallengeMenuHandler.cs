/*
 * Shows the description of the next won challenge when the menu starts, and hands control back to
 * the game manager when Continue is clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class ChallengeMenuHandler : MonoBehaviour
{
	public GameObject descriptionText;
	ChallengeBase currentChallenge;
	// Use this for initialization
	public void Start ()
	{
		currentChallenge = GameManager.instance.GetChallengeManager().GetNextWonChallenge();
		// descriptionText must be assigned and carry a Text component, or Start fails.
		Text descText = descriptionText.GetComponent<Text>();
		descText.text = currentChallenge.GetDescription();
	}

	public void ContinueClicked()
	{
		GameManager.instance.ContinueToNextChallenge(false);
	}
}
