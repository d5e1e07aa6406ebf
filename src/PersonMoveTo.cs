/*
 * Concrete states for AgentActionSystem: moving to a point, turning to face a point or transform,
 * turning to match a rotation, and running a coroutine until it ends. Each one signals completion
 * by returning false from an update. The move and coroutine states start their work in OnEnter and
 * cancel it in OnLeave, so it is set up again when the state returns to the top. The turn states
 * rotate the nav agent's transform in Update until they are within half a degree of the target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;


//Move to State created after the move command was created to ensure that we make into to the specified location.
public class AgentMoveToState : AgentActionSystem.State
{
    public AgentMoveToState(Vector3 target)
    {
        this.target = target;
    }

    public Vector3 target { get; protected set; }

    public override bool LateUpdate(AgentActionSystem.State.Context context)
    {
        // Done once the path is computed, the agent is within stoppingDistance + radius and it has
        // stopped, or when no path is being computed and it has none. For example, 0.5 stopping
        // plus 0.3 radius gives 0.8.
        return !(!context.navAgent.pathPending && context.navAgent.remainingDistance <= context.navAgent.stoppingDistance + context.navAgent.radius && context.navAgent.velocity.sqrMagnitude == 0f || !context.navAgent.pathPending && !context.navAgent.hasPath);
    }

    /// <summary>
    /// The path is set on every entry and cleared on leave, so a state pushed above halts the move
    /// and the move resumes when that state is removed.
    /// </summary>
    public override void OnEnter(AgentActionSystem.State.Context context)
    {
        context.navAgent.SetDestination(target);
    }

    public override void OnLeave(AgentActionSystem.State.Context context)
    {
        context.navAgent.ResetPath();
    }
}

public class AgentTurnToFaceState : AgentActionSystem.State
{
    public Vector3 target = Vector3.zero;
    public Transform targetTransform = null;

    public AgentTurnToFaceState(Vector3 target)
    {
        this.target = target;
    }

    public AgentTurnToFaceState(Transform target)
    {
        this.targetTransform = target;
    }

    public override bool Update(AgentActionSystem.State.Context context)
    {
        Transform me = context.navAgent.transform;
        Vector3 targetPosition = (targetTransform != null) ? targetTransform.position : target;

        // Flattening the direction to the horizontal limits the turn to yaw. A transform target
        // takes precedence over the vector.
        targetPosition = Vector3.ProjectOnPlane(targetPosition - me.position, Vector3.up);
        Quaternion destination = Quaternion.LookRotation(targetPosition.normalized, Vector3.up);
        // The step is 90 degrees per second plus the remaining angle, so a target 90 degrees away
        // turns at 180 per second.
        me.rotation = Quaternion.RotateTowards(me.rotation, destination, (90 + Quaternion.Angle(me.rotation, destination)) * Time.deltaTime);
        return Quaternion.Angle(me.rotation, destination) > 0.5f;
    }
}

public class AgentTurnToMatchRotation : AgentActionSystem.State
{
    public Quaternion target;
    public Transform targetTransform = null;

    public AgentTurnToMatchRotation(Quaternion target)
    {
        // Only the yaw of the given rotation is kept. A transform target is matched as it is,
        // including any tilt.
        this.target = Quaternion.LookRotation(Vector3.ProjectOnPlane(target * Vector3.forward, Vector3.up), Vector3.up);
    }

    public AgentTurnToMatchRotation(Transform target)
    {
        targetTransform = target;
    }

    public override bool Update(AgentActionSystem.State.Context context)
    {
        Transform me = context.navAgent.transform;
        Quaternion destination = (targetTransform != null) ? targetTransform.rotation : target;

        // The rate is 180 plus 180 times the squared fraction of a half turn. A target 180 degrees
        // away turns at 360 per second, and one 90 degrees away at 225.
        me.rotation = Quaternion.RotateTowards(me.rotation, destination,
            (180 + 180 * (Quaternion.Angle(me.rotation, destination) / 180) * (Quaternion.Angle(me.rotation, destination) / 180)) * Time.deltaTime);
        return Quaternion.Angle(me.rotation, destination) > 0.5f;
    }
}

public class AgentCoroutineState : AgentActionSystem.State
{
    private Coroutine routine;
    private Coroutine innerRoutine;
    private bool finished;

    private System.Func<AgentActionSystem.State.Context, IEnumerator> action;

    protected AgentCoroutineState()
    {
        // Subclasses that use this constructor override Coroutine. The base version lasts one
        // frame.
        action = Coroutine;
    }

    public AgentCoroutineState(System.Func<AgentActionSystem.State.Context, IEnumerator> routine)
    {
        action = routine;
    }

    public override bool LateUpdate(AgentActionSystem.State.Context context)
    {
        return !finished;
    }

    /// <summary>
    /// Runs on the state machine's MonoBehaviour and yields on the inner routine's handle, so
    /// finished turns true only after the action completes. LateUpdate then reports the state done.
    /// </summary>
    private IEnumerator CoroutineHost(AgentActionSystem.State.Context context)
    {
        innerRoutine = context.stateMachine.StartCoroutine(action(context));
        yield return innerRoutine;
        finished = true;
    }

    protected virtual IEnumerator Coroutine(AgentActionSystem.State.Context context)
    {
        yield return null;
    }

    public override void OnEnter(AgentActionSystem.State.Context context)
    {
        // Re-entering starts the action from the beginning instead of resuming it.
        finished = false;
        routine = context.stateMachine.StartCoroutine(CoroutineHost(context));
    }

    public override void OnLeave(AgentActionSystem.State.Context context)
    {
        finished = true;
        context.stateMachine.StopCoroutine(routine);
        // The inner routine runs on its own, so it is stopped as well.
        context.stateMachine.StopCoroutine(innerRoutine);
    }
}
