/*
 * Ends a level from the player's money and fame. When money reaches zero or below, it fires one
 * loss that logs an analytics event and loads the lose scene. When fame in a configured faction
 * reaches the threshold, it fires a win that locks the UI, pauses the day cycle and runs a
 * coroutine. That coroutine waits for a painting ready for critique, for idle customers, a free
 * exit and an idle player, then spawns a special agent from the AgentSpawner aimed at that
 * painting. When that agent raises its review event, a second coroutine opens the win panel and
 * shows a notification that stays up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Sirenix.OdinInspector;
using UnityEngine.Analytics;

/// <summary>
/// Start looks up the AgentSpawner with GetComponent, and this attribute makes Unity add one so
/// that lookup has a component to find.
/// </summary>
[RequireComponent(typeof(AgentSpawner))]
public class BasicProgressionTracker : ProgressionTracker
{
    [SerializeField]
    private string loseSceneName;

    /// <summary>
    /// Compared with &gt;= against faction fame, so with the default 0.6 a fame of exactly 0.6
    /// already counts as met.
    /// </summary>
    [SerializeField]
    private float fameForProgression = 0.6f;

    /// <summary>
    /// Image shown on the notification created in _Progress.
    /// </summary>
    [SerializeField]
    private Sprite progressSprite;
    [SerializeField]
    private Sprite victoryProgressSprite;

    /// <summary>
    /// Passed to SpawnSpecial for the main win; agentNameAdditional is used for the secondary win.
    /// </summary>
    [SerializeField]
    private string agentName = "SomeOne";
    [SerializeField]
    private string agentNameAdditional = "SomeOther";
    [SerializeField]
    [Translateable]
    private string notificationText = "Progress to the next act?";
    /// <summary>
    /// faction1 is checked by IsFirstCriteriaMet and faction2 by IsSecondCriteriaMet.
    /// </summary>
    [SerializeField]
    private AICustomerPersona.Faction faction1, faction2;

    /// <summary>
    /// Set when the first win fires (or either win in single-agent mode) so later fame updates
    /// cannot start another critic sequence.
    /// </summary>
    [ShowInInspector]
    private bool hasWon;
    /// <summary>
    /// When true, each faction earns its own win and critic; when false, the first faction to reach
    /// the threshold ends the level with agentName.
    /// </summary>
    [SerializeField]
    private bool useTwoAgents;
    [ShowInInspector]
    private bool hasWonAdditional;

    private AgentSpawner agentSpawner;
    /// <summary>
    /// Guards Lose, because the money listener keeps firing on every later money change.
    /// </summary>
    bool lost;

    protected override void Start()
    {
        // Called first so the base class fetches ActManager and subscribes OnFameUpdate.
        base.Start();
        agentSpawner = GetComponent<AgentSpawner>();

        Player.Instance.CurrentProgressionTracker = this;
        // If money drops from 10 to -5, Lose runs once; a later change back to 20 does nothing
        // because lost stays true.
        Player.Instance.economy.OnMoneyChange.AddListener((int m) =>
        {
            if (!lost && m <= 0)
            {
                lost = true;
                Lose();
            }
        });
    }

    public bool IsFirstCriteriaMet()
    {
        return Player.Instance.GetFame(faction1) >= fameForProgression;
    }

    public bool IsSecondCriteriaMet()
    {
        return Player.Instance.GetFame(faction2) >= fameForProgression;
    }

    protected override void OnFameUpdate()
    {
        // Do not get notification if in endless mode
        if (Player.Instance.IsEndlessMode)
            return;

        // Because of the else-if, at most one win fires per fame update. If both factions cross
        // the threshold together, only the first wins now, and the second fires on a later update
        // if it is still met.
        if (useTwoAgents)
        {
            if (!hasWon && IsFirstCriteriaMet())
            {
                hasWon = true;
                Win();
            }
            else if (!hasWonAdditional && IsSecondCriteriaMet())
            {
                hasWonAdditional = true;
                WinSecondary();
            }
        }
        else
        {
            // In single-agent mode either faction meeting the threshold triggers the same Win, and
            // hasWon then blocks both checks.
            if (!hasWon)
            {
                if (IsFirstCriteriaMet())
                {
                    hasWon = true;
                    Win();
                }
                else if (IsSecondCriteriaMet())
                {
                    hasWon = true;
                    Win();
                }
            }
        }
    }

    protected override void Lose()
    {
        // Analytics...
        string eventName = "onGameOver";
        // Days survived is the whole-day part of the gap between the current day-cycle date and
        // the scene's start date.
        Dictionary<string, object> eventArgs = new Dictionary<string, object>{
            { "daysSurvivedInLevel", (DayCycle.instance.today - DayCycle.instance.sceneStartDateTime).Days },
            { "victory", false },
            { "activeScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name }
        };
        Analytics.CustomEvent(eventName, eventArgs);
        
        // Locks the UI before loading the lose scene with a 0.35 argument and halving the game's
        // time scale.
        UISystem.instance.locked = true;
        SceneTransitioner.LoadScene(loseSceneName, 0.35f);
        Time.timeScale = 0.5f;
    }

    protected override void Win()
    {
        // Runs the critic sequence with the main agent name; WinSecondary below does the same with
        // agentNameAdditional.
        UISystem.instance.locked = true;
        StartCoroutine(CriticSequence(agentName));

        MusicManager.instance.StopMusic();
    }

    private void WinSecondary()
    {
        UISystem.instance.locked = true;
        StartCoroutine(CriticSequence(agentNameAdditional));

        MusicManager.instance.StopMusic();
    }

    /// <summary>
    /// Runs over several frames: it picks a painting, freezes interactables and customers, waits
    /// for the exit and the player, then spawns the critic and hooks its review event to _Progress.
    /// </summary>
    private IEnumerator CriticSequence(string agent)
    {
        Debug.Log("Stopping time");
        DayCycle.instance.paused = true;

        // Find a painting to critique
        Debug.Log("Finding Painting");
        InteractablePainting criticPainting = null;
        {
            // Wait on interactable paintings to exist and have evaluation
            var paintingContainers = Player.Instance.CurrentlyInteractiablePaintings;
            // Snapshot of the non-null painting containers, taken once; the retry loop below does
            // not refresh it.
            List<InteractablePainting> paintings = new List<InteractablePainting>();
            for(int i = 0; i < paintingContainers.Count; i++)
            {
                if(!paintingContainers[i])
                {
                    Debug.LogError("Interactable painting at index: " + i + " is null");
                    continue;
                }
                paintings.Add(paintingContainers[i]);
            }
            List<InteractablePainting> bestPaintings = new List<InteractablePainting>();
            var paintingAttempts = 0;
            // Retries once per frame until some painting has its evaluator ready and a valid
            // score. If none ever qualifies, the coroutine keeps waiting here. The yield at the
            // end also runs after a successful pick, so selection always costs at least one frame.
            while (!criticPainting)
            {
                for (var i = 0; i < paintings.Count; i++)
                {
                    if (paintings[i] == null)
                        continue;

                    var p = paintings[i].container.GetPainting();
                    if (p == null)
                    {
                        Debug.LogWarning("Painting in container at index: " + i + " is null, skipping in selection");
                        continue;
                    }
                    if(!p.IsEvaluationReady)
                    {
                        Debug.LogWarning("Painting at index: " + i + " has not yet set up its evaluator");
                        continue;
                    }

                    if (p.score.valid)
                    {
                        bestPaintings.Add(paintings[i]);
                    }
                }

                if (bestPaintings.Count > 0)
                {
                    Debug.Log("Found " + bestPaintings.Count + " paintings to select from");
                    // Picks uniformly among all qualifying paintings, not the highest-scoring one.
                    var index = UnityEngine.Random.Range(0, bestPaintings.Count);
                    Debug.Log("Selected painting at index: " + index);
                    criticPainting = bestPaintings[index];
                }
                else
                {
                    paintingAttempts++;
                }
                yield return null;
            }
            Debug.Log("Critic found painting after " + paintingAttempts + " attempts");
        }

        Debug.Log("Locking interactibles");
        foreach (var i in Player.Instance.CurrentInteractables)
        {
            Debug.Log("Locked " + i.name);
            i.isLocked = true;
        }
        
        Debug.Log("Stopping customer spawning");
        // Spawning stops before customers are told to idle, so no new customer arrives after the
        // idle loop below.
        agentSpawner.StopCustomerSpawning();
        
        yield return null;
        Debug.Log("Idling customers");
        
        // Idle all currently active agents
        var customers = Player.Instance.CurrentlyActiveCustomers;
        foreach (var customer in customers)
        {
            customer.stayIdle = true;
        }

        // Wait for all active customers to be idle
        while (customers.Any(c => c != null && !c.isIdle))
            yield return null;
        
        Debug.Log("Waiting for exit to be free");
        
        // Wait for the exit to be free
        Exit exit = FindObjectOfType<Exit>();
        while (exit.locked)
            yield return null;

        // Make sure the player is idle
        var player = Player.Instance.PlayerController;
        while (!player.isIdle)
            yield return null;

        Debug.Log("Priming for critic");
        
        // Init a target for the customer to look at
        GameObject tar = new GameObject("LookTarget");

        yield return null;

        Transform lookPoint = tar.transform;

        // Make sure all agents look in the desired direction
        PauseAllAgents(lookPoint);

        lookPoint.position = agentSpawner.agentSpawnPoint; // this point represents where the customer stops

        // Spawn special agent
        var critic = agentSpawner.SpawnSpecial<ProgressionAgentController>(agent);
        // When the critic opens its review, the sprite, next level name and win UI setup action
        // are handed to _Progress.
        critic.OnOpenReview.AddListener((sprite, nextLevel, winUISetup) =>
        {
            StartCoroutine(_Progress(sprite, nextLevel, winUISetup));
        });
        
        critic.target = criticPainting;

        // The look target is parented to the critic at zero offset, so the paused agents turn to
        // follow the critic as it walks.
        lookPoint.parent = critic.transform; // make it follow them
        lookPoint.localPosition = Vector3.zero;
        
        Debug.Log("Critic sequence");
    }

    /// <summary>
    /// Creates a notification that stays up, opens the win panel right away and runs the setup
    /// action on it, then waits for the notification's sequence to end.
    /// </summary>
    IEnumerator _Progress(Sprite sprite, string nextLevel, UnityAction<WinUI> winUiSetup)
    {
        Debug.LogWarning("---PROGRESS COROUTINE STARTED---");
        Debug.Log("Sprite: " + sprite);
        Debug.Log("NextLevel: " + nextLevel);
        Debug.Log("winUISetup: " + winUiSetup);
        
        var notificationType = InformationInstance.NotificationType.Info;
        var notification = UISystem.instance.speechManager.CreateIndefiniteNotification(" ", notificationText, notificationType, progressSprite, () =>
        {
            Debug.LogWarning("Anon function start");
            Debug.Log("Notification text: " + notificationText);
            Debug.Log("Information notification type: " + notificationType);
            Debug.Log("Context image: " + progressSprite);
            
            // Bitwise check on the panel-state flags. Because WIN_PANEL is pushed further down in
            // this coroutine, the first branch applies only if that state has been cleared by the
            // time the notification is clicked; otherwise the click presses the panel's action
            // button.
            if((UISystem.instance.panelStates & UISystem.Panel.WIN_PANEL) != UISystem.Panel.WIN_PANEL)
            {
                UISystem.instance.PushPanelState(UISystem.Panel.WIN_PANEL);
                
                winUiSetup(UISystem.instance.GetPanel<WinUI>(UISystem.Panel.WIN_PANEL, true));
            }
            else
            {
                UISystem.instance.GetPanel<WinUI>(UISystem.Panel.WIN_PANEL, true).actionButton.onClick.Invoke();
            }
            Debug.LogWarning("Anon function end");
        });
        
        // Hides the win panel when it reports completion; a new listener is added each time this
        // coroutine runs.
        UISystem.instance.GetPanel<WinUI>(UISystem.Panel.WIN_PANEL, false).onComplete.AddListener((ui) =>
        {
            UISystem.instance.GetPanel<WinUI>(UISystem.Panel.WIN_PANEL, false).Hide();
        });

        UISystem.instance.PushPanelState(UISystem.Panel.WIN_PANEL);

        winUiSetup(UISystem.instance.GetPanel<WinUI>(UISystem.Panel.WIN_PANEL, true));
        yield return notification.StartCoroutine(notification.PlaySequence());
        Debug.LogWarning("---PROGRESS COROUTINE ENDED---");
    }
}
