using UnityEngine;
using UnityEngine.UI;

public class GraphicalTrip : MonoBehaviour
{
    public Image whiteScreen;
    public Image whiteVignette;
    public float duration;

    bool active = false;
    Color screenColor;
    Color vignetteColor;
    float totalTime = 0f;

    void Start()
    {
        screenColor = whiteScreen.color;
        vignetteColor = whiteVignette.color;
        screenColor.a = 1;
        vignetteColor.a = 1;
        whiteScreen.color = screenColor;
        whiteVignette.color = vignetteColor;
        whiteScreen.canvasRenderer.SetAlpha(0);
        whiteVignette.canvasRenderer.SetAlpha(0);

        // Both images fade to full opacity over 30 seconds from alpha zero; the fade works on the
        // renderer's alpha, so the colours themselves stay opaque.
        whiteScreen.CrossFadeAlpha(1, 30, false);
        whiteVignette.CrossFadeAlpha(1, 30, false);
        
    }

    void Update()
    {

        // active is never set true, so this loop never runs; the fade comes only from
        // CrossFadeAlpha.
        while (active && totalTime < duration)
        {
            totalTime += Time.deltaTime;
            screenColor.a +=Time.deltaTime * .01f;
            vignetteColor.a += Time.deltaTime * .01f;
            
        }
    }
}
