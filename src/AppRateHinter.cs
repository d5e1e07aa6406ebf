/*
 * Counts paintings made and, when the count reaches a threshold that grows each time, asks the
 * player to rate the app. One PlayerPrefs int under HintPref holds the count in its low bits and a
 * shown flag in its sign bit. The flag makes the prompt appear at most once, even across sessions.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class AppRateHinter : MonoBehaviour
{
    public const string HintPref = "AppRate";
    /// <summary>
    /// 1 &lt;&lt; 31 is the int sign bit, so masking with it reads the flag without touching the
    /// count.
    /// </summary>
    public const int HintBit = 1 << 31;

    [SerializeField]
    private int hintThreshold = 3;

    [SerializeField]
    private int hintThresholdIncrement = 2;

    [SerializeField]
    private Sprite notificationSprite;

    [SerializeField, Translateable]
    private string rateAppTitle = "Rate App";

    [SerializeField, Translateable]
    private string rateAppText = "Would you like to rate this app?";

    int paintingsMadeCounter;

    public static AppRateHinter Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    public void IncrementPaintingsMade()
    {
        ++paintingsMadeCounter;
        // Stores the new count but keeps any flag already set; for example, count 2 with the flag
        // set is stored as 2 | int.MinValue.
        PlayerPrefs.SetInt(HintPref, paintingsMadeCounter | (PlayerPrefs.GetInt(HintPref, 0) & HintBit));

        if (hintThreshold <= paintingsMadeCounter)
        {
            paintingsMadeCounter = 0;
            // With the defaults 3 and 2, a check fires after 3 calls, then after 5 more, then
            // after 7 more.
            hintThreshold += hintThresholdIncrement;

            CheckFireHint();
        }
        else
        {
            PlayerPrefs.Save();
        }
    }

    public void CheckFireHint()
    {
        if ((PlayerPrefs.GetInt(HintPref, 0) & HintBit) == 0)
        {
            // Sets the flag and saves it before showing the notification, so no later check fires
            // again.
            PlayerPrefs.SetInt(HintPref, PlayerPrefs.GetInt(HintPref, 0) | HintBit);
            PlayerPrefs.Save();

            ShowHintNotification();
        }
    }

    public void ShowHintNotification()
    {
        var notificationInstance = UISystem.instance.speechManager.CreateActionableCancelableTimedNotification(
            rateAppTitle,
            rateAppText,
            40,
            InformationInstance.NotificationType.Info,
            notificationSprite,
            () => {
                Application.OpenURL("market://details?id=com.SelvoVia.Passpartout");
            });

        notificationInstance.autoExpand = true;
        // The sequence runs as a coroutine on the notification itself rather than on this
        // component.
        notificationInstance.StartCoroutine(notificationInstance.PlaySequence(null));
    }
}
