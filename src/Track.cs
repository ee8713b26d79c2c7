using UnityEngine;
using System.Collections.Generic;

public class Track : MonoBehaviour
{
	public int maxObjects = 5;		// how many cars may be simultaneously on one track
	public float timeBetweenSpawns = 5.0f; // interval for new car spawns (relatively to the maximum numbers)

	public List< GameObject > sourceObjects;				// a car prefab source
	public float speed = 1.0f;			// velocity

	public float maxDistance = 40.0f; // lifespan

	public bool rotateVehicles;		// for opposite direction traffic

	private float counter;
	private List< GameObject > cars = new List< GameObject >();

	// Use this for initialization
	void Start()
	{	
	}
	
	// Update is called once per frame
	void Update()
	{
		// spawn a new car after the specified duration
		counter += Time.deltaTime;
		if( cars.Count >= maxObjects && counter > timeBetweenSpawns )
		{
			// a full track waits one interval at most, so freed places fill one interval apart
			counter = timeBetweenSpawns;
		}
		if( counter > timeBetweenSpawns && cars.Count < maxObjects && sourceObjects.Count > 0 )
		{
			Vector3 pos = transform.position;
			int index = Random.Range( 0, sourceObjects.Count );

			GameObject car = ( GameObject )Instantiate( sourceObjects[ index ], Vector3.zero, Quaternion.identity );

			Vector3 euler = sourceObjects[ index ].transform.rotation.eulerAngles;
			Vector3 position = sourceObjects[ index ].transform.position;

			if( rotateVehicles )
			{
				euler += new Vector3( 0, 180, 0 );
				position.z = position.z * -1.0f;
			}

			car.transform.Rotate( euler );
			car.transform.position = pos + position;

			Car carComponent = car.GetComponent< Car >();
			carComponent.maxDistance = maxDistance;
			carComponent.speed = speed;

			cars.Add( car );
			counter -= timeBetweenSpawns;
		}

		for( int i = cars.Count - 1; i >= 0; --i )
		{
			// despawn a car in case the lokalization criteria has been met -> reached the end of the lane
			if( cars[ i ].GetComponent< Car >().isDone )
			{
				GameObject go = cars[ i ];
				cars.RemoveAt( i );
				Destroy( go );
			}
		}
	}
}
