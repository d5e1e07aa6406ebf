/*
 * Abstract base for level outcome trackers. Start fetches the ActManager and subscribes the
 * subclass's OnFameUpdate to the player's fame event, so subclasses that override Start must call
 * it. PauseAllAgents pushes a custom state onto every AgentActionSystem in the scene, which keeps
 * the agents back from a look point and turns them to face it while their AgentAnimator is
 * disabled.
 */
using UnityEngine;
using Sirenix.OdinInspector;

[RequireComponent(typeof(ActManager))]
public abstract class ProgressionTracker : MonoBehaviour
{
    protected ActManager actManager;

    protected abstract void OnFameUpdate();
    protected abstract void Win();
    protected abstract void Lose();

    protected virtual void Start()
    {
        actManager = GetComponent<ActManager>();
        Player.Instance.OnFameUpdate.AddListener(OnFameUpdate);
    }

    protected virtual void Update()
    {

    }

    protected void PauseAllAgents(Transform lookPoint)
    {
        var agents = FindObjectsOfType<AgentActionSystem>();
        foreach (var a in agents)
        {
            // Only agents that exist at call time get the state, and each one captures the
            // lookPoint transform, so moving or reparenting it later changes where they all face.
            a.PushObjective(new AgentCustomState
            {
                onFixedUpdate = new CommandB{
                    value = a.GetComponentInChildren<Animator>(),
                    func = (context, obj) => {
                                var diff = context.navAgent.transform.position - lookPoint.position;
                                if (diff.magnitude < 1.4f)
                                {
                                    // Push speed is 3 divided by distance and pushes directly away
                                    // from the point: at 1 unit it moves 3 per second, at 0.5 it
                                    // moves 6; the animator's Speed gets the same value.
                                    context.navAgent.Move(diff.normalized * (3f/diff.magnitude) * Time.fixedDeltaTime);
                                    (obj as Animator).SetFloat("Speed", (3f / diff.magnitude));
                                }
                                else
                                {
                                    (obj as Animator).SetFloat("Speed", 0f);
                                }

                                // The step is the remaining angle times 5 times the frame time, so
                                // turning is fast at first and slows as the agent lines up with
                                // the point.
                                context.navAgent.transform.rotation = Quaternion.RotateTowards(context.navAgent.transform.rotation, Quaternion.LookRotation(-diff.normalized, Vector3.up), Time.fixedDeltaTime * Vector3.Angle(context.navAgent.transform.forward, -diff.normalized) * 5f);

                                return true;
                    }
                },
                onEnter = new Command
                {
                    value = a.GetComponent<AgentAnimator>(),
                    func = (context, obj) =>
                    {
                        // Agents without an AgentAnimator get null here, so the check skips them
                        // on enter and on leave.
                        if (obj != null)
                            (obj as AgentAnimator).enabled = false;
                    }
                },
                onLeave = new Command
                {
                    value = a.GetComponent<AgentAnimator>(),
                    func = (context, obj) =>
                    {
                        if (obj != null)
                            (obj as AgentAnimator).enabled = true;
                    }
                }
            });
        }
    }
}
