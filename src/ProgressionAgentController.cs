/*
 * Drives a scripted critic visitor and the end-of-level review. ProgressionAgentDialogue holds one
 * timed speech line and reads and writes its translation entry. On Start the controller pushes one
 * state sequence, which runs in order: walk in along the act's NavPath, move to and face the
 * target painting, speak the dialogue lines, and walk to the Exit. It then unlocks the other
 * interactables and agents and walks the path back out. Finally it awards an achievement, runs a
 * Lua script that turns the painting's score into review text, and fires OnOpenReview with a
 * callback that sets up the WinUI buttons. The Exit object's locked flag makes overlapping
 * walk-ins wait for each other.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

[System.Serializable]
public class ProgressionAgentDialogue : ITranslateable
{
    public ProgressionAgentDialogue() { }

    /// <summary>
    /// Seconds ViewPainting waits before this entry's bubble.
    /// </summary>
    public float delay;
    /// <summary>
    /// When true the entry is only a pause and no bubble is shown.
    /// </summary>
    public bool noDialogue;
    /// <summary>
    /// How long the bubble stays up. ViewPainting does not wait for it.
    /// </summary>
    public float duration;


    [Translateable]
    public string line;
    public AudioClip iSeeSound;

    public void Translate(string xml)
    {
        Debug.LogWarning("TRANSLTATED title subtitle");
        // Reads the translation stored under the same key Write emits: the prefix plus ".line".
        line = MonoSingleton<TranslationStore>.Instance[xml + ".line"];
    }

    public void Write(string xml, System.Xml.XmlWriter writer)
    {
        // Each field is preceded by a comment showing the current line.
        writer.WriteWhitespace(System.Environment.NewLine + "\t");
        writer.WriteComment("agent line '" + line + "'");
        writer.WriteWhitespace(System.Environment.NewLine + "\t");
        writer.WriteStartElement("field");
        writer.WriteAttributeString("id", xml + ".line");
        // Angle brackets become square brackets, so "<b>Hi</b>" is written as "[b]Hi[/b]".
        writer.WriteString(line.Replace('<', '[').Replace('>', ']'));
        writer.WriteEndElement();
    }
}




[RequireComponent(typeof(AgentActionSystem))]
public class ProgressionAgentController : MonoBehaviour {

    [SerializeField]
    [Translateable]
    private ProgressionAgentDialogue[] dialogues = new ProgressionAgentDialogue[] {
        new ProgressionAgentDialogue() {line = "...", duration=2, delay = 1 },
        new ProgressionAgentDialogue() {line = "I see.", duration=5, delay=3 },
        new ProgressionAgentDialogue() {  delay = 2, noDialogue= true}
    };

    private AgentActionSystem agentActionSystem;
    /// <summary>
    /// Carries the critic sprite, the next level name, and a callback that receives the WinUI and
    /// fills in its buttons.
    /// </summary>
    public class OpenReviewEvent : UnityEngine.Events.UnityEvent<Sprite, string, UnityEngine.Events.UnityAction<WinUI>> { }

    public readonly OpenReviewEvent OnOpenReview = new OpenReviewEvent();

    [SerializeField]
    private SteamIntegration.Achivement achievementToTrigger;

    [SerializeField]
    private string luaFile;

    [SerializeField]
    private Sprite sprite;

    [SerializeField]
    private string nextLevel;

    /// <summary>
    /// Must be assigned before Start, which reads its interaction point, rotation and painting.
    /// </summary>
    [HideInInspector]
    public InteractablePainting target;

    [SerializeField]
    [Translateable]
    private WinUIConfiguration uiStyle;

    [SerializeField]
    [Translateable]
    private string uiNextLevelButtonText;

    /// <summary>
    /// Chooses between two conditional buttons and one button that is always available.
    /// </summary>
    [SerializeField] private bool twoOptions;

    [SerializeField]
    private string secondaryNextLevel;

    [SerializeField]
    [Translateable]
    private string uiSecondaryNextLevelButtonText;

    public AudioSource criticVoiceSource;

    // Use this for initialization
    void Start () {
        agentActionSystem = GetComponent<AgentActionSystem>();

        // Each step starts when the previous one ends. Enter waits on the Exit lock before the
        // walk-in begins.
        agentActionSystem.PushObjective(new AgentStateSequence(
            new AgentCoroutineState(Enter),
            new AgentMoveToState(target.interactionPoint),
            new AgentTurnToMatchRotation(target.GetInteractionRotation(transform)),
            new AgentCoroutineState(ViewPainting),
            new AgentMoveToState(GameObject.FindGameObjectWithTag("Exit").transform.position),
            new AgentCustomState {
                onEnter = new Command {
                    value = null,
                    func = (context, obj) => {
                        // This step re-enables the scene: it unlocks interactables, lets customers
                        // leave idle, and stops the current objective of every other action
                        // system.
                        Debug.Log("Reenabling");
                        //Reenables all the other agents
                        foreach(var interactable in FindObjectsOfType<AgentInteractable>()) {
                            interactable.isLocked = false;
                        }

                        var customers = FindObjectsOfType<AICustomerController>();

                        foreach(var customer in customers) {
                            customer.stayIdle = false;
                        }

                        //Find all AgentActionSystems in our scene and let them resume their doings
                        foreach (var agentActionSystem in FindObjectsOfType<AgentActionSystem>().Except(new[] {GetComponent<AgentActionSystem>()})) {
                            agentActionSystem.StopCurrentObjective(true);
                        }

                        // The target is unlocked here explicitly.
                        target.isLocked = false;
                    }
                },
                onLateUpdate = new CommandB {
                    func = (c, o) => false
                }
            },
            new AgentCoroutineState(Leave),
            new AgentCustomState {
                onEnter = new Command {
                    value = null,
                    func = (context, obj) => {

                        // Everything below runs once, in this step's onEnter, after Leave has
                        // walked the critic out.
                        MonoSingleton<Player>.Instance.steam.SetUserAchievement(achievementToTrigger);
                        EndlessOptionTree.UnlockAct(gameObject.scene.name);

                        Debug.Log("A modest evaluation");
                        var lua = new MoonSharp.Interpreter.Script();

                        MoonSharp.Interpreter.Table st_random = new MoonSharp.Interpreter.Table(lua);
                        // Uses the int overload of Random.Range, whose upper bound is exclusive.
                        // intrange(1, 4) yields 1, 2 or 3.
                        st_random["intrange"] = (System.Func<int, int, int>)UnityEngine.Random.Range;
                        
                        st_random["line"] = (System.Func<string[], string>)((arr) => {
                            // Picks a uniformly random entry, so the array must not be empty.
                            return arr[UnityEngine.Random.Range(0, arr.Length)];
                        });

                        lua.Globals["random"] = st_random;


                        MoonSharp.Interpreter.Table st_sys = new MoonSharp.Interpreter.Table(lua);
                        st_sys["log"] = (System.Action<string>)Debug.Log;

                        lua.Globals["sys"] = st_sys;

                        MoonSharp.Interpreter.Table st_context = new MoonSharp.Interpreter.Table(lua);

                        // The painting score is exposed as context.score and is also passed to
                        // calculateLine below.
                        st_context["score"] = target.container.GetPainting().score;

                        lua.Globals["context"] = st_context;

                        Debug.Log("CES/" + MonoSingleton<TranslationStore>.Instance.currentKey + "/" + luaFile);
                        // Resources paths have no extension, so ".lua" is removed. With key "en"
                        // and luaFile "critic.lua" the path is "CES/en/critic". The script must
                        // define a global calculateLine.
                        lua.DoString(Resources.Load<TextAsset>(("CES/" + MonoSingleton<TranslationStore>.Instance.currentKey + "/" + luaFile).Replace(".lua", string.Empty)).text);
                        var speechLine = lua.Call(lua.Globals["calculateLine"], new object[] { target.container.GetPainting().score });
                        Debug.Log(speechLine.String);
                        Painting painting = target.container.GetPainting();
                        uiStyle.painting = painting.source;
                        uiStyle.isPortrait = painting.isPortrait;

                        if(DeviceDetector.CurrentPlatform == DeviceDetector.Platform.SteamMachine) {
                            // Scales every rich-text size tag by 1.8 and truncates. "<size=30>"
                            // becomes "<size=54>", and "<size=25>" becomes "<size=45>".
                            uiStyle.content = System.Text.RegularExpressions.Regex.Replace(speechLine.String, "<size=(\\d+)>", (r) => {
                                int value = int.Parse(r.Groups[1].Value);
                                return "<size=" + ((int) (value * 1.8f)) + ">";
                            });
                        }
                        else {
                            uiStyle.content = speechLine.String;
                        }



                        // The callback runs only when a listener hands it a WinUI.
                        OnOpenReview.Invoke(sprite, nextLevel, (ui) => {
                            if (twoOptions) {
                                BasicProgressionTracker tracker = MonoSingleton<Player>.Instance.CurrentProgressionTracker;

                                // Each button's requirements are evaluated through the tracker.
                                // With no tracker, both requirements report false.
                                ui.DisplayDoubleOption(uiStyle, 
                                    new WinUI.ButtonSettings {
                                        requirements = () => tracker != null ? tracker.IsFirstCriteriaMet() : false,
                                        onClick = () => {
                                            SceneTransitioner.LoadScene(nextLevel, 0.35f);
                                        },
                                        text = uiNextLevelButtonText
                                    },
                                    new WinUI.ButtonSettings {
                                        requirements = () => tracker != null ? tracker.IsSecondCriteriaMet() : false,
                                        onClick = () => {
                                            SceneTransitioner.LoadScene(secondaryNextLevel, 0.35f);
                                        },
                                        text = uiSecondaryNextLevelButtonText
                                    }
                                );
                            }
                            else {
                                ui.DisplaySingleOption(uiStyle, new WinUI.ButtonSettings {
                                    requirements = () => true,
                                    onClick = () => {
                                        SceneTransitioner.LoadScene(nextLevel,0.35f);
                                    },
                                    text = uiNextLevelButtonText
                                });
                            }

                        });

                        DayCycle.instance.paused = false;

                        // Destroys the critic, along with its action system and the sequence
                        // running on it.
                        Destroy(this.gameObject);
                    }
                },
                onLateUpdate = new CommandB {
                    func = (c, o) => false
                }
            }
        ));

    }
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Each delay is awaited in turn. Bubbles run on their own coroutine, so their durations
    /// overlap with the next delay.
    /// </summary>
    private IEnumerator ViewPainting(AgentActionSystem.State.Context context)
    {
        for(int i = 0; i < dialogues.Length; i++) {
            yield return new WaitForSeconds(dialogues[i].delay);
            if (!dialogues[i].noDialogue) {
                SpeechBubbleInstance bubble = UISystem.instance.speechManager.CreateTimedBubble("The Critic", dialogues[i].line, dialogues[i].duration, sprite);
                bubble.autoExpand = true;
                bubble.SetPainting(target.container.GetPainting().source, target.container.GetPainting().isPortrait);
                // Started on the bubble, so the sequence is driven by the bubble object.
                bubble.StartCoroutine(bubble.PlaySequence(this.transform));
                if(dialogues[i].iSeeSound != null) {
                    criticVoiceSource.PlayOneShot(dialogues[i].iSeeSound);
                }
            }
        }
    }

    IEnumerator Enter(AgentActionSystem.State.Context context) {

        Exit exit = GameObject.FindGameObjectWithTag("Exit").GetComponent<Exit>();

        // Polls once per frame until no other walk-in or walk-out holds the Exit. The lock is then
        // taken and kept for the whole walk.
        while (exit.locked) {
            yield return null;
        }

        exit.locked = true;

        NavPath path = ActManager.inst.GetComponentInChildren<NavPath>();

        Transform[] nodes = path.path;

        AgentAnimator animationController = GetComponentInChildren<AgentAnimator>();
        // The animator and action system are switched off so this coroutine alone moves the
        // transform. The Speed parameter is set by hand to keep the walk animation playing.
        animationController.enabled = false;

        GetComponentInChildren<Animator>().SetFloat("Speed", GetComponent<NavMeshAgent>().speed);
        agentActionSystem.enabled = false;

        // The int overload gives 1, 2 or 3 as the sway frequency. Range and stretch are floats, so
        // each walk sways differently.
        float modFreq = UnityEngine.Random.Range(1, 4);
        float modRange = UnityEngine.Random.Range(0.1f, 0.8f);
        float modStretch = UnityEngine.Random.Range(0.1f, 1.5f);

        float speed = GetComponent<NavMeshAgent>().speed;

        // Path length from nodes[0] onward. The first loop pass adds zero. The walk itself starts
        // at the current position, so totDist can differ from the distance actually covered.
        float totDist = 0;
        {
            Vector3 last = nodes[0].position;
            foreach (var n in nodes) {
                totDist += Vector3.Distance(last, n.position);
                last = n.position;
            }
        }

        float epoch = Time.time;

        Vector3 start = transform.position;
        foreach (Transform node in nodes) {
            float dist = Vector3.Distance(start, node.position);
            // elapsedTime is the fraction of the segment covered at constant speed. With speed 2
            // and a 4-unit segment, timeScale is 0.5 and the segment takes 2 s.
            float timeScale = speed / dist;

            float loopStart = Time.time;
            float elapsedTime;
            while ((elapsedTime = (Time.time - loopStart) * timeScale) < 1.0f) {
                float totElapsed = (Time.time - epoch) * speed / totDist;

                // The point on the straight segment is pushed sideways along the horizontal
                // perpendicular. The push comes from nested sines of overall progress, so it is at
                // most 0.13 units.
                Vector3 target = Vector3.Lerp(start, node.position, elapsedTime) + Vector3.Cross((node.position - start).normalized, Vector3.up) * Mathf.Sin(Mathf.Sin(Mathf.Sin(totElapsed * modFreq * Mathf.PI) * modRange * Mathf.PI) * modStretch * Mathf.PI) * 0.13f;
                // Vertical components are projected out, so the character faces the segment
                // heading without tilting.
                transform.rotation = Quaternion.LookRotation((node.position - start - Vector3.Project(node.position - start, Vector3.up)).normalized, Vector3.up);
                transform.position = target;
                yield return null;
            }
            // The next segment starts from the node itself, not from the swayed position.
            start = node.position;
        }

        agentActionSystem.enabled = true;
        GetComponent<NavMeshAgent>().enabled = true;
        animationController.enabled = true;

        // Releases the Exit so the next waiting agent can walk in.
        exit.locked = false;
    }

    IEnumerator Leave(AgentActionSystem.State.Context context) {

        Debug.Log("LEAVING");
        MusicControl musicControl = GameObject.FindObjectOfType<MusicControl>();
        if (musicControl != null) {
            // Music and customer spawning restart as soon as the critic starts leaving.
            musicControl.Start();
        }
        GameObject.FindObjectOfType<AgentSpawner>().StartCustomerSpawning();


        GetComponent<AgentAnimator>().enabled = false;
        agentActionSystem.enabled = false;

        NavPath path = ActManager.inst.GetComponentInChildren<NavPath>();

        // The same path reversed, so the critic walks back out the way it came.
        Transform[] nodes = path.path.Reverse().ToArray();

        // The NavMeshAgent is disabled so it does not override the direct transform moves below.
        GetComponent<NavMeshAgent>().enabled = false;


        GetComponentInChildren<Animator>().SetFloat("Speed", GetComponent<NavMeshAgent>().speed);

        float modFreq = UnityEngine.Random.Range(1, 4);
        float modRange = UnityEngine.Random.Range(0.1f, 0.8f);
        float modStretch = UnityEngine.Random.Range(0.1f, 1.5f);

        float speed = GetComponent<NavMeshAgent>().speed;

        float totDist = 0;
        {
            Vector3 last = nodes[0].position;
            foreach (var n in nodes) {
                totDist += Vector3.Distance(last, n.position);
                last = n.position;
            }
        }

        float epoch = Time.time;
        Vector3 start = transform.position;
        foreach (Transform node in nodes) {
            float dist = Vector3.Distance(start, node.position);
            float timeScale = speed / dist;

            float loopStart = Time.time;
            float elapsedTime;
            while ((elapsedTime = (Time.time - loopStart) * timeScale) < 1.0f) {
                float totElapsed = (Time.time - epoch) * speed / totDist;

                Vector3 target = Vector3.Lerp(start, node.position, elapsedTime) + Vector3.Cross((node.position - start).normalized, Vector3.up) * Mathf.Sin(Mathf.Sin(Mathf.Sin(totElapsed * modFreq * Mathf.PI) * modRange * Mathf.PI) * modStretch * Mathf.PI) * 0.13f;
                transform.rotation = Quaternion.LookRotation((node.position - start - Vector3.Project(node.position - start, Vector3.up)).normalized, Vector3.up);
                transform.position = target;
                yield return null;
            }
            start = node.position;
        }

        // The NavMeshAgent stays disabled here. The following custom step ends by destroying the
        // object.
        agentActionSystem.enabled = true;
        GetComponent<AgentAnimator>().enabled = true;
    }
}
