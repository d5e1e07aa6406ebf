/*
 * Hangs the player's past paintings, in random order, into the scene's painting slots, one per
 * slot until either runs out, then locks every slot left empty so end-game visitors never choose
 * it.
 */
using UnityEngine;
using System.Linq;

public class EndGamePaintingFiller : MonoBehaviour
{
    [SerializeField]
    Mesh paintingMesh;
    [SerializeField]
    Material paintingMaterial;
    
    void Start()
    {
        var slots = FindObjectsOfType<InteractablePainting>();

        var paints = MonoSingleton<Player>.Instance.GetHistoricalPaintings().OrderBy(v => UnityEngine.Random.Range(0, 1.0f));

        var paintIt = paints.GetEnumerator();
        var slotIt = slots.GetEnumerator();
        // The painting enumerator is advanced first, so when paintings run out the slot enumerator
        // stays on the last filled slot and the loop below starts at the first empty one.
        while (paintIt.MoveNext() && slotIt.MoveNext())
        {
            var interaction = slotIt.Current as InteractablePainting;
            var pastPainting = paintIt.Current;
            Debug.Log("Adding " + pastPainting.score.name);
            Painting p = Painting.Create(paintingMesh, paintingMaterial, pastPainting.GetTexture(), pastPainting.score);
            p.isPortrait = !pastPainting.isLandscape;
            interaction.container.PutPainting(p);
        }

        while (slotIt.MoveNext())
        {
            (slotIt.Current as InteractablePainting).isLocked = true;
        }
    }
    void Update()
    {
        
    }
}
