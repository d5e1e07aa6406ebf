using UnityEngine;

// Script played on curtain stage.
public class CurtainSoundPlayer : MonoBehaviour
{
    public AudioSource CurtainAudioSource;  // The source of the curtain clips.
    public AudioClip OpenCurtain;   // The clip of the opening curtain.
    public AudioClip CloseCurtain;  // The clip of the closing curtain.

    // Simple call to play the opening sound
    public void PlayOpenSound()
    {
        // Plays only when the clip has a positive length. Play restarts the source with the new
        // clip, cutting off any curtain sound already playing.
        if(OpenCurtain.length > 0)
        {
            CurtainAudioSource.clip = OpenCurtain;
            CurtainAudioSource.Play();
        }
    }

    // Simple call to play the closing sound.
    public void PlayCloseSound()
    {
        if(CloseCurtain.length > 0)
        {
            // Same rule as opening: a zero-length clip is skipped.
            CurtainAudioSource.clip = CloseCurtain;
            CurtainAudioSource.Play();
        }
    }

    // ALl empty functions.
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
