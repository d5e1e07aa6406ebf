using UnityEngine;

// Script on changing color tiles.
public class ChangeColorSound : MonoBehaviour
{
    public AudioSource CCAudioSource;   // The audio source of a tile.
    public AudioClip[] CCSounds;    // Collection of tile clips.

	// Use this for initialization
	void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    // Plays the tile sound
    public void PlayCCSound()
    {
        // Any clip in the array can be picked, and pitch varies by up to 10 percent. An empty
        // CCSounds throws when indexed.
        CCAudioSource.clip = CCSounds[Random.Range(0, CCSounds.Length)];
        CCAudioSource.pitch = Random.Range(0.9f, 1.1f);
        CCAudioSource.Play();
    }
}
