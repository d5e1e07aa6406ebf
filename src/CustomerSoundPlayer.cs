/*
 * Each Play method draws a random clip from one array and plays it as a one-shot, so clips can
 * overlap on one source. Voice sounds go through customerVoiceSource and steps through
 * customerFootstepsSource. The footstep methods read only currentFootsteps and
 * currentQuietFootsteps; the per-surface arrays are not read here and only matter once copied into
 * those two.
 */
using UnityEngine;

/// <summary>
/// Plays a customer's voice and footsteps. The footstep tiles set which clips are current.
/// </summary>
public class CustomerSoundPlayer : MonoBehaviour
{
    public AudioSource customerVoiceSource;
    public AudioSource customerFootstepsSource;
    public AudioClip[] mumbleSounds;
    public AudioClip[] negativeSounds;
    public AudioClip[] positiveSounds;
    public AudioClip[] buySounds;
    public AudioClip[] woodFootsteps;
    public AudioClip[] gravelFootsteps;
    public AudioClip[] stoneFootsteps;
    public AudioClip[] carpetFootsteps;
    public AudioClip[] quietWoodFootsteps;
    public AudioClip[] quietGravelFootsteps;
    public AudioClip[] quietStoneFootsteps;
    public AudioClip[] quietCarpetFootsteps;
    public AudioClip[] currentFootsteps;
    public AudioClip[] currentQuietFootsteps;

    public void PlayFootstepSound()
    {
        // A new pitch between 0.95 and 1.05 is set before every step so repeated clips sound
        // slightly different, and it stays on the source until the next step.
        customerFootstepsSource.pitch = Random.Range(0.95f, 1.05f);
        PlayFromArray(customerFootstepsSource, currentFootsteps);
    }

    public void PlayQuietFootstepSound()
    {
        customerFootstepsSource.pitch = Random.Range(0.95f, 1.05f);
        PlayFromArray(customerFootstepsSource, currentQuietFootsteps);
    }

    public void PlayMumbleSound()
    {
        PlayFromArray(customerVoiceSource, mumbleSounds);
    }

    public void PlayNegativeSound()
    {
        PlayFromArray(customerVoiceSource, negativeSounds);
    }

    public void PlayPositiveSound()
    {
        PlayFromArray(customerVoiceSource, positiveSounds);
    }

    public void PlaycustomerBuySound()
    {
        PlayFromArray(customerVoiceSource, buySounds);
    }

    private void PlayFromArray(AudioSource source, AudioClip[] clips)
    {
        // An empty array plays nothing. The integer Random.Range leaves out its upper bound, so
        // three clips give an index of 0, 1 or 2.
        if (clips.Length > 0)
        {
            source.PlayOneShot(clips[Random.Range(0, clips.Length)]);
        }
    }
}
