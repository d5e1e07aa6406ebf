/*
 * At Start, activates the phone object on phones and the tablet object on any other platform,
 * deactivating the other one.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwapIfTablet : MonoBehaviour
{
	[SerializeField]GameObject phone;
	[SerializeField]GameObject tablet;

	void Start ()
	{
		bool isPhone = DeviceDetector.CurrentPlatform == DeviceDetector.Platform.Phone;
		phone.SetActive(isPhone);
		tablet.SetActive(!isPhone);
	}
	
	void Update ()
	{
		
	}
}
