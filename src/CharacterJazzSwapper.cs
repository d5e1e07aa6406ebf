/*
 * On Awake, destroys the original object and puts a new instance of the prefab Animator in its
 * place, with the same parent, local position and local rotation.
 */
using UnityEngine;

public class CharacterJazzSwapper : MonoBehaviour
{
    [SerializeField]
    private GameObject original;
    [SerializeField]
    private Animator prefab;
    private Animator toReplace;


    private void Awake()
    {
        // Captured before Destroy so the replacement can take over the original's placement.
        Vector3 pos = original.transform.localPosition;
        Quaternion rot = original.transform.localRotation;
        Transform parent = original.transform.parent;
        Destroy(original);

        Animator replacement = Instantiate<Animator>(prefab);
        replacement.transform.SetParent(parent);
        replacement.transform.localPosition = pos;
        replacement.transform.localRotation = rot;
    }

    // Update is called once per frame
    void Update()
    {
    }


}
