using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The in-game clock of an act. A day of 24 in-game hours passes in dayLengthInSeconds of game time,
/// starting at startHour; scheduled events run every day at their time of day, delayed ones once.
/// </summary>
public class DayCycle : MonoBehaviour
{
    public static DayCycle instance { get; private set; }

    public float dayLengthInSeconds = 315f;

    [SerializeField]
    private float startHour = 8f;

    public DateTime today { get; private set; }

    public DateTime sceneStartDateTime { get; private set; }

    /// <summary>
    /// While paused the clock stands still and no event runs.
    /// </summary>
    public bool paused { get; set; }

    private readonly List<DayCycleEvent> events = new List<DayCycleEvent>();

    private void Awake()
    {
        instance = this;
        sceneStartDateTime = today = new DateTime(2000, 1, 1).AddHours(startHour);
    }

    private void Update()
    {
        if (paused)
            return;

        today = today.AddDays(Time.deltaTime / dayLengthInSeconds);

        // Actions may add events, so the list is copied first.
        foreach (DayCycleEvent dayEvent in events.ToList())
        {
            if (!dayEvent.Tick(today))
                events.Remove(dayEvent);
        }
    }

    /// <summary>
    /// Runs the action each day when the clock reaches timeOfDay, starting with the next such time.
    /// </summary>
    public void AddScheduledDailyEvent(Action<DayCycleEvent.Context> action, TimeSpan timeOfDay)
    {
        DateTime due = today.Date + timeOfDay;
        if (due <= today)
            due = due.AddDays(1);

        events.Add(new DayCycleEvent(action, due, true));
    }

    /// <summary>
    /// Runs the action once, when inGameDelay of in-game time has passed.
    /// </summary>
    public void AddDelayedEvent(Action<DayCycleEvent.Context> action, TimeSpan inGameDelay)
    {
        events.Add(new DayCycleEvent(action, today + inGameDelay, false));
    }
}
