/*
 * Checks the Android start scene in three cases, each run through Sandbox.Run in its own new
 * folder. With the expansion file already present, the main scene loads once and no dialog
 * appears. Without the file, a dialog offers a download: cancelling shows a toast and quits.
 * Accepting starts one fetch, and once the file appears a second dialog asks to shut down.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using waqashaxhmi.AndroidNativePlugin;
using Xunit;

public class AndroidTests
{
    [Fact]
    public void The_start_scene_loads_main_with_the_expansion_file_and_otherwise_offers_to_fetch_it()
    {
        Sandbox.Run(Sandbox.NewFolder(), typeof(AndroidTests), nameof(Start), "present");
        Sandbox.Run(Sandbox.NewFolder(), typeof(AndroidTests), nameof(Start), "fetched");
        Sandbox.Run(Sandbox.NewFolder(), typeof(AndroidTests), nameof(Start), "cancelled");
    }

    static void Start(string state)
    {
        string expansion = Directory.CreateTempSubdirectory("obb-").FullName;
        // Points ANDROID_EXPANSION_PATH at a fresh temporary folder; only the "present" case
        // writes the expansion file there before boot.
        Environment.SetEnvironmentVariable("ANDROID_EXPANSION_PATH", expansion);
        if (state == "present") File.WriteAllText(Path.Combine(expansion, "main.1.game.obb"), "");
        Application.platform = RuntimePlatform.Android;
        int mainLoads = 0;
        // Counts each load of the "main" scene, so the present case can check it loaded exactly
        // once and the fetched case that it never loaded.
        SceneManager.sceneLoaded += (scene, mode) => mainLoads += scene.name == "main" ? 1 : 0;
        EngineLoop.Boot(typeof(Player).Assembly, "start");
        Game.Build("{ 'name': 'Start', 'components': [ { 'type': 'DataInitalize' } ] }");
        EngineLoop.Run(1f);
        var dialogs = AndroidNativePluginLibrary.Instance.Dialogs;

        if (state == "present")
        {
            Assert.Equal("main", SceneManager.GetActiveScene().name);
            Assert.Equal(1, mainLoads);
            Assert.Empty(dialogs);
            return;
        }
        Assert.Equal("Additional files need to be downloaded", dialogs.Single().message);
        if (state == "cancelled")
        {
            AndroidNativeController.PressNegative();
            Assert.Equal("The application has quit.", AndroidNativePluginLibrary.Instance.Toasts.Single());
            Assert.True(Application.quitRequested);
            return;
        }
        AndroidNativeController.PressPositive();
        Assert.Equal(1, GooglePlayDownloader.FetchCount);
        // Writing the file after the fetch starts lets the next second of frames find it and raise
        // the shut-down dialog.
        File.WriteAllText(Path.Combine(expansion, "main.1.game.obb"), "");
        EngineLoop.Run(1f);
        Assert.Equal(new[] { "Additional files need to be downloaded", "The app will now shut down to complete installation." }, dialogs.Select(d => d.message));
        // Quitting waits for the positive press on that second dialog.
        Assert.False(Application.quitRequested);
        AndroidNativeController.PressPositive();
        Assert.True(Application.quitRequested);
        Assert.Equal(0, mainLoads);
    }
}
