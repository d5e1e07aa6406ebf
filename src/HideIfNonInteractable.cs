/*
 * Shows or hides this object's Graphic to match whether the nearest parent Selectable is
 * interactable, on enable and when UpdateVisibility is received.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Graphic))]
public class HideIfNonInteractable : MonoBehaviour
{
    void OnEnable()
    {
        GetComponent<Graphic>().enabled = GetComponentInParent<Selectable>().interactable;
    }

    /// <summary>
    /// Reached by name through the BroadcastMessage in Highlighted.Highlight.
    /// </summary>
    void UpdateVisibility()
    {
        GetComponent<Graphic>().enabled = GetComponentInParent<Selectable>().interactable;
    }
}
