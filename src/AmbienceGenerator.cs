using UnityEngine;
using System.Collections;

// Play the ambience in the map. With spatial blending on 0 (min range 0), for neutral music when not close together.
public class AmbienceGenerator : MonoBehaviour {

	[SerializeField] private AudioSource loopSource;	// The channel to play the ambience loop.
	private float effectMinVolume; 						// The minimal randomized volume of the effects.
	[SerializeField] [Range(1,100)] private int intensity = 1;	// The percentage of the yet channels which can play each fragment.
	[SerializeField] [Range(1,100)] private int size = 1;	// The range of the minimal randomized volume of the effects.
	private float minTime; 								// The minimum random amount of waiting time between effects.
	private float maxTime; 								// The maxinum random amount of waiting time between effects.
	[SerializeField] [Range(0,1)] private float effectMaxVolume = 1;	// The volume of the one shots.
	[SerializeField] [Range(0,1)] private float loopVolume = 1;	// The volume of the ambience loop.
	[SerializeField] [Tooltip("Distance moved per second.")] private float loopFadeSpeed = 0.1f;	// The speed of fading til the loopVolume.
	[SerializeField] [Tooltip("Constant ambience loop.")] AudioClip loop;	// The looping clip of the ambience.
	[SerializeField] [Tooltip("Clips to be played with random intervals based on intensity.")] AudioClip[] oneShots;	// The one shotted fragments of the ambience.
	[SerializeField] private AudioSource clipSource1;	// The channel of one shot one.
	[SerializeField] private AudioSource clipSource2;	// The channel of one shot two.
	[SerializeField] private AudioSource clipSource3;	// The channel of one shot three.

	// Use this for initialization
	void Start () {

		// Initializes all sources
		this.loopSource.spatialBlend = 0;
		// A spatialBlend of 0 makes every source fully 2D, so the listener's distance never
		// changes their volume.
		this.clipSource1.spatialBlend = 0;
		this.clipSource2.spatialBlend = 0;
		this.clipSource3.spatialBlend = 0;

		// Sets different variables used to regulate overall volume and speeds
		this.effectMinVolume = this.effectMaxVolume - size * (this.effectMaxVolume / 100);
		// Intensity 1 gives waits of 99 to 297 seconds, and intensity 70 gives waits of 30 to 90
		// seconds. At intensity 100 both are 0, so the clips follow each other with no gap.
		this.minTime = 100-intensity;
		this.maxTime = minTime * 3;

		// Sets the loop
		this.loopSource.clip = this.loop;

		// Centers the loop's panning and starts fading it in
		this.loopSource.panStereo = 0;
		// LoopFade checks loopSource and its clip itself, but Start has already used loopSource by
		// this point.
		StartCoroutine(LoopFade());
		
		// Starts the individual loops for each clip
		StartCoroutine(PlayClip1(this.clipSource1, this.effectMinVolume, this.effectMaxVolume));
		StartCoroutine(PlayClip2(this.clipSource2, this.effectMinVolume, this.effectMaxVolume));
		StartCoroutine(PlayClip3(this.clipSource3, this.effectMinVolume, this.effectMaxVolume));
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	// Simple public functions used to call IEnumerators
	public void LoopFadeOut()
	{
		StartCoroutine(_LoopFadeOut());
	}

	// The loop fade in
	IEnumerator LoopFade()
	{
		if(this.loopSource != null && this.loopSource.clip != null)
        {
			this.loopSource.volume = 0;
			this.loopSource.loop = true;
			this.loopSource.Play();

			// MoveTowards never overshoots, so the loop ends exactly at loopVolume. If loopVolume
			// is 0, the loop plays silently.
			while(loopSource.volume < loopVolume)
			{
				// loopFadeSpeed is in volume units per second, so 0.1 takes 10 seconds to go from
				// 0 to 1.
				loopSource.volume = Mathf.MoveTowards(loopSource.volume, loopVolume, loopFadeSpeed * Time.deltaTime);
				yield return null;
			}
        }
        else
        {
			Debug.Log("AmbienceGenerator: loopSource or loopSource.clip is not set");
			yield return null;
		}
	}

	// The loop fade out
	IEnumerator _LoopFadeOut()
	{
		if(this.loopSource != null && this.loopSource.clip != null)
        {
			while(loopSource.volume > 0)
			{
				// The fade-out rate is fixed at 0.3 per second and does not use loopFadeSpeed, so
				// a fade from 1 takes about 3.3 seconds. Playback is not stopped at 0.
				loopSource.volume = Mathf.MoveTowards(loopSource.volume, 0, 0.3f * Time.deltaTime);
				yield return null;
			}
		}
	}

	// A loop playing clip 1 with pitch, volume and pan randomness.
	IEnumerator PlayClip1(AudioSource source, float minVolume, float maxVolume)
	{
		// The condition is checked again on every pass, so an empty oneShots or a destroyed source
		// ends this coroutine.
		while(source != null && oneShots.Length > 0) {
			// Checks if one shots exist
			if(oneShots.Length > 0) {
				// Randomizes time of wait before playing next clip
				float time = Random.Range(minTime, maxTime);
				Debug.Log("AmbienceGenerator: Clip 1 playing next clip in " + time + " seconds.");
				yield return new WaitForSeconds(time);

				// Sets the volume, pitch, pan and picks a random clip
				source.volume = Random.Range(minVolume, maxVolume);
				// Pitch varies by up to 10 percent either way, and the pan spans the full range
				// from left to right.
				source.pitch = Random.Range(0.9f,1.1f);
				source.panStereo = Random.Range(-1f,1f);
				// The integer overload of Random.Range excludes its upper bound, so any index from
				// 0 to Length-1 can be picked.
				source.clip = oneShots[Random.Range(0, oneShots.Length)];

				// Logs data about the current playing clip
				Debug.Log("AmbienceGenerator: Clip 1 Playing " + source.clip.name + " at volume " + source.volume.ToString("F2") + ".");

				// Playes the clip
				source.Play();
			}
			
			// Waits the length of the clip before repeating
			yield return new WaitForSeconds(source.clip.length);
		}
		
		Debug.Log("AmbienceGenerator: Source for clip 1 could not be found.");	
		yield return null;
	}

	// A loop playing clip 2 with pitch, volume and pan randomness.
	IEnumerator PlayClip2(AudioSource source, float minVolume, float maxVolume)
	{
		// The first wait is stretched to 1.5 times a random gap, so this source starts out of step
		// with clip 1.
		yield return new WaitForSeconds(Random.Range(minTime, maxTime) * 1.5f);
		while(source != null && oneShots.Length > 0) {
			if(oneShots.Length > 0) {
				float time = Random.Range(minTime, maxTime);
				Debug.Log("AmbienceGenerator: Clip 2 playing next clip in " + time + " seconds.");
				yield return new WaitForSeconds(time);
				source.volume = Random.Range(minVolume, maxVolume);
				source.pitch = Random.Range(0.9f,1.1f);
				source.panStereo = Random.Range(-1f,1f);
				source.clip = oneShots[Random.Range(0, oneShots.Length)];
				Debug.Log("AmbienceGenerator: Clip 2 Playing " + source.clip.name + " at volume " + source.volume.ToString("F2") + ".");
				source.Play();
			}
			// The wait covers the clip's length on top of the random gap, so the clips on one
			// source never overlap.
			yield return new WaitForSeconds(source.clip.length);
		}
		
		Debug.Log("AmbienceGenerator: Source for clip 2 could not be found.");	
		yield return null;
	}

	// A loop playing clip 3 with pitch, volume and pan randomness.
	IEnumerator PlayClip3(AudioSource source, float minVolume, float maxVolume)
	{
		// The first wait is stretched to 2.5 times a random gap, which keeps the three sources
		// apart at the start.
		yield return new WaitForSeconds(Random.Range(minTime, maxTime) * 2.5f);
		while(source != null && oneShots.Length > 0) {
			if(oneShots.Length > 0) {
				float time = Random.Range(minTime, maxTime);
				Debug.Log("AmbienceGenerator: Clip 3 playing next clip in " + time + " seconds.");
				yield return new WaitForSeconds(time);
				source.volume = Random.Range(minVolume, maxVolume);
				source.pitch = Random.Range(0.9f,1.1f);
				source.panStereo = Random.Range(-1f,1f);
				source.clip = oneShots[Random.Range(0, oneShots.Length)];
				Debug.Log("AmbienceGenerator: Clip 3 Playing " + source.clip.name + " at volume " + source.volume.ToString("F2") + ".");
				source.Play();
			}
			yield return new WaitForSeconds(source.clip.length);
		}
		
		Debug.Log("AmbienceGenerator: Source for clip 3 could not be found.");	
		yield return null;
	}
}
