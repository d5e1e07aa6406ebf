/*
 * Opens a fixed web address in the system browser when OpenWebsite is called.
 */
using UnityEngine;

public class GreenlightWebsiteOpener : MonoBehaviour
{
	public void OpenWebsite()
	{
        Application.OpenURL("http://www.studio.example/greenlight");	
	}
}
