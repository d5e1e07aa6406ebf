/*
 * Keeps two audio mixer volume parameters in step with two UI sliders: OnEnable fills the sliders
 * from PlayerPrefs, and each Change method pushes its slider's value to the mixer and saves it
 * under the key OnEnable reads.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class AudioOptions : MonoBehaviour
{
    #region Variables
    [SerializeField]
    AudioMixerGroup sounds;
    [SerializeField]
    AudioMixerGroup music;
    #endregion
    #region Instances

    void OnEnable()
    {
        // The slider under MasterVolume is paired with the SoundVolume key; with nothing saved,
        // music starts at -10 and sound at 0.
        transform.Find("MusicVolume").GetComponentInChildren<Slider>().value = PlayerPrefs.GetFloat("MusicVolume", -10);
        transform.Find("MasterVolume").GetComponentInChildren<Slider>().value = PlayerPrefs.GetFloat("SoundVolume", 0);
    }
    #endregion
    #region Methods

    public void ChangeMasterVolume(Slider slider)
    {
        sounds.audioMixer.SetFloat("SoundVolume", slider.value); //Set the volume
        PlayerPrefs.SetFloat("SoundVolume", slider.value); //Save volume in player prefs
        // Only the exact value -35 mutes, by setting -80 after the save, so -35 is what gets
        // stored.
        if (slider.value == -35)
        {
            sounds.audioMixer.SetFloat("SoundVolume", -80);
            Debug.Log("AudioOptions: Muted sound");
        }
    }

    public void ChangeMusicVolume(Slider slider)
    {
        music.audioMixer.SetFloat("MusicVolume", slider.value); //Set the volume
        PlayerPrefs.SetFloat("MusicVolume", slider.value); //Save volume in player prefs
        if (slider.value == -35)
        {
            music.audioMixer.SetFloat("MusicVolume", -80);
            Debug.Log("AudioOptions: Muted music");
        }
    }
    #endregion
}
