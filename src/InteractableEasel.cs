/*
 * Easel the player uses to make a painting. Interacting queues a state that opens the easel UI
 * session and waits for its callback. When the session names a placement spot, the spot is claimed
 * through OnAgentBeginInteract and the agent is walked there, turned and made to interact with it.
 * Otherwise the game is saved and the camera reset. StartNewPainting, TrashCurrentPainting and
 * TakeCurrentPainting manage the painting child object.
 */
using UnityEngine;
using UI;
using UnityEngine.Events;

[AddComponentMenu("Scripts/Interactable/Easel")]
public class InteractableEasel : AgentInteractable
{
    public bool hasBeenEntered { get; private set; }
    
    public Painting painting;

    public Transform camLookPoint;

    private bool onceInteracted;
    private bool firstPainting;
    public Transform camPlacementPoint;

    [SerializeField] private Mesh canvasMesh = null;
    [SerializeField] private Material canvasMaterial = null;

    public readonly UnityEvent onPlayerInteract = new UnityEvent();
    
    public Mesh CanvasMesh => canvasMesh;
    public Material CanvasMaterial => canvasMaterial;

    // Start is called before the first frame update
    private void Start()
    {
        
    }
    
    public override void OnSelectBegin()
    {
        base.OnSelectBegin();
    }

    /// <summary>
    /// Returns false after the first StartNewPainting; until then it starts the selection highlight
    /// and returns true.
    /// </summary>
    public bool DoHighlight()
    {
        if(onceInteracted)
            return false;

        OnSelectBegin();
        
        return true;
    }

    public void StartNewPainting()
    {
        onceInteracted = true;
        // Any painting under the easel is destroyed before a new one is made, leaving only the new
        // one from this method.
        var p = GetComponentInChildren<Painting>();
        if (p != null)
        {
            Destroy(p.gameObject);
        }

        if (!firstPainting)
        {
            firstPainting = true;
        }
        
        p = Painting.Create(canvasMesh, canvasMaterial);
        // Attached at the easel's local origin with no rotation.
        p.transform.parent = transform;
        p.transform.localPosition = Vector3.zero;
        p.transform.localRotation = Quaternion.identity;
        
        painting = p;
        
        
    }
    
    public void TrashCurrentPainting()
    {
        var p = GetComponentInChildren<Painting>();
        if (p != null)
        {
            Destroy(p.gameObject);
        }
    }
    
    /// <summary>
    /// Detaches the current painting and clears the reference; a painting must be present, because
    /// p is dereferenced.
    /// </summary>
    public Painting TakeCurrentPainting()
    {
        var p = painting;
        painting = null;
        p.transform.parent = null;
        return p;
    }

    protected override void OnAgentInteract(AgentInteractionContext context)
    {
        context.actionQueue.QueueAction(new AgentInteractionState(this, context));
    }

    private class AgentInteractionState : AgentActionSystem.State
    {
        private AgentInteractionContext iContext;
        private InteractableEasel easel;

        private bool finished;
        
        public AgentInteractionState(InteractableEasel easel, AgentInteractionContext context)
        {
            this.iContext = context;
            this.easel = easel;
        }

        /// <summary>
        /// The state stays active until the UI session calls OnFinished.
        /// </summary>
        public override bool LateUpdate(Context context)
        {
            return !finished;
        }

        public override void OnEnter(Context context)
        {
            // Opens the easel panel and starts its session with OnFinished as the callback, then
            // flags the easel as entered and notifies onPlayerInteract listeners.
            UISystem.instance.PushPanelState(UISystem.Panel.EASEL);

            var cp = UISystem.instance.GetPanel<CanvasPainterUI>(UISystem.Panel.EASEL);
            cp.BeginSession(iContext, easel, OnFinished);

            easel.hasBeenEntered = true;

            easel.onPlayerInteract.Invoke();

        }

        public override void OnLeave(Context context)
        {
           
        }

        private void OnFinished(CompletionResult result)
        {
            finished = true;
            
            if (result.paintingPlacementLocation != null)
            {
                // Marks the spot as in use, so its IsInteractable returns false while this agent
                // is on the way.
                result.paintingPlacementLocation.SendMessage("OnAgentBeginInteract");
                // The custom states end after one update because their onLateUpdate returns false;
                // the sequence moves and turns the agent, restores avoidance priority 50, then
                // hands over.
                iContext.actionQueue.QueueAction(new AgentStateSequence(new AgentActionSystem.State[]
                {
                    new AgentCustomState()
                    {
                        onEnter = new Command { func = (ctx, o) =>
                        {
                            ctx.navAgent.avoidancePriority = 0; // Prevent this agent from being pushed aroudn while this state is running
                        } },
                        onLateUpdate = new CommandB { func = (ctx, o) => false }
                    },
                    new AgentMoveToState(result.paintingPlacementLocation.GetComponent<InteractablePainting>().interactionPoint),
                    new AgentTurnToMatchRotation(result.paintingPlacementLocation.GetComponent<InteractablePainting>().GetInteractionRotation(iContext.agent)),
                    
                    new AgentCustomState()
                    {
                        onEnter = new Command { func = (ctx, o) =>
                        {
                            ctx.navAgent.avoidancePriority = 50; 
                        } },
                        onLateUpdate = new CommandB { func = (ctx, o) => false }
                    },
                    new PayForwardState()
                    {
                        iContext = iContext,
                        target = result.paintingPlacementLocation
                    }
                }));
            }
            else
            {
                // With no placement spot the game is saved and the camera is reset.
                MonoSingleton<Player>.Instance.SaveGame();
                CameraController.main.ResetCam(1f);
            }

        }
        
        private class PayForwardState : AgentActionSystem.State
        {
            public InteractablePainting target;
            public AgentInteractionContext iContext;
            public override bool LateUpdate(Context context)
            {
                // The agent stops navigating and becomes an obstacle before interacting with the
                // spot; for a non-player agent the painting's OnAgentInteract releases its claim.
                context.navAgent.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = false;
                context.navAgent.GetComponent<UnityEngine.AI.NavMeshObstacle>().enabled = true;
                target.SendMessage("OnAgentInteract", iContext);
                return false; // End overall state
            }
            
        }
        
        
    }
    
    /// <summary>
    /// Result passed to OnFinished; a null paintingPlacementLocation means no hand-off.
    /// </summary>
    public class CompletionResult
    {
        public InteractablePainting paintingPlacementLocation;
    }
}
