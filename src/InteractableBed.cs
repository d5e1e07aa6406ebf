/*
 * Defines the base for objects that agents can use, and a bed built on it. AgentInteractable adds
 * itself to the player's interactable set for its lifetime and gathers every renderer under its
 * root. It eases an outline width toward 1 or 0 as selection begins and ends; isLocked reserves it
 * for one user. InteractableBed queues a state on interaction. That state runs game time 25 times
 * faster until a six-hour delayed day-cycle event ends it.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class AgentInteractionContext
{
    public MainCharacterController.AgentActionQueue actionQueue;

    public Transform agent { get; set; }
}

[AddComponentMenu("")]
public class AgentInteractable : MonoBehaviour
{
    [SerializeField, Tooltip("Where the character should stand when interacting")]
    Transform interactionTransform;

    protected Shader[] shaders;
    protected Renderer[] renderers;


    float highlightTarget;
    float currentHighlight;


    public Vector3 interactionPoint
    {
        get
        {
            // Falls back to the object's own position when no stand point is set.
            return interactionTransform != null ? interactionTransform.position : transform.position;
        }
    }

    [ShowInInspector]
    public bool isLocked { get; set; }


    protected virtual void Awake()
    {
        RegenerateMaterialList();
        MonoSingleton<Player>.Instance.CurrentInteractables.Add(this);

    }

    protected virtual void OnDestroy()
    {
        MonoSingleton<Player>.Instance.CurrentInteractables.Remove(this);
    }

    protected virtual void RegenerateMaterialList()
    {
        // Climbs to the topmost parent so the highlight covers the whole model, not just the child
        // holding this component.
        var root = transform;
        while (root.parent != null)
            root = root.parent;

        renderers = root.GetComponentsInChildren<Renderer>();
        // Reading Renderer.material gives each renderer its own material instance; the shaders
        // array lines up with renderers by index.
        shaders = new List<Renderer>(renderers).ConvertAll((x) => x.material.shader).ToArray();
    }

    protected virtual void Update()
    {

        // Eases toward the target: at 60 fps each frame closes about 5 / 60 ≈ 8% of the remaining
        // gap.
        currentHighlight = Mathf.Lerp(currentHighlight, highlightTarget, Time.deltaTime * 5);

        for (int i = 0; i < renderers.Length; i++)
            renderers[i].material.SetFloat("_OutlineWidthBooster2000", currentHighlight);
    }

    /// <html><summary>Called when this interactable is barely being seen by the player.</summary></html>
    public virtual void OnSelectBegin()
    {
        highlightTarget = 1;
    }

    /// <html><summary>Called when this interactable is no longer seen by the player.</summary></html>
    public void OnSelectEnd()
    {
        highlightTarget = 0;
    }

    public Quaternion GetInteractionRotation(Transform from)
    {
        if (interactionTransform != null)
            return interactionTransform.rotation;

        // Without a set stand point, the rotation faces from the given transform toward this
        // object.
        return Quaternion.LookRotation((transform.position - from.position).normalized, Vector3.up);
    }

    protected virtual void OnAgentInteract(AgentInteractionContext context)
    {

    }

    public virtual bool IsInteractable()
    {
        // Usable by default unless reserved.
        return !isLocked;
    }
}


[RequireComponent(typeof(BoxCollider))]
[AddComponentMenu("Scripts/Interactable/Bed")]
public class InteractableBed : AgentInteractable
{

    protected override void OnAgentInteract(AgentInteractionContext context)
    {
        context.actionQueue.QueueAction(new AgentInteractionState(context));
    }

    class AgentInteractionState : AgentActionSystem.State
    {
        AgentInteractionContext iContext;
        bool waiting;

        public AgentInteractionState(AgentInteractionContext iContext)
        {
            this.iContext = iContext;
            waiting = true;
        }


        public override bool LateUpdate(Context context)
        {
            Debug.Log("WAITY");
            // Returning true keeps this state running until OnFinish clears waiting.
            return waiting;
        }

        void OnFinish(DayCycleEvent.Context context)
        {
            Debug.Log("TRIGGERED");
            Time.timeScale = 1;
            waiting = false;
        }

        public override void OnEnter(Context context)
        {
            // Speeds all game time 25x so the six hours pass quickly; OnFinish sets the time scale
            // back to 1.
            Time.timeScale = 25;
            DayCycle.instance.AddDelayedEvent(OnFinish, new System.TimeSpan(6, 0, 0));
        }

        public override void OnLeave(Context context)
        {

        }
    }
}
