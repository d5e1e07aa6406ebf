/*
 * Button handlers for a menu that pauses play: close, click outside or main menu unpause through
 * ActManager, and exit quits once the player has stopped saving. One isQuitting flag is set by the
 * first exit press, and all four button handlers return early once it is set. Enabling the menu
 * restores the system sleep timeout. Disabling it saves PlayerPrefs and keeps the screen awake.
 */
using UnityEngine;
using System.Collections;

public class GameMenuUI : MonoBehaviour
{
    private bool isQuitting;

    void Start()
    {

    }

    void Update()
    {

    }

    void OnEnable()
    {
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }

    void OnDisable()
    {
        PlayerPrefs.Save();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }


    void OnExitButtonPressed()
    {
        // A repeated exit press returns here, so only one quit coroutine is ever started.
        if (isQuitting) { return; }

        isQuitting = true;

        StartCoroutine(SafeQuit());
    }

    private IEnumerator SafeQuit()
    {
        // WaitWhile rechecks IsSaving every frame, so quitting waits until the save in progress
        // finishes; isQuitting stays set and the menu stays inert meanwhile.
        yield return new WaitWhile(() => MonoSingleton<Player>.Instance.IsSaving);
        Application.Quit();
    }

    void OnCloseButtonPressed()
    {
        if (isQuitting) { return; }
        
        ActManager.inst.Unpause();
    }

    void OnMainMenuButtonPressed()
    {
        if (isQuitting) { return; }
        // Only this path checks for a missing ActManager; the scene load below runs either way.
        if (ActManager.inst != null)
        {
            ActManager.inst.Unpause();
        }
        SceneTransitioner.LoadScene("main", 0.35f);
    }

    void OnClickOutsideUI()
    {
        if (isQuitting) { return; }
        ActManager.inst.Unpause();
    }
}
