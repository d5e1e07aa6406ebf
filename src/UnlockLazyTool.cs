/*
 * Grants the lazy brush on the easel painter once the player's fame with any listed faction
 * reaches the threshold, except in endless mode. It checks once at start and then on each fame
 * update while the component is enabled. The first unlock sets the flag, enables the tool and
 * starts a sequence that shows a notice and then stops listening for fame updates.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UnlockLazyTool : MonoBehaviour
{
    [SerializeField] private AICustomerPersona.Faction[] forFactions;
    [SerializeField] private float fameToUnlockAt = 0.2f;

    [SerializeField] private Sprite notificationImage;
    
    [SerializeField, Translateable(Description = "Notification title for unlocking a new tool")]
    private string notificationHeader = "Tool Unlocked";

    [SerializeField, Translateable(Description = "Notification text for unlocking a new tool")]
    private string notificationText = "You have unlocked a new tool";

    /// <summary>
    /// Keeps the tool from being unlocked twice; Start also sets it when the tool is granted at
    /// once.
    /// </summary>
    [ShowInInspector] private bool unlocked;
    
    private void OnEnable() {
        Player.Instance.OnFameUpdate.AddListener(CheckCondition);
    }

    private void OnDisable() {
        Player.Instance.OnFameUpdate.RemoveListener(CheckCondition);
    }

    private void Start() {
        // not available in endless mode
        if (Player.Instance.IsEndlessMode) return;

        // If the painter does not have the lazy brush yet at start but the fame already reaches
        // the threshold, it is granted at once and the notice shown.
        if (!UISystem.instance.GetPanel<CanvasPainterUI>(UISystem.Panel.EASEL, false).painter.IsLazyBrushEnabled && ConditionTrue()) {
            unlocked = true;
            UISystem.instance.GetPanel<CanvasPainterUI>(UISystem.Panel.EASEL, false).painter.EnableLazyBrushTool(true);
            StartCoroutine(Sequence());
        }
    }

    private void CheckCondition() 
    {
        // not available in endless mode
        if (Player.Instance.IsEndlessMode) return;

        if (!unlocked && ConditionTrue()) {
            unlocked = true;
            Debug.Log("Unlock!");
            UISystem.instance.GetPanel<CanvasPainterUI>(UISystem.Panel.EASEL, false).painter.EnableLazyBrushTool(true);
            StartCoroutine(Sequence());
        }
    }

    private bool ConditionTrue() {
        // Example: with a threshold of 0.2 and fame of 0.1 and 0.25 with two listed factions, the
        // second meets it and the condition holds; an empty faction list never holds.
        return forFactions.Any(f => Player.Instance.GetFame(f) >= fameToUnlockAt);
    }

    private IEnumerator Sequence() {
        // The notice appears three seconds after the unlock, and the listener is removed only
        // after the notice has finished playing.
        yield return new WaitForSeconds(3f);

        var bubble = UISystem.instance.speechManager.CreateTimedNotification(notificationHeader, notificationText, 22f, InformationInstance.NotificationType.Info, notificationImage, true);
        yield return bubble.StartCoroutine(bubble.PlaySequence());

        Player.Instance.OnFameUpdate.RemoveListener(CheckCondition);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
