using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// The script responsible for music to work well with the whispering crowd.
public class AudienceController : MonoBehaviour {
    public AudioSource audienceLoopSource;  // The source of the audience whispering.
    public AudioSource audienceEndSource;   // The source of the audience end soundscape.
    public AudioClip MenuIntro; // The music intro played at start, used for timing the fading in.
	private bool starting;  // The boolean if the script is just starting.
	private bool AudienceQuiet; // The boolean if the audience is currently quiet.
    public float audienceStartVolume; // The volume in which the audience starts at.
    public float audienceMusicVolume; // The volume of the audience when for music.
	public float fadeSpeed; // The fading speed.


    public static AudienceController instance { get; private set; } // Sets this script to the instance.
	// Use this for initialization
	void Awake() {
		// Set in Awake so that other scripts can reach the instance from their Start. If several
		// exist, the last one to wake wins.
		instance = this;
	}
	void Start () {
		// Fades in the audience
		audienceLoopSource.volume = 0f;
		audienceLoopSource.Play();
		// FadeIn clears starting and AudienceQuiet before it raises the volume toward
		// audienceStartVolume.
		FadeIn();

		// Starts timer for when to adapt the audience to the music
		StartCoroutine(MusicAdaption());
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Waits MenuIntro.length seconds, then lowers the crowd to audienceMusicVolume. This is
	/// skipped if the crowd is quiet at that moment.
	/// </summary>
	IEnumerator MusicAdaption()
	{
		// Waits the length of the intro (prevents audience from being quiet in
		// the game over screen for short times)
		yield return new WaitForSeconds(MenuIntro.length);
		if(!AudienceQuiet)
		{
            Debug.Log("AudienceController: Adapting audience after music");
            // This only lowers the volume. If the current volume is at or below
            // audienceMusicVolume, nothing changes.
            while (audienceLoopSource.volume > audienceMusicVolume)
            {
				// Slowly lowers the audience volume to the music volume
                audienceLoopSource.volume = Mathf.MoveTowards(audienceLoopSource.volume, audienceMusicVolume, fadeSpeed * Time.deltaTime);
                yield return null;
            }
        }
    }
	
	// Fades in the audience to the start
	IEnumerator _FadeIn()
	{
		// starting acts as a cancel flag. _FadeOut sets it to true to stop this fade part way.
		starting = false;
		AudienceQuiet = false;
		while(audienceLoopSource.volume < audienceStartVolume && !starting)
		{
			audienceLoopSource.volume = Mathf.MoveTowards(audienceLoopSource.volume, audienceStartVolume, fadeSpeed * Time.deltaTime);
			yield return null;
		}
	}

	// Fades out the audience, for quiet music
	IEnumerator _FadeOut()
	{
		// Plays outro sound if audience not quiet
		if(!AudienceQuiet)
		{
			Debug.Log("AudienceController: Telling audience to be quiet");
			audienceEndSource.Play();
		}

		// Stopping the fade in
		starting = true;

		// Fading out, until done or until a fade in clears starting and takes over
		while(audienceLoopSource.volume > 0 && starting)
		{
			audienceLoopSource.volume = Mathf.MoveTowards(audienceLoopSource.volume, 0, fadeSpeed * Time.deltaTime);
			yield return null;
		}
		if(!starting)
			yield break;
		audienceLoopSource.volume = 0;
		// AudienceQuiet becomes true only once the volume reaches 0, so a FadeOut call before then
		// plays the end sound again.
		AudienceQuiet = true;

	}

	// Fades to lower volume.
	IEnumerator _QuietFadeIn()
	{
		while(audienceLoopSource.volume < audienceMusicVolume)
		{
			audienceLoopSource.volume = Mathf.MoveTowards(audienceLoopSource.volume, audienceMusicVolume, fadeSpeed * Time.deltaTime);
			yield return null;
		}
		// AudienceQuiet clears only after the volume reaches audienceMusicVolume, which is lower
		// than the start level.
		AudienceQuiet = false;
	}

	// Simple public functions used to call coroutines.
	public void FadeOut()
	{
		StartCoroutine(_FadeOut());
	}
	
	public void FadeIn()
	{
		StartCoroutine(_FadeIn());
	}

	public void QuietFadeIn()
	{
		StartCoroutine(_QuietFadeIn());
	}
}
