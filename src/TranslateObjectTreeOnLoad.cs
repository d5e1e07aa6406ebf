using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Collections;

/// <summary>
/// I have the whole game as children of this script.
/// This is a xml filename. xml data is kept by language inside the translation store.
/// If a value doesn't exist in a loaded xml, it's kept in its default state. (so language specific stuff needs to be a concrete type most of the time)
/// 
/// So on Awake, the game runs though the whole tree and translates any objects that has data serialized inside.
/// 
/// If something goes well in the inspector, keys are generated. 
/// Them it runs through the whole tree and changes any matches for the keys
/// </summary>
public class TranslateObjectTreeOnLoad : MonoBehaviour
{


    /// <summary>
    /// Names the first segment of every translation key built for this tree, so renaming the scene
    /// changes every key.
    /// </summary>
    [SerializeField]
    string sceneSource;

    public string SceneSource
    {
        get
        {
            return sceneSource;
        }
    }

    [SerializeField]
    bool overrideSceneSource;

    /// <summary>
    /// Filled by OnValidate with the name of the root of this object's hierarchy; it forms the
    /// second segment of each key.
    /// </summary>
    [SerializeField, ReadOnly]
    string sourceName;

    void Awake()
    {
        TranslateTree();
    }

    void TranslateTree()
    {
        // A stack, so the walk is depth-first; the order only matters when one component's
        // translation depends on another's.
        Stack<Transform> toVisit = new Stack<Transform>();
        toVisit.Push(transform);
        while (toVisit.Any())
        {
            Transform visiting = toVisit.Pop();

            // Every component on the node is visited, both whole-object translation and per-field
            // attributes; a component may use both.
            foreach (MonoBehaviour o in visiting.GetComponents<MonoBehaviour>())
            {
                // Apply concated text directly to object
                if (typeof(TranslateableObject).IsAssignableFrom(o.GetType()))
                {
                    (o as TranslateableObject).Translate();
                }


                // Find all translatable fields
                foreach (FieldInfo field in o.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Where(f => f.GetCustomAttributes(typeof(TranslateableAttribute), false).Any()))
                {
                    // Translate its xml
                    try { Translate(field, o); }
                    catch (Exception e) { Debug.Log(e.ToString()); Debug.Log(e.StackTrace); Debug.LogError(o.name + " could not translate: " + field); Debug.LogError("Current scene: " + o.gameObject.scene.name); }
                }

            }

            // Children are pushed after the node's own components run, so a parent is always
            // translated before its children.
            for (int i = 0; i < visiting.childCount; i++)
            {
                toVisit.Push(visiting.GetChild(i));
            }
        }
    }

    /// <summary>
    /// Reapplies the whole tree whenever the store loads a language, so the listener must be
    /// removed in OnDisable to avoid calls on a disabled tree.
    /// </summary>
    void OnEnable()
    {
        MonoSingleton<TranslationStore>.Instance.onLanguageChanged.AddListener(TranslateTree);
    }
    void OnDisable()
    {
        MonoSingleton<TranslationStore>.Instance.onLanguageChanged.RemoveListener(TranslateTree);
    }



    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Runs in the editor whenever the inspector changes; with overrideSceneSource set, the stored
    /// scene source is left exactly as typed.
    /// </summary>
    void OnValidate()
    {
        if (overrideSceneSource)
            return;


        Debug.Log(gameObject.scene.IsValid());

        Transform t = this.transform;

        // Climbs to the topmost transform; for a prefab edited outside a scene this is the prefab
        // root.
        while(t.parent != null)
        {
            t = t.parent;
        }
            sourceName = t.gameObject.name;
        // An object not in a valid scene (such as a prefab asset) gets "Resources" as its scene
        // source.
        if (this.gameObject.scene.IsValid())
        {
            sceneSource = this.gameObject.scene.name;

        }else
        {
            sceneSource = "Resources";
        }
    }

    /// <summary>
    /// Menu entry to recompute the source names by hand without touching another inspector value.
    /// </summary>
    [ContextMenu("Refresh")]
    void Refresh()
    {
        OnValidate();
    }

    /// <summary>
    /// Dispatches on field type: a string is looked up directly, ITranslateable handles itself, a
    /// list is rebuilt element by element, and anything else is walked for its own marked fields.
    /// </summary>
    void Translate(FieldInfo field, MonoBehaviour o)
    {
        // Key shape is scene.root.child.path.DeclaringType.field, as built by
        // TranslationStore.GetXmlString.
        string xml = TranslationStore.GetXmlString(o.transform, field, sceneSource,  sourceName);

        // Handles simple strings
        if (field.FieldType.Equals(typeof(string)))
        {
            // A key missing from the loaded language yields an empty string, which keeps the old value.
            field.SetValue(o, TranslationOr(xml, field.GetValue(o)));
        }
        else if (typeof(ITranslateable).IsAssignableFrom(field.FieldType))
        {
            (field.GetValue(o) as ITranslateable).Translate(xml);
        }
        // Handles arrays
        else if (typeof(IList).IsAssignableFrom(field.FieldType))
        {
            IList items = field.GetValue(o) as IList;
            // A new array of the same type and length, for example new string[3] for a three-item
            // array, or a copy of a list; element positions keep their index in the key, as in
            // "key.[2]".
            IList returnArray = NewListLike(field.FieldType, items);

            for (int i = 0; i < items.Count; i++)
            {
                Type type = items[i].GetType();
                string xmlPart = xml + ".[" + i + "]";

                if (type.Equals(typeof(string)))
                {
                    returnArray[i] = TranslationOr(xmlPart, items[i]);
                }
                else if (typeof(ITranslateable).IsAssignableFrom(type))
                {
                    // ITranslateable elements are reused and translated in place rather than
                    // copied.
                    returnArray[i] = items[i];
                    (returnArray[i] as ITranslateable).Translate(xmlPart);
                }
                else
                {
                    Debug.LogWarning("Cannot automatically translate arrays of complex types. Consider implementing the ITranslatableInterface");
                }
            }

            // Slots for elements of any other type stay at their default value in a new array.
            field.SetValue(o, returnArray);

        }

        // Handle sub components
        else
        {
            // Handles objects with translatable fields themselves
            object currentObject = field.GetValue(o);

            // Cache all translatable fields of object
            FieldInfo[] childItems = currentObject.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).
                Where(v => v.GetCustomAttributes(typeof(TranslateableAttribute), false).Any()).ToArray();

            foreach (FieldInfo strField in childItems)
            {
                // Nested keys append the field name, so a field "title" inside the object at key K
                // reads from "K.title".
                TranslateObjectPart(xml + "." + strField.Name, strField, currentObject);
            }
        }
    }

    /// <summary>
    /// The translation of the key; the store gives an empty string for a key missing from the loaded
    /// language, which keeps the current value.
    /// </summary>
    static object TranslationOr(string key, object current)
    {
        string value = MonoSingleton<TranslationStore>.Instance[key];
        return value != string.Empty ? value : current;
    }

    /// <summary>
    /// A new array of the same type and length, or for a list a copy of it, as the int constructor
    /// of a list sets only its capacity; the caller fills in the translated elements.
    /// </summary>
    static IList NewListLike(Type type, IList items)
    {
        return type.IsArray
            ? type.GetConstructor(new Type[] { typeof(int) }).Invoke(new object[] { items.Count }) as IList
            : Activator.CreateInstance(type, items) as IList;
    }

    /// <summary>
    /// Same rules as Translate, but the key is already built by the caller, and recursion continues
    /// through nested objects.
    /// </summary>
    void TranslateObjectPart(string xml, FieldInfo field, object o)
    {

        // Handles simple strings
        if (field.FieldType.Equals(typeof(string)))
        {
            Debug.Log("xml: "+ xml);
            field.SetValue(o, TranslationOr(xml, field.GetValue(o)));
        }
        else if (typeof(ITranslateable).IsAssignableFrom(field.FieldType))
        {
            (field.GetValue(o) as ITranslateable).Translate(xml);
        }
        // Handles arrays
        else if (typeof(IList).IsAssignableFrom(field.FieldType))
        {
            Debug.Log("IS PART");
            IList items = field.GetValue(o) as IList;
            IList returnArray = NewListLike(field.FieldType, items);

            for (int i = 0; i < items.Count; i++)
            {
                Type type = items[i].GetType();
                string xmlPart = xml + ".[" + i + "]";

                if (type.Equals(typeof(string)))
                {
                    returnArray[i] = TranslationOr(xmlPart, items[i]);
                }
                else if (typeof(ITranslateable).IsAssignableFrom(type))
                {
                    Debug.LogWarning("ITranslateable!");
                    returnArray[i] = items[i];
                    (returnArray[i] as ITranslateable).Translate(xmlPart);
                }
                else
                {
                    Debug.LogWarning("Cannot automatically translate arrays of complex types. Consider implementing the ITranslatableInterface");
                }
            }

            field.SetValue(o, returnArray);

        }



        // Handle sub components
        else
        {
            // Handles objects with translatable fields themselves
            object currentObject = field.GetValue(o);

            // Cache all translatable fields of object
            FieldInfo[] childItems = currentObject.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).
                Where(v => v.GetCustomAttributes(typeof(TranslateableAttribute), false).Any()).ToArray();

            foreach (FieldInfo strField in childItems)
            {
                TranslateObjectPart(xml + "." + strField.Name, strField, currentObject);                
            }
        }

    }

}
