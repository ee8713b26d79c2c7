/*
 * Holds inspector-assigned audio sources for music and sound effects, with no behaviour of its
 * own.
 */
using UnityEngine;

public class SoundSet : MonoBehaviour {
	public AudioSource backroundMusicAudioSource = null;
	public AudioSource overtakeEffectAudioSource = null;
	public AudioSource knockOutVehicleAudioSource = null;

	public AudioSource eplosionAudioSource = null;
	public AudioSource normalJumpAudioSource = null;
	public AudioSource rampDriveOverAudioSource = null;
	public AudioSource rampBigJumpAudioSource = null;

}
