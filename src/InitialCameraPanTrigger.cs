using UnityEngine;

public class InitialCameraPanTrigger : MonoBehaviour {
    // Use this for initialization
    void Start () {
        // Makes this spot where ResetCam returns, then pans here slowly at 0.08 speed.
        CameraController.main.SetRestingTransform(transform.position, transform.rotation);
        CameraController.main.PanTowards(transform, CameraController.RotationBlendMode.BlendWithPath, 0.08f);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
