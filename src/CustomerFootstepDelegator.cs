using UnityEngine;

/* This class is used to control when the customer should try to play a step sound. */
public class CustomerFootstepDelegator : MonoBehaviour
{
	
	private CustomerSoundPlayer soundPlayer;	// The sound player of a customer.

	// Use this for initialization
	void Start () {
		// Finds the sound player belonging to a customer.
		soundPlayer = GetComponentInParent<CustomerSoundPlayer>();
	}

   // Function used in the animation of a customer.
   // Plays the step sound of what kind of material a player is standing on.
    void PlayFootstepSound()
    {
        // These methods are called by name from animation events, so renaming them breaks the
        // events. The null check covers customers that have no sound player on themselves or a
        // parent.
        if(soundPlayer != null)
        {
            soundPlayer.PlayFootstepSound();
        }
    }

   // Same as PlayFootsetpSound but with a quieter variety
    void PlayQuietFootstepSound()
    {
        if (soundPlayer != null)
        {
            soundPlayer.PlayQuietFootstepSound();
        }
    }

   // Plays the mumble sound
    void PlayMumbleSound()
    {
       // Only plays the mumble sound 20% of the time.
        if (Random.Range(0.0f, 1.0f) < 0.2f && soundPlayer != null) 
        {
            soundPlayer.PlayMumbleSound();
        }
    }
}
