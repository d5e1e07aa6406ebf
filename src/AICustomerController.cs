/*
 * Runs one shop customer from entry to exit on top of the AgentActionSystem objective stack. Start
 * pushes an IdleState and a scripted entry walk, and registers the customer with the Player. The
 * idle state either walks to an idle spot or picks an unseen painting, which LookAtState
 * approaches and ObservePaintingState judges with a rejection bubble or a haggled bid. An accepted
 * bid pushes TakePaintingState, which records the sale, fame and save. Excitement drains over time
 * and on failed searches, and once it is negative GoHomeState and ExitState walk the customer out
 * and destroy it. Exit.locked is shared by entering and leaving customers so that only one of them
 * moves at a time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(AgentActionSystem))]
[RequireComponent(typeof(AICustomerPersona))]
[RequireComponent(typeof(CustomerSoundPlayer))]
[RequireComponent(typeof(IdleSpotSelector))]
[AddComponentMenu("Scripts/Character/AI Customer Controller")]
public class AICustomerController : MonoBehaviour {
  AgentActionSystem agentActionSystem;
  AICustomerPersona agentPersona;
  CustomerSoundPlayer agentSoundPlayer;
  /// <summary>
  /// Holds the instance IDs of paintings this customer has already chosen, so GetPainting never
  /// offers the same painting twice.
  /// </summary>
  List<int> paintingsLookedAt = new List<int>();

  /// <summary>
  /// Base excitement added per evaluation, scaled in EvaluatePainting: with 0.4 that is +0.8 for a
  /// purchase and +0.08 otherwise.
  /// </summary>
  [TweakableField(TweakableField.Options.SHARED) ]
  [SerializeField, HideInInspector]
  float excitementFromPainting = 0.4f;

  /// <summary>
  /// While true, IdleState.LateUpdate returns at once, so no new actions are pushed and going home
  /// is not checked.
  /// </summary>
  public bool stayIdle { get; set; }
  public bool isIdle { get; private set; }
  public string qualifiedName { get; private set; }
  public AudioSource bellSource;
  [SerializeField]
  Transform speechBubbleTransform;

  void Start() {
    // Keeps the full name, then strips everything up to the last dot, so "A.B.Critic" becomes
    // "Critic"; a name without a dot gives LastIndexOf -1, +1 = 0, and stays whole.
    qualifiedName = name;
    name = name.Substring(name.LastIndexOf(".") + 1);
    agentActionSystem = GetComponent<AgentActionSystem>();
    agentPersona = GetComponent<AICustomerPersona>();
    agentSoundPlayer = GetComponent<CustomerSoundPlayer>();
    // AIContext hands the nested states the controller, persona and callbacks they need without
    // their own component lookups.
    agentActionSystem.PushObjective(new IdleState(new AIContext() {
      aiController = this,
      getLookableFunc = GetPainting,
      evaluatePaintingFunc = EvaluatePainting,
      aiPersona = agentPersona
    }));
    agentActionSystem.PushObjective(new AgentCoroutineState(Enter));

    // Removed again in OnDestroy; the check there skips removal once the Player instance is gone.
    MonoSingleton<Player>.Instance.CurrentlyActiveCustomers.Add(this);
  }
  void OnDestroy() {
    if(MonoSingleton<Player>.Instance) {
      MonoSingleton<Player>.Instance.CurrentlyActiveCustomers.Remove(this);
    }
  }

  public void PlaySound(AudioClip[] clips)
  {
    if (clips.Length > 0)
    {
      // The integer Random.Range excludes its upper bound, so any index of the array can be
      // picked. An empty array plays nothing.
      bellSource.clip = clips[Random.Range(0, clips.Length)];
      bellSource.Play();
    }
  }

  /// <summary>
  /// Scripted entry walk along the act's NavPath, bypassing path finding by warping the agent each
  /// frame.
  /// </summary>
  IEnumerator Enter(AgentActionSystem.State.Context context) {
    Exit exit = GameObject.FindGameObjectWithTag("Exit").GetComponent<Exit>();
    while(exit.locked) yield return null;
    exit.locked = true;

    Transform[] nodes = ActManager.inst.GetComponentInChildren<NavPath>().path;
    // The walk animation is driven by the agent's nominal speed because the agent itself is
    // warped, not steered.
    GetComponentInChildren<Animator>().SetFloat("Speed", GetComponent<UnityEngine.AI.NavMeshAgent>().speed );
    // The animator component and action system are switched off so they don't fight the scripted
    // positions, and are restored at the end.
    GetComponent<AgentAnimator>().enabled = false;
    agentActionSystem.enabled = false;

    // Integer overload of Random.Range, so the frequency is 1, 2 or 3.
    float swayFrequency = Random.Range(1, 4);
    float swayDepth = Random.Range(0.1f, 0.8f);
    float swayStrength = Random.Range(0.1f, 1.5f);
    float speed = GetComponent<UnityEngine.AI.NavMeshAgent>().speed;

    // Total path length from the first node onward. The first iteration adds zero. It normalises
    // totElapsed so the sway phase runs on across segments.
    float totDist = 0;
    {
      Vector3 last = nodes[0].position;
      foreach(Transform node in nodes) {
        totDist += Vector3.Distance(last, node.position);
        last = node.position;
      }
    }

    float epoch = Time.time;
    Vector3 lastPath = transform.position;
    // The first segment starts from the customer's current position, not from nodes[0].
    foreach(Transform node in nodes) {
      float dist = Vector3.Distance(lastPath, node.position);
      // elapsed reaches 1 after dist/speed seconds: dist 6 at speed 2 gives 3 s. A zero-length
      // segment gives infinity, and 0 × infinity is NaN, so the loop below is skipped.
      float timeScale = speed / dist;
      float start = Time.time;
      float elapsed = 0f;

      while((elapsed = (Time.time - start)*timeScale) < 1f) {
        float totElapsed = (Time.time - epoch) * speed / totDist;
        // Adds a sideways offset perpendicular to the segment in the horizontal plane. The nested
        // sines keep it within ±0.13 units.
        Vector3 target = Vector3.Lerp(lastPath, node.position, elapsed)
          + Vector3.Cross((node.position - lastPath).normalized, Vector3.up) * Mathf.Sin(Mathf.Sin(Mathf.Sin(totElapsed * swayFrequency*Mathf.PI) * swayDepth*Mathf.PI) * swayStrength*Mathf.PI) * 0.13f;
        // Faces along the segment with its vertical part removed, so the customer stays upright on
        // slopes.
        transform.rotation = Quaternion.LookRotation((node.position - lastPath - Vector3.Project(node.position - lastPath, Vector3.up)).normalized, Vector3.up);
        GetComponent<UnityEngine.AI.NavMeshAgent>().Warp(target);

        yield return null;
      }

      // The loop exits without warping exactly onto the node, so the next segment starts from the
      // node itself.
      lastPath = node.position;
    }

    agentActionSystem.enabled = true;
    GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = true;
    GetComponent<AgentAnimator>().enabled = true;
    // Releases the lock taken at the start, letting waiting entries or a GoHomeState proceed.
    exit.locked = false;
  }

  /// <summary>
  /// Exit walk, run by ExitState, using the same motion as Enter over the reversed path. It doesn't
  /// re-enable the NavMeshAgent, because ExitState destroys the object when it leaves.
  /// </summary>
  IEnumerator Leave() {
    GetComponent<AgentAnimator>().enabled = false;
    agentActionSystem.enabled = false;

    // Enumerable.Reverse returns a reversed copy, so the NavPath array itself is untouched.
    Transform[] nodes = ActManager.inst.GetComponentInChildren<NavPath>().path.Reverse().ToArray();
    GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = false;
    GetComponentInChildren<Animator>().SetFloat("Speed", GetComponent<UnityEngine.AI.NavMeshAgent>().speed );

    float swayFrequency = Random.Range(1, 4);
    float swayDepth = Random.Range(0.1f, 0.8f);
    float swayStrength = Random.Range(0.1f, 1.5f);
    float speed = GetComponent<UnityEngine.AI.NavMeshAgent>().speed;

    float totDist = 0;
    {
      Vector3 last = nodes[0].position;
      foreach(Transform node in nodes) {
        totDist += Vector3.Distance(last, node.position);
        last = node.position;
      }
    }

    float epoch = Time.time;
    Vector3 lastPath = transform.position;
    foreach(Transform node in nodes) {
      float dist = Vector3.Distance(lastPath, node.position);
      float timeScale = speed / dist;
      float start = Time.time;
      float elapsed = 0f;

      while((elapsed = (Time.time - start)*timeScale) < 1f) {
        float totElapsed = (Time.time - epoch) * speed / totDist;
        Vector3 target = Vector3.Lerp(lastPath, node.position, elapsed)
          + Vector3.Cross((node.position - lastPath).normalized, Vector3.up) * Mathf.Sin(Mathf.Sin(Mathf.Sin(totElapsed * swayFrequency*Mathf.PI) * swayDepth*Mathf.PI) * swayStrength*Mathf.PI) * 0.13f;
        transform.rotation =Quaternion.LookRotation((node.position - lastPath - Vector3.Project(node.position - lastPath, Vector3.up)).normalized, Vector3.up);
        GetComponent<UnityEngine.AI.NavMeshAgent>().Warp(target);

        yield return null;
      }

      lastPath = node.position;
    }

    agentActionSystem.enabled = true;
    GetComponent<AgentAnimator>().enabled = true;
  }



  void OnDayOver() {
    // Drives excitement far below zero, so idle customers head home as soon as the exit is free.
    agentPersona.excitement = -5000f;
  }

  void Update() {
    // Drains 0.03 per second: from 0.5 it reaches 0 after about 16.7 s with nothing else added.
    agentPersona.excitement -= Time.deltaTime * 0.03f;
  }

  /// <summary>
  /// Picks a random painting that is in a container, interactable, evaluation-ready, validly scored
  /// and not yet chosen by this customer; returns null otherwise.
  /// </summary>
  Transform GetPainting() {
    InteractablePainting[] paintings = FindObjectsOfType<InteractablePainting>();
    if(paintings.Length == 0) {
      Debug.LogError("Could not find any paintings when selecting");
      return null;
    }

    List<InteractablePainting> validPaintings = new List<InteractablePainting>();
    for(int i = 0; i < paintings.Length; i++) {
      if(paintings[i] == null) {
        Debug.LogError("Painting at index: " + i + " is null");
        continue;
      }

      var painting = paintings[i];
      if(!painting.container.hasPainting || !painting.IsInteractable() || !painting.container.GetPainting().IsEvaluationReady || !painting.container.GetPainting().score.valid || paintingsLookedAt.Contains(painting.container.GetPainting().GetInstanceID()))
        continue;

      validPaintings.Add(paintings[i]);
    }


    if(validPaintings.Count > 0) {
      var painting = validPaintings[Random.Range(0, validPaintings.Count)];
      // Recorded on selection, before the customer walks there, so even an interrupted visit
      // counts as seen.
      paintingsLookedAt.Add(painting.container.GetPainting().GetInstanceID());
      return painting.transform;
    }

    // Each failed search costs excitement, pushing a customer with nothing to see toward leaving.
    agentPersona.excitement -= 0.1f;
    return null;
  }
  
  AICustomerPersona.EvaluationResult EvaluatePainting(Transform painting) {
    var result = agentPersona.EvaluatePainting(painting.GetComponent<InteractablePainting>().container.GetPainting());
    // Runs when ObservePaintingState is constructed, so the excitement gain happens before the
    // customer reaches the painting.
    agentPersona.excitement += (excitementFromPainting * (result.buying ? 2f : 0.2f));
    return result;
  }
  /// <summary>
  /// Copied by value into each state, but every field is a reference, so all states share the same
  /// controller and persona.
  /// </summary>
  struct AIContext {
    public AICustomerController aiController;
    public AICustomerPersona aiPersona;
    public System.Func<Transform> getLookableFunc;
    public System.Func<Transform, AICustomerPersona.EvaluationResult> evaluatePaintingFunc;
  }
  /// <summary>
  /// Default objective: after a short wait it pushes either an idle-spot move or a painting visit,
  /// and it checks every frame whether to go home.
  /// </summary>
  class IdleState : AgentActionSystem.State {
    AIContext aiContext;
    float wait;

    public IdleState(AIContext aiContext) {
      this.aiContext = aiContext;
    }

    public override bool Update(Context context) {
      // wait is reset only in OnEnter.
      wait -= Time.deltaTime;
      return true;
    }

    public override bool LateUpdate(Context context) {
      if(aiContext.aiController.stayIdle)
        return true;

      if(wait <= 0f) {
        // The integer range yields 0 or 1.
        switch(Random.Range(0, 2)) {
          case 0:
            context.stateMachine.PushObjective(new AgentMoveToState(context.navAgent.GetComponent<IdleSpotSelector>().GetSpot()));
            break;
          case 1:
            var paintingTransform = aiContext.getLookableFunc.Invoke();
            InteractablePainting painting = null;
            // A painting can be null or emptied between selection and this check; an empty state
            // is pushed instead.
            if(paintingTransform != null && (painting = paintingTransform.GetComponent<InteractablePainting>()) != null && painting.container.hasPainting)
              context.stateMachine.PushObjective(new AICustomerController.LookAtState(painting, aiContext));
            else
              context.stateMachine.PushObjective(new AgentEmptyState());
            break;
          default:
          context.stateMachine.PushObjective(new AgentEmptyState());
          break;
        }
      }

      // Checked on every LateUpdate regardless of wait. GoHomeState locks the exit in its
      // constructor, so a second customer will not start leaving in the same frame.
      if(aiContext.aiPersona.excitement < 0f && !GameObject.FindWithTag("Exit").GetComponent<Exit>().locked)
        context.stateMachine.PushObjective(new AICustomerController.GoHomeState());

      return true;
    }

    public override void OnEnter(Context context) {
      aiContext.aiController.isIdle = true;
      // Pause of 0.3–1 s before the next random action.
      wait = Random.Range(0.3f, 1f);
    }

    public override void OnLeave(Context context) {
      aiContext.aiController.isIdle = false;
    }

    static Vector3 GetRandomPoint(AIContext context) {
      Vector2 randomXZ = Random.insideUnitCircle;
      Vector3 relativePosition = new Vector3(randomXZ.x, 0f, randomXZ.y);

      // Point within 1–5 units on the horizontal plane around the customer.
      return context.aiController.transform.position + relativePosition * Random.Range(1f, 5f);
    }
  }
  /// <summary>
  /// Plays the reversed-path walk to completion, then destroys the customer when the state is left.
  /// </summary>
  class ExitState : AgentCoroutineState {
    public ExitState() {

    }
    protected override IEnumerator Coroutine(Context context) {
      yield return context.stateMachine.GetComponent<AICustomerController>().StartCoroutine(context.stateMachine.GetComponent<AICustomerController>().Leave());
    }
    public override void OnEnter(Context context) {
      base.OnEnter(context);
    }
    public override void OnLeave(Context context) {
      Destroy(context.navAgent.gameObject);
    }
  }

  /// <summary>
  /// Wraps an AgentMoveToState toward the exit, forwarding every callback. finished latches once
  /// any inner callback returns false, and then ExitState is pushed and this state reports done.
  /// </summary>
  class GoHomeState : AgentActionSystem.State {
    AgentMoveToState moveState;
    bool finished;
    Exit exit;

    public GoHomeState() {
      var exitObject = GameObject.FindWithTag("Exit");
      exit = exitObject.GetComponent<Exit>();
      // Holds the exit from construction until OnLeave, blocking Enter walks and other customers
      // from starting to leave.
      exit.locked = true;
      moveState = new AgentMoveToState(exitObject.transform.position);
    }

    public override bool Update(Context context) {
      finished |= !moveState.Update(context);

      return true;
    }

    public override bool FixedUpdate(Context context) {
      finished |= !moveState.FixedUpdate(context);

      return true;
    }

    public override bool LateUpdate(Context context) {
      finished |= !moveState.LateUpdate(context);

      if(finished)
        context.stateMachine.PushObjective(new ExitState());

      return !finished;
    }

    public override void OnEnter(Context context) {
      moveState.OnEnter(context);
    }

    public override void OnLeave(Context context) {
      moveState.OnLeave(context);
      exit.locked = false;
    }
  }

  /// <summary>
  /// Walks straight ahead at the agent's speed while turning at its angularSpeed in degrees per
  /// second, tracing a circle.
  /// </summary>
  class WanderState : AgentActionSystem.State {
    bool failed;

    public WanderState(AIContext context) {
      
    }

    public override bool Update(Context context) {
      context.navAgent.Move(context.navAgent.transform.forward * Time.deltaTime * context.navAgent.speed);
      context.navAgent.transform.rotation = Quaternion.AngleAxis(Time.deltaTime * context.navAgent.angularSpeed, Vector3.up) * context.navAgent.transform.rotation;

      return !failed;
    }

    public override bool FixedUpdate(Context context) {
      return !failed;
    }

    
    public override bool LateUpdate(Context context) {
      return !failed;
    }

    public override void OnEnter(Context context) {
      
    }

    static Vector3 GetRandomPoint(AIContext context) {
      // The implicit Vector2-to-Vector3 conversion puts the circle's y on the vertical axis with z
      // = 0.
      Vector3 randomXZ = Random.insideUnitCircle;

      return context.aiController.transform.position + randomXZ * Random.Range(1f, 5f);
    }
  }

  /// <summary>
  /// Performs the whole sale in OnEnter; LateUpdate returning false ends the state after that
  /// frame.
  /// </summary>
  class TakePaintingState : AgentStateSequence {
    Transform target;
    AIContext aiContext;

    System.Func<int> price;
    float fameGain;
    public TakePaintingState(Transform target, AIContext aiContext, System.Func<int> price, float fameGain) : base() {
      this.target = target;
      this.aiContext = aiContext;
      this.price = price;
      this.fameGain = fameGain;
    }
    
    public override bool LateUpdate(Context context) {
      return false;
    }

    public override void OnEnter(Context context) {
      var economy = FindObjectOfType<InteractableRegister>();
      economy.BroadcastMessage("OnPaintingSold", SendMessageOptions.DontRequireReceiver);

      MonoSingleton<Player>.Instance.steam.IncrementPaintingsSold();
      // price is re-evaluated on each call and reads the bid at that moment, so an amount changed
      // by haggling in ObservePaintingState is the one charged.
      if(price() > 9000)
        MonoSingleton<Player>.Instance.steam.SetUserAchievement(SteamIntegration.Achivement.Earn9000OnPainting);
      // Removes the painting from its container. The object is destroyed at the end, once its data
      // has been recorded.
      var painting = target.GetComponent<InteractablePainting>().container.TakePainting();
      // The 21 s sale notice shows the painting as a sprite covering the whole texture with a
      // centred pivot.
      var notification = UISystem.instance.speechManager.CreateTimedNotification(UISystem.instance.speechManager.transactionTitle, string.Format(UISystem.instance.speechManager.transactionText, painting.score.name, price()), 21f, InformationInstance.NotificationType.Info, Sprite.Create(painting.source, new Rect(0,0, painting.source.width, painting.source.height), Vector2.one*0.5f), painting.isPortrait);
      notification.StartCoroutine(((InformationInstance)notification).PlaySequenceThenDestroyTexture());
      AppRateHinter.Instance.IncrementPaintingsMade();
      UnityEngine.Analytics.Analytics.CustomEvent("onSoldPainting", new Dictionary<string, object>
        {
          { "originality", painting.score.originality },
          { "colorComplexity", painting.score.colorComplexity },
          { "brushStrokes", painting.score.brushStrokes },
          { "brushVelocity", painting.score.brushVelocity },
          { "timeSpent", painting.score.timeSpent },
          { "complementaryColor", painting.score.complementaryColor },
          { "buyer", aiContext.aiPersona.name }
        });

      MonoSingleton<Player>.Instance.economy.AddTransaction(price(), MonoSingleton<Player>.Instance.economy.PaintingsSalesCategoryName, painting.score.name);
      // The buyer's faction gets fameGain × factor × 2 and the parent faction a fifth of that:
      // fameGain 10 with factor 1 gives 20 and 4.
      MonoSingleton<Player>.Instance.AddFame(aiContext.aiPersona.faction, fameGain * aiContext.aiPersona.fameGainFactor * 2.0f);
      MonoSingleton<Player>.Instance.AddFame(aiContext.aiPersona.parentFaction, fameGain * 0.2f * aiContext.aiPersona.fameGainFactor * 2.0f);
      Player.EndlessFame += 0.1f;
      MonoSingleton<Player>.Instance.AddHistoricalPainting(painting);
      // Saved after the historical record is added and before the painting object is destroyed.
      MonoSingleton<Player>.Instance.SaveGame();
      Destroy(painting.gameObject);

      target = null;
    }
  }

  /// <summary>
  /// Sequence of walking to a vantage point, turning, observing, then a custom state that ends
  /// immediately and sends OnAgentEndInteract on leaving. It pairs with the OnAgentBeginInteract
  /// sent by the constructor.
  /// </summary>
  class LookAtState : AgentStateSequence {
    Transform target;
    System.Func<Transform, bool> evaluatePainting;

    public LookAtState(InteractablePainting target, AIContext aiContext)
      : base(
        new AgentMoveToState(GetVantagePoint(target.transform)),
        new AgentTurnToFaceState(target.transform.position),
        new ObservePaintingState(target, aiContext),
        new AgentEmptyState(), 
        new AgentCustomState() { onLateUpdate = new CommandB() { func = (context, o) => false }, onLeave = new Command() { func = (con, o) => { Debug.Log("Agent_EndingInteraction"); target.SendMessage("OnAgentEndInteract"); } } }) {
      this.target = target.transform;

      target.SendMessage("OnAgentBeginInteract");
    }

    public override void OnLeave(Context context) {
      Debug.Log("Agent_Left_LookAt_State");
      base.OnLeave(context);
    }

    static Vector3 GetVantagePoint(Transform target) {
      // Point 0.8–1.7 units in front of the painting, swung up to 18° either side of its forward
      // direction.
      return target.position + Quaternion.AngleAxis(UnityEngine.Random.Range(-18f, 18f), Vector3.up) * target.forward * UnityEngine.Random.Range(0.8f, 1.7f);
    }
  }

  class ObservePaintingState : AgentCoroutineState {
    AgentActionSystem.State internalState;
    Transform speechBubbleTransform;
    AICustomerPersona.EvaluationResult evalResult;
    Sprite authorImage;
    Texture paintingTexture;
    bool isPortrait;
    AIContext aiContext;

    public ObservePaintingState(InteractablePainting painting, AIContext aiContext)
      : base() {
      speechBubbleTransform = aiContext.aiController.speechBubbleTransform;
      // The evaluation and its excitement change happen here, when IdleState builds the
      // LookAtState, not on arrival.
      this.evalResult = aiContext.evaluatePaintingFunc.Invoke(painting.transform);
      // This purchase sequence is pushed only from OnLeave, and only if the customer is still
      // buying.
      this.internalState = new AgentStateSequence(
        new AgentPlayAnimationState("TakePainting", "TakePainting", aiContext.aiController.GetComponentInChildren<Animator>()),
        new TakePaintingState(painting.transform, aiContext, () => evalResult.bid, evalResult.fameGain),
        new AgentCustomState() { onLateUpdate = new CommandB() { func = (context, obj) => false } });
      paintingTexture = painting.container.GetPainting().source;
      this.authorImage = aiContext.aiPersona.authorImage;
      this.aiContext = aiContext;
      isPortrait = painting.container.GetPainting().isPortrait;
    }

    protected override IEnumerator Coroutine(AgentActionSystem.State.Context context) {
      if(!evalResult.buying) {
        context.navAgent.GetComponentInChildren<Animator>().SetTrigger("Disgusted");
        aiContext.aiController.agentSoundPlayer.PlayNegativeSound();
        // Bubble time grows with the dialogue: 28 characters gives 6 + 2.7 × 28 / 14 = 11.4 s.
        var bubble = UISystem.instance.speechManager.CreateTimedBubble(context.stateMachine.gameObject.name, evalResult.dialogue, 6f+2.7f*evalResult.dialogue.Length/14f, authorImage);
        bubble.SetPainting(paintingTexture, isPortrait);

        yield return bubble.StartCoroutine(bubble.PlaySequence(speechBubbleTransform));
      }
      else {
        aiContext.aiController.agentSoundPlayer.PlayPositiveSound();
        bool accepted = false;
        // The callback records whether the player accepted and the final haggled amount, which
        // later feeds the price callback of TakePaintingState.
        BidInstance bubble = UISystem.instance.speechManager.CreateTimedBid(context.stateMachine.gameObject.name, evalResult.dialogue, authorImage, paintingTexture, isPortrait, 36f, evalResult.bid, (bid)=>{
          accepted = bid.accepted;
          evalResult.bid = bid.bidAmount;
          return accepted;
        });
        
        bubble.OnHaggleFail.AddListener(aiContext.aiController.agentSoundPlayer.PlayNegativeSound);
        bubble.OnHaggleSuccess.AddListener(aiContext.aiController.agentSoundPlayer.PlayPositiveSound);

        yield return bubble.StartCoroutine(bubble.PlaySequence(speechBubbleTransform));

        // On a rejected bid, buying is cleared so OnLeave skips the purchase, and the customer
        // shows disgust for 2 s.
        if(!accepted) {
          if(aiContext.aiPersona.faction == AICustomerPersona.Faction.Hipster)
            MonoSingleton<Player>.Instance.steam.SetUserAchievement(SteamIntegration.Achivement.BManRejected);

          MonoSingleton<Player>.Instance.steam.IncrementRejections();
          context.navAgent.GetComponentInChildren<Animator>().SetTrigger("Disgusted");
          evalResult.buying = false;
          aiContext.aiController.agentSoundPlayer.PlayNegativeSound();
          yield return new WaitForSeconds(2f);
        }
      }
    }

    public override void OnLeave(Context context) {
      if(evalResult.buying) {
        // A purchase that takes the budget below zero sets excitement to -1000, sending the
        // customer home.
        aiContext.aiPersona.budget -= evalResult.bid;

        if(aiContext.aiPersona.budget < 0)
          aiContext.aiPersona.excitement = -1000f;

        aiContext.aiController.agentSoundPlayer.PlaycustomerBuySound();

        context.stateMachine.PushObjective(internalState);
      }
    }
  }
}
