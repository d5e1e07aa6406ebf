/// <summary>
/// Fires an Animator trigger on entry and reports the state unfinished until the named animation on
/// layer 0 has played out.
/// </summary>
public class AgentPlayAnimationState : AgentActionSystem.State
{
    private string trigger;
    private string animationName;
    private UnityEngine.Animator animator;

    public AgentPlayAnimationState(string triggerName, string animationName, UnityEngine.Animator animator) 
    {
        this.trigger = triggerName;
        this.animator = animator;
        this.animationName = animationName;
    }

    public override bool Update(Context context)
    {
        // Returns true while the trigger is still unconsumed, layer 0 is mid-transition, or its
        // current state has the given name, and false once all three clear.
        return this.animator.GetBool(this.trigger) || 
            (this.animator.IsInTransition(0) || this.animator.GetCurrentAnimatorStateInfo(0).IsName(this.animationName));
    }

    public override void OnEnter(Context context)
    {
        this.animator.SetTrigger(this.trigger);
    }
}
