/*
 * Collects a code from the user and hands it to the TwitterIntegration singleton for checking. On
 * success it opens the painting sharer and closes itself. The get-code button calls the singleton
 * directly, and apply can be pressed only while the code field is not empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class TwitterSetupWindow : MonoBehaviour
{
    [SerializeField] private Button getCodeButton;
    [SerializeField] private Button applyButton;
    [SerializeField] private Button closeButton;
    [SerializeField] private InputField codeInput;
    [SerializeField] private TwitterPaintingSharer sharer;
    

    private void Start()
    {
        codeInput.onValueChanged.AddListener(s => { applyButton.interactable = !string.IsNullOrEmpty(s); });
        // Sets the starting state, since onValueChanged fires only on later edits.
        applyButton.interactable = !string.IsNullOrEmpty(codeInput.text);
        applyButton.onClick.AddListener(() =>
        {
            // Close stays off while the code is checked and returns whatever the outcome.
            closeButton.onClick.RemoveListener(Close);
            MonoSingleton<TwitterIntegration>.Instance.SetCode(codeInput.text, (success, r) =>
            {
                if (success)
                {
                    closeButton.onClick.AddListener(Close);
                    // Enabling the sharer runs its OnEnable, so its painting should already be
                    // set.
                    sharer.gameObject.SetActive ( true);
                    Close();
                }
                else
                {
                    closeButton.onClick.AddListener(Close);
                }
            });
        });
        getCodeButton.onClick.AddListener(MonoSingleton<TwitterIntegration>.Instance.GetCode);
        closeButton.onClick.AddListener(Close);
    }

    private void Close()
    {
        gameObject.SetActive(false);
    }

    private void Update()
    {
        
    }
}
