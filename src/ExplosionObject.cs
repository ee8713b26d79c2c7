/*
 * Replaces this object with an explosion once triggered. TriggerExplosion only sets a flag, and
 * the next Update spawns the explosion prefab at this position and registers it with the track
 * control system when one exists. It then deactivates this object, which stops Update from
 * running.
 */
using UnityEngine;

public class ExplosionObject : MonoBehaviour
{
	public GameObject explosionPrefab;
	
	private bool triggerExplosion;
	
	private TrackObjectProperties trackObjectProperties;

	
	void Start() {
		triggerExplosion = false;
		trackObjectProperties = GetComponent<TrackObjectProperties>();
	}
	
	void Update () {
		if (triggerExplosion) {
			GameObject explosion = (GameObject)Instantiate(explosionPrefab, transform.position, Quaternion.identity);
			if (trackObjectProperties != null && trackObjectProperties.GetTrackControlSystem() != null)
			{
				trackObjectProperties.GetTrackControlSystem().RegisterTrackObject(explosion, 0f);
			}
			
			gameObject.SetActive(false);
		}
	}
	
	public void TriggerExplosion() {
		triggerExplosion = true;
	}
}
