/*
 * Boots the game twice on one data folder. The first boot loads the en-gb translation, writes a
 * save file, reaches the main scene with its panels and offers no continue. The second boot starts
 * at Act1.1 from that save and does not rewrite it.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    [Fact]
    public void Boot_loads_translation_save_and_ui_then_a_second_boot_reads_the_save()
    {
        string folder = Sandbox.NewFolder();
        Sandbox.Run(folder, typeof(StartTests), nameof(FirstBoot));
        var written = File.GetLastWriteTimeUtc(Path.Combine(folder, "save", "savedata.sav"));
        Sandbox.Run(folder, typeof(StartTests), nameof(SecondBoot));
        // An unchanged write time shows the second boot read the existing save and did not write a
        // new one.
        Assert.Equal(written, File.GetLastWriteTimeUtc(Path.Combine(folder, "save", "savedata.sav")));
    }

    static void FirstBoot()
    {
        Game.Boot();
        Assert.True(Game.Logged("LOADING TRANSLATION FOR en-gb"));
        Assert.True(File.Exists(Player.SaveFilePath));
        Assert.Equal("main", SceneManager.GetActiveScene().name);
        Assert.Equal(9, UISystem.instance.GetPanels((UISystem.Panel)511, false).Length);
        Assert.False(Player.Instance.CanContinueGame());
        Game.AssertNoErrors();
        EngineLoop.Shutdown();
    }

    static void SecondBoot()
    {
        Game.Boot();
        Assert.Equal("Act1.1", Player.Instance.scene);
        Game.AssertNoErrors();
    }
}
