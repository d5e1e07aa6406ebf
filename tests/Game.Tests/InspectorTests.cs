/*
 * Hangs an 8x4 painting in the first frame and opens the painting inspector by tapping above the
 * frame. It presses the inspector's buttons through SendMessage, checking each effect in turn:
 * screenshot, canvas flip, save, upgrade, rename and trash.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class InspectorTests
{
    [Fact]
    public void The_inspector_renames_upgrades_turns_saves_and_trashes_a_hung_painting() =>
        Sandbox.Run(Sandbox.NewFolder(), typeof(InspectorTests), nameof(Inspect));

    static PaintingInspectorUI Open(InteractablePainting frame)
    {
        // The tap lands 1.5 units above the frame, and the loop waits until the inspector panel is
        // the open one.
        Act.Tap(frame.transform.position + Vector3.up * 1.5f);
        Act.RunUntil(() => UISystem.instance.panelStates == UISystem.Panel.PAINTING_INSPECTOR);
        return UISystem.instance.GetPanel<PaintingInspectorUI>(UISystem.Panel.PAINTING_INSPECTOR);
    }

    static Vector2 PngSize(string folder)
    {
        // LoadImage resizes the 1x1 texture to the image, so width and height are those of the
        // only png under the folder.
        var texture = new Texture2D(1, 1);
        texture.LoadImage(File.ReadAllBytes(Directory.GetFiles(folder, "*.png", SearchOption.AllDirectories).Single()));
        return new Vector2(texture.width, texture.height);
    }

    static void Inspect()
    {
        Act.Open();
        var frame = Act.Find<InteractablePainting>("Frame1/Painting");
        var easel = Object.FindObjectOfType<InteractableEasel>();
        var painting = Painting.Create(easel.CanvasMesh, easel.CanvasMaterial, new Texture2D(8, 4), new PaintingScore { name = "Untitled", valid = true });
        painting.isPortrait = false;
        frame.container.PutPainting(painting);

        var ui = Open(frame);
        Assert.Equal("Untitled", ui.transform.Find("nameText").GetComponent<InputField>().text);
        ui.SendMessage("OnSaveScreenshotButtonPressed");
        // The screenshot of the 8x4 landscape texture is 4 wide and 8 high; after the flip to
        // portrait, the saved painting file is 8 by 4.
        Assert.Equal(new Vector2(4, 8), PngSize(ScreenshotManager.GalleryPath));
        ui.SendMessage("OnCanvasFlipButtonPressed");
        Assert.True(painting.isPortrait);
        ui.SendMessage("OnSaveButtonPressed");
        Assert.Equal(new Vector2(8, 4), PngSize(Application.persistentDataPath + "/paintings"));
        ui.SendMessage("OnUpgradeButtonPressed");
        // Upgrading books one -30 item under Upgrades, and money shows 270 once the balance is
        // flushed.
        Assert.Equal(-30, Player.Instance.economy.PlayerBudget.budgetItems["Upgrades"].Single().amount);
        Player.Instance.economy.FlushBalance();
        Assert.Equal(270, Player.Instance.economy.money);

        ui.transform.Find("nameText").GetComponent<InputField>().text = "Dawn";
        ui.SendMessage("OnOkButtonPressed");
        Assert.Equal("Dawn", painting.name);
        Assert.Equal("Dawn", painting.score.name);
        Assert.Equal(UISystem.Panel.NONE, UISystem.instance.panelStates);
        // The inspector is opened again only once the player is idle.
        Act.RunUntil(() => Player.Instance.PlayerController.isIdle);

        Open(frame).TrashPainting();
        Assert.False(frame.container.hasPainting);
        EngineLoop.Frame(1f / 30f);
        // A destroyed Unity object compares as false, so this shows the painting is gone one frame
        // after trashing.
        Assert.False(painting);
        Game.AssertNoErrors();
    }
}
