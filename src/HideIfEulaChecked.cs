/*
 * At start, hides every assigned licence object if a EulaAccepted preference exists, and logs an
 * error for each empty array slot.
 */
using UnityEngine;

public class HideIfEulaChecked : MonoBehaviour
{
    [SerializeField]
    private GameObject[] eulas;

	void Start()
    {
		// Only the key's presence counts; its stored value is never read.
		if (PlayerPrefs.HasKey("EulaAccepted"))
        {
            Debug.Log("Disasble eulas");
            for (int i = 0; i < eulas.Length; i++)
            {
                if (eulas[i])
                {
                    eulas[i].SetActive(false);
                }
                else
                {
                    Debug.LogError("Eula at index: " + i + " is null!");
                }
            }
        }
	}
}
