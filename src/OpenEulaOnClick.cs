/*
 * Opens the inspector-set URL in the browser whenever this object's Button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class OpenEulaOnClick : MonoBehaviour
{
    [SerializeField]
    private string eulaUrl;

    void Start()
    {
        GetComponent<Button>().onClick.AddListener(() => {
            Application.OpenURL(eulaUrl);
        });
    }

}
