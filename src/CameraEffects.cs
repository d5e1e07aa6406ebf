/*
 * Turns the camera's image effects off together and later restores them. Bits 0 to 3 of
 * activeFlags record whether bloom, waver, jitter and SSAO were enabled when the component was
 * disabled. Curves and contrast are always turned back on.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class CameraEffects : MonoBehaviour {
    public Bloom bloom;
    public CameraWaver waver;
    public FrustumJitter frustumJitter;
    public ScreenSpaceAmbientOcclusion sessao;

    [SerializeField]
    private ColorCorrectionCurves curves;

    [SerializeField]
    private ContrastEnhance enhance;

    /// <summary>
    /// The value is 31, so all four tracked effects start enabled.
    /// </summary>
    private int activeFlags = (1 << 5) - 1;

    private void OnEnable()
    {
        bloom.enabled = (activeFlags & (1 << 0)) != 0;
        waver.enabled = (activeFlags & (1 << 1)) != 0;
        frustumJitter.enabled = (activeFlags & (1 << 2)) != 0;
        sessao.enabled = (activeFlags & (1 << 3)) != 0;

        curves.enabled = true;
        enhance.enabled = true;
    }

    private void OnDisable()
    {
        // Captures which effects are on before all of them are switched off, so OnEnable can
        // restore exactly that set.
        activeFlags =
              ((bloom.enabled ? 1 : 0) << 0)
            | ((waver.enabled ? 1 : 0) << 1)
            | ((frustumJitter.enabled ? 1 : 0) << 2)
            | ((sessao.enabled ? 1 : 0) << 3);

        enhance.enabled =
        curves.enabled =
        sessao.enabled =
        frustumJitter.enabled =
        waver.enabled =
        bloom.enabled = false;
    }
}
