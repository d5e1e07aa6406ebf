using UnityEngine;

/// <summary>
/// Sways the resting camera gently around the rotation it had when waving started.
/// </summary>
public class CameraWaver : MonoBehaviour
{
    [SerializeField]
    private float amplitude = 0.6f; // degrees
    [SerializeField]
    private float frequency = 0.15f; // sways per second

    private bool waving;
    private Quaternion restRotation;
    private float waveStart;

    public void StartWaving()
    {
        restRotation = transform.rotation;
        waveStart = Time.time;
        waving = true;
    }

    /// <summary>
    /// Puts the camera back on its resting rotation.
    /// </summary>
    public void StopWaving()
    {
        if (waving)
        {
            transform.rotation = restRotation;
        }
        waving = false;
    }

    void Update()
    {
        if (!waving)
            return;

        float t = (Time.time - waveStart) * frequency * 2f * Mathf.PI;
        transform.rotation = restRotation * Quaternion.Euler(Mathf.Sin(t) * amplitude, Mathf.Sin(t * 0.7f) * amplitude, 0f);
    }
}
