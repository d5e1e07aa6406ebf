/*
 * A Graphic subclass whose three cross-fade overrides pass their arguments straight to the base
 * Graphic, and which also holds a serialized array of other Graphic components.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiGraphic : Graphic 
{    
    [SerializeField]
    private Graphic[] elements;

    public override void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
    {
        base.CrossFadeAlpha(alpha, duration, ignoreTimeScale);
    }

    public override void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
    {
        base.CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha);
    }

    public override void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
    {
        base.CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, useRGB);
    }
}
