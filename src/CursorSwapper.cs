/*
 * An empty component that requires a Camera on the same object.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CursorSwapper : MonoBehaviour {
    
}
