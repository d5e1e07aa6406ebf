using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

[Serializable]
public class Translation
{
    public string key = "en-gb";
    public string name = "English";
    public bool primary = false;
}

[ResourceSingleton]
/// <summary>
/// Store of all the proper translations that have been loaded
/// </summary>
public class TranslationStore : MonoSingleton<TranslationStore>
{
    // Array of all possible translations to load. This is set at edit time
    public Translation[] translations = new Translation[]
    {
        new Translation
        {
            primary = true
        }
    };

    /// <summary>
    /// Invoked whenever a language has been loaded
    /// </summary>
    public readonly UnityEvent onLanguageChanged = new UnityEvent();

    /// <summary>
    /// Translations currently loaded into memory
    /// </summary>
    Dictionary<string, string> Translations { get; set; }


    /// <summary>
    /// Missing keys and null values give an empty string; square brackets become angle brackets, so
    /// "[b]hi[/b]" reads as "&lt;b&gt;hi&lt;/b&gt;" for rich text.
    /// </summary>
    public string this[string key] { get { string value; return (Translations.TryGetValue(key, out value) && value != null ? value.Replace('[', '<').Replace(']', '>') : string.Empty); } }

    /// <summary>
    /// Check the key of the currently loaded translation
    /// </summary>
    [ShowInInspector]
    public string currentKey { get; private set; }

    

    void Awake()
    {

        // Load the proper language!
        Translations = new Dictionary<string, string>();
        // The saved language wins; otherwise the first primary entry is used, which throws if no
        // entry is primary.
        LoadTranslation(PlayerPrefs.GetString("Language", translations.First(t=>t.primary).key));

    }


    /// <summary>
    /// Check Files & Load a xml file
    /// </summary>
    public void LoadTranslation(string langKey)
    {
        // If no such language exists, default to default translation (this should never happen, but still!)
        if (!translations.Any(l => l.key.Equals(langKey)))
        {
            // An unknown key falls back to the primary language, so a stale saved preference still
            // loads something.
            langKey = translations.First(t => t.primary).key;
        }
        
        currentKey = langKey;


        Debug.Log("LOADING TRANSLATION FOR "+langKey);

        // Load requested language XML 
        TextAsset text = Resources.Load<TextAsset>("Translation/" + langKey);

        // Cleared before loading, so keys from the previous language never survive.
        Translations.Clear();

        // Set up XML document to load into
        XmlSerializer xml = new XmlSerializer(typeof(XmlTranslation));
        using (StringWriter sw = new StringWriter())
        {
            xml.Serialize(sw, new XmlTranslation() { fields = new XmlTranslationItem[] { new XmlTranslationItem() { id = "foo", value = "bar" }, new XmlTranslationItem() { id = "foo2", value = "bar2" } } });
        }

        using (TextReader reader = new StringReader(text.text))
        {
            XmlTranslation loaded = xml.Deserialize(reader) as XmlTranslation;
            loaded.fields = loaded.fields ?? new XmlTranslationItem[0];
            foreach (XmlTranslationItem item in loaded.fields)
            {
                // Dictionary.Add throws on a duplicate id, stopping the load before listeners are
                // told.
                Translations.Add(item.id, item.value);
            }
        }

        // Listeners run only after every entry is in place.
        onLanguageChanged.Invoke();
    }

    /// <summary>
    /// Build the translation key for a field of an object in the tree
    /// </summary>
    public static string GetXmlString(Transform t, FieldInfo field, string sceneName, string objectName)
    {
        // If it has a parent, apply more folders to the structure in the view of the cast
        if (t.parent!=null)
        {
            string childName = t.name;
            Transform next = t;
            // Stops below the root, so the root's own name is never in the path; the root comes in
            // as objectName instead.
            while (next.parent != null && next.parent.parent!=null)
            {
                next = next.parent;
                childName = next.name + "."+ childName;
            }
            // Example: scene "Menu", root "UI", node UI/Panel/Title, field Label.text gives
            // "Menu.UI.Panel.Title.Label.text".
            return sceneName+"."+objectName + "." + childName + "." + field.DeclaringType.Name + "." + field.Name;
        }

        return sceneName + "."+ objectName+"."+ field.DeclaringType.Name + "." + field.Name;        
    }

    [RuntimeInitializeOnLoadMethod]
    static void Init()
    {
        Load();
    }
}
