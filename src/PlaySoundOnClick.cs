using UnityEngine;

public class PlaySoundOnClick : MonoBehaviour {

    public AudioSource clickSource;
    public float randomPitchMin, randomPitchMax;
    public AudioClip[] sounds;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnPlayerClick()
    {
        clickSource.pitch = Random.Range(randomPitchMin, randomPitchMax);
        // sounds must hold at least one clip. The index never reaches sounds.Length.
        clickSource.PlayOneShot(sounds[Random.Range(0, sounds.Length)]);

        // Every click also counts toward the steam sound-click stat.
        Player.Instance.steam.IncrementSoundClicks();
    }
}
