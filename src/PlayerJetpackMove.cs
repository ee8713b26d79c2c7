/*
 * Moves the object along z like a jetpack. A held first touch raises z at moveTouch units per
 * second up to upperEdge; otherwise z sinks at the same rate toward lowerEdge.
 */
using UnityEngine;

public class PlayerJetpackMove : MonoBehaviour
{
	public float startPosition = 0;
	private float currentPosition = 0;
	
	public float lowerEdge = -1.0f;
	public float upperEdge = 1.0f;
	
	public float move = 1.0f;
	public float moveTouch = 1.0f;
	
	// Use this for initialization
	void Start()
	{
		Vector3 pos = transform.position;
		
		currentPosition = startPosition;
		pos.z = currentPosition;
		
		transform.position = pos;
	}
	
	// Update is called once per frame
	void Update()
	{
		bool touched = false;

		if ( Input.touchCount > 0 )
		{
			Touch touch = Input.touches[ 0 ];	
			
			if( touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Moved )
			{
				if( currentPosition < upperEdge )
				{
					currentPosition += moveTouch * Time.deltaTime;
					touched = true;
				}
			}
		}

		// At the upper edge, touched stays false, so this branch lowers the position and it hovers
		// around upperEdge while the touch is held.
		if( !touched && currentPosition > lowerEdge ) 
		{
			currentPosition -= moveTouch * Time.deltaTime;
		}
		
		Vector3 pos = transform.position;
		pos.z = currentPosition;
		
		transform.position = pos;
	}
}
