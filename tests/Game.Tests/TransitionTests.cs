/*
 * Plays a move from one act to the next in a single fresh load, checking music, curtains, act
 * title and crowd volume on the way. MusicControl objects built from JSON ask MusicManager for a
 * song, with an optional intro, and the test steps the engine clock to see which audio source
 * plays. A sceneLoaded handler builds the next act and its song, so the transition has somewhere
 * to land.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class TransitionTests
{
    [Fact]
    public void Moving_to_the_next_act_passes_the_curtains_and_its_title_and_the_new_music_keeps_playing() =>
        Sandbox.Run(Sandbox.NewFolder(), typeof(TransitionTests), nameof(NextAct));

    static void NextAct()
    {
        Act.Open();
        var music = MusicManager.instance;
        var curtain = SceneTransitioner.Instance.transform.Find("lCurtain").GetComponent<Animator>();
        Game.Build("{ 'name': 'Music', 'components': [ { 'type': 'MusicControl', 'song': { 'name': 'Gallery', 'length': 4 }, 'intro': [ { 'length': 3 } ] } ] }");
        Act.RunUntil(() => music.IntroSource.isPlaying);
        Assert.Equal("Gallery", music.MusicSource.clip.name);
        // 3.5 s runs past the 3 s intro, so the intro source has stopped and the 4 s song has
        // taken over.
        EngineLoop.Run(3.5f);
        Assert.False(music.IntroSource.isPlaying);
        Assert.True(music.MusicSource.isPlaying);
        // The song loops past its length, as the prefab's music source sets.
        Assert.True(music.MusicSource.loop);
        // Five more seconds runs past the song's 4 s length, so it is still playing only because
        // it loops.
        EngineLoop.Run(5f);
        Assert.True(music.MusicSource.isPlaying);

        // A long intro is still playing when the next act starts its own song.
        Game.Build("{ 'name': 'Music', 'components': [ { 'type': 'MusicControl', 'song': { 'name': 'Waltz', 'length': 60 }, 'intro': [ { 'length': 40 } ] } ] }");
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            Act.Build();
            Game.Build("{ 'name': 'Music', 'components': [ { 'type': 'MusicControl', 'song': { 'name': 'Street', 'length': 60 } } ] }");
        };
        SceneTransitioner.LoadScene("Act2.1");
        Act.RunUntil(() => SceneManager.GetActiveScene().name == "transition");
        // While the transition scene is active, the curtain's Open flag is false.
        Assert.False(curtain.GetBool("Open"));
        Act.RunUntil(() => SceneTransitioner.Instance.transform.Find("ActText/Title").GetComponent<Text>().text != "");
        Assert.Equal("Act II", SceneTransitioner.Instance.transform.Find("ActText/Title").GetComponent<Text>().text);
        Assert.Equal("Part 1", SceneTransitioner.Instance.transform.Find("ActText/Subtitle").GetComponent<Text>().text);

        Act.RunUntil(() => SceneManager.GetActiveScene().name == "Act2.1" && curtain.GetBool("Open"));
        EngineLoop.Run(1f);
        Assert.Equal("Street", music.MusicSource.clip.name);
        Assert.True(music.MusicSource.isPlaying);
        // After arrival the mixer has moved back to the transitioner's mainShot snapshot.
        Assert.Equal(SceneTransitioner.Instance.mainShot, UnityEngine.Audio.AudioMixerSnapshot.lastTransitioned);

        // A song asked for while one with an intro has yet to begin is the one that plays.
        Game.Build("{ 'name': 'Music', 'components': [ { 'type': 'MusicControl', 'song': { 'name': 'Waltz', 'length': 60 }, 'intro': [ { 'length': 40 } ] } ] }");
        // Blues is asked for right after the Waltz, before its 40 s intro ends. Ten seconds later
        // Blues is playing, not the Waltz.
        Game.Build("{ 'name': 'Music', 'components': [ { 'type': 'MusicControl', 'song': { 'name': 'Blues', 'length': 60 } } ] }");
        EngineLoop.Run(10f);
        Assert.Equal("Blues", music.MusicSource.clip.name);
        Assert.True(music.MusicSource.isPlaying);

        // The crowd called back while it quiets down comes back to its starting level.
        var audience = AudienceController.instance;
        audience.FadeIn();
        EngineLoop.Run(5f);
        // The fade-out lasts only 0.5 s before FadeIn is called again, so it is cut short. The
        // volume must still end at audienceStartVolume.
        audience.FadeOut();
        EngineLoop.Run(0.5f);
        audience.FadeIn();
        EngineLoop.Run(5f);
        Assert.Equal(audience.audienceStartVolume, audience.audienceLoopSource.volume);
        Game.AssertNoErrors();
    }
}
