/*
 * Holds a list of prefabs to draw from; GetRandomObject returns one uniformly at random, or null
 * when the list is null or empty.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu (menuName = "Game data/Traffic object set")]
public class TrafficObjectSet : ScriptableObject
{
	public List<GameObject> objects;

	
	public bool IsPopulated()
	{
		return objects.Count > 0;
	}
	
	public GameObject GetRandomObject()
	{
		if (objects == null || objects.Count == 0)
		{
			return null;
		}
		
		return objects[Random.Range(0, objects.Count)];
	}
	
	public List<GameObject> GetObjects()
	{
		return objects;
	}
}
