using UnityEngine;
using UnityEngine.Audio;

// Holds the audio mixer snapshots for the trip and main states.
public class AudioTripController : MonoBehaviour {

	/// <summary>
	/// These are public and serialized, so other scripts can read the snapshots assigned in the
	/// Inspector.
	/// </summary>
	[SerializeField] public AudioMixerSnapshot tripShot;
	[SerializeField] public AudioMixerSnapshot mainShot;
	[SerializeField] int startSpeed;
	[SerializeField] int stopSpeed;
	// Use this for initialization
	void Start () {
		
	}
}
