/*
 * A Unity component that holds only a settable locked flag.
 */
using UnityEngine;

public class Exit : MonoBehaviour
{
    public bool locked { get; set; }
}
