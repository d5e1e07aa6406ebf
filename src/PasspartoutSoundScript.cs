/*
 * Plays random footstep clips and occasional random mumble clips for the Passpartout character.
 * Each kind uses its own AudioSource, so voice and steps can sound at the same time.
 */
using UnityEngine;

public class PasspartoutSoundScript : MonoBehaviour {

    public AudioSource passpartoutVoiceSource;
    public AudioSource passPartoutFootstepsSource;
    public AudioClip[] mumbleSounds;
    public AudioClip[] woodFootsteps;
    public AudioClip[] gravelFootsteps;
    public AudioClip[] stoneFootsteps;
    public AudioClip[] carpetFootsteps;
    public AudioClip[] currentFootsteps;
    private int RandomCheck;

    // Use this for initialization
    void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    private void PlayFootstepSound()
    {
        // A pitch within ±5% keeps repeated steps from sounding identical.
        passPartoutFootstepsSource.pitch = Random.Range(0.95f, 1.05f);
        PlayFromArrayFootsteps(currentFootsteps);
    }

    private void PlayMumbleSound()
    {

        // The integer Random.Range excludes the max, so RandomCheck runs from 0 to 18 and a mumble
        // plays about once in 19 calls.
        RandomCheck = Random.Range(0, 19);

        if (RandomCheck == 1)
        {
            PlayFromArrayVoice(mumbleSounds);
        }
    }

    /// <summary>
    /// PlayOneShot layers clips on the source without replacing its assigned clip.
    /// </summary>
    private void PlayFromArrayFootsteps(AudioClip[] clips)
    {
        if (clips.Length > 0)
        {
            passPartoutFootstepsSource.PlayOneShot(clips[Random.Range(0, clips.Length)]);
        }
    }

    private void PlayFromArrayVoice(AudioClip[] clips)
    {
        if (clips.Length > 0)
        {
            passpartoutVoiceSource.PlayOneShot(clips[Random.Range(0, clips.Length)]);
        }
    }
}
