/*
 * Checks how the UI adapts to screen size and orientation, using a small layout built from a JSON
 * description. In it, SwapIfTablet picks the Phone or Tablet child, RotateForPortrait turns Turn,
 * and ReTransformIfWide gives Panel the 600 width of Panel_WideValues. Phone and WideTablet run in
 * separate folders, each booting with its own screen settings set first.
 */
using UnityEngine;
using Xunit;

public class LayoutTests
{
    [Fact]
    public void The_layout_follows_the_device_size_and_how_it_is_held()
    {
        Sandbox.Run(Sandbox.NewFolder(), typeof(LayoutTests), nameof(Phone));
        Sandbox.Run(Sandbox.NewFolder(), typeof(LayoutTests), nameof(WideTablet));
    }

    const string Layout = @"{ 'name': 'Layout', 'components': [ { 'type': 'RectTransform' } ], 'children': [
        { 'name': 'Swap', 'components': [ { 'type': 'SwapIfTablet', 'phone': '@Phone', 'tablet': '@Tablet' } ], 'children': [ { 'name': 'Phone' }, { 'name': 'Tablet' } ] },
        { 'name': 'Turn', 'components': [ { 'type': 'RotateForPortrait' } ] },
        { 'name': 'Panel', 'components': [ { 'type': 'RectTransform', 'sizeDelta': [300, 200] }, { 'type': 'ReTransformIfWide', 'targetValues': '@Panel_WideValues' } ] },
        { 'name': 'Panel_WideValues', 'components': [ { 'type': 'RectTransform', 'sizeDelta': [600, 200] } ] } ] }";

    /// <summary>
    /// Builds a timed notification and starts its PlaySequence coroutine on the notice itself; two
    /// calls stack two bubbles.
    /// </summary>
    static NotificationInstance Notify()
    {
        var notice = UISystem.instance.speechManager.CreateTimedNotification("Hello", "A notice", 100, InformationInstance.NotificationType.Info,
            Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.one * 0.5f));
        notice.StartCoroutine(notice.PlaySequence());
        return notice;
    }

    static void Phone()
    {
        // Screen values are set before Boot, and 1080 x 1920 at 440 dpi loads the mobile canvas.
        Screen.width = 1080; Screen.height = 1920; Screen.dpi = 440;
        Screen.orientation = ScreenOrientation.Portrait;
        Game.Boot();
        Assert.True(Game.Logged("Loaded mobile canvas"));
        var layout = Game.Build(Layout).transform;
        var first = Notify();
        var second = Notify();
        EngineLoop.Run(3f);
        Assert.True(layout.Find("Swap/Phone").gameObject.activeSelf);
        Assert.False(layout.Find("Swap/Tablet").gameObject.activeSelf);
        Assert.Equal(90f, layout.Find("Turn").localEulerAngles.z, 1);
        Assert.Equal(300f, ((RectTransform)layout.Find("Panel")).sizeDelta.x);
        // Held upright, the newer bubble sits at y 0 and the older one is pushed more than 10
        // units down, on the same x.
        Assert.Equal(0f, second.popupBubble.anchoredPosition.y, 0);
        Assert.True(first.popupBubble.anchoredPosition.y < -10);
        Assert.Equal(first.popupBubble.anchoredPosition.x, second.popupBubble.anchoredPosition.x);

        // Turned to landscape, Turn goes back to 0 degrees and the stack runs along x instead,
        // with the older bubble to the right.
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        EngineLoop.Run(3f);
        Assert.Equal(0f, layout.Find("Turn").localEulerAngles.z, 1);
        Assert.Equal(0f, second.popupBubble.anchoredPosition.x, 0);
        Assert.True(first.popupBubble.anchoredPosition.x > 10);
        Assert.Equal(first.popupBubble.anchoredPosition.y, second.popupBubble.anchoredPosition.y);
    }

    static void WideTablet()
    {
        // 2560 x 1280 at 200 dpi counts as a wide tablet, and one frame is enough for the swap and
        // the wide panel.
        Screen.width = 2560; Screen.height = 1280; Screen.dpi = 200;
        Game.Boot();
        var layout = Game.Build(Layout).transform;
        EngineLoop.Frame(1f / 30f);
        Assert.True(layout.Find("Swap/Tablet").gameObject.activeSelf);
        Assert.False(layout.Find("Swap/Phone").gameObject.activeSelf);
        Assert.Equal(600f, ((RectTransform)layout.Find("Panel")).sizeDelta.x);
    }
}
