/*
 * Walks the Twitter link through its setup window. A code applied before one is requested, or a
 * wrong code, leaves it unconnected and the window still closes. The pin read from the last opened
 * URL connects, hides the setup window and shows the sharer, and tweeting writes one text and one
 * PNG into the outbox folder. A second fresh load on the same folder starts connected, and the
 * disconnect button clears the stored login and makes itself non-interactable.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TwitterTests
{
    [Fact]
    public void Connecting_takes_the_issued_pin_a_post_goes_out_with_its_picture_and_disconnecting_forgets_the_login()
    {
        string folder = Sandbox.NewFolder();
        Sandbox.Run(folder, typeof(TwitterTests), nameof(ConnectAndPost));
        Sandbox.Run(folder, typeof(TwitterTests), nameof(Disconnect));
    }

    const string Windows = @"{ 'name': 'Twitter', 'children': [
        { 'name': 'Setup', 'components': [ { 'type': 'TwitterSetupWindow', 'sharer': '@Sharer' } ] },
        { 'name': 'Sharer', 'active': false, 'components': [ { 'type': 'TwitterPaintingSharer' } ] },
        { 'name': 'Disconnect', 'components': [ { 'type': 'TwitterDisconnectButton' } ],
          'children': [ { 'name': 'Icon', 'components': [ { 'type': 'Image' }, { 'type': 'HideIfNonInteractable' } ] } ] } ] }";

    static void Press(Transform window, string button) => window.Find(button).GetComponent<Button>().onClick.Invoke();

    static void ConnectAndPost()
    {
        Game.Boot();
        var windows = Game.Build(Windows).transform;
        var setup = windows.Find("Setup");
        // The painting is an 8 by 4 landscape texture. The PNG posted later is asserted to be 4
        // wide and 8 high.
        var painting = Painting.Create(new Mesh(), null, new Texture2D(8, 4), new PaintingScore { valid = true });
        painting.isPortrait = false;
        windows.Find("Sharer").GetComponent<TwitterPaintingSharer>().SetPainting(painting);
        EngineLoop.Frame(1f / 30f);

        // A code applied before one was asked for is refused, and the window still closes.
        setup.Find("codeInput").GetComponent<InputField>().text = "1";
        Press(setup, "applyButton");
        EngineLoop.Run(0.2f);
        Press(setup, "closeButton");
        Assert.False(setup.gameObject.activeSelf);
        setup.gameObject.SetActive(true);

        Press(setup, "getCodeButton");
        EngineLoop.Run(0.2f);
        // The pin is the text after "pin=" in the URL that the get-code button opened last.
        string pin = Application.OpenedUrls.Last().Split("pin=")[1];

        // A code other than the issued pin is refused, and isConnected stays false.
        setup.Find("codeInput").GetComponent<InputField>().text = "1";
        Press(setup, "applyButton");
        EngineLoop.Run(0.2f);
        Assert.False(TwitterIntegration.Instance.isConnected);
        Press(setup, "closeButton");
        Assert.False(setup.gameObject.activeSelf);

        setup.gameObject.SetActive(true);
        setup.Find("codeInput").GetComponent<InputField>().text = pin;
        Press(setup, "applyButton");
        EngineLoop.Run(0.2f);
        Assert.True(TwitterIntegration.Instance.isConnected);
        Assert.False(setup.gameObject.activeSelf);
        var sharer = windows.Find("Sharer");
        Assert.True(sharer.gameObject.activeSelf);
        // Opened again, the window still closes.
        setup.gameObject.SetActive(true);
        Press(setup, "closeButton");
        Assert.False(setup.gameObject.activeSelf);

        // One frame passes before the tweet button is pressed.
        EngineLoop.Frame(1f / 30f);
        Press(sharer, "tweetButton");
        EngineLoop.Run(0.2f);
        Assert.False(sharer.gameObject.activeSelf);
        // Single() asserts that exactly one text file and one PNG are in the outbox.
        Assert.StartsWith("Untitled - painter", File.ReadAllText(Directory.GetFiles(Twitter.API.OutboxPath, "*.txt").Single()));
        var posted = new Texture2D(1, 1);
        posted.LoadImage(File.ReadAllBytes(Directory.GetFiles(Twitter.API.OutboxPath, "*.png").Single()));
        Assert.Equal((4, 8), (posted.width, posted.height));
        EngineLoop.Shutdown();
    }

    static void Disconnect()
    {
        Game.Boot();
        // The login stored by the first run is what connects this fresh boot.
        Assert.True(TwitterIntegration.Instance.isConnected);
        var button = Game.Build(Windows).transform.Find("Disconnect").GetComponent<Button>();
        Assert.True(button.interactable);
        button.onClick.Invoke();
        Assert.False(TwitterIntegration.Instance.hasPrefsData);
        Assert.False(button.interactable);
        Game.AssertNoErrors();
    }
}
