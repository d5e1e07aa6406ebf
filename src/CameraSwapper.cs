/*
 * Switches between the main camera and the listed cameras with the number keys. Key 1 selects the
 * main camera, and key 2 onward select the listed cameras in order.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraSwapper : MonoBehaviour {
    [SerializeField]
    private List<Camera> cameras;
    private List<Camera> cams;
    private Camera current;

	// Use this for initialization
	void Start () {
        cams = new List<Camera>();
        cams.Add(Camera.main);
        cams.AddRange(cameras);

        // Only the listed cameras are disabled, so the main camera stays the active one.
        foreach (var cam in cameras) cam.enabled = false;
        current = Camera.main;
	}
	
	// Update is called once per frame
	void Update () {
        for (int i = 0; i < cams.Count; ++i) {
            // The key codes for Alpha1 onward are consecutive, so adding i gives the key for
            // camera index i.
            if (Input.GetKeyDown(KeyCode.Alpha1 + i)) {
                current.enabled = false;
                cams[i].enabled = true;
                current = cams[i];
            }
        }
	}
}
