using UnityEngine;

public class Car : MonoBehaviour
{
	[HideInInspector]
	public bool isDone;

	private float currentDistance; // a measurement of how far the car has travelled

	[HideInInspector]
	public float speed = 0.5f;

	[HideInInspector]
	public float maxDistance = 10000000.0f;

	private Vector3 direction = new Vector3( 1.0f, 0.0f, 0.0f );
	
	// Use this for initialization
	void Start()
	{
		isDone = false;
	}

	void FixedUpdate()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		float actualSpeed = Time.deltaTime * speed;

		currentDistance += Mathf.Abs( direction.magnitude * actualSpeed );

		transform.position += direction * actualSpeed;

		// deplete the object after the distance has been reached
		if( currentDistance > maxDistance )
		{
			isDone = true;
		}
	}
}
