/*
 * Holds an ordered list of transforms that walkers follow as a path.
 */
using UnityEngine;

public class NavPath : MonoBehaviour
{
    public Transform[] path;
}
