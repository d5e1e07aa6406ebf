/// <summary>
/// Builds a state from optional delegates, each paired with a stored value that is handed back to
/// it as its second argument. The three update phases return their delegate's result, or true when
/// no command is set, so a state with nothing assigned never reports itself finished. OnEnter and
/// OnLeave just run their delegate when one is present.
/// </summary>
public class Command
{
    public System.Action<AgentActionSystem.State.Context, object> func;
    public object value;
}

public class CommandB
{
    public System.Func<AgentActionSystem.State.Context, object, bool> func;
    public object value;
}

public class AgentCustomState : AgentActionSystem.State
{
    public CommandB onUpdate;
    public CommandB onFixedUpdate;
    public CommandB onLateUpdate;
    public Command onEnter;
    public Command onLeave;

    public override bool Update(Context context)
    {
        if(this.onUpdate != null)
            return this.onUpdate.func(context, this.onUpdate.value);
        // True keeps the state running, and AgentStateSequence advances only once a phase returns
        // false.
        return true;
    }

    public override bool FixedUpdate(Context context)
    {
        if(this.onFixedUpdate != null)
            return this.onFixedUpdate.func(context, this.onFixedUpdate.value);
        return true;
    }

    public override bool LateUpdate(Context context)
    {
        if(this.onLateUpdate != null)
            return this.onLateUpdate.func(context, this.onLateUpdate.value);
        return true;
    }

    public override void OnEnter(Context context)
    {
        if(this.onEnter != null)
            this.onEnter.func(context, this.onEnter.value);
    }

    public override void OnLeave(Context context)
    {
        if(this.onLeave != null)
            this.onLeave.func(context, this.onLeave.value);
    }
}
