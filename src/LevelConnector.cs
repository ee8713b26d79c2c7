/*
 * Tags a route-menu slot with the level key GameManager looks up.
 */
using UnityEngine;

public class LevelConnector : MonoBehaviour {

	public string levelKey;

}
