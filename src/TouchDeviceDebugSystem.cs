/*
 * Tracks play time and a frame rate averaged over the last 30 frame times. Its debug screen
 * toggles pause the game by setting the time scale to zero.
 */
using UnityEngine;

public class TouchDeviceDebugSystem : MonoBehaviour {
	public static bool renderColliders = false;
	public static bool renderSpawnPointMetaData = false;
	public bool showFPS = false;
	public bool showSpeed = false;
	public bool showPlayTime = false;
	public bool showDebugInfoScreen = false;
	public bool showColliders = false;
	public bool showTrafficSetupInfo = false;
	public Camera gameCamera = null;
	float fps = 0.0f;
	float playTime = 0.0f;
	float[] deltas = new float[30];

	// Use this for initialization
	void Start () {
		for( int i=0; i<deltas.Length; i++ ) {
			deltas[i] = 0.0f;
		}
		playTime = 0.0f;
	}
	
	// Update is called once per frame
	void Update () {
		float deltaTime = Time.deltaTime;
		playTime += deltaTime;

		// The window shifts left and the newest delta is appended, so the array holds the latest
		// 30 frame times.
		for( int i=1;i<deltas.Length;i++ ) {
			deltas[i-1] = deltas[i];
		}
		deltas[deltas.Length-1] = deltaTime;

		fps = CalculateFPS(deltas);
	}

	void ToggleDebugMenu() {
		showDebugInfoScreen = !showDebugInfoScreen;
		if( showDebugInfoScreen == true ) {
			// With a time scale of zero, Time.deltaTime is zero, so playTime stops and zero deltas
			// fill the window.
			Time.timeScale = 0.0f;
		} else {
			Time.timeScale = 1.0f;
		}
	}

	void EnableDebugMenu() {
		showDebugInfoScreen = true;
		Time.timeScale = 0.0f;
	}

	float CalculateFPS( float[] deltasArray ) {
		float totalTime = 0.0f;

		foreach( float delta in deltasArray ) {
			totalTime += delta;
		}

		// Returning 0 avoids dividing by zero. The divisor counts all 30 slots, so after a single
		// 0.016 second frame this reads 30 / 0.016 = 1875 until the window fills.
		if( totalTime < 0.0001f ) return 0.0f;
		return deltas.Length / totalTime;
	}

	public float GetFPS() {
		return(fps);
	}
}
