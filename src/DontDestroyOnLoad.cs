using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour {

	// Use this for initialization
	void Start () {

        // Keeps the whole GameObject across scene loads, but only once Start has run.
        DontDestroyOnLoad(gameObject); 

    }
}
