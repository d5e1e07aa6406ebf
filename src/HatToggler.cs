/*
 * For each tag name in packs, gathers the active objects carrying that tag.
 */
using System.Collections.Generic;
using UnityEngine;

public class HatToggler : MonoBehaviour
{
    public string[] packs;

    [SerializeField] List<GameObject[]> objectList = new List<GameObject[]>();

    private void Start()
    {
        InitializeList();
    }

    private void InitializeList()
    {
        for (var i = 0; i < packs.Length; i++)
        {
            // objectList index i matches packs[i].
            objectList.Add(GameObject.FindGameObjectsWithTag(packs[i]));
        }
    }

    private void Update()
    {
    }
}
