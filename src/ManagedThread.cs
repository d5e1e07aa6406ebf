using UnityEngine;
using System.Collections;

/// <summary>
/// Runs onComplete once an AsyncOperation finishes, on a host object that survives scene loads.
/// </summary>
public class ManagedThread : MonoBehaviour
{
    public static ManagedThread Create(AsyncOperation op, UnityEngine.Events.UnityAction onComplete)
    {
        ManagedThread ret;
        GameObject atObject;

        atObject = new GameObject("Threaded Call - " + op.ToString());
        // Keeps the coroutine alive if the operation itself loads a new scene.
        DontDestroyOnLoad(atObject);
        ret = atObject.AddComponent<ManagedThread>();

        ret.StartTask(op, onComplete);

        return ret;
    }


    void StartTask(AsyncOperation op, UnityEngine.Events.UnityAction onComplete)
    {
        StartCoroutine(PerformTask(op, onComplete));
    }

    IEnumerator PerformTask(AsyncOperation op, UnityEngine.Events.UnityAction onComplete)
    {
        // Get result when underlying task finishes
        yield return op;

        // Invoke callback, registered when task object is created
        onComplete();

        // The host object has done its work.
        Destroy(gameObject);
    }
}
