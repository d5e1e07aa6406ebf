/*
 * Each frame, adds a 90-degree turn about Z to the starting local rotation while the
 * OrientationTracker reports portrait, and restores the starting rotation otherwise.
 */
using UnityEngine;

public class RotateForPortrait : MonoBehaviour
{
	Quaternion startRot;
	void Awake()
	{
		startRot = transform.localRotation;
	}

	void Update()
	{
		if(MonoSingleton<OrientationTracker>.Instance.IsPortraitProper)
		{
			transform.localRotation = startRot * Quaternion.Euler(0,0,90);
		}
		else
		{
			transform.localRotation = startRot;
		}
	}
}
