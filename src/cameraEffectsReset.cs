/*
 * Saves the camera's starting bloom intensity and saturation, and ResetWow writes those values
 * back to the Bloom and ColorCorrectionCurves components.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

[RequireComponent(typeof(Bloom))]
[RequireComponent(typeof(ColorCorrectionCurves))]
public class cameraEffectsReset : MonoBehaviour
{

    private float startBloom;
    private float startSaturation;

    /// <summary>
    /// Reading the values in Awake captures them before any Start method can change them.
    /// </summary>
    void Awake()
    {
        Bloom bloomComponent = GetComponent<Bloom>();
        startBloom = bloomComponent.bloomIntensity;

        ColorCorrectionCurves ccComponent = GetComponent<ColorCorrectionCurves>();
        startSaturation = ccComponent.saturation;
    }

    public void ResetWow()
    {
        Bloom bloomComponent = GetComponent<Bloom>();
        bloomComponent.bloomIntensity = startBloom;

        ColorCorrectionCurves ccComponent = GetComponent<ColorCorrectionCurves>();
        ccComponent.saturation = startSaturation;

        print("effects reset");
    }

    // Update is called once per frame
    void Update()
    {

    }
}
