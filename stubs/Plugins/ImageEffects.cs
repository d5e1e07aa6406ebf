// Stand-in for the engine's standard image-effect components: they keep their settings; nothing is
// rendered here.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Bloom : MonoBehaviour
    {
        public float bloomIntensity = 0.5f;
    }

    public class ColorCorrectionCurves : MonoBehaviour
    {
        public float saturation = 1f;
    }

    public class ContrastEnhance : MonoBehaviour { }

    public class ScreenSpaceAmbientOcclusion : MonoBehaviour { }
}

/// <summary>Stand-in for the temporal anti-aliasing plug-in's camera jitter component.</summary>
public class FrustumJitter : MonoBehaviour { }
