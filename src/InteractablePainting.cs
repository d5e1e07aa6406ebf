/*
 * Spot that can hold a painting. It adds itself to the Player's list of interactable paintings in
 * Start and removes itself on destroy. It is interactable only while its container has a painting
 * and no agent has claimed it; the easel hand-off claims it through OnAgentBeginInteract. A player
 * gets the painting inspector, while other agents only release the claim.
 */
using System.Linq;
using UI;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
[AddComponentMenu("Scripts/Interactable/IPainting")]
public class InteractablePainting : AgentInteractable
{
    public PaintingContainer container { get; private set; }
    
    [SerializeField] private Transform cameraViewPoint;
    
    [SerializeField] private bool switchFrame = false;
    [SerializeField] private GameObject portraitFrame = null;
    [SerializeField] private GameObject landscapeFrame = null;

    public bool SwitchFrame => switchFrame;
    
    private bool isSomeoneInteracting;

    protected override void Awake()
    {
        base.Awake();
        // Built here so it exists before UpdateFrame and Start run.
        container = new PaintingContainer(transform);
        UpdateFrame();
    }

    private void Start()
    {
        MonoSingleton<Player>.Instance.CurrentlyInteractiablePaintings.Add(this);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        MonoSingleton<Player>.Instance.CurrentlyInteractiablePaintings.Remove(this);
    }

    /// <summary>
    /// Does nothing unless switchFrame is set; with no painting, the portrait frame shows.
    /// </summary>
    public void UpdateFrame(Painting painting = null)
    {
        if(!switchFrame)
            return;
        
        if (painting == null)
        {
            this.portraitFrame.SetActive(true);
            this.landscapeFrame.SetActive(false);
        }
        else
        {
            this.portraitFrame.SetActive(painting.isPortrait);
            this.landscapeFrame.SetActive(!painting.isPortrait);
        }
    }
    
    protected override void RegenerateMaterialList()
    {
        // Collects renderers from the parent object, so sibling objects' renderers are included
        // along with their shaders.
        var rootObj = transform.parent;
        renderers = rootObj.GetComponentsInChildren<Renderer>();
        shaders = renderers.ToList().ConvertAll<Shader>(x => x.material.shader).ToArray();
    }

    public override bool IsInteractable()
    {
        return base.IsInteractable() && container.hasPainting && !isSomeoneInteracting;
    }

    /// <summary>
    /// Called by name through SendMessage from the easel hand-off.
    /// </summary>
    private void OnAgentBeginInteract()
    {
        isSomeoneInteracting = true;
        
        Debug.Log("Agent begin interact" + isSomeoneInteracting);
    }

    private void OnAgentEndInteract()
    {
        isSomeoneInteracting = false;
        Debug.Log("SOMEONE END INTERACT");
    }

    protected override void OnAgentInteract(AgentInteractionContext context)
    {
        // Only the player opens the inspector; other agents reach this spot through the easel
        // hand-off, whose claim on the spot ends here.
        if(context.agent.CompareTag("Player"))
            context.actionQueue.QueueAction(new PlayerInteractionState(context, this));
        else
            OnAgentEndInteract();
    }

    private class PlayerInteractionState : AgentActionSystem.State
    {
        public PlayerInteractionState(AgentInteractionContext context, InteractablePainting painting)
        {
            iContext = context;
            this.painting = painting;
        }

        private AgentInteractionContext iContext;
        private InteractablePainting painting;
        private bool finished;

        public override bool LateUpdate(Context context)
        {
            return !finished;
        }

        public override void OnEnter(Context context)
        {
            UISystem.instance.PushPanelState(UISystem.Panel.PAINTING_INSPECTOR);
            var np = UISystem.instance.GetPanel<PaintingInspectorUI>(UISystem.Panel.PAINTING_INSPECTOR);
            // The camera pans to cameraViewPoint as the inspector session starts with OnFinished
            // as the callback.
            CameraController.main.PanTowards(painting.cameraViewPoint, CameraController.RotationBlendMode.BlendWithPath, 1f);
            np.BeginSession(iContext, painting, OnFinished);
        }
        
        private void OnFinished()
        {
            // Saves, releases the claim, closes the panel and resets the camera before setting
            // finished, which lets LateUpdate end the state.
            MonoSingleton<Player>.Instance.SaveGame();
            painting.OnAgentEndInteract();
            UISystem.instance.PopPanelState();
            CameraController.main.ResetCam(1f);
            finished = true;
        }
    }
}
