using UnityEngine;

public class PirateDresser : MonoBehaviour
{

    public GameObject pirateStuff;

    // Start is called before the first frame update
    void Start()
    {
        // Pirate items show only while the current translation key is "pi-to". ChangeDress repeats
        // this check for later key changes.
        if (MonoSingleton<TranslationStore>.Instance.currentKey.Equals("pi-to"))
        {
            pirateStuff.SetActive(true);
        }
        else
        {
            pirateStuff.SetActive(false);
        }
    }

    public void ChangeDress()
    {
        if (MonoSingleton<TranslationStore>.Instance.currentKey.Equals("pi-to"))
        {
            pirateStuff.SetActive(true);
        }
        else
        {
            pirateStuff.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
