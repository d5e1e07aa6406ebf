/*
 * Runs the curtain transition between scenes from a single instance that lives across scene loads.
 * On start it loads the player save, keeps its own object alive, loads the UI canvas
 * asynchronously, hides the act-title panel and opens the curtains. LoadScene hands the work to
 * the SceneLoad coroutine on the stored instance. That coroutine freezes characters and UI, closes
 * the curtains, swaps through an empty holding scene while the act title shows, then activates the
 * requested scene and reopens the curtains. The curtain helpers also drive audience, music and
 * ambience audio around each move.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.AI;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[ResourceSingleton]
public class SceneTransitioner : MonoSingleton<SceneTransitioner> {

    [SerializeField]
    private Animator lCurtain;
    [SerializeField]
    private Animator rCurtain;
    [SerializeField]
    private Animation openAnimation;
    [SerializeField]
    private Animation closeAnimation;
    [SerializeField]
    private RectTransform actTextPanel;
    /// <summary>
    /// Entries are looked up by actName against the scene name given to LoadScene; a scene with no
    /// entry gets an empty title and subtitle.
    /// </summary>
    [SerializeField, Translateable] // to denote which act it is for
    private TransitionText[] transitionText;

    [SerializeField]
    private Text transitionTextTitle;
    [SerializeField]
    private Text transitionTextSubtitle;
    [SerializeField] public AudioMixerSnapshot mainShot;

    [SerializeField]
    private string projectVersion = "1.0.0b";

    /// <summary>
    /// Set in Start; LoadScene dereferences it, so scene loads can only be requested after Start
    /// has run.
    /// </summary>
    private static SceneTransitioner _inst;

    private void Awake() {

    }

    private void Start() {
        _inst = this;
        Debug.Log("Checking save");
        Player.Load();
        DontDestroyOnLoad(gameObject);

        Debug.Log("Loading ui (async)");
        StartCoroutine(LoadUI());

        // Alpha is set to zero with zero duration so the panel is hidden at once; SceneLoad later
        // fades it in from this state.
        foreach (var graphic in actTextPanel.GetComponentsInChildren<Graphic>()) {
            graphic.CrossFadeAlpha(0f, 0f, true);
        }

        Debug.Log("Opening curtains");
        StartCoroutine(Open());
    }

    /// <summary>
    /// Picks the mobile canvas on phones and the default one otherwise; the yield waits for the
    /// resource request to finish before the asset is instantiated.
    /// </summary>
    private IEnumerator LoadUI() {
        ResourceRequest uiResource;
        if (DeviceDetector.CurrentPlatform == DeviceDetector.Platform.Phone) {
            Debug.Log("Loaded mobile canvas");
            uiResource = Resources.LoadAsync<UISystem>("UI/Mobile/Canvas");
        }
        else uiResource = Resources.LoadAsync<UISystem>("UI/Canvas");

        yield return uiResource;
        Instantiate(uiResource.asset);
    }

    private IEnumerator Open() {
        Debug.Log("Enabling 3d menu");
        Hook3DMenu();
        yield return StartCoroutine(OpenCurtains());
    }

    private void Update() {}

    private IEnumerator OpenMainMenu() {
        // Hides all panels by pushing an empty panel state while the curtains close, then restores
        // the previous state with the matching pop.
        UISystem.instance.PushPanelState(UISystem.Panel.NONE);
        yield return StartCoroutine(CloseCurtains());
        UISystem.instance.PopPanelState();
    }

    private IEnumerator OpenCurtains() {
        Debug.Log("Opening curtains");

        Scene currentScene = SceneManager.GetActiveScene();
        var sceneName = currentScene.name;
        if (sceneName != "main") {
            AudienceController.instance.FadeOut();
        }

        lCurtain.SetBool("Open", true);
        // The right curtain starts after a random delay of up to 0.137 seconds, so the two halves
        // do not move in exact step; callers yielding on this coroutine resume one second after
        // the right curtain starts.
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.0f, 0.137f));
        rCurtain.SetBool("Open", true);
        yield return new WaitForSeconds(1f);
    }
    
    private IEnumerator CloseCurtains() {
        MusicManager.instance.StopMusic();
        // The mixer moves to the main snapshot over 3 seconds, matching the 3-second wait once
        // both curtains are closing.
        mainShot.TransitionTo(3);

        Scene currentScene = SceneManager.GetActiveScene();
        var sceneName = currentScene.name;
        // Outside the main scene the audience fades back in quietly and any ambience loop fades
        // out.
        if (sceneName != "main") {
            AudienceController.instance.QuietFadeIn();

            var ambianceGen = FindObjectOfType<AmbienceGenerator>();
            if (ambianceGen != null) {
                ambianceGen.LoopFadeOut();
            }
        }
        lCurtain.SetBool("Open", false);
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.0f, 0.137f));
        rCurtain.SetBool("Open", false);
        yield return new WaitForSeconds(3f);
    }

    public static void LoadScene(string name, float slowMo = 0.35f) {
        _inst.StartCoroutine(_inst.SceneLoad(name, slowMo));
    }

    private void Hook3DMenu() {
        var menu3d = GameObject.Find("3DMainMenu");
        if (menu3d != null) {
            Debug.Log("Enabling menu");
            // Takes the first camera whose culling mask is exactly the 3D UI layer and assigns it
            // as the canvas's world camera; First throws if no camera matches.
            Camera uiCamera = Camera.allCameras.First((c) => c.cullingMask == LayerMask.GetMask("3D UI"));
            var raycast = menu3d.GetComponent<GraphicRaycaster>();
            raycast.enabled = true;
            var canvas = menu3d.GetComponent<Canvas>();
            canvas.worldCamera = uiCamera;
            Debug.Log("Raycasting enabled");
        }
        else {
            Debug.LogWarning("menu3d not found.");
        }
    }
    
    /// <summary>
    /// The order matters: characters and UI are stopped first, then the curtains close, then the
    /// old scene is unloaded under an empty holding scene before the new one loads. slowMo is only
    /// passed on to the camera reset.
    /// </summary>
    private IEnumerator SceneLoad(string name, float slowMo) {
        // Setup stuff

        MainCharacterController p = FindObjectOfType<MainCharacterController>();
        if (p != null) {
            // The player's obstacle is disabled and every agent gets a custom objective pushed on
            // top, so characters stop their current work for the transition.
            p.GetComponent<NavMeshObstacle>().enabled = false;
        }

        var allAgents = FindObjectsOfType<AgentActionSystem>();
        foreach(var a in allAgents) {
            a.PushObjective(new AgentCustomState());
        }

        UISystem.instance.speechManager.CancelAll();
        UISystem.instance.Clear();

        var menu3d = GameObject.Find("3DMainMenu");
        if (menu3d != null) {
            menu3d.GetComponent<GraphicRaycaster>().enabled = false;
        }

        CameraController.main.FullReset(slowMo);

        yield return new WaitForSeconds(0.40f);

        // Setup transition
        var current = SceneManager.GetActiveScene();
        yield return StartCoroutine(CloseCurtains());

        // An empty scene is made active first so a scene stays loaded while the current one
        // unloads.
        var transition = SceneManager.CreateScene("transition");
        SceneManager.SetActiveScene(transition);

        SceneManager.UnloadSceneAsync(current);

        // Loading waits until any save has finished and no lock level is held.
        yield return new WaitWhile(() => Player.Instance.IsSaving || Player.Instance.lockLevel > 0);

        var routine = SceneManager.LoadSceneAsync(name, LoadSceneMode.Single);
        // Activation is held back so the new scene loads behind the act text and only appears once
        // the text has faded out.
        routine.allowSceneActivation = false;

        yield return new WaitForSeconds(0.5f);

        var text = transitionText.FirstOrDefault(e => e.actName.Equals(name));
        transitionTextTitle.text = text != null ? text.title : string.Empty;
        transitionTextSubtitle.text = text != null ? text.subTitle : string.Empty;

        // Anonymous-type instances compare by value, so Except drops the subtitle's entry because
        // its graphic and colour match. The subtitle then fades in one second after the rest, and
        // all of them fade out together.
        var renderers = actTextPanel.GetComponentsInChildren<Graphic>()
                    .Select(graphic => new { color = graphic.color, graphic })
                    .Except(new[] { new { color = transitionTextSubtitle.color, graphic = (Graphic)transitionTextSubtitle } })
                    .ToArray();

        foreach (var graphic in renderers) {
            graphic.graphic.CrossFadeAlpha(1f, 1f, true);
        }

        yield return new WaitForSeconds(1f);

        transitionTextSubtitle.CrossFadeAlpha(1f, 1f, true);

        yield return new WaitForSeconds(3.5f);

        foreach (var graphic in renderers) {
            graphic.graphic.CrossFadeAlpha(0f, 1f, true);
        }

        transitionTextSubtitle.CrossFadeAlpha(0f, 1f, true);

        yield return new WaitForSeconds(1.1f);

        // Move to actual scene
        Player.Instance.ClearListsIfNeeded();

        // Activation is released and the holding scene unloaded; the yield then waits for the load
        // to complete.
        routine.allowSceneActivation = true;
        SceneManager.UnloadSceneAsync(transition);
        yield return routine;

        SceneManager.SetActiveScene(SceneManager.GetSceneAt(SceneManager.sceneCount - 1));

        // Time scale is forced back to 1 whatever it was during the transition.
        Time.timeScale = 1f;

        Hook3DMenu();

        yield return StartCoroutine(OpenCurtains());

        var activeScene = SceneManager.GetActiveScene();
        // The main menu's raycaster, disabled at the start of the load, is only turned back on
        // when arriving in the main scene.
        if (activeScene.name == "main") {
            GameObject.Find("3DMainMenu").GetComponent<GraphicRaycaster>().enabled = true;
        }
    }

    /// <summary>
    /// Runs at startup, after the first scene has loaded, and asks MonoSingleton to load the
    /// instance.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    private static void Inst() {
        Debug.Log("LOADING SCENETRANSITIONER");
        MonoSingleton<SceneTransitioner>.Load();
    }
}
