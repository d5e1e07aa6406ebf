/*
 * Shows a highlight image on a toggle until the toggle's value next changes, then hides it again.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class Highlighted : MonoBehaviour 
{
    [SerializeField]
    private Image highlightImage;

	void Start ()
    {
        highlightImage.gameObject.SetActive(false);
	}
	
	public void Highlight ()
    {
        highlightImage.gameObject.SetActive(true);
        // Any value change on the toggle, on or off, calls UnHighlight through RemoveHighlight.
        GetComponent<Toggle>().onValueChanged.AddListener(RemoveHighlight);

        // Lets child components such as HideIfNonInteractable recheck their visibility.
        BroadcastMessage("UpdateVisibility", SendMessageOptions.DontRequireReceiver);
	}

    public void UnHighlight()
    {
        // The active check makes a second call, or a call before any Highlight, do nothing.
        if (highlightImage.gameObject.activeSelf)
        {
            GetComponent<Toggle>().onValueChanged.RemoveListener(RemoveHighlight);
            highlightImage.gameObject.SetActive(false);
        }
    }

    private void RemoveHighlight(bool b)
    {
        UnHighlight();
    }
}
