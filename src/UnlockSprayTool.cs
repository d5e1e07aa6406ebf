/*
 * Enables the spray tool on the easel painter the first time a fame update finds the player's fame
 * with any listed faction at or above the threshold, except in endless mode. It then shows a
 * notice and stops listening for fame updates. Unlike the lazy tool, the check at start only
 * records the current state.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UnlockSprayTool : MonoBehaviour
{
    [SerializeField] private AICustomerPersona.Faction[] forFactions;
    [ShowInInspector] private bool unlocked;
    
    [SerializeField] private Sprite notificationImage;
    [SerializeField] private float fameToUnlockAt = 0.2f;

    [SerializeField, Translateable(Description = "Notification title for unlocking a new tool")]
    private string notificationHeader = "Tool Unlocked";

    [SerializeField, Translateable(Description = "Notification text for unlocking a new tool")]
    private string notificationText = "You have unlocked a new tool";

    private void OnEnable() {
        Player.Instance.OnFameUpdate.AddListener(CheckCondition);
    }

    private void OnDisable() {
        Player.Instance.OnFameUpdate.RemoveListener(CheckCondition);
    }

    private void Start() {
        // not available in endless mode
        if (Player.Instance.IsEndlessMode) return;
        // When the threshold is already met at start, the flag is set without enabling the tool
        // here, so later fame updates neither enable it nor show the notice.
        unlocked = ConditionTrue();
    }

    private void CheckCondition() 
    {
        // not available in endless mode
        if (Player.Instance.IsEndlessMode) return;

        if (!unlocked && ConditionTrue()) {
            unlocked = true;
            Debug.Log("Unlock!");
            UISystem.instance.GetPanel<CanvasPainterUI>(UISystem.Panel.EASEL, false).painter.EnableSprayTool(true);
            StartCoroutine(Sequence());
        }
    }

    private bool ConditionTrue() {
        // True as soon as one listed faction's fame is at or above fameToUnlockAt; an empty list
        // gives false.
        return forFactions.Any(f => Player.Instance.GetFame(f) >= fameToUnlockAt);
    }

    private IEnumerator Sequence() {
        // The notice shows at once for 22 seconds, and the listener is removed after it finishes.
        var bubble = UISystem.instance.speechManager.CreateTimedNotification(notificationHeader, notificationText, 22f, InformationInstance.NotificationType.Info, notificationImage, true);
        yield return bubble.StartCoroutine(bubble.PlaySequence());

        Player.Instance.OnFameUpdate.RemoveListener(CheckCondition);
    }
}
