public class AgentBranchingState : AgentActionSystem.State
{
    private AgentActionSystem.State 
        _stateA, _stateB,
        _choice;
    
    /// <summary>
    /// Called with false; the argument carries no information, only the result picks the branch.
    /// </summary>
    private System.Predicate<bool> _evaluation;

    /// <summary>
    /// Executes either state A or state B coresponding to the evaluation function result given.
    /// If evaluation() returns true, state A is selected as default.
    /// </summary>
    /// <param name="stateA">Chosen when evaluation is true</param>
    /// <param name="stateB">Chosen when evaluation is false</param>
    /// <param name="evaluation">The evaluation function</param>
    public AgentBranchingState(AgentActionSystem.State stateA, AgentActionSystem.State stateB, System.Predicate<bool> evaluation)
    { 
        this._stateA = stateA;
        this._stateB = stateB;
        this._evaluation = evaluation;
    }

    /// <summary>
    /// Invokes Update() phase on the choice determinend in OnEnter().
    /// </summary>
    public override bool Update(Context context)
    {
        // _choice is null until OnEnter runs, so every phase requires OnEnter first.
        return this._choice.Update(context);
    }

    /// <summary>
    /// Invokes FixedUpdate() phase on the choice determinend in OnEnter().
    /// </summary>
    public override bool FixedUpdate(Context context)
    {
        return this._choice.FixedUpdate(context);
    }

    /// <summary>
    /// Invokes LateUpdate() phase on the choice determinend in OnEnter().
    /// </summary>
    public override bool LateUpdate(Context context)
    {
        return this._choice.LateUpdate(context);
    }

    /// <summary>
    /// Evaluates the choice and invokes OnEnter() on the chosen state
    /// </summary>
    /// <param name="context">The context of the agent</param>
    public override void OnEnter(Context context)
    {
        // The branch is fixed once per entry; a later change in the predicate has no effect until
        // the state is entered again.
        this._choice = this._evaluation(false) ? this._stateA : this._stateB;
        this._choice.OnEnter(context);
    }

    /// <summary>
    /// Invokes OnLeave() on the chosen state.
    /// </summary>
    /// <param name="context">The context of the agent.</param>
    public override void OnLeave(Context context)
    {
        // Leaves the same state that OnEnter picked, even if the predicate would now choose the
        // other one.
        this._choice.OnLeave(context);
    }
}
