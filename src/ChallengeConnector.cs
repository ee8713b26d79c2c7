/*
 * Attaches a challenge id string to a scene object.
 */
using UnityEngine;

public class ChallengeConnector : MonoBehaviour
{
	public string challengeId;
}
