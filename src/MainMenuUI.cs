/*
 * Drives the main menu: new game, continue, endless mode, settings and quit. Panels are shown and
 * hidden in pairs so that only the button list or one sub-panel is visible. Every start path goes
 * through StartGame or StartGameEndless, which set the Player's mode and, for fresh starts, clear
 * saved progress before loading the scene. The screen follows the system sleep setting while the
 * menu is enabled and never sleeps once it is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuUI : MonoBehaviour 
{
    public AudienceController audienceController;

    public Button continueButton;
    public RectTransform confirmStartPanel;
    public RectTransform buttonsPanel;
    public RectTransform settingsPanel;
    

    [SerializeField]
    private EndlessOptionTree endlessOptionTree;

	void Start () 
    {
        // Looks the audience controller up under the scene transitioner, replacing any inspector
        // assignment.
        audienceController = SceneTransitioner.Instance.GetComponentInChildren<AudienceController>();
        // Continue is usable only when the player reports a game to continue.
        continueButton.interactable = Player.Instance.CanContinueGame();
        confirmStartPanel.gameObject.SetActive(false);
        settingsPanel.gameObject.SetActive(false);

        // Choosing an endless option passes its scene name straight to StartGameEndless.
        endlessOptionTree.OnOptionSelected.AddListener(StartGameEndless);
    }

    void OnEnable()
    {
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }

    void OnDisable()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

	void Update () 
    {
	}

    void OnStartButtonPressed()
    {
        // If a save exists, asks for confirmation first, since a new game clears it.
        if (Player.Instance.CanContinueGame())
        {
            confirmStartPanel.gameObject.SetActive(true);
        }
        else
        {
            // Cleared before StartGame so it wipes player and tutorial progress.
            Player.Instance.ShouldInitializeFromSave = false;
            StartGame("Act1.1");
        }
    }

    void OnSettingsButtonPressed()
    {
        settingsPanel.gameObject.SetActive(true);
        buttonsPanel.gameObject.SetActive(false);
    }

    void OnConfirmStartButtonPressed()
    {
        confirmStartPanel.gameObject.SetActive(false);
        Player.Instance.ShouldInitializeFromSave = false;
        StartGame("Act1.1");
    }

    void OnApplyButtonPressed()
    {
        // Applies the settings component's values before going back to the button list.
        GetComponent<bl_UMGOptions>().Apply();
        settingsPanel.gameObject.SetActive(false);
        buttonsPanel.gameObject.SetActive(true);
    }

    void OnEndlessButtonPressed()
    {
        endlessOptionTree.gameObject.SetActive(!endlessOptionTree.gameObject.activeSelf);
        // The button list shows exactly when the option tree is hidden.
        buttonsPanel.gameObject.SetActive(!endlessOptionTree.gameObject.activeSelf);
    }

    private void StartGameEndless(string sceneName)
    {
        endlessOptionTree.gameObject.SetActive(false);
        Player.Instance.IsEndlessMode = true;
        // Endless mode always clears player data, unlike StartGame, which keeps it when
        // continuing.
        Player.Instance.Clear();
        SceneTransitioner.LoadScene(sceneName, 0.35f);
        UISystem.instance.GetPanel<CanvasPainterUI>(UISystem.Panel.EASEL, false).painter.DisableExtraBrushes();
        MusicManager.instance.StopMusic();
    }

    void OnOptionTreeClosed()
    {
        endlessOptionTree.gameObject.SetActive(false);
        buttonsPanel.gameObject.SetActive(true);
    }

    public void OnConfirmStartButtonCanceled()
    {
        confirmStartPanel.gameObject.SetActive(false);
    }

    private void StartGame(string sceneName)
    {
        Player.Instance.IsEndlessMode = false;
        // Progress is kept only when continuing from a save.
        if (!Player.Instance.ShouldInitializeFromSave)
        {
            Player.Instance.Clear();
            ProgressionTutorials.Instance.Clear();
        }
        SceneTransitioner.LoadScene(sceneName, 0.35f);
        UISystem.instance.GetPanel<CanvasPainterUI>(UISystem.Panel.EASEL, false).painter.DisableExtraBrushes();
    }

    void OnContinueButtonPressed()
    {
        // Resumes in the scene stored on the player.
        Player.Instance.ShouldInitializeFromSave = true;
        StartGame(Player.Instance.scene);
    }

    void OnExitButtonPressed()
    {
        Application.Quit();
    }	
}
