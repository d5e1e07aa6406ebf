/*
 * Deactivates its GameObject each time this component becomes enabled.
 */
using UnityEngine;

public class DisableIfNotSteam : MonoBehaviour
{
    void OnEnable()
    {
        this.gameObject.SetActive(false);
    }
}
