/*
 * Tracks a level's loss and win on top of ProgressionTracker. Money falling to zero or below loads
 * the lose scene once. Fame with the chosen faction passing fameTarget starts a timed euphoric
 * effect that ramps bloom, saturation and audio, and the level is won once that fame reaches 1.
 * The win sequence stops the day cycle and spawning, waits for the painting, the customers and the
 * player to settle, and records analytics and achievements. It then unlocks the act and loads the
 * win scene while easing the bloom back.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;

[RequireComponent(typeof(AgentSpawner))]
public class WinProgressionTracker : ProgressionTracker
{
    [SerializeField]
    private SteamIntegration.Achivement achievementToTrigger;
    [SerializeField]
    private string winLevelName;
    [SerializeField]
    private float fameTarget = 0.9f;

    [SerializeField]
    private AICustomerPersona.Faction faction;

    [SerializeField]
    private string loseLevelName = "ActLoseBroke";
    [SerializeField]
    private float wackynessTime = 20f;
    [ShowInInspector]
    private float startBloomIntensity;
    [SerializeField]
    private AnimationCurve wackynessProgression = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));

    [ShowInInspector]
    private bool won;
    [ShowInInspector]
    private bool lost;

    [SerializeField]
    private float endBloomIntensity = 3f;
    [SerializeField]
    private float endSaturationIntensity = 0.2f;

    protected override void Start() {
        base.Start();

        // The lost flag makes only the first change that takes money to zero or below load the
        // lose scene.
        Player.Instance.economy.OnMoneyChange.AddListener((int m) => {
            if (!lost && m <= 0) {
                lost = true;
                Lose();
            }
        });

        var vignetteCanvas = new GameObject("VignetteCanvas").AddComponent<Canvas>();
        vignetteCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
        
        // Checked once at start, so a level that begins with fame already above target starts the
        // effect at once.
        OnFameUpdate();
    }

    protected override void Lose() {
        SceneTransitioner.LoadScene(loseLevelName);
    }

    protected override void OnFameUpdate() {
        // The comparison is strict: with fameTarget 0.9, fame of exactly 0.9 does not start it,
        // and won stops it from starting twice.
        if (!won && Player.Instance.GetFame(faction) > fameTarget) {
            won = true;
            Win();
        }
    }

    protected override void Win() {
        StartCoroutine(EuphoricSequence());
    }

    private IEnumerator EuphoricSequence() {
        Player.Instance.steam.SetUserAchievement(SteamIntegration.Achivement.ReachEuphoria);

        Debug.LogWarning("Wackyness initiated");

        float startTime = Time.time;
        float endTime = startTime + wackynessTime;
        Color col = new Color(1f, 1f, 1f, 0f);
        Bloom bloom = CameraController.main.GetComponent<Bloom>();
        // The starting bloom is kept in a field so WinSequence can ease back to it.
        if (bloom != null)
            startBloomIntensity = bloom.bloomIntensity;
        ColorCorrectionCurves colorCor = CameraController.main.GetComponent<ColorCorrectionCurves>();
        float startColorCor = colorCor != null ? colorCor.saturation : 0f;

        AudioTripController audioTripper = UISystem.instance.GetComponentInChildren<AudioTripController>();

        // The trip snapshot transition takes as long as the effect itself.
        if(audioTripper != null)
            audioTripper.tripShot.TransitionTo(wackynessTime);

        while (Time.time < endTime) {
            // The ratio runs from 1 at the start to 0 at the end, so 1 - dt rises from 0 to 1
            // along the curve. Example: with wackynessTime 20, five seconds in gives (20-5)/20 =
            // 0.75; the default linear curve gives dt 0.75, and bloom is Lerp(start, 3, 0.25),
            // which is 1.5 from a start of 1.
            float dt = wackynessProgression.Evaluate((endTime - Time.time) / wackynessTime);
            col.a = (1f - dt) * 0.2f;

            if (bloom != null) {
                bloom.bloomIntensity = Mathf.Lerp(startBloomIntensity, endBloomIntensity, 1f - dt);
                colorCor.saturation = Mathf.Lerp(startColorCor, endSaturationIntensity, 1f - dt);
            }

            yield return null;
        }

        // The final win needs fame of at least 1. Otherwise the first fame update that brings it
        // there ends the level.
        if (Player.Instance.GetFame(faction) >= 1f) {
            StartCoroutine(WinSequence());
        }
        else {
            // Until then each fame update calls CheckWon, which unsubscribes itself before
            // starting the win sequence.
            Player.Instance.OnFameUpdate.AddListener(CheckWon);
        }
    }

    private void CheckWon() {
        if (Player.Instance.GetFame(faction) < 1f)
            return;

        Player.Instance.OnFameUpdate.RemoveListener(CheckWon);
        StartCoroutine(WinSequence());
    }

    private IEnumerator WinSequence() {
        DayCycle.instance.enabled = false;
        GetComponent<AgentSpawner>().StopCustomerSpawning();
        var easel = FindObjectOfType<InteractableEasel>();

        Debug.Log("Waiting for player to finish painting");
        // Waits while a painting is in progress on an easel that is still interactable.
        yield return new WaitWhile(() => easel.painting != null && easel.IsInteractable());

        // Customers are captured before interactables are locked; destroyed ones count as settled
        // in the wait below.
        var allCustomers = FindObjectsOfType<AICustomerController>();
        foreach (var interactable in FindObjectsOfType<AgentInteractable>()) {
            interactable.isLocked = true;
        }

        Debug.Log("Waiting for customers");
        yield return new WaitUntil(() => allCustomers.All((c) => c == null || c.isIdle));

        var player = FindObjectOfType<MainCharacterController>();

        Debug.Log("Waiting for idle player");
        yield return new WaitUntil(() => player.isIdle);

        Analytics.CustomEvent("onGameOver", new Dictionary<string, object>
        {
            {"daysSurvivedInLevel", DayCycle.instance.today.Subtract(DayCycle.instance.sceneStartDateTime).Days},
            {"victory", true},
            {"activeScene", SceneManager.GetActiveScene().name}
        });

        AudioTripController tripper = UISystem.instance.GetComponentInChildren<AudioTripController>();

        if (tripper != null)
            tripper.mainShot.TransitionTo(2);

        Player.Instance.steam.SetUserAchievement(achievementToTrigger);
        EndlessOptionTree.UnlockAct(gameObject.scene.name);
        // The win scene loads on the transitioner's own coroutine, so this one continues and eases
        // the bloom back to its starting value over two seconds, ending exactly on it.
        SceneTransitioner.LoadScene(winLevelName);

        // Reset bloom
        Bloom bloom = CameraController.main.GetComponent<Bloom>();
        if (bloom != null) {
            float prev = bloom.bloomIntensity;
            float t = Time.time;
            while (Time.time < t + 2f) {
                bloom.bloomIntensity = Mathf.Lerp(prev, startBloomIntensity, (Time.time - t) / 2f);
                yield return null;
            }
            bloom.bloomIntensity = startBloomIntensity;
        }
    }
}
