/*
 * Groups the environment and traffic setups and a length for one level.
 */
using UnityEngine;

[CreateAssetMenu (menuName = "Game data/Level setup")]
public class LevelSetup : ScriptableObject {
	public EnvironmentSetup environmentSetup;
	
	public TrafficSetupBase trafficSetup;
	
	public int length = -1;
}
