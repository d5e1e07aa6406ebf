/*
 * Plays a random footstep clip at a slightly varied pitch on one AudioSource and logs each step.
 */
using UnityEngine;

public class PlebSounds : MonoBehaviour {

    public AudioSource plebAudioSource;
    public AudioClip[] plebFootstepSounds;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    private void PlayFootstepSound()
    {
        plebAudioSource.pitch = Random.Range(0.95f, 1.05f);
        PlayFromArray(plebFootstepSounds);
        Debug.Log("Footstep sound");
    }

    private void PlayFromArray(AudioClip[] clips)
    {
        // An empty array plays nothing, because clips[0] would be out of range.
        if (clips.Length > 0)
        {
            plebAudioSource.PlayOneShot(clips[Random.Range(0, clips.Length)]);
        }
    }
}
