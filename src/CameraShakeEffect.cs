/*
 * Moves this object's transform to random points around a saved rest position each frame while a
 * shake is active, then puts it back at rest. StartShake sets the timer, the strength and the rest
 * point, and Update uses them up.
 */
using UnityEngine;

public class CameraShakeEffect : MonoBehaviour {

	public Camera myCamera = null;

	float currentShakeAmount = 0.0f;
	/// <summary>
	/// A negative value means no shake is running; Update sets it back to -1 when a shake ends.
	/// </summary>
	float remainingShakeDuration = -1.0f;
	bool shakeActive = false;
	bool decreaseStrength = false;
	float decreaseFactor = 0.5f;
	Vector3 restPosition;
	
	// Update is called once per frame
	void Update () {
		if( shakeActive ) {
			float factor = 1f;
			// With decreasing strength, both the timer and the amount fall at half the frame time.
			// For example, StartShake(0.2, 0.45, true) lasts about 0.4 seconds, and by then the
			// amount has only dropped to about 0.25.
			if( decreaseStrength ) factor = decreaseFactor;

			if( remainingShakeDuration > 0f ) {
			    float deltaTime = Time.deltaTime;

				transform.position = restPosition + UnityEngine.Random.insideUnitSphere * currentShakeAmount;
				remainingShakeDuration -= deltaTime * factor;
				if( decreaseStrength == true ) {
					currentShakeAmount -= deltaTime * factor;
				}
				if( currentShakeAmount <= 0.0f ) {
					currentShakeAmount = 0.0f;
				}
			}
			else
			{
				transform.position = restPosition;
				remainingShakeDuration = -1.0f;
				shakeActive = false;
				decreaseStrength = false;
			}
		}
	}

	public void StartShake( float duration, float shakeAmount, bool decreaseShakeStrength ) {
		// The rest position is captured only when idle, so a shake started during another keeps
		// the first rest point rather than a displaced one.
		if( shakeActive == false ) {
			restPosition = transform.position;
		}
		remainingShakeDuration = duration;
		currentShakeAmount = shakeAmount;
		decreaseStrength = decreaseShakeStrength;
		shakeActive = true;
	}
}
