/*
 * Plays UI feedback sounds. Each Play method sets the volume and pitch on the shared uISS source,
 * then picks a random clip from its own array. Play replaces the source's clip, so a new UI sound
 * cuts off the one before it. The size sound uses a separate source whose pitch follows a slider.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


[RequireComponent(typeof(AudioSource))]
public class UISoundScript : MonoBehaviour {

	public AudioSource uISS;
	public AudioSource sizeSource;
	public AudioClip[] clickSound, sliderSound, completeSound, clearSound, typeSound, cCSound, sizeSound;
	public float clickVolume = 1f, sliderVolume = 1f, completeVolume = 1f, clearVolume = 1f, typeVolume = 1f, cCVolume = 1f, sizeVolume = 1f;

    public LinkedList<BidInstance> bidBubbles = new LinkedList<BidInstance>();

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}

	public void PlayTypeSound() {
		uISS.volume = typeVolume;
		uISS.pitch = 1;
		PlayFromArray (typeSound);
	}
	public void PlayClickSound() {
		uISS.volume = clickVolume;
		uISS.pitch = Random.Range (0.95f, 1.05f);
		PlayFromArray (clickSound);
	}
	public void PlaySliderSound() {
		uISS.volume = sliderVolume;
		uISS.pitch = 1;
		PlayFromArray (sliderSound);
	}
	public void PlayCompleteSound() {
		uISS.volume = completeVolume;
		uISS.pitch = 1;
		PlayFromArray (completeSound);
	}
	public void PlayClearSound() {
		uISS.volume = clearVolume;
		uISS.pitch = 1;
		PlayFromArray (clearSound);
	}
	public void PlayCCSound() {
		uISS.volume = cCVolume;
		uISS.pitch = Random.Range (0.9f, 1.1f);
		PlayFromArray (cCSound);
	}
	public void PlaySizeSound(Slider slider) {
		sizeSource.volume = sizeVolume;
		// Pitch falls linearly from 1.5 at the slider minimum to 0.8 at its maximum, so min 0, max
		// 10 and value 5 give t = 0.5 and pitch 1.15.
		sizeSource.pitch = Mathf.Lerp (1.5f, 0.8f, (slider.value-slider.minValue)/(slider.maxValue-slider.minValue));
		// While a clip is playing, only its pitch changes, so dragging the slider does not restart
		// the sound.
		if (!sizeSource.isPlaying && sizeSound.Length > 0) {
			sizeSource.clip = sizeSound [Random.Range (0, sizeSound.Length)];
			sizeSource.Play ();
		}
	}

	private void PlayFromArray(AudioClip[] clips) {
		if (clips.Length > 0) {
			uISS.clip = clips [Random.Range (0, clips.Length)];
			uISS.Play ();
		}
	}
}
