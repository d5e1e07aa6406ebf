using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityStandardAssets.ImageEffects;

public class cameraEffectsResetTrigger : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // Does nothing when there is no main camera or it has no cameraEffectsReset.
        if (CameraController.main != null && 
            CameraController.main.GetComponent<cameraEffectsReset>())
        {
            CameraController.main.GetComponent<cameraEffectsReset>().ResetWow();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
