/*
 * Offsets a Light's intensity, range and height from their starting values by a curve read at the
 * current frame number, each offset scaled by its own multiplier.
 */
using UnityEngine;

public class LightPropertyAnimator : MonoBehaviour
{
    public AnimationCurve intensity;
    Light li;
    float origIntens;
    float origRange;
    Vector3 origPos;
    Vector3 pos;

    public float positionMult =1;
    public float intensityMult=1;
    public float rangeMult=1;

    void Start()
    {
        li = gameObject.GetComponent<Light>();
        origPos = gameObject.transform.position;
        pos = origPos;
        origIntens = li.intensity;
        origRange = li.range;
    }

    void Update()
    {
        // Sampled by frame count, so at frame 120 the curve is read at 120 and the playback rate
        // follows the frame rate.
        float i = intensity.Evaluate(Time.frameCount);
        li.intensity = origIntens + (i*intensityMult);
        li.range = origRange + (i*rangeMult);
        // The position written here is the height computed on the previous frame; a curve value of
        // 50 with positionMult 1 lifts the light 0.5 units.
        gameObject.transform.position = pos;
        pos.y = origPos.y+((i/100f)*positionMult);
    }
}
