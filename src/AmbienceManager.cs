using UnityEngine;
using System.Collections;

// This script controls when and how the ambience should fade.
public class AmbienceManager : MonoBehaviour {

	private int CustomerCount;	// The count of customers on the map.
	private int RandomMatch1;	// The first randomized integer.
	private int RandomMatch2;	// The second randomized integer.
	public float IntervalCountdownSet;	// UNUSED
	public float FadeSpeed;	// The speed at which the loops fade.
	public float AmbienceLoopVolume;	// The target volume of the active loop.
	public AudioSource AmbienceLoop1;	// A channel playing ambience loop 1.
	public AudioSource AmbienceLoop2;	// A channel playing ambience loop 2.
	public AudioSource AmbienceLoop3;	// A channel playing ambience loop 3.
	public AudioSource AmbienceClip;	// A channel playing random music clips.
	public AudioClip[] RandomSound;	// A collection of random music clips.
	private bool Loop1Running;	// A bool used to check if loop 1 is running.
	private bool Loop2Running;	// A bool used to check if loop 2 is running.
	private bool Loop3Running;	// A bool used to check if loop 3 is running.

	// Use this for initialization
	void Start () {

		//Sets volume of musics to 0
		AmbienceLoop1.volume = 0f;
		AmbienceLoop2.volume = 0f;
		AmbienceLoop3.volume = 0f;

		//Prepares for loop 1 starting the effect
		Loop1Running = false;
		Loop2Running = false;
		Loop3Running = false;
		
		// Only loop 1 is started here. Each PlayLoop coroutine fades its own loop in and the other
		// two out.
		Loop1Running = true;
		StartCoroutine(PlayLoop1());
	}
	
	// Update is called once per frame
	void Update () {

		//Does nothing
	}

	// Loop 1 playing one of the ambient loops.
	IEnumerator PlayLoop1()
	{
		// The while loop checks if the volume in any other loops are above 0.05
		// and if the started volume is below the intended while the loop is active.
		while(AmbienceLoop2.volume > 0.05 || AmbienceLoop3.volume > 0.05 || (AmbienceLoop1.volume < AmbienceLoopVolume && Loop1Running))
		{

			// Only execute if this loop (1) is running
			if(Loop1Running)
			{

				// Fades out loop 2 if running
				if(AmbienceLoop2.volume > 0.05)
				{
					// Volumes are lowered only while they are above 0.05, so they come to rest
					// somewhere between 0.05 and one frame's step below it. FadeSpeed must be
					// above 0, or the while loop never ends.
					AmbienceLoop2.volume -= FadeSpeed * Time.deltaTime;
				}

				// Fades out loop 3 if running
				if(AmbienceLoop3.volume > 0.05)
				{
					AmbienceLoop3.volume -= FadeSpeed * Time.deltaTime;
				}

				// If this loop's volume is below the specified volume, set in by the time
				if(AmbienceLoop1.volume < AmbienceLoopVolume)
				{
					// This step is not clamped, so the volume can pass AmbienceLoopVolume by up to
					// one frame's step before the loop exits.
					AmbienceLoop1.volume += FadeSpeed * Time.deltaTime;
				}
			}
			//Returns the the coroutine per iteration of the while loop (per frame)
			yield return null;
		}

		//If fininished (fading of volume reached 0.05)
		//Silences the other loops and sets volume
		if(Loop1Running)
		{
			// The other loops are now at or below 0.05, so they are snapped to silence. Loop 1 is
			// set exactly to the target, which removes any overshoot.
			AmbienceLoop3.volume = 0f;
			AmbienceLoop2.volume = 0f;
			AmbienceLoop1.volume = AmbienceLoopVolume;
		}

		//Informs that loop 1 is finished
		Loop1Running = false;
		Debug.Log("AmbienceManager: Loop 1 finished fading");
	}

	// Loop 2 playing one of the ambient loops.
	IEnumerator PlayLoop2()
	{
		// The while loop checks if the volume in any other loops are above 0.05
		// and if the started volume is below the intended while the loop is active.
		while(AmbienceLoop1.volume > 0.05 || AmbienceLoop3.volume > 0.05 || (AmbienceLoop2.volume < AmbienceLoopVolume && Loop2Running))
		{

			// Only execute if this loop (2) is running
			if(Loop2Running)
			{

				// Fades out loop 1 if running
				if(AmbienceLoop1.volume > 0.05)
				{
					// If Loop2Running is false, the body is skipped and this coroutine only waits
					// each frame until loops 1 and 3 drop to 0.05 by other means.
					AmbienceLoop1.volume -= FadeSpeed * Time.deltaTime;
				}

				// Fades out loop 3 if running
				if(AmbienceLoop3.volume > 0.05)
				{
					AmbienceLoop3.volume -= FadeSpeed * Time.deltaTime;
				}

				// If this loop's volume is below the specified volume, set in by the time
				if(AmbienceLoop2.volume < AmbienceLoopVolume)
				{
					AmbienceLoop2.volume += FadeSpeed * Time.deltaTime;
				}
				Debug.Log("Playloop2 running");
			}

			//Waits one frame and repeats
			yield return null;
		}

		//If finished (fading of volume reached 0.05)
		//Sets volume to 0 for all loops axcept this.
		if(Loop2Running)
		{
			AmbienceLoop3.volume = 0f;
			AmbienceLoop1.volume = 0f;
			// Any overshoot from the last frame's increase is replaced here by the exact target.
			AmbienceLoop2.volume = AmbienceLoopVolume;
		}

		//Informs that loop 2 is finished
		Loop2Running = false;
		Debug.Log("PlayLoop2 finished");
	}

	// Loop 3 playing one of the ambient loops.
	IEnumerator PlayLoop3()
	{
		// The while loop checks if the volume in any other loops are above 0.05
		// and if the started volume is below the intended while the loop is active.
		while(AmbienceLoop1.volume > 0.05 || AmbienceLoop2.volume > 0.05 || (AmbienceLoop3.volume < AmbienceLoopVolume && Loop3Running))
		{

			// Only execute if this loop (3) is running
			if(Loop3Running)
			{

				// Fades out loop 1 if running
				if(AmbienceLoop1.volume > 0.05)
				{
					// Same fade rule as in PlayLoop1: volumes stop falling once they reach 0.05,
					// and the snap to 0 comes after the loop.
					AmbienceLoop1.volume -= FadeSpeed * Time.deltaTime;
				}

				// Fades out loop 2 if running
				if(AmbienceLoop2.volume > 0.05)
				{
					AmbienceLoop2.volume -= FadeSpeed * Time.deltaTime;
				}

				// If this loop's volume is below the specified volume, set in by the time
				if(AmbienceLoop3.volume < AmbienceLoopVolume)
				{
					AmbienceLoop3.volume += FadeSpeed * Time.deltaTime;
				}
				Debug.Log("Playloop3 running");
			}

			//Waits one frame and repeats
			yield return null;
		}

		//If finished (fading of volume reached 0.05)
		//Sets volume to 0 for all loops axcept this.
		if(Loop3Running)
		{
			AmbienceLoop2.volume = 0f;
			AmbienceLoop1.volume = 0f;
			AmbienceLoop3.volume = AmbienceLoopVolume;
		}

		//Informs that loop 3 is finished
		Loop3Running = false;
		Debug.Log("PlayLoop3 finished");
	}
	
}
