/*
 * Fills the dropdown with translation names in alphabetical order, selects the primary
 * translation, and on each change stores the chosen key in PlayerPrefs and loads it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Linq;

[RequireComponent(typeof(Dropdown))]
public class LanguageDropdown : MonoBehaviour
{
    private void Start()
    {
        Dropdown dropdown = GetComponent<Dropdown>();
        dropdown.ClearOptions();
        dropdown.AddOptions(MonoSingleton<TranslationStore>.Instance.translations.OrderBy(t => t.name).Select(t => t.name).ToList());

        // Finds the option whose text matches the primary translation's name and selects its
        // index.
        dropdown.value = dropdown.options.IndexOf(dropdown.options.First(o => o.text.Equals(MonoSingleton<TranslationStore>.Instance.translations.First(t => t.primary).name)));
        dropdown.RefreshShownValue();

        dropdown.onValueChanged.AddListener((int i) =>
        {
            Debug.Log(i);
            // Maps the picked option's text back to its translation to get the key.
            string key = MonoSingleton<TranslationStore>.Instance.translations.First(t => t.name.Equals(dropdown.options[i].text)).key;
            PlayerPrefs.SetString("Language", key);
            MonoSingleton<TranslationStore>.Instance.LoadTranslation(key);
        });
    }
}
