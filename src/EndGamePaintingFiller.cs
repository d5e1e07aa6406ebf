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
        // Gives each painting slot one past painting in random order; pairing stops when either
        // list runs out.
        var dis = FindObjectsOfType<InteractablePainting>();

        var paints = MonoSingleton<Player>.Instance.GetHistoricalPaintings().OrderBy(v => UnityEngine.Random.Range(0, 1.0f));

        var paintIt = paints.GetEnumerator();
        var dIt = ((System.Collections.IEnumerable)dis).GetEnumerator();
        while (paintIt.MoveNext() && dIt.MoveNext())
        {
            var interaction = dIt.Current as InteractablePainting;
            var band = paintIt.Current;
            Debug.Log("Adding " + band.score.name);
            Painting p = Painting.Create(paintingMesh, paintingMaterial, band.GetTexture(), band.score);
            p.isPortrait = !band.isLandscape;
            interaction.container.PutPainting(p);
        }

        // Slots left without a painting are locked so visitors never walk up to an empty frame.
        while (dIt.MoveNext())
        {
            (dIt.Current as InteractablePainting).isLocked = true;
        }
    }
    void Update()
    {
        
    }
}
