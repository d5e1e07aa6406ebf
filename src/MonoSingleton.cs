/*
 * Gives each derived component type a single instance. The static constructor creates it the first
 * time that closed generic type is used, and keeps it across scene loads. Create picks where it
 * comes from: a prefab loaded from Resources when the type carries ResourceSingletonAttribute,
 * otherwise a new GameObject with the component added.
 */
using System.Linq;
using UnityEngine;

public abstract class MonoSingleton<TSingleton> : MonoBehaviour
    where TSingleton : MonoSingleton<TSingleton>
{
    static MonoSingleton ()
    {
        if (Instance != null)
        {
            return;
        }
        Instance = Create ();
    }

    protected MonoSingleton ()
    { }

    public static TSingleton Instance { get; private set; } = null;

    static TSingleton Create ()
    {
        ResourceSingletonAttribute attribute = (ResourceSingletonAttribute) typeof (TSingleton).GetCustomAttributes (typeof (ResourceSingletonAttribute), true).FirstOrDefault ();

        if (attribute != null)
        {
            string path = attribute.Path;

            // A null or empty path falls back to the type name, so a type named Foo loads
            // Singleton/Foo.
            if (path is null || path == string.Empty)
            {
                path = "Singleton/" + typeof (TSingleton).Name;
            }

            TSingleton res = Resources.Load<TSingleton> (path);

            TSingleton singleton = UnityEngine.Object.Instantiate (res);
            UnityEngine.Object.DontDestroyOnLoad (singleton.gameObject);
            return singleton;
        }else
        {
            TSingleton singleton = new GameObject (typeof (TSingleton).Name).AddComponent<TSingleton> ();
            UnityEngine.Object.DontDestroyOnLoad (singleton.gameObject);
            return singleton;
        }
    }

    /// <summary>
    /// Any use of a static member runs the static constructor first, so this empty call forces
    /// creation.
    /// </summary>
    public static void Load ()
    {
        /* Do nothing - this just ensures that the singleton gets loaded */
    }
}
