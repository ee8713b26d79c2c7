/*
 * Data asset naming an environment and its prefab set; transition blocks also name the
 * environments they connect.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu (menuName = "Game data/Environment block")]
public class EnvironmentBlock : ScriptableObject {
	public string environmentName;

	public bool isTransitionBlock;

	public string transitionFrom;

	public string transitionTo;

	public List<GameObject> objectSet;
}
