/*
 * Drives the save system across several fresh loads that share one data folder, so a later run
 * boots and reads what an earlier one left on disk, as a restart would. Continuing restores the
 * hung paintings, the easel's strokes and spray brush, money and fame, and starting a new game
 * from the menu resets them. A save file the game cannot use, whether plain text or a
 * binary-serialized list, is replaced, and the next boot starts at Act1.1 with no continue. The
 * order of the Sandbox.Run calls matters, because each run reads what the one before it wrote.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SaveTests
{
    [Fact]
    public void A_saved_act_comes_back_on_continue_and_a_new_game_starts_afresh()
    {
        string folder = Sandbox.NewFolder();
        // SaveWithoutEasel writes a first save, PlayAndSave overwrites it with played state, and
        // ContinueThenNewGame reads that state back.
        Sandbox.Run(folder, typeof(SaveTests), nameof(SaveWithoutEasel));
        Sandbox.Run(folder, typeof(SaveTests), nameof(PlayAndSave));
        Sandbox.Run(folder, typeof(SaveTests), nameof(ContinueThenNewGame));
    }

    [Fact]
    public void A_corrupt_save_file_is_replaced_by_a_fresh_one()
    {
        string folder = Sandbox.NewFolder();
        Directory.CreateDirectory(Path.Combine(folder, "save"));
        File.WriteAllText(Path.Combine(folder, "save", "savedata.sav"), "not a save");
        // Two fresh boots in a row. The first meets the corrupt file, and the second shows that
        // whatever the first left behind also reads as a fresh game.
        Sandbox.Run(folder, typeof(SaveTests), nameof(BootsFresh));
        Sandbox.Run(folder, typeof(SaveTests), nameof(BootsFresh));
        // A file holding objects of other types than the save's is not read either.
        Sandbox.Run(folder, typeof(SaveTests), nameof(SaveOtherObjects));
        Sandbox.Run(folder, typeof(SaveTests), nameof(BootsFresh));
    }

    /// <summary>
    /// Writes a well-formed BinaryFormatter stream at the save path whose object is a
    /// List&lt;string&gt;, not a save.
    /// </summary>
    static void SaveOtherObjects()
    {
        using var file = File.Create(Player.SaveFilePath);
        new BinaryFormatter().Serialize(file, new List<string> { "not a save" });
    }

    /// <summary>
    /// Used as the sceneLoaded handler for act scenes. It builds the act and adds a SaveOnSceneLoad
    /// object, so arriving in an act saves again.
    /// </summary>
    static void BuildAct()
    {
        Act.Build();
        Game.Build("{ 'name': 'Saver', 'components': [ { 'type': 'SaveOnSceneLoad' } ] }");
    }

    static void SaveWithoutEasel()
    {
        // A save that fails, here with no easel in the scene, does not stop the next one.
        Game.Boot();
        // No act is built yet, so this save has no easel. The loop only waits for IsSaving to drop
        // before the file's write time is taken.
        Player.Instance.SaveGame();
        Act.RunUntil(() => !Player.Instance.IsSaving);
        var written = File.GetLastWriteTimeUtc(Player.SaveFilePath);
        Act.Build();
        Player.Instance.SaveGame();
        // Waits until the file's write time moves past the recorded one, which shows that the
        // second save really wrote.
        Act.RunUntil(() => File.GetLastWriteTimeUtc(Player.SaveFilePath) > written);
    }

    static void PlayAndSave()
    {
        // Sets up the exact state that ContinueThenNewGame checks: two paintings, one of them
        // landscape, 555 money and 0.25 Punk fame.
        Act.Open("Act2.1");
        Game.Build("{ 'name': 'Saver', 'components': [ { 'type': 'SaveOnSceneLoad' } ] }");
        var landscape = CustomerTests.Hang("Frame1/Painting", new PaintingScore { name = "Field", valid = true, originality = 0.4f }, Color.red);
        landscape.isPortrait = false;
        CustomerTests.Hang("Frame2/Painting", new PaintingScore { name = "Sea", valid = true, originality = 0.7f }, Color.green);
        Player.Instance.economy.money = 555;
        Player.Instance.AddFame(AICustomerPersona.Faction.Punk, 0.25f);

        // Taps one unit above the easel's position so the touch lands on the easel itself.
        Act.Tap(Object.FindObjectOfType<InteractableEasel>().transform.position + Vector3.up);
        Act.RunUntil(() => UISystem.instance.panelStates == UISystem.Panel.EASEL);
        var ui = UISystem.instance.GetPanel<CanvasPainterUI>(UISystem.Panel.EASEL);
        ui.painter.EnableSprayTool();
        // A single stroke through three points, which is why the restored record counts exactly
        // one stroke.
        Act.Stroke(new Vector2(50, 50), new Vector2(150, 150), new Vector2(250, 250));
        ui.OnCloseButtonPressed();
        // Closing the easel must lead to a save of this state, and the run waits until no save is
        // in progress before it ends.
        Act.RunUntil(() => !Player.Instance.IsSaving);
        Game.AssertNoErrors();
    }

    static void ContinueThenNewGame()
    {
        Game.Boot();
        Act.BuildMain();
        // Every scene the game loads gets its contents built here: act scenes through BuildAct and
        // any other scene through Act.BuildMain.
        SceneManager.sceneLoaded += (scene, mode) => { if (scene.name.StartsWith("Act")) BuildAct(); else Act.BuildMain(); };
        UISystem.instance.PushPanelState(UISystem.Panel.MAIN_MENU);
        var menu = UISystem.instance.GetPanelObject(UISystem.Panel.MAIN_MENU);
        menu.SendMessage("OnContinueButtonPressed");
        // Waits for the easel's painting as well as the scene name, because the act is only usable
        // once its painting is back.
        Act.RunUntil(() => SceneManager.GetActiveScene().name == "Act2.1" && Object.FindObjectOfType<InteractableEasel>()?.painting != null);

        var field = Act.Find<InteractablePainting>("Frame1/Painting").container.GetPainting();
        Assert.Equal("Field", field.score.name);
        Assert.Equal(0.4f, field.score.originality);
        Assert.False(field.isPortrait);
        // Color.red hung in PlayAndSave comes back as the pixel (1, 0, 0).
        Assert.Equal(new Color(1, 0, 0), field.source.GetPixel(3, 3));
        Assert.Equal("Sea", Act.Find<InteractablePainting>("Frame2/Painting").container.GetPainting().score.name);
        // The painter is kept in a variable so that after the new game the same object can be
        // checked for a reset spray brush.
        var painter = UISystem.instance.GetPanel<CanvasPainterUI>(UISystem.Panel.EASEL, false).painter;
        Assert.Equal(1, painter.ReadStrokeRecord().CalculateResults().nStrokes);
        Assert.True(painter.IsSprayBrushEnabled);
        Assert.Equal(555, Player.Instance.economy.money);
        Assert.Equal(0.25f, Player.Instance.GetFame(AICustomerPersona.Faction.Punk));

        UISystem.instance.PushPanelState(UISystem.Panel.GAME_MENU);
        UISystem.instance.GetPanelObject(UISystem.Panel.GAME_MENU).SendMessage("OnMainMenuButtonPressed");
        Act.RunUntil(() => SceneManager.GetActiveScene().name == "main");
        UISystem.instance.PushPanelState(UISystem.Panel.MAIN_MENU);
        // Start, then confirm. The new game begins at Act1.1 with 300 money and no Punk fame,
        // which wipes the continued values.
        menu.SendMessage("OnStartButtonPressed");
        menu.SendMessage("OnConfirmStartButtonPressed");
        Act.RunUntil(() => SceneManager.GetActiveScene().name == "Act1.1");
        Assert.Equal(300, Player.Instance.economy.money);
        Assert.Equal(0f, Player.Instance.GetFame(AICustomerPersona.Faction.Punk));
        Assert.False(painter.IsSprayBrushEnabled);
        Game.AssertNoErrors();
    }

    /// <summary>
    /// Boots on whatever the folder holds and asserts a fresh game. The engine is shut down so the
    /// next run in this folder starts clean.
    /// </summary>
    static void BootsFresh()
    {
        Game.Boot();
        Assert.False(Player.Instance.CanContinueGame());
        Assert.Equal("Act1.1", Player.Instance.scene);
        EngineLoop.Shutdown();
    }
}
