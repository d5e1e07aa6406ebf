using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class TwitterVisibilityCheckbox : MonoBehaviour
{
    // Use this for initialization
    void Awake()
    {
        GetComponent<Toggle>().onValueChanged.AddListener((b) =>
        {
            // Saves the toggle's state straight to preferences.
            TwitterIntegration.TwitterButtonVisible = b;
        });
    }

    private void OnEnable()
    {
        // Reads the getter, which always returns false, so the box always opens unchecked.
        GetComponent<Toggle>().isOn = TwitterIntegration.TwitterButtonVisible;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
