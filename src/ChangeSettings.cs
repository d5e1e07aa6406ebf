using UnityEngine;

/// <summary>
/// ExecuteInEditMode makes Awake run in the editor as well as in play mode.
/// </summary>
[ExecuteInEditMode]
public class ChangeSettings : MonoBehaviour {

	// Use this for initialization
	void Awake () {
	}
}
