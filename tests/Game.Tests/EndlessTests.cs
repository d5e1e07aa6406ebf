/*
 * Tests endless mode. PlayEndless goes from the main menu's endless picker into Act1.1 with an
 * EndlessAgentSpawner, sells a painting, and checks the fame gained and that the save file is
 * untouched. Unlock checks which bit flags each scene name adds to the saved unlocked-act setting.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class EndlessTests
{
    [Fact]
    public void An_endless_act_chosen_from_the_menu_brings_customers_and_sales_but_no_save() =>
        Sandbox.Run(Sandbox.NewFolder(), typeof(EndlessTests), nameof(PlayEndless));

    [Fact]
    public void Reaching_an_end_scene_sets_its_bit_among_the_unlocked_acts() =>
        Sandbox.Run(Sandbox.NewFolder(), typeof(EndlessTests), nameof(Unlock));

    static void PlayEndless()
    {
        UnityEngine.Random.InitState(5);
        Game.Boot();
        Act.BuildMain();
        // The save file's last write time before play; it is compared at the end to show that no
        // save happened, even with SaveOnSceneLoad built into the scene.
        var saved = File.GetLastWriteTimeUtc(Player.SaveFilePath);
        // Runs on each scene load from here on, building the act objects into the newly loaded
        // scene. The string replace swaps the spawner type and adds its customer pool.
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            Game.Build(Act.Camera);
            Game.Build(Act.Objects.Replace("'type': 'AgentSpawner'", "'type': 'EndlessAgentSpawner', 'customerPool': [ 'Pleb', 'Mats', 'Punk' ]"));
            Game.Build(Act.Painter);
            Game.Build("{ 'name': 'Saver', 'components': [ { 'type': 'SaveOnSceneLoad' } ] }");
        };
        UISystem.instance.PushPanelState(UISystem.Panel.MAIN_MENU);
        EngineLoop.Frame(1f / 30f);
        var menu = UISystem.instance.GetPanelObject(UISystem.Panel.MAIN_MENU);
        menu.SendMessage("OnEndlessButtonPressed");
        // Closing the picker brings the main buttons back; on a first play only the first act is open.
        menu.SendMessage("OnOptionTreeClosed");
        Assert.True(menu.GetComponent<MainMenuUI>().buttonsPanel.gameObject.activeSelf);
        menu.SendMessage("OnEndlessButtonPressed");
        Assert.False(menu.transform.Find("EndlessOptionTree/Act2_1").GetComponent<Button>().interactable);
        menu.transform.Find("EndlessOptionTree/Act1_1").GetComponent<Button>().onClick.Invoke();
        Act.RunUntil(() => SceneManager.GetActiveScene().name == "Act1.1" && Object.FindObjectOfType<InteractableEasel>() != null);
        Assert.True(Player.Instance.IsEndlessMode);

        CustomerTests.Hang("Frame1/Painting", CustomerTests.Good, Color.red);
        Act.RunUntil(() => Object.FindObjectsOfType<BidInstance>().Any(), 300);
        Object.FindObjectsOfType<BidInstance>().First().transform.Find("acceptButton").GetComponent<Button>().onClick.Invoke();
        Act.RunUntil(() => Player.Instance.economy.paintingsSold == 1);
        // One endless sale gives 0.1 fame.
        Assert.Equal(0.1f, Player.EndlessFame, 4);
        // Two more seconds give any save the time to be written before the timestamp check.
        EngineLoop.Run(2f);
        Assert.Equal(saved, File.GetLastWriteTimeUtc(Player.SaveFilePath));
        Game.AssertNoErrors();
    }

    static void Unlock()
    {
        EndlessOptionTree.UnlockAct("Act2.1");
        // Act2.1 leaves the flags at 18 | 32, which is bits 2, 16 and 32.
        Assert.Equal(18 | 32, PlayerPrefs.GetInt(EndlessOptionTree.PrefsString));
        EndlessOptionTree.UnlockAct("ActWin3.2");
        EndlessOptionTree.UnlockAct("Act3.4");
        // These two unlocks add bit 1024; bit 2 was already set.
        Assert.Equal(18 | 32 | 2 | 1024, PlayerPrefs.GetInt(EndlessOptionTree.PrefsString));
        EndlessOptionTree.UnlockAct("main");
        // "main" adds no bit, so the flags stay as they were.
        Assert.Equal(18 | 32 | 2 | 1024, PlayerPrefs.GetInt(EndlessOptionTree.PrefsString));
    }
}
