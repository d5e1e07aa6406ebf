/*
 * Starts background music through the shared MusicManager when the component starts. It picks one
 * of three choices: a pirate track loaded from Resources, intro clips followed by a song, or a
 * song alone. Restart repeats only the pirate choice, and every call passes musicVolume.
 */
using UnityEngine;

public class MusicControl : MonoBehaviour {

    public AudioClip song;
    public AudioClip[] intro;
    public float musicVolume = 1f;

    // Use this for initialization
    public void Start()
    {
        // For the "pi-to" key the inspector clips are ignored, and the pirate intro clip and the
        // first clip under PirateMusic/Loop, the song, are loaded from Resources instead.
        if (TranslationStore.Instance.currentKey.Equals("pi-to"))
        {
            Debug.Log("MusicControl: Telling MusicManager to play pirat with intro");
            MusicManager.instance.PlayMusicWithIntro(new[] { Resources.Load<AudioClip>("PirateMusic/AffectPirateIntro-001") }, Resources.LoadAll<AudioClip>("PirateMusic/Loop")[0], musicVolume);
        }
        else
        {
            // The intro clips and the song are handed over together, and MusicManager decides how
            // they are sequenced.
            if (intro.Length > 0 && song != null)
            {
                Debug.Log("MusicControl: Telling MusicManager to play " + song.name + " with intro");
                MusicManager.instance.PlayMusicWithIntro(intro, song, musicVolume);
            }
            else if (intro.Length < 1 && song != null)
            {
                // An empty intro array with a song set plays the song on its own.
                Debug.Log("MusicControl: Telling MusicManager to play " + song.name);
                MusicManager.instance.PlayMusic(song, musicVolume);
            }
            else if (intro != null && song == null)
            {
                Debug.Log("MusicControl: MusicStarter contains an intro but not a song");
            }
            else if (intro == null && song == null)
            {
                Debug.Log("MusicControl: MusicStarter contains no intro or song");
            }
        }
    }

    /// <summary>
    /// Acts only under the pirate key, so for any other key the current music is left as it is.
    /// </summary>
    public void Restart()
    {
        if (TranslationStore.Instance.currentKey.Equals("pi-to"))
        {
            Debug.Log("MusicControl: Telling MusicManager to play pirat with intro");
            MusicManager.instance.PlayMusicWithIntro(new[] { Resources.Load<AudioClip>("PirateMusic/AffectPirateIntro-001") }, Resources.LoadAll<AudioClip>("PirateMusic/Loop")[0], musicVolume);
        }
    }

    // Update is called once per frame
    void Update () {
	
	}
}
