/*
 * Register that opens the economy overview. Interacting queues a state that grants an achievement,
 * opens the panel and starts its session. The state runs until the session's callback pops the
 * panel. After the first interaction DoHighlight returns false.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Interactable/Register")]
public class InteractableRegister : AgentInteractable
{
    private bool onceSelected;
    private bool onceInteracted;

    private void Start()
    {
        
    }
    
    public override void OnSelectBegin()
    {
        base.OnSelectBegin();
        onceSelected = true;
    }

    /// <summary>
    /// Returns false once the overview has been opened; otherwise it starts the selection highlight
    /// and returns true.
    /// </summary>
    public bool DoHighlight()
    {
        if (onceInteracted)
            return false;
        
        OnSelectBegin();
        
        return true;
    }

    protected override void OnAgentInteract(AgentInteractionContext context)
    {
        context.actionQueue.QueueAction(new AgentInteractionState(context, this));
    }

    private class AgentInteractionState : AgentActionSystem.State
    {
        private AgentInteractionContext iContext;
        private InteractableRegister register;

        private bool finished;

        public AgentInteractionState(AgentInteractionContext context, InteractableRegister register)
        {
            iContext = context;
            this.register = register;
        }

        public override bool LateUpdate(Context context)
        {
            return !finished;
        }

        public override void OnEnter(Context context)
        {
            MonoSingleton<Player>.Instance.steam.SetUserAchievement(SteamIntegration.Achivement.EconomyViewed);
            UISystem.instance.PushPanelState(UISystem.Panel.ECONOMY_OVERVIEW);
            var eco = UISystem.instance.GetPanel<EconomyOverviewUI>(UISystem.Panel.ECONOMY_OVERVIEW);
            eco.BeginSession(iContext, register, OnFinished);

            // Set as the panel opens, which stops later DoHighlight calls from highlighting.
            register.onceInteracted = true;
        }

        
        private void OnFinished()
        {
            UISystem.instance.PopPanelState();
            finished = true;
        }
    }


}
