/*
 * Checks the options UI: volume sliders and the audio mixer, camera effect toggles, the avatar
 * swapper, the pause and game menus, and the paged licence. Each Fact runs its scenario in a new
 * folder. The avatar Fact is the exception: it runs StepAvatar and AvatarKept in one folder, so
 * the second boot reads the choice the first one saved. Panels are built from JSON and driven by
 * setting control values, invoking events or sending button messages.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class OptionsTests
{
    [Fact]
    public void A_volume_slider_sets_the_mixer_and_is_restored_on_enable() =>
        Sandbox.Run(Sandbox.NewFolder(), typeof(OptionsTests), nameof(Volume));

    [Fact]
    public void Effect_toggles_switch_the_camera_effects_and_are_remembered() =>
        Sandbox.Run(Sandbox.NewFolder(), typeof(OptionsTests), nameof(Effects));

    [Fact]
    public void The_avatar_steps_on_and_is_kept_across_boots()
    {
        string folder = Sandbox.NewFolder();
        Sandbox.Run(folder, typeof(OptionsTests), nameof(StepAvatar));
        Sandbox.Run(folder, typeof(OptionsTests), nameof(AvatarKept));
    }

    [Fact]
    public void Pausing_stops_time_and_the_game_menu_quits_only_once_saving_is_done() =>
        Sandbox.Run(Sandbox.NewFolder(), typeof(OptionsTests), nameof(Pause));

    [Fact]
    public void The_licence_is_split_into_pages_of_sixteen_lines_and_hidden_once_accepted() =>
        Sandbox.Run(Sandbox.NewFolder(), typeof(OptionsTests), nameof(Licence));

    /// <summary>
    /// Both sliders range from -35 to 0.
    /// </summary>
    const string AudioPanel = @"{ 'name': 'Audio', 'components': [ { 'type': 'AudioOptions' } ], 'children': [
        { 'name': 'MusicVolume', 'components': [ { 'type': 'Slider', 'minValue': -35, 'maxValue': 0 } ] },
        { 'name': 'MasterVolume', 'components': [ { 'type': 'Slider', 'minValue': -35, 'maxValue': 0 } ] } ] }";

    static void Volume()
    {
        Game.Boot();
        var root = Game.Build(AudioPanel);
        var options = root.GetComponent<AudioOptions>();
        var slider = root.transform.Find("MasterVolume").GetComponent<Slider>();
        // This listener forwards each value change of the master slider to ChangeMasterVolume.
        slider.onValueChanged.AddListener(v => options.ChangeMasterVolume(slider));
        // The mixer is reached by reflection, through the private AudioMixerGroup field sounds.
        var mixer = ((AudioMixerGroup)typeof(AudioOptions).GetField("sounds", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(options)).audioMixer;
        // With no saved prefs in a new folder, the music slider starts at -10.
        Assert.Equal(-10, root.transform.Find("MusicVolume").GetComponent<Slider>().value);

        slider.value = -12;
        Assert.True(mixer.GetFloat("SoundVolume", out float level));
        Assert.Equal(-12, level);
        // At the slider's minimum of -35 the mixer is set to -80, while the pref keeps the slider
        // value -35.
        slider.value = -35;
        mixer.GetFloat("SoundVolume", out level);
        Assert.Equal(-80, level);
        Assert.Equal(-35, PlayerPrefs.GetFloat("SoundVolume"));

        // A newly built panel reads the pref back, so its master slider shows -35.
        Assert.Equal(-35, Game.Build(AudioPanel).transform.Find("MasterVolume").GetComponent<Slider>().value);
    }

    static void Effects()
    {
        Game.Boot();
        // The camera carries every effect that CameraEffects switches; the Bloom intensity of 0.5
        // given here is what the reset later restores.
        var camera = Game.Build(@"{ 'name': 'Main Camera', 'tag': 'MainCamera', 'components': [ { 'type': 'Camera' }, { 'type': 'CameraController' },
            { 'type': 'CameraWaver' }, { 'type': 'Bloom', 'bloomIntensity': 0.5 }, { 'type': 'ColorCorrectionCurves' }, { 'type': 'ContrastEnhance' },
            { 'type': 'ScreenSpaceAmbientOcclusion' }, { 'type': 'FrustumJitter' }, { 'type': 'cameraEffectsReset' },
            { 'type': 'CameraEffects', 'bloom': '@', 'waver': '@', 'frustumJitter': '@', 'sessao': '@', 'curves': '@', 'enhance': '@' } ] }");
        var root = Game.Build(@"{ 'name': 'Effects', 'components': [ { 'type': 'cameraEffectsOption', 'bloomButton': '@Bloom', 'AOButton': '@AO',
            'CameraWaverButton': '@Waver', 'FrustumJitterButton': '@Jitter' } ], 'children': [ { 'name': 'Bloom', 'components': [ { 'type': 'Toggle' } ] },
            { 'name': 'AO', 'components': [ { 'type': 'Toggle' } ] }, { 'name': 'Waver', 'components': [ { 'type': 'Toggle' } ] },
            { 'name': 'Jitter', 'components': [ { 'type': 'Toggle' } ] } ] }");
        // After one frame the defaults of a new folder show: bloom off and the waver toggle on.
        EngineLoop.Frame(1f / 30f);
        Assert.False(camera.GetComponent<Bloom>().enabled);
        Assert.True(root.transform.Find("Waver").GetComponent<Toggle>().isOn);

        // Each toggle change switches its camera component at once and stores 1 or 0 under the
        // effect's pref key.
        root.transform.Find("Bloom").GetComponent<Toggle>().isOn = true;
        root.transform.Find("Waver").GetComponent<Toggle>().isOn = false;
        Assert.True(camera.GetComponent<Bloom>().enabled);
        Assert.False(camera.GetComponent<CameraWaver>().enabled);
        Assert.Equal(1, PlayerPrefs.GetInt("Bloom"));
        Assert.Equal(0, PlayerPrefs.GetInt("CameraWaver"));

        camera.GetComponent<Bloom>().bloomIntensity = 3;
        camera.GetComponent<ColorCorrectionCurves>().saturation = 0.2f;
        // Building a cameraEffectsResetTrigger sets bloom intensity back to 0.5 and saturation to
        // 1 within one frame.
        Game.Build("{ 'name': 'Reset', 'components': [ { 'type': 'cameraEffectsResetTrigger' } ] }");
        EngineLoop.Frame(1f / 30f);
        Assert.Equal(0.5f, camera.GetComponent<Bloom>().bloomIntensity);
        Assert.Equal(1f, camera.GetComponent<ColorCorrectionCurves>().saturation);
    }

    static void StepAvatar()
    {
        Game.Boot();
        var swapper = Game.Build(@"{ 'name': 'Characters', 'components': [ { 'type': 'AvatarSwapper' }, { 'type': 'CharacterSwapper', 'models': [ '@A', '@B', '@C' ] } ],
            'children': [ { 'name': 'A', 'components': [ { 'type': 'MeshRenderer' } ] }, { 'name': 'B', 'components': [ { 'type': 'MeshRenderer' } ] },
            { 'name': 'C', 'components': [ { 'type': 'MeshRenderer' } ] } ] }");
        EngineLoop.Frame(1f / 30f);
        // One click steps from the first avatar to Garvivik: model B's renderer is enabled, A's is
        // disabled, and translations switch to the garvivik key.
        swapper.GetComponent<AvatarSwapper>().onClick.Invoke();
        Assert.Equal(AvatarSelection.Avatar.Garvivik, AvatarSelection.Instance.CurrentAvatar);
        Assert.True(swapper.transform.Find("B").GetComponent<MeshRenderer>().enabled);
        Assert.False(swapper.transform.Find("A").GetComponent<MeshRenderer>().enabled);
        Assert.Equal("garvivik", TranslationStore.Instance.currentKey);
    }

    static void AvatarKept()
    {
        Game.Boot();
        Assert.Equal(AvatarSelection.Avatar.Garvivik, AvatarSelection.Instance.CurrentAvatar);
        // After a new boot in the same folder the choice is kept, and the built painter gets the
        // Garvivik model as its animated child.
        var painter = Game.Build(Act.Painter);
        EngineLoop.Frame(1f / 30f);
        Assert.Equal("Char_FrenchGarvivik_Anim(Clone)", painter.GetComponentInChildren<Animator>().name);
    }

    static void Pause()
    {
        Act.Open();
        var menu = UISystem.instance.GetPanelObject(UISystem.Panel.GAME_MENU, false);
        // Pausing stops time with timeScale 0 and opens the game menu; closing it restores 1 and
        // leaves no panel open.
        UISystem.instance.SendMessage("OnPauseButtonPressed");
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(UISystem.Panel.GAME_MENU, UISystem.instance.panelStates);
        menu.SendMessage("OnCloseButtonPressed");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(UISystem.Panel.NONE, UISystem.instance.panelStates);

        // While pausing is allowed the pause panel stays up under the game menu, until it is put away.
        var pausePanel = UISystem.instance.GetPanelObject(UISystem.Panel.PAUSE_PANEL, false);
        UISystem.instance.ShowPausable(true);
        UISystem.instance.SendMessage("OnPauseButtonPressed");
        Assert.True(pausePanel.activeSelf);
        menu.SendMessage("OnCloseButtonPressed");
        UISystem.instance.ShowPausable(false);
        Assert.False(pausePanel.activeSelf);

        UISystem.instance.SendMessage("OnPauseButtonPressed");
        // Saving is locked before SaveGame, so the exit pressed next has to wait. After a second
        // no quit has been requested, and 0.1 s after unlocking it has.
        Player.Instance.LockSaving();
        Player.Instance.SaveGame();
        menu.SendMessage("OnExitButtonPressed");
        EngineLoop.Run(1f);
        Assert.False(Application.quitRequested);
        Player.Instance.UnlockSaving();
        EngineLoop.Run(0.1f);
        Assert.True(Application.quitRequested);
    }

    static void Licence()
    {
        Game.Boot();
        // LotsOfText fills child Text components with the licence, and empty ones are dropped
        // before counting.
        var root = Game.Build(@"{ 'name': 'Licence', 'components': [ { 'type': 'RectTransform' }, { 'type': 'LotsOfText' }, { 'type': 'HideIfEulaChecked', 'eulas': [ '@' ] } ] }");
        EngineLoop.Frame(1f / 30f);
        var pages = root.GetComponentsInChildren<Text>().Select(t => t.text).Where(t => t != "").ToList();
        // 40 distinct lines in pages of 16 give 16, 16 and 8; the trailing newline is trimmed
        // first so it does not count as an empty line.
        Assert.Equal(new[] { 16, 16, 8 }, pages.Select(p => p.TrimEnd('\n').Split('\n').Length));
        var lines = pages.SelectMany(p => p.TrimEnd('\n').Split('\n')).ToList();
        Assert.Equal(40, lines.Distinct().Count());
        Assert.True(root.activeSelf);

        // With EulaAccepted set to 1 before building, HideIfEulaChecked deactivates its object
        // within one frame; without it, the first licence object stayed active.
        PlayerPrefs.SetInt("EulaAccepted", 1);
        var accepted = Game.Build(@"{ 'name': 'Licence', 'components': [ { 'type': 'HideIfEulaChecked', 'eulas': [ '@' ] } ] }");
        EngineLoop.Frame(1f / 30f);
        Assert.False(accepted.activeSelf);
    }
}
