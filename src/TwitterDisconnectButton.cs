/*
 * Button that deletes the saved Twitter login and is interactable only while any of it is stored;
 * after each click and on enable it refreshes that state and broadcasts UpdateVisibility to this
 * object and its children.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class TwitterDisconnectButton : MonoBehaviour
{
    // Use this for initialization
    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(() =>
        {
            MonoSingleton<TwitterIntegration>.Instance.ClearPrefsData();
            UpdateClearInteractability();
        });
    }

    private void OnEnable()
    {
        UpdateClearInteractability();
    }

    void UpdateClearInteractability()
    {
        GetComponent<Button>().interactable = MonoSingleton<TwitterIntegration>.Instance.hasPrefsData;
        BroadcastMessage("UpdateVisibility");
    }



    // Update is called once per frame
    void Update()
    {

    }
}
