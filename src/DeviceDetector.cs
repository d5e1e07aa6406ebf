/*
 * Classifies the device once as Tablet or Phone from its physical screen diagonal and caches the
 * result in static fields; nothing here picks SteamMachine.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeviceDetector
{
    static private bool initialized = false;
    static private Platform platform;
    public enum Platform { Phone, Tablet, SteamMachine }

    static public Platform CurrentPlatform
    {
        get
        {
            if (!initialized)
            {
                initialized = true;
                // For example, 1080x1920 pixels at 440 dpi gives about 2.45 by 4.36 inches, a
                // diagonal near 5.0, so the result is Phone.
                platform = DeviceDiagonalSizeInInches() > 6.5f ? Platform.Tablet : Platform.Phone;
                return platform;
            } 
            else
            {
                return platform;
            }
            
        }
    }

    static public float DeviceDiagonalSizeInInches()
    {
        float screenWidth = Screen.width / Screen.dpi;
        float screenHeight = Screen.height / Screen.dpi;

        float diagonalInches = Mathf.Sqrt(Mathf.Pow(screenWidth, 2) + Mathf.Pow(screenHeight, 2));
        Debug.Log("Getting device inches: " + diagonalInches);

        return diagonalInches;
    }
}
