/*
 * Freezes the current main camera view and shows it progressively blurred under UI. OnEnable
 * renders one frame into renderTexture and sets the camera's culling mask to 0. It then disables
 * the camera controller and effects and starts Blur. Blur runs repeated blur passes that are shown
 * live through the RawImage, then copies the result into a sprite and swaps it into the Image.
 * OnDisable stops Blur and restores the mask, controller and effects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Threading;

[RequireComponent(typeof(UnityEngine.UI.RawImage))]
public class FreezeFrameBlurred : MonoBehaviour
{
    bool initialized;

    private RenderTexture renderTexture;
    private RenderTexture imageTexture;

    private RawImage rawImage;
    [SerializeField]
    private Image image;

    private Material blurMaterial;
    private int previousMask;

    private Thread finalizeThread;

    private Texture2D texture;
    private bool threadComplete;

    void Awake()
    {
        renderTexture = new RenderTexture(Screen.width, Screen.height, 24);
        imageTexture = new RenderTexture(Screen.width, Screen.height, 0);

        rawImage = GetComponent<RawImage>();
        rawImage.texture = imageTexture;

        blurMaterial = new Material(Shader.Find("Hidden/BlurCapture"));
        initialized = true;
    }

    void OnEnable()
    {
        // Skips all work if Awake has not created the textures and material yet.
        if (!initialized) return;

        rawImage.enabled = true;
        image.enabled = false;

        var cam = Camera.main;

        CameraController.main.enabled = false;
        // Saves the mask so OnDisable can restore it; setting the mask to 0 afterwards stops the
        // scene rendering behind the frozen image.
        previousMask = Camera.main.cullingMask;
        cam.targetTexture = renderTexture;
        cam.Render();
        cam.targetTexture = null;
        cam.cullingMask = 0;

        CameraController.main.GetComponent<CameraEffects>().enabled = false;

        StartCoroutine(Blur());
    }

    IEnumerator Blur()
    {
        for(int i = 0; i < 24; ++i)
        {
            // Each pass blurs the previous result and copies it back, so the blur builds up over
            // 24 passes of about 1/20 s each.
            Graphics.Blit(renderTexture, imageTexture, blurMaterial);

            var time = Time.time;

            yield return new WaitForSeconds(1 / 40f);

            Graphics.Blit(imageTexture, renderTexture);

            // Shortens the second wait by however much the first one overran; for example, if the
            // first wait took 0.03 s, this one waits 0.02 s.
            yield return new WaitForSeconds(Mathf.Max(0, (1 / 40f) - ((Time.time - time) - (1 / 40f))));
        }

        if (texture == null)
        {
            texture = new Texture2D(renderTexture.width, renderTexture.height);
        }
        else if ((texture.width != renderTexture.width) || (texture.height != renderTexture.height))
        {
            texture.Resize(renderTexture.width, renderTexture.height);
        }

        renderTexture.Create();

        yield return null;
        var old = RenderTexture.active;
        // ReadPixels reads from the active RenderTexture, so it is swapped in here and the old one
        // is restored afterwards.
        RenderTexture.active = renderTexture;

        var rect = new Rect(0, 0, texture.width, texture.height);
        texture.ReadPixels(rect, 0, 0);

        RenderTexture.active = old;
        yield return null;
        texture.Apply();

        // The sprite uses a centred pivot and 100 pixels per unit.
        var sprite = Sprite.Create(texture, rect, Vector2.one * 0.5f, 100);
        image.sprite = sprite;

        image.enabled = true;
        rawImage.enabled = false;
    }

    void OnDisable()
    {
        if (!initialized) return;

        StopAllCoroutines();

        var cam = Camera.main;
        // With no main camera there is nothing to restore, and the image stays disabled.
        if (cam == null) return;

        cam.cullingMask = previousMask;
        CameraController.main.enabled = true;

        image.enabled = false;

        CameraController.main.GetComponent<CameraEffects>().enabled = true;
    }

    void OnDestroy()
    {
        Destroy(renderTexture);
        Destroy(imageTexture);
        Destroy(blurMaterial);
    }
}
