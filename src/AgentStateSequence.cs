public class AgentStateSequence : AgentActionSystem.State
{
    /// <summary>
    /// States run front to back; the head of the queue is the current state and is removed once it
    /// finishes.
    /// </summary>
    protected System.Collections.Generic.Queue<AgentActionSystem.State> stateList;

    /// <summary>
    /// Latches a "finished" signal from any phase so the switch to the next state happens only in
    /// LateUpdate.
    /// </summary>
    private bool shouldIterate;
    
    /// <summary>
    /// Sequences multiple states
    /// </summary>
    /// <param name="states">The states to feed in the queue</param>
    public AgentStateSequence(params AgentActionSystem.State[] states) 
    {
        this.stateList = new System.Collections.Generic.Queue<AgentActionSystem.State>(states);
        this.shouldIterate = false;
    }

    /// <summary>
    ///  Propagates Update() phase to current state.
    /// </summary>
    /// <param name="context">The context of the agent</param>
    public override bool Update(Context context)
    {
        if(this.stateList.Count > 0)
            this.shouldIterate |= !this.stateList.Peek().Update(context);
        // Always true here; only LateUpdate reports the sequence as finished.
        return true;
    }

    /// <summary>
    /// Propagates FixedUpdate() phase to current state.
    /// </summary>
    /// <param name="context">The context of the agent</param>
    public override bool FixedUpdate(Context context)
    {
        if(this.stateList.Count > 0)
            this.shouldIterate |= !this.stateList.Peek().FixedUpdate(context);
        return true;
    }

    /// <summary>
    ///  Propagates LateUpdate() phase to current state.
    ///  Invokes the next state if current is finished.
    /// </summary>
    /// <param name="context">The context of the agent</param>
    public override bool LateUpdate(Context context)
    {
        if(this.stateList.Count > 0)
        {
            this.shouldIterate |= !this.stateList.Peek().LateUpdate(context);
            // Leave the finished state before entering the next, so their callbacks never overlap.
            if(this.shouldIterate)
            {
                this.stateList.Dequeue().OnLeave(context);

                if(this.stateList.Count > 0)
                    this.stateList.Peek().OnEnter(context);

                // Cleared so the next state starts with no carried-over finish signal.
                this.shouldIterate = false;
            }
        }
        // False once every state is dequeued; an empty sequence finishes on its first LateUpdate.
        return this.stateList.Count > 0;
    }

    /// <summary>
    /// Invokes OnEnter() on the first state
    /// </summary>
    /// <param name="context">The context of the agent.</param>
    public override void OnEnter(Context context)
    {
        if(this.stateList.Count > 0)
            this.stateList.Peek().OnEnter(context);
    }

    /// <summary>
    /// Invokes OnLeave() on the current state.
    /// </summary>
    /// <param name="context">The context of the agent.</param>
    public override void OnLeave(Context context)
    {
        // Only the current state is left; queued ones were never entered.
        if(this.stateList.Count > 0)
            this.stateList.Peek().OnLeave(context); 
    }

}
