using UnityEngine;

/// <summary>
/// Tells whether the device is held upright, in either portrait orientation.
/// </summary>
public class OrientationTracker : MonoSingleton<OrientationTracker>
{
    public bool IsPortraitProper
    {
        get
        {
            return Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown;
        }
    }
}
