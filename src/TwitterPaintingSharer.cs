/*
 * Shows a share panel for one painting and posts its text and image as a tweet through the
 * TwitterIntegration singleton. SetPainting must be called before the panel is enabled, because
 * OnEnable fills the text, the preview and its rotation from that painting. Pressing tweet turns a
 * landscape painting into a portrait texture and blocks closing until the post reports back. The
 * panel then closes only if the post succeeded.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TwitterPaintingSharer : MonoBehaviour
{
    [SerializeField] private InputField input;
    [SerializeField] private InputField paintingNameInput;
    [SerializeField] private RawImage paintingImage;
    [SerializeField] private Button closeButton;
    [SerializeField] private Button tweetButton;
    [SerializeField] private RectTransform panel;

    private Painting painting;
    private string cachedText;

    /// <summary>
    /// Format string with two slots: OnEnable fills them with the painting name and the screen
    /// name, and OnValidate fills them with sample words.
    /// </summary>
    [SerializeField, TextArea(4,4)] private string defaultTweet = @"{0} - {1}" + Environment.NewLine + Environment.NewLine +  "#ArtofTheWeek @ExampleStudio";
    
    public void SetPainting(Painting p)
    {
        painting = p;
    }

    private void Start()
    {
        closeButton.onClick.AddListener(Close);
        tweetButton.onClick.AddListener(() =>
        {
            // Closing is cut off while the post is in flight, and the callback adds it back
            // whatever the result.
            closeButton.onClick.RemoveListener(Close);
            Texture2D tex;
            if (!painting.isPortrait)
            {
                Color32[] sourcePixels = painting.source.GetPixels32();
                Color32[] rotatedPixels = new Color32[sourcePixels.Length];
                for (var i = 0; i < painting.source.height; i++)
                {
                    for (var j = 0; j < painting.source.width; j++)
                    {
                        // The pixel at row i, column j of a source w wide and h high lands at row
                        // j, column h-1-i of an h-wide result; with w=4 and h=2, pixel (0,0) goes
                        // to index 0*2+1=1.
                        rotatedPixels[
                            j * painting.source.height + (painting.source.height - 1 - i)] =
                            sourcePixels[i * painting.source.width + j];
                    }

                }
                
                // Width and height are swapped to match the turned pixel layout.
                tex = new Texture2D(painting.source.height, painting.source.width);
                tex.SetPixels32(rotatedPixels);
                tex.Apply();
            }
            else
            {
                tex = painting.source;
            }
            // Kept so the callback can tell a made copy from the painting's own texture, which is
            // not destroyed.
            Texture2D source = painting.source;
            MonoSingleton<TwitterIntegration>.Instance.PostTweetWithImage(input.text, tex, success =>
            {
                closeButton.onClick.AddListener(Close);
                // The turned copy made for a landscape painting is no longer needed.
                if (tex != source) Destroy(tex);
                if (success)
                {
                    Close();    
                }
            });
        });
    }

    private void Close()
    {
        gameObject.SetActive(false);
    }

    private void OnValidate()
    {
        // Runs in the editor when serialized values change, so the input shows the template filled
        // with sample words.
        input.text = string.Format(defaultTweet, "Le Art", "Passpartout");
    }

    private void OnEnable()
    {
        // Without a painting, the input keeps its previous text and the preview is not updated.
        if (painting == null)
        {
            Debug.LogWarning("painting is null");
            return;
        }
        
        // An empty name field falls back to "Untitled".
        input.text = string.Format(defaultTweet, string.IsNullOrEmpty(paintingNameInput.text) ? "Untitled" : paintingNameInput.text, TwitterIntegration.TwitterScreenName);
        paintingImage.texture = painting.source;
        // Landscape paintings are shown turned by 90 degrees, matching the turned copy that is
        // uploaded.
        paintingImage.transform.localRotation = painting.isPortrait
            ? Quaternion.Euler(0f, 0f, 0f)
            : Quaternion.Euler(0f, 0f, 90f);
    }

    private void Update()
    {
        
    }
}
