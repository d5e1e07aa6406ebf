using UnityEngine;

/// <summary>
/// Lists the painting frames of a scene. A frame's index in containers is the slot the save stores
/// its painting under.
/// </summary>
public class PaintingSlotIndexer : MonoBehaviour
{
    public InteractablePainting[] containers;
}
