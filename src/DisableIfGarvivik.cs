using UnityEngine;

public class DisableIfGarvivik : MonoBehaviour
{

    [SerializeField]
    private GameObject[] objects;

    // Start is called before the first frame update
    void Start()
    {
        // Checked once at Start, so a later change of key won't hide or restore these objects.
        if (MonoSingleton<TranslationStore>.Instance.currentKey.Equals("garvivik"))
        {
            foreach (GameObject obj in objects)
            {
                obj.SetActive(false);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {



    }
}
