using System;

/// <summary>
/// An action that the DayCycle runs when the in-game clock reaches its time: once, or every day at the
/// same time of day.
/// </summary>
public class DayCycleEvent
{
    /// <summary>
    /// What an event's action is told when it runs.
    /// </summary>
    public class Context
    {
        /// <summary>
        /// The in-game time the event was due at.
        /// </summary>
        public DateTime time;
    }

    private readonly Action<Context> action;
    private readonly bool daily;

    public DateTime due { get; private set; }

    public DayCycleEvent(Action<Context> action, DateTime due, bool daily)
    {
        this.action = action;
        this.due = due;
        this.daily = daily;
    }

    /// <summary>
    /// Runs the action for every due time up to now. Returns false once a single event has run.
    /// </summary>
    public bool Tick(DateTime now)
    {
        while (due <= now)
        {
            action(new Context { time = due });
            if (!daily)
                return false;
            due = due.AddDays(1);
        }
        return true;
    }
}
