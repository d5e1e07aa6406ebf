/*
 * Sets a uniform scale once at Awake: mobileScale on phones and tabletScale on any other platform
 * DeviceDetector reports.
 */
using UnityEngine;

public class ScaleForPlatform : MonoBehaviour
{
	[SerializeField]float tabletScale;
	[SerializeField]float mobileScale;

	void Awake()
	{
		if(DeviceDetector.CurrentPlatform == DeviceDetector.Platform.Phone)
		{
			transform.localScale = Vector3.one * mobileScale;
		}
		else
		{
			transform.localScale = Vector3.one * tabletScale;
		}
	}
}
