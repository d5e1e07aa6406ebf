/*
 * Shows fame-gated hint notifications in order of required fame. Hints are sorted once at Start.
 * On each fame update, every hint whose requirement the highest fame across the listed factions
 * meets is shown, and hintIterator advances past it, so each hint appears once per session.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Linq;
using MoonSharp.Interpreter;

public class ProgressionHinter : MonoBehaviour
{
    [SerializeField]
    private FameHint hints;

    [ShowInInspector]
    private int hintIterator;

    [ShowInInspector]
    private Hint[] orderedHints;

    void Start()
    {
        hintIterator = 0;

        orderedHints = (from v in hints.hints
                        orderby v.requiredFame
                        select v).ToArray();

        Player.Instance.OnFameUpdate.AddListener(UpdateHints);
    }

    private void UpdateHints()
    {
        // The highest fame among the hint factions decides unlocking; an empty faction list makes
        // Max throw.
        float highestFame = hints.factions.Max(e => Player.Instance.GetFame(e));

        // For example, with hints at 0, 10 and 25 and fame rising to 12, the first two show in one
        // call and the iterator stops at 2.
        while(hintIterator < orderedHints.Length && orderedHints[hintIterator].requiredFame <= highestFame)
        {
            Hint hint = orderedHints[hintIterator];
            var notificationInstance = UISystem.instance.speechManager.CreateTimedNotification(
                    hint.hintHeader,
                    hint.hintText,
                    hint.hintDuration * 2.1f, // Hints hold for more time than sequence, arbitrary
                    InformationInstance.NotificationType.Info,
                    hint.hintImage,
                    true);

            notificationInstance.StartCoroutine(notificationInstance.PlaySequence(null));

            ++hintIterator;
        }
    }

    void Update()
    {
    }
}
