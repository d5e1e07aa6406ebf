/*
 * Controls the player character. On Awake it can swap the child animator model for one loaded from
 * Resources, based on the selected avatar. On Start it pushes a movement state onto
 * AgentActionSystem and registers itself with Player. Each frame the movement state reads touch or
 * click input, raycasts to pick a ground point or an AgentInteractable, and steers the
 * NavMeshAgent there. When the agent stands still at an interactable, the movement state pushes a
 * sequence: turn to the interaction rotation, then run an interaction state. The interaction state
 * parks the agent as a NavMeshObstacle while the interactable's queued actions run.
 */
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Swaps the avatar model on Awake so the right character exists before Start pushes the movement
/// state; Passpartout keeps the model already in the prefab.
/// </summary>
[RequireComponent(typeof(AgentActionSystem))]
[AddComponentMenu("Scripts/Character/Main Character Controller")]
public class MainCharacterController : MonoBehaviour {

    /// <summary>
    /// Found on Start. The RequireComponent attribute guarantees the component exists.
    /// </summary>
    private AgentActionSystem agentActionSystem;

    /// <summary>
    /// The one movement state pushed in Start. It stays on the action system's stack beneath any
    /// interaction sequence pushed above it.
    /// </summary>
    private AgentControlledMoveState movementController;

    /// <summary>
    /// True between the movement state's OnEnter and OnLeave. Only valid after Start has created
    /// movementController.
    /// </summary>
    public bool isIdle {
        get { return movementController.isActiveState; }
    }

    void Awake()
    {
        if (MonoSingleton<AvatarSelection>.Instance.CurrentAvatar != AvatarSelection.Avatar.Passpartout)
        {
            // Only the first Animator in the children is taken as the current model. The
            // replacement is placed under the same parent at the same local position.
            Animator toBeDestroyed = GetComponentInChildren<Animator>();

            Vector3 position = toBeDestroyed.transform.localPosition;

            Transform parent = toBeDestroyed.transform.parent;

            // Destroy only marks the object. Unity removes it at the end of the frame, after the
            // replacement is already parented.
            Destroy(toBeDestroyed.gameObject);
            Animator playerPrefab;
            switch (MonoSingleton<AvatarSelection>.Instance.CurrentAvatar)
            {
                case AvatarSelection.Avatar.Garvivik:
                    playerPrefab = Instantiate(Resources.Load<Animator>("Char_FrenchGarvivik_Anim"));
                    break;
                case AvatarSelection.Avatar.MattShea:
                    playerPrefab = Instantiate(Resources.Load<Animator>("Char_MattShea"));
                    break;
                default:
                    Debug.LogError("Missing case for avatar: " + MonoSingleton<AvatarSelection>.Instance.CurrentAvatar);
                    // An unhandled avatar gets a log entry, and no replacement model is parented.
                    return;
            }

            playerPrefab.transform.parent = parent;
            playerPrefab.transform.localPosition = position;
            // Rotation is reset to identity rather than copied from the destroyed model.
            playerPrefab.transform.localRotation = Quaternion.identity;
        }
    }

	// Use this for initialization
	void Start () {
        agentActionSystem = GetComponent<AgentActionSystem>();

        movementController = new AgentControlledMoveState();

        agentActionSystem.PushObjective(movementController);

        MonoSingleton<Player>.Instance.PlayerController = this;
    }
	
	// Update is called once per frame
	void Update () {
    }

    private class AgentControlledMoveState : AgentActionSystem.State
    {

        /// <summary>
        /// Set in OnEnter and cleared in OnLeave, so it reads false while another state is pushed
        /// on top.
        /// </summary>
        public bool isActiveState { get; private set; }

        private Vector3 target;

        private Transform interactable;

        /// <summary>
        /// Marks that SetTarget changed the target. The next Update samples the NavMesh and sets
        /// the destination once, instead of every frame.
        /// </summary>
        private bool targetDirty = false;

        /// <summary>
        /// The interactable under the current touch, which gets the select highlight calls.
        /// </summary>
        private AgentInteractable currentlySelected;

        /// <summary>
        /// The interactable that was tapped and is being walked to. It gets OnAgentBeginInteract
        /// and OnAgentEndInteract.
        /// </summary>
        private AgentInteractable currentlyMovingTo;

        /// <summary>
        /// Starts true, so input and movement are ignored until DayCycle calls DelayedEnable.
        /// </summary>
        private bool frozen = true;

        public AgentControlledMoveState() : base() {
            // Registers DelayedEnable with DayCycle using a ten-minute TimeSpan. That callback is
            // the only place frozen is cleared.
            DayCycle.instance.AddDelayedEvent(DelayedEnable, new System.TimeSpan(0, 10, 0));
        }

        private void DelayedEnable(DayCycleEvent.Context context) {
            frozen = false;
        }

        public void SetTarget(Vector3 target)
        {
            this.target = target;
            this.targetDirty = true;
            interactable = null;
        }

        /// <summary>
        /// An AgentInteractable's interactionPoint takes priority over the transform's own
        /// position. The transform is remembered so Update can start the interaction on arrival.
        /// </summary>
        public void SetTarget(Transform target)
        {
            AgentInteractable interactable = target.GetComponent<AgentInteractable>();

            if(interactable != null)
            {
                this.target = interactable.interactionPoint;
            }
            else
            {
                this.target = target.position;
            }

            this.targetDirty = true;
            this.interactable = target;
        }

        public override bool Update(Context context)
        {
            // Returning true keeps the state alive while it ignores all input.
            if (frozen) return true;

            UpdateInput();

            if (targetDirty)
            {
                UnityEngine.AI.NavMeshHit hit;
                // Snaps the target to the NavMesh within a 1-unit radius. On a miss no destination
                // is set, but the dirty flag is still cleared, so the tap is dropped.
                if (UnityEngine.AI.NavMesh.SamplePosition(target, out hit, 1, UnityEngine.AI.NavMesh.AllAreas))
                {
                    target = hit.position;
                    context.navAgent.SetDestination(target);
                }

                targetDirty = false;
            }

            // Counts as arrived only when no path is being computed, the remaining distance is
            // within the stopping distance, and the agent no longer has a path.
            if (!context.navAgent.pathPending && !(context.navAgent.remainingDistance > context.navAgent.stoppingDistance) && !context.navAgent.hasPath)
            {

                // Also requires zero velocity and less than 0.1 units to the target. For example,
                // a target at (2,0,3) and an agent at (2.05,0,3) are 0.05 apart, so the agent is
                // snapped onto the target.
                if(context.navAgent.velocity.sqrMagnitude == 0 && Vector3.Distance(target, context.navAgent.transform.position) < 0.1f)
                {
                    context.navAgent.transform.position = target;

                    if (interactable != null)
                    {
                        // Ends the hover highlight before the interaction takes over, so it is not
                        // left on.
                        if (currentlySelected != null) {
                            currentlySelected.OnSelectEnd();
                            currentlySelected = null;
                        }

                        // The sequence runs on top of this state. The agent first turns to the
                        // rotation the interactable asks for, then interacts.
                        context.stateMachine.PushObjective(new AgentStateSequence(
                            new AgentTurnToMatchRotation(interactable.GetComponent<AgentInteractable>().GetInteractionRotation(context.navAgent.transform)),
                            new AgentInteractionState(interactable)
                        ));
                        // Cleared so the interaction is pushed once per arrival, not every frame.
                        interactable = null;
                    }
                }
            }

            return true;
        }

        private void UpdateInput()
        {
            RaycastHit hit;

            // Only the first touch is used, and the ray only hits the Walkable and Interactable
            // layers.
            if(Input.touches.Length > 0 && Physics.Raycast(Camera.main.ScreenPointToRay(Input.touches[0].position), out hit, Mathf.Infinity, LayerMask.GetMask("Walkable", "Interactable")))
            {
                // GetComponentInParent lets a collider on a child object still resolve to its
                // interactable.
                AgentInteractable interactable = hit.transform.GetComponentInParent<AgentInteractable>();

                if (interactable != currentlySelected)
                {
                    if(currentlySelected != null) {
                        currentlySelected.OnSelectEnd();
                    }

                    currentlySelected = interactable;
                    if (currentlySelected != null) {
                        if (currentlySelected.IsInteractable()) {
                            // Objects that report they are not interactable become selected but
                            // get no highlight.
                            currentlySelected.OnSelectBegin();
                        }
                    }
                }
                else if (interactable == null && currentlySelected != null)
                {
                    currentlySelected.OnSelectEnd();
                    currentlySelected = null;
                }

                if (Input.GetButtonDown("Fire1"))
                {
                    // Handles a tap on a different interactable, or on plain ground. A repeat tap
                    // on the current target goes to the else branch below.
                    if (currentlyMovingTo != currentlySelected || currentlySelected == null)
                    {

                        if (currentlyMovingTo != null)
                        {
                            // A tap on a non-interactable object keeps the current interaction
                            // target.
                            if (currentlySelected == null || currentlySelected.IsInteractable())
                            {
                                currentlyMovingTo.SendMessage("OnAgentEndInteract", SendMessageOptions.DontRequireReceiver);
                                currentlyMovingTo = null;
                            }
                        }

                        if (currentlySelected != null)
                        {
                            if (currentlySelected.IsInteractable())
                            {
                                currentlyMovingTo = currentlySelected;
                                SetTarget(currentlyMovingTo.transform);
                                currentlyMovingTo.SendMessage("OnAgentBeginInteract", SendMessageOptions.DontRequireReceiver);
                            }
                        }
                        else
                        {
                            // Plain ground: walk to the raw hit point. Update snaps it to the
                            // NavMesh.
                            SetTarget(hit.point);
                        }
                    }
                    else
                    {
                        // A repeat tap on the same interactable only re-issues the existing
                        // target.
                        targetDirty = true;
                    }
                }
            }
            else if (Input.GetButtonDown("Fire1") && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit) && !UISystem.instance.IsPointerOverUI()) {
                hit.transform.SendMessage("OnPlayerClick", SendMessageOptions.DontRequireReceiver);
            }
        }

        public override void OnEnter(Context context)
        {
            // Clears selection on every re-entry. Otherwise the references would survive from
            // before an interaction was pushed.
            currentlyMovingTo = null;
            currentlySelected = null;
            isActiveState = true;
            targetDirty = false;
        }

        public override void OnLeave(Context context)
        {
            // Stops the agent when another state replaces or covers this one.
            context.navAgent.ResetPath();
            isActiveState = false;
        }
    }

    public class AgentActionQueue : AgentStateSequence
    {

        public AgentActionQueue() : base() { }

        /// <summary>
        /// Exposes the inherited sequence's queue, so an interactable can add states through the
        /// AgentInteractionContext it receives.
        /// </summary>
        public void QueueAction(AgentActionSystem.State action)
        {
            stateList.Enqueue(action);
        }
    }

    private class AgentInteractionState : AgentActionSystem.State
    {
        private Transform interactable;

        private AgentActionQueue actionQueue = new AgentActionQueue();

        private bool finished;

        /// <summary>
        /// Counts LateUpdates after the queue has finished. Reset in OnEnter.
        /// </summary>
        int tick;

        public AgentInteractionState(Transform interactable)
        {
            this.interactable = interactable;
        }

        public override bool Update(Context context)
        {
            // The |= latches finished: once any of the three update passes reports the queue done,
            // it stays done.
            finished |= !actionQueue.Update(context);
            return true;
        }

        public override bool FixedUpdate(Context context)
        {
            finished |= !actionQueue.FixedUpdate(context);
            return true;
        }

        public override bool LateUpdate(Context context)
        {
            finished |= !actionQueue.LateUpdate(context);

            // Once finished, the obstacle is turned off and the state lasts five more LateUpdates.
            // tick goes 0 to 5, and the sixth call returns false. This leaves frames between
            // disabling the obstacle and OnLeave re-enabling the NavMeshAgent.
            if (finished) {
                NavMeshObstacle tempObstacle = context.stateMachine.GetComponent<NavMeshObstacle>();
                tempObstacle.enabled = false;

                if (tick < 5) {
                    tick++;
                }
                else {
                    return false;
                }
            }

            return true;
        }

        public override void OnEnter(Context context)
        {
            tick = 0;

            NavMeshObstacle tempObstacle = context.stateMachine.GetComponent<NavMeshObstacle>();
            // While interacting, the character is an obstacle rather than an agent, so other
            // agents path around it.
            tempObstacle.enabled = true;
            context.navAgent.enabled = false;

            // The receiver fills actionQueue through the context. No DontRequireReceiver option is
            // passed, so Unity reports an error if nothing handles the message.
            interactable.SendMessage("OnAgentInteract", new AgentInteractionContext { agent = context.navAgent.transform, actionQueue = actionQueue });

            // Entered after the message so the states queued by the receiver are in place.
            actionQueue.OnEnter(context);
        }

        public override void OnLeave(Context context)
        {
            actionQueue.OnLeave(context);

            context.navAgent.enabled = true;
        }
    }
}
