/*
 * Plays a full painting session at the easel. Frame 2 is filled first so frame 1 is the only free
 * one; strokes are then drawn with a chosen colour, the smallest brush and the spray tool, and
 * Done hangs and evaluates the painting in frame 1. The test then checks strokes, time and price,
 * waits for a customer and the inspector, and finally shows that with no frame free Done keeps the
 * painting on the easel.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PaintingTests
{
    [Fact]
    public void Painting_at_the_easel_and_pressing_done_hangs_and_evaluates_it() =>
        Sandbox.Run(Sandbox.NewFolder(), typeof(PaintingTests), nameof(PaintAndHang));

    static void PaintAndHang()
    {
        Act.Open();
        var easel = Object.FindObjectOfType<InteractableEasel>();
        var frame1 = Act.Find<InteractablePainting>("Frame1/Painting");
        var frame2 = Act.Find<InteractablePainting>("Frame2/Painting");
        frame2.container.PutPainting(Painting.Create(easel.CanvasMesh, easel.CanvasMaterial, new Texture2D(8, 8), new PaintingScore { valid = true }));

        Act.Tap(easel.transform.position + Vector3.up);
        Act.RunUntil(() => UISystem.instance.panelStates == UISystem.Panel.EASEL);
        var ui = UISystem.instance.GetPanel<CanvasPainterUI>(UISystem.Panel.EASEL);

        Act.Stroke(new Vector2(50, 50), new Vector2(100, 80), new Vector2(160, 120), new Vector2(220, 150));
        // The touch at (600, 600) stays held while the palette colour is picked and is released
        // afterwards; the total of three strokes shows it is not counted as one.
        Input.TouchAt(new Vector2(600, 600));
        ui.ChangeBrushColor(ui.transform.Find("Palette/Red").GetComponent<Image>());
        Input.Release();
        EngineLoop.Frame(1f / 30f);
        Assert.Equal(new Color(0.8f, 0.1f, 0.1f), ui.painter.color.Value);
        // The smallest brush has a cursor preview too.
        ui.ChangeBrushSize(1f);
        Assert.Equal(1f, ui.painter.brushSize.Value);
        Act.Stroke(new Vector2(300, 300), new Vector2(300, 360), new Vector2(300, 420));
        // With the spray tool unlocked, Tool2 picks it and a stroke sprays with its sounds.
        ui.painter.EnableSprayTool();
        // Tool2 is held for one frame to select the spray tool, then released before the stroke.
        Input.SetButton("Tool2", true);
        EngineLoop.Frame(1f / 30f);
        Input.SetButton("Tool2", false);
        Act.Stroke(new Vector2(100, 300), new Vector2(200, 320), new Vector2(260, 340));
        EngineLoop.Run(5f);

        ui.SendMessage("OnDoneButtonPressed");
        Act.RunUntil(() => frame1.container.GetPainting()?.score?.valid == true, 600);
        var painting = frame1.container.GetPainting();
        Assert.Null(easel.painting);
        // The three strokes are the first one, the one with the smallest brush and the spray
        // stroke.
        Assert.Equal(3, painting.strokeRecord.CalculateResults().nStrokes);
        Assert.InRange(painting.timeSpent, 5f, 7f);
        Assert.Equal(painting.timeSpent, painting.score.timeSpent);
        // About 5 to 7 s of drawing time gives a base price of timeSpent / 1.5, so roughly 3.3 to
        // 4.7.
        Assert.Equal(painting.timeSpent / 1.5f, painting.score.basePrice, 3);
        Act.RunUntil(() => Object.FindObjectsOfType<AICustomerController>().Length > 0);

        // The painter walks to the frame, then the inspector opens; closing it leaves the easel free.
        Act.RunUntil(() => UISystem.instance.panelStates == UISystem.Panel.PAINTING_INSPECTOR);
        UISystem.instance.GetPanel<PaintingInspectorUI>(UISystem.Panel.PAINTING_INSPECTOR).SendMessage("OnCloseButtonPressed");
        Act.RunUntil(() => Player.Instance.PlayerController.isIdle);

        // With every frame taken, Done keeps the new painting on the easel.
        Act.Tap(easel.transform.position + Vector3.up);
        Act.RunUntil(() => UISystem.instance.panelStates == UISystem.Panel.EASEL);
        Act.Stroke(new Vector2(40, 40), new Vector2(120, 40));
        ui.SendMessage("OnDoneButtonPressed");
        EngineLoop.Run(1f);
        Assert.NotNull(easel.painting);
        Assert.Equal(UISystem.Panel.EASEL, UISystem.instance.panelStates);
        Game.AssertNoErrors();
    }
}
