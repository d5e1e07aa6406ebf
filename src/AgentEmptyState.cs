/// <summary>
/// Every phase but LateUpdate uses the base behaviour, so the empty state finishes at the end of
/// the frame it is entered.
/// </summary>
public class AgentEmptyState : AgentActionSystem.State
{
    /**
        A state that does nothing and is only meant to mark.
        Its purpose is to hold a sequence of animations in a bigger system.

        The following code shows how to use the empty state in this situation: 
        
        AgentActionSystem.State 
        LongAttackState = 
            new AgentStateSequence(
                new AgentPlayAnimationState("prepareAttack", "PrepareAttack", this.animator),
                new AgentEmptyState(),
                new AgentPlayAnimationState("attack", "Attack", this.animator)
            );
        
        Suppose that we want the attack to happen at the moment when the AI agent pushes the enemy,
        we need a way to "mark" the moment inside the animation lifetime.

        The "marking" is simple: instead of the droping of a state in place of a "mark", we drop the EmptyState.

        That way, we created a method to mark states inside the "StateSequece".
     */

    public AgentEmptyState() {}

    /// <summary>
    /// On LateUpdate() phase the empty state marks itself as finished.
    /// </summary>
    /// <param name="context">The context of the agent.</param>
    public override bool LateUpdate(Context context)
    {
        // False ends the state, letting a sequence step past this mark in a single LateUpdate.
        return false;
    }
}
