using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using UnityEngine.Audio;

/// <summary>
/// Plays the main song on MusicSource, optionally after a random intro on IntroSource, with
/// fade-outs between tracks. The static instance is the way other code reaches it.
/// </summary>
public class MusicManager : MonoBehaviour
{
    public AudioSource MusicSource, IntroSource;

    public AudioClip Menu, Punk, Aristocrat, Designer,
        Minimalism, Modern, Mats, Scrubs, Forgotten, Remembered,
        Broke, Rich, PirateSong;

    /// <summary>
    /// One clip is picked at random per play, so each array passed as an intro must hold at least
    /// one clip.
    /// </summary>
    public AudioClip[] MenuIntro, ModernIntro, DesignerIntro, PunkIntro, PirateIntro;

    /// <summary>
    /// FadeSpeed is volume per second. At 0 every fade loop below never ends.
    /// </summary>
    public float MusicVolume, FadeSpeed;

    /// <summary>
    /// An Unity event to subscribe to the current music
    /// being aborted before loading the next one
    /// whenever starting the next one.
    /// </summary>
    readonly UnityEvent CurrentMusicAborted = new UnityEvent();

    /// <summary>
    /// Whether music is stopping
    /// due to StopMusic being called.
    /// </summary>
    bool musicStopping;

    /// <summary>
    /// Holds a reference to current music Coroutine.
    /// </summary>
    IEnumerator MusicWithIntro;

    /// <summary>
    /// Sets the instance to this, and 
    /// prepares a placeholder music coroutine.
    /// </summary>
    void Awake()
    {
        // The last MusicManager to wake becomes instance. The iterator below is never started
        // here; it only gives StopCoroutine a non-null value on the first PlayMusicWithIntro call.
        instance = this;

        // Cache references.
        MusicWithIntro = _PlayMusicWithIntro(MenuIntro, Rich, 1);
    }

    void Update()
    {
    }

    /// <summary>
    /// Plays a song WITHOUT playing an music intro.
    /// Whenever music is already playing, a fade out transition is made sure to run first.
    /// </summary>
    /// <param name="song">The song to play</param>
    public void PlayMusic(AudioClip song, float volume)
    {
        // Invoke abort before starting the new song.
        CurrentMusicAborted.Invoke();

        // Remove previous abort subscriptions, and stop a music with intro that has yet to start.
        CurrentMusicAborted.RemoveAllListeners();
        StopCoroutine(MusicWithIntro);

        // Start next music.
        StartCoroutine(_PlayMusic(song, volume));
    }

    /// <summary>
    /// Plays an music WITHOUT playing an music intro.
    /// Whenever music is already playing, a fade out transition is made sure to run first.
    /// </summary>
    /// <param name="song">The song to play</param>
    IEnumerator _PlayMusic(AudioClip song, float volume)
    {
        // Writing log for debugging purposses
        Debug.Log("MusicManager: Trying to play " + (song != null ? song.name : "null") + " without intro");

        if (musicStopping)
            Debug.Log("MusicManager: Waiting for music to stop");

        // Wait for any stop music coroutine that could be running to finish.
        while (musicStopping)
            yield return null;

        // A null song only logs, and the current music keeps playing.
        if (song != null)
        {
            // The loop ends on MusicSource alone, so IntroSource may still be audible when it
            // exits. With volume 1 and FadeSpeed 0.5 the fade takes 2 seconds. A source already at
            // 0 skips the fade.
            while (MusicSource.volume > 0)
            {
                MusicSource.volume = Mathf.MoveTowards(MusicSource.volume, 0, FadeSpeed * Time.deltaTime);
                IntroSource.volume = Mathf.MoveTowards(IntroSource.volume, 0, FadeSpeed * Time.deltaTime);

                yield return null;
            }

            StartMusic(song, volume);

            Debug.Log("MusicManager: Started " + song.name + " without intro");
        }
        else
            Debug.LogWarning("MusicManager: Tried to play music but there is no song assigned to the starter");
    }

    /// <summary>
    /// Starts the music and plays it in a loop.
    /// </summary>
    /// <param name="song">The music</param>
    void StartMusic(AudioClip song, float volume)
    {
        // Stop any other music playing
        MusicSource.Stop();

        // Assign music clip and volume.
        MusicSource.clip = song;
        // The new song starts at full target volume, with no fade-in.
        MusicSource.volume = volume;

        // And play
        MusicSource.Play();
    }

    /// <summary>
    /// Plays an music with an intro.
    /// Whenever an music is already playing, a fade out transition is made sure to run first.
    /// </summary>
    /// <param name="intro">The music intro to play</param>
    /// <param name="song">The music to play</param>
    public void PlayMusicWithIntro(AudioClip[] intro, AudioClip song, float volume)
    {
        // Invoke abort before starting the new song.
        CurrentMusicAborted.Invoke();

        // Remove previous abort subscriptions before restarting.
        CurrentMusicAborted.RemoveAllListeners();

        // Stop previous music with intro whenever one is already playing.
        StopCoroutine(MusicWithIntro);

        // Assign the new iterator before starting it.
        MusicWithIntro = _PlayMusicWithIntro(intro, song, volume);

        // Then start playing it.
        StartCoroutine(MusicWithIntro);
    }

    /// <summary>
    /// Plays an music with an intro.
    /// Whenever an music is already playing, a fade out transition is made sure to run first.
    /// </summary>
    /// <param name="intro">The music intro to play</param>
    /// <param name="song">The music to play</param>
    IEnumerator _PlayMusicWithIntro(AudioClip[] intro, AudioClip song, float volume)
    {
        // Writing log for debugging purposses
        Debug.Log("MusicManager: Trying to play " + (song != null ? song.name : "null") + " with intro");

        // Waits so this fade does not fight the stop fade over the same volumes.
        if (musicStopping)
            Debug.Log("MusicManager: Waiting for music to stop");

        // Wait for any stop music coroutine that could be running to finish.
        while (musicStopping)
            yield return null;

        // An empty intro array passes this check and fails at the random pick.
        if (song != null && intro != null)
        {
            // Fade out music since another one is being played.
            while (MusicSource.volume > 0)
            {
                MusicSource.volume = Mathf.MoveTowards(MusicSource.volume, 0, FadeSpeed * Time.deltaTime);
                IntroSource.volume = Mathf.MoveTowards(IntroSource.volume, 0, FadeSpeed * Time.deltaTime);

                yield return null;
            }

            // Make sure no music is playing
            if (MusicSource != null)
                MusicSource.Stop();
            if (IntroSource != null)
                IntroSource.Stop();
            Debug.Log("MusicManager: Made sure no music is playing");

            // Assign music clips and volume.
            MusicSource.clip = song;
            // The integer Random.Range excludes its upper bound, so the index stays within 0 to
            // Length - 1.
            IntroSource.clip = intro[Random.Range(0, intro.Length)];
            MusicSource.volume = volume;
            IntroSource.volume = volume;

            // Preload audio
            IntroSource.clip.LoadAudioData();
            // Both clips are loaded before playing so that the scheduled start below is not
            // delayed by loading.
            MusicSource.clip.LoadAudioData();

            // Make sure they're loaded
            yield return new WaitUntil(() =>
                IntroSource.clip.loadState == AudioDataLoadState.Loaded
                && MusicSource.clip.loadState == AudioDataLoadState.Loaded
            );

            // And play
            IntroSource.Play();
            // The song is scheduled on the DSP clock to start exactly as the intro ends. A 3.5 s
            // intro schedules it 3.5 s after now, with no gap.
            MusicSource.PlayScheduled(AudioSettings.dspTime + IntroSource.clip.length);

            // Attach an event to check for any change to current music.
            UnityAction onAbort = () => MusicSource.Stop();
            // If another track is requested before the intro ends, this stops the already
            // scheduled song. It is removed afterwards because the song is then playing and a new
            // request fades it instead.
            CurrentMusicAborted.AddListener(onAbort);

            // Wait until the intro has completed.
            yield return new WaitForSeconds(IntroSource.clip.length);

            // Once the intro has completed, started the 
            // music then remove the event to abort.
            CurrentMusicAborted.RemoveListener(onAbort);
        }
        else
            Debug.LogWarning("MusicManager: Tried to play music with intro but there was no music assigned");
    }

    /// <summary>
    /// Fade out music using a coroutine.
    /// </summary>
    public void StopMusic()
    {
        // Start the fade out coroutine.
        StartCoroutine(_StopMusic());
    }

    /// <summary>
    /// Stops the music by making it fade out.
    /// </summary>
    IEnumerator _StopMusic()
    {
        // Play coroutines hold at their wait loops while this flag is set.
        musicStopping = true;
        Debug.Log("MusicManager: Stopping music");

        while (MusicSource.volume > 0)
        {
            MusicSource.volume = Mathf.MoveTowards(MusicSource.volume, 0, FadeSpeed * Time.deltaTime);
            IntroSource.volume = Mathf.MoveTowards(IntroSource.volume, 0, FadeSpeed * Time.deltaTime);

            yield return null;
        }

        // Reset value of music state.
        MusicSource.volume = 0;
        // The volume is left at 0, so the next play coroutine skips its fade-out.
        MusicSource.Stop();

        Debug.Log("MusicManager: Music stopped");

        // Cleared only after Stop, so waiting coroutines begin on a silent source.
        musicStopping = false;
    }

    /// <summary>
    /// Instance of MusicManager.
    /// </summary>
    public static MusicManager instance { get; private set; }
}
