using UnityEngine;

public class TextSound : MonoBehaviour {

    public AudioSource TextAudioSource;
    public AudioClip[] TextSounds;
	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void PlayTextSound()
    {
        // Replacing the clip and calling Play cuts off any blip still sounding.
        TextAudioSource.clip = TextSounds[Random.Range(0, TextSounds.Length)];
        TextAudioSource.Play();
    }
}
