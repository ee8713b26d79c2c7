using UnityEngine;

public class PlayAudioOnEnableHandler : MonoBehaviour {

	void OnEnable() {
		AudioSource[] soundSources = this.GetComponents<AudioSource> ();

		//play all audio sources if sound is enabled or if we have no GameManager to ask
		foreach (AudioSource source in soundSources) {
			if (GameManager.instance == null || GameManager.instance.IsSoundEnabled ()) {
				source.Play ();
			}
		}
	}
}
