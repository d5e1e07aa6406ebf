using UnityEngine;

/// <summary>
/// Runs one act scene: its NavPath child is the way customers walk in and out, and it pauses and
/// resumes the act behind the game menu.
/// </summary>
public class ActManager : MonoBehaviour
{
    public static ActManager inst { get; private set; }

    /// <summary>
    /// While false, Pause is refused, as while a painting is being hung.
    /// </summary>
    public bool pausingEnabled { get; set; } = true;

    public bool paused { get; private set; }

    private float timeScaleBeforePause = 1f;

    private void Awake()
    {
        inst = this;
    }

    /// <summary>
    /// Stops time and opens the game menu.
    /// </summary>
    public void Pause()
    {
        if (paused || !pausingEnabled)
            return;

        paused = true;
        timeScaleBeforePause = Time.timeScale;
        Time.timeScale = 0f;
        UISystem.instance.PushPanelState(UISystem.Panel.GAME_MENU);
    }

    /// <summary>
    /// Closes the game menu and gives time back its earlier speed.
    /// </summary>
    public void Unpause()
    {
        if (!paused)
            return;

        paused = false;
        Time.timeScale = timeScaleBeforePause;
        UISystem.instance.PopPanelState();
    }
}
