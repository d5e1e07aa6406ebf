using UnityEngine;

public class CharacterJazzer : MonoBehaviour
{
    [SerializeField]
    private GameObject passpartout;

    [SerializeField]
    private GameObject garvivik;

    // Use this for initialization
    void Start()
    {
        UpdateModel();
        TranslationStore.Instance.onLanguageChanged.AddListener(UpdateModel);
    }

    private void UpdateModel()
    {
        // Shows the garvivik model only for the language key "garvivik", and refreshes on each language
        // change.
        var isGarvivik = TranslationStore.Instance.currentKey.Equals("garvivik");
        passpartout.SetActive(!isGarvivik);
        garvivik.SetActive(isGarvivik);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
