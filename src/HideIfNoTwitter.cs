/*
 * Shows or hides each listed object on every enable, following whether the Twitter button should
 * be visible.
 */
using UnityEngine;

public class HideIfNoTwitter : MonoBehaviour
{
    [SerializeField]
    GameObject[] objects;

    private void OnEnable()
    {
        var active = TwitterIntegration.TwitterButtonVisible;
        print("Setting UI element's active state to: " + active);
            foreach (var obj in objects)
        {
            obj.SetActive(active);
        }

    }
}
