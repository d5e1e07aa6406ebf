using UnityEngine;
using UnityEngine.Events;
using System.Collections;
public class IndependentInformationInstance : InformationInstance
{
    public UnityAction onComplete { get; set; }

    protected override void Start()
    {
        // Plays the sequence with no follow point as soon as the instance starts, then calls
        // onComplete.
        StartCoroutine(Sequence());
    }

    private IEnumerator Sequence()
    {
        yield return StartCoroutine(PlaySequence(null));
        // onComplete must be set before this runs, or the call throws.
        onComplete();
    }
}
