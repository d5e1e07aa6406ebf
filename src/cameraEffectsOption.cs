/*
 * Keeps four camera image-effect switches in PlayerPrefs and mirrors them onto components reached
 * through the main camera's CameraEffects. Each FXOption pairs a PlayerPrefs key with a selector
 * that picks one component from CameraEffects. SetValue enables or disables that component and
 * stores 1 or 0, while GetValue reads the stored flag. On Start, cameraEffectsOption reapplies
 * each stored value to its component, sets the matching Toggle, and then routes later toggle
 * changes back through SetValue.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityStandardAssets.ImageEffects;

public class FXOption<TComponent> where TComponent : MonoBehaviour
{
    string keyName;
    System.Func<CameraEffects, TComponent> selector;
    bool defaultValue;

    public FXOption(string key, System.Func<CameraEffects, TComponent> selector, bool defaultValue = false)
    {
        keyName = key;
        this.selector = selector;
        this.defaultValue = defaultValue;
    }

    public void SetValue(bool value)
    {
        // SetValue needs CameraController.main to carry a CameraEffects component, and the
        // component is switched before the preference is written.
        TComponent comp = selector(CameraController.main.GetComponent<CameraEffects>());
        comp.enabled = value;
        PlayerPrefs.SetInt(keyName, value ? 1 : 0);
    }

    public bool GetValue()
    {
        // A missing key falls back to defaultValue, and any nonzero stored int reads as true.
        return PlayerPrefs.GetInt(keyName, defaultValue ? 1 : 0) != 0;
    }
}
public class cameraEffectsOption : MonoBehaviour
{
    //Privates and public variables
    public Toggle bloomButton, AOButton, CameraWaverButton, FrustumJitterButton;

    public readonly FXOption<Bloom> BloomOption =
        new FXOption<Bloom>("Bloom", c => c.bloom);
    public readonly FXOption<ScreenSpaceAmbientOcclusion> AOOption =
        new FXOption<ScreenSpaceAmbientOcclusion>("AO", c => c.sessao);
    /// <summary>
    /// CameraWaver is the only option that defaults to on when nothing has been saved.
    /// </summary>
    public readonly FXOption<CameraWaver> CameraWaverOption =
        new FXOption<CameraWaver>("CameraWaver", c => c.waver, true);
    public readonly FXOption<FrustumJitter> FrustumJitterOption =
        new FXOption<FrustumJitter>("FrustumJitter", c => c.frustumJitter);

    // Use this for initialization
    void Start()
    {
        // Fix cases where value exists but component is null, force update values
        BloomOption.SetValue(BloomOption.GetValue());
        AOOption.SetValue(AOOption.GetValue());
        CameraWaverOption.SetValue(CameraWaverOption.GetValue());
        FrustumJitterOption.SetValue(FrustumJitterOption.GetValue());

        // The toggles are set before any listeners are added, so these assignments don't call
        // SetValue a second time.
        bloomButton.isOn = BloomOption.GetValue();
        AOButton.isOn = AOOption.GetValue();
        CameraWaverButton.isOn = CameraWaverOption.GetValue();
        FrustumJitterButton.isOn = FrustumJitterOption.GetValue();

        // Add toggle listeners
        bloomButton.onValueChanged.AddListener(b => BloomOption.SetValue(b));
        AOButton.onValueChanged.AddListener(b => AOOption.SetValue(b));
        CameraWaverButton.onValueChanged.AddListener(b => CameraWaverOption.SetValue(b));
        FrustumJitterButton.onValueChanged.AddListener(b => FrustumJitterOption.SetValue(b));
    }


    // Update is called once per frame
    void Update()
    {

    }
}
