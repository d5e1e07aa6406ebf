/*
 * Schedules a one-time introduction notification through the day cycle, hoursUntilAppearance hours
 * after this object starts, pointing the player to the easel.
 */
using UnityEngine;

public class ShowIntroductionNotification : MonoBehaviour
{
    [SerializeField] private Sprite introductionSprite;
    [SerializeField] private int hoursUntilAppearance = 1;

    private void Start()
    {
        DayCycle.instance.AddDelayedEvent(ShowIntroductoryNotification, new System.TimeSpan(hoursUntilAppearance,0,0));
    }
    
    /// <summary>
    /// Print an introductory notification
    /// </summary> 
    private void ShowIntroductoryNotification(DayCycleEvent.Context context)
    {
        // The notification stays for 13 seconds, expands by itself and runs its own sequence
        // coroutine.
        var notification = UISystem.instance.speechManager.CreateTimedNotification("Introduction","Click the easel to start painting.", 13f, InformationInstance.NotificationType.Info, introductionSprite, true);
        notification.autoExpand = true;
        notification.StartCoroutine(notification.PlaySequence());
    }
}
