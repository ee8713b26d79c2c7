/*
 * Marks one piece of a ramp chain and reports the slope toward the next piece; a piece without
 * nextRamp ends the chain.
 */
using UnityEngine;

public class DriveableRamp : MonoBehaviour
{
	public bool isStartRamp = false;
	
	public GameObject nextRamp;
	
	private float rampAngle;
	
	
	void Start() {
		Vector3 pos = transform.localPosition;
		if (nextRamp != null) {
			Vector3 nextRampPos = nextRamp.transform.localPosition;
			// Rise in Y over run in Z, in degrees: a next piece 1 higher and 1 further gives 45.
			rampAngle = Mathf.Atan2(nextRampPos.y - pos.y, nextRampPos.z - pos.z) * Mathf.Rad2Deg;
		}
	}
	
	
	public bool IsEndOfRamp()
	{
		if (nextRamp != null)
		{
			return false;
		}
		return true;
	}
	
	public float GetRampAngle()
	{
		return rampAngle;
	}
	
	
	public bool IsStartOfRamp()
	{
		return isStartRamp;
	}
}
