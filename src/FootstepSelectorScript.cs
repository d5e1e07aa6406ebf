using UnityEngine;

/* This script was used on tiles when the passpartout turned through */
public class FootstepSelectorScript : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}

	private void Update() {
	}

	/// <summary>
	/// Both sound scripts are searched for on the entering object and its children, so one trigger
	/// can update a customer and a passpartout together.
	/// </summary>
	private void OnTriggerEnter(Collider other) {
		/* Gets the sound script, no matter if the collider was the 
         * child or parent object of this script. */
		PasspartoutSoundScript pasSound = other.gameObject.GetComponentInChildren<PasspartoutSoundScript>();
		CustomerSoundPlayer custSound = other.gameObject.GetComponentInChildren<CustomerSoundPlayer>();

        // Changes the footsteps to wood.
		if (this.CompareTag("Wood")) {
			// The tags are tested independently rather than with else-if. A tile whose tag matches
			// none of them leaves the current footsteps unchanged.
			if(custSound != null)
            {
                custSound.currentFootsteps = custSound.woodFootsteps;
				custSound.currentQuietFootsteps = custSound.quietWoodFootsteps;

                Debug.Log("Set customer footsteps to wood");
			}

			if(pasSound != null)
            {
				pasSound.currentFootsteps = pasSound.woodFootsteps;

                Debug.Log("Set passpartout footsteps to wood");
			}
		}

		// Changes the footsteps to stone
		if (this.CompareTag("Stone")) {
			if(custSound != null)
            {
                custSound.currentFootsteps = custSound.stoneFootsteps;
			    custSound.currentQuietFootsteps = custSound.quietStoneFootsteps;
            }

			if(pasSound != null)
            {
				pasSound.currentFootsteps = pasSound.stoneFootsteps;
			}
		}

		// Changes the footsteps to carpet.
		if (gameObject.CompareTag("Carpet")) {
			if(custSound != null)
            {
                custSound.currentFootsteps = custSound.carpetFootsteps;
                custSound.currentQuietFootsteps = custSound.quietCarpetFootsteps;
            }

			if(pasSound != null)
            {
				pasSound.currentFootsteps = pasSound.carpetFootsteps;
			}
		}
		
		// Changes the footsteps to gravel
		if (this.gameObject.CompareTag("Gravel")) {
			if(custSound != null)
			{
				custSound.currentFootsteps = custSound.gravelFootsteps;
				custSound.currentQuietFootsteps = custSound.quietGravelFootsteps;
			}

			if(pasSound != null)
			{
				pasSound.currentFootsteps = pasSound.gravelFootsteps;
			}
		}
        // Changes the footsteps to quiet springy wood
        if (this.gameObject.CompareTag("QuietWood"))
        {
            if (custSound != null)
            {
                // QuietWood uses the quiet wood set for a customer's normal and quiet steps alike.
                // The passpartout has no quiet set and gets normal wood steps.
                custSound.currentFootsteps = custSound.quietWoodFootsteps;
                custSound.currentQuietFootsteps = custSound.quietWoodFootsteps;
            }

            if (pasSound != null)
            {
                pasSound.currentFootsteps = pasSound.woodFootsteps;
            }
        }
    }
}
