/*
 * Scripts one end-game visitor's whole visit: it walks in along a shared path, spends a random
 * number of actions idling, wandering or looking at paintings, then walks out along the same path
 * reversed and destroys itself. Start builds the visit once as a single AgentStateSequence pushed
 * onto the AgentActionSystem. The action state's enter handler pushes further objectives onto the
 * state machine from inside that sequence. The Exit's locked flag is shared by every such agent
 * and lets only one use the entry path at a time. InteractablePainting.isLocked keeps two agents
 * from picking the same painting.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(AgentActionSystem))]
public class EndGameAgentController : MonoBehaviour
{
    AgentActionSystem agentActionSystem;
    IdleSpotSelector spotSelector;

    void Start()
    {
        agentActionSystem = GetComponent<AgentActionSystem>();
        spotSelector = GetComponent<IdleSpotSelector>();
        var exit = FindObjectOfType<Exit>();

        // The integer overload of Random.Range excludes its upper bound, so this gives 5 to 17
        // actions; the lambdas below all capture this one local, so onEnter, onLeave and
        // onLateUpdate share the same count.
        int actions = Random.Range(5, 18);


        // Steps in order: walk in, go to an idle spot, repeat actions until the count runs out,
        // return to an idle spot, wait to claim the exit, walk to it, walk out, then release the
        // exit and destroy the object.
        agentActionSystem.PushObjective(new AgentStateSequence(
            new AgentActionSystem.State[]
            {
                new AgentCoroutineState(Enter),

                new AgentMoveToState(spotSelector.GetSpot()),

                new AgentCustomState()
                {
                    onEnter = new Command()
                    {
                        func = (ctx, o) =>
                        {
                            // Once the count reaches zero no new action is pushed, and the
                            // late-update check below returns false for this state.
                            if (actions <= 0)
                            {
                                return;
                            }
                            // The integer range 0..3 yields 0, 1 or 2: wait in place, visit a
                            // painting, or move to a fresh idle spot and wait.
                            switch (Random.Range(0, 3))
                            {
                                case 0:
                                    {
                                        ctx.stateMachine.PushObjective(new AgentCoroutineState(Wait));
                                    }
                                    break;
                                case 1:
                                    {
                                        // Shuffles the unlocked paintings by sorting on a random
                                        // key and takes the first; the result is null when every
                                        // painting is locked or there are none.
                                        InteractablePainting interactable = FindObjectsOfType<InteractablePainting>().Where(v => !v.isLocked).OrderBy(v => Random.Range(0.0f, 1.0f)).FirstOrDefault();

                                        // With no free painting, this falls back to the same
                                        // move-and-wait as case 2.
                                        if (interactable == null)
                                        {
                                            ctx.stateMachine.PushObjective(
                                                new AgentStateSequence(
                                                    new AgentActionSystem.State[]
                                                    {
                                                        new AgentMoveToState(spotSelector.GetSpot()),

                                                        new AgentCoroutineState(Wait),
                                                    }
                                                )
                                            );
                                        }
                                        else
                                        {
                                            // The painting is claimed at the moment it is chosen,
                                            // before the walk, so another agent's query in the
                                            // same period already skips it.
                                            interactable.isLocked = true;
                                            ctx.stateMachine.PushObjective(
                                                new AgentStateSequence(
                                                    new AgentActionSystem.State[]
                                                    {

                                                        new AgentMoveToState(interactable.interactionPoint),
                                                        new AgentTurnToMatchRotation(interactable.GetInteractionRotation(transform)),

                                                        new AgentCoroutineState(Wait),

                                                        new AgentCustomState()
                                                        {

                                                            onLeave = new Command()
                                                            {
                                                                func = (c, o) =>
                                                                {
                                                                    // Releases the painting when this state ends; since
                                                                    // its late update returns false at once, this
                                                                    // happens right after the wait and before the agent
                                                                    // walks back to an idle spot.
                                                                    interactable.isLocked = false;
                                                                }
                                                            },
                                                            onLateUpdate = new CommandB() { func = (c, o) => false }
                                                        },
                                                        new AgentMoveToState(spotSelector.GetSpot()),
                                                    }
                                                )
                                            );
                                        }
                                    }
                                    break;
                                case 2:
                                    {
                                        ctx.stateMachine.PushObjective(
                                            new AgentStateSequence(
                                                new AgentActionSystem.State[]
                                                {
                                                    new AgentMoveToState(spotSelector.GetSpot()),

                                                    new AgentCoroutineState(Wait),

                                                }
                                            )
                                        );

                                    }
                                    break;

                            }

                        }
                    },
                    onLeave = new Command()
                    {
                        func = (ctx, o) =>
                        {
                            // Each time the action state is left one action is used up, so the
                            // count and the late-update test below move together.
                            actions -= 1;
                        }
                    },
                    onLateUpdate = new CommandB()
                    {
                        func = (ctx, o) =>
                        {
                            return actions > 0;
                        }
                    }
                },

                new AgentMoveToState(spotSelector.GetSpot()),

                new AgentCustomState()
                {
                    onLateUpdate = new CommandB()
                    {
                        func = (ctx, o) =>
                        {

                            // Same wait-and-claim pattern as in Enter: while another agent holds
                            // the exit, returning true keeps this state waiting; when it is free,
                            // this agent takes it and returns false to move on.
                            if (exit.locked)
                            {
                                return true;
                            }
                            else
                            {
                                // Claimed before walking to the exit and held through Leave, so no
                                // other agent starts entering or leaving along the path meanwhile.
                                exit.locked = true;
                                return false;
                            }

                        }
                    }
                },

                new AgentMoveToState(exit.transform.position),

                new AgentCoroutineState(Leave),

                new AgentCustomState()
                {
                    onLateUpdate = new CommandB()
                    {
                        func = (ctx, o) =>
                        {
                            // Returning false ends this state at once, which runs onLeave.
                            return false;
                        }
                    },
                    onLeave = new Command()
                    {
                        func = (ctx, o) =>
                        {
                            // The exit is unlocked before Destroy so the next waiting agent can
                            // claim it.
                            exit.locked = false;
                            Destroy(gameObject);
                        }
                    }
                },
            }
        ));
    }

    void Update()
    {
        
    }

    /// <summary>
    /// Pauses a random 4 to 8 seconds; the float overload of Random.Range includes both ends.
    /// </summary>
    IEnumerator Wait(AgentActionSystem.State.Context context)
    {
        yield return new WaitForSeconds(Random.Range(4.0f, 8.0f));
    }

    IEnumerator Enter(AgentActionSystem.State.Context context)
    {
        // Polls once per frame until no other agent holds the exit, then claims it for the whole
        // walk in.
        Exit exit = GameObject.FindGameObjectWithTag("Exit").GetComponent<Exit>();
        while (exit.locked)
        {
            yield return null;
        }
        exit.locked = true;

        NavPath path = FindObjectOfType<NavPath>();
        var nodes = path.path;

        // The walk below sets the transform directly, so the animator is given the NavMeshAgent's
        // speed to play walking, and AgentAnimator and the action system are switched off so they
        // do not overwrite the position.
        GetComponentInChildren<Animator>().SetFloat("Speed", GetComponent<NavMeshAgent>().speed);
        GetComponent<AgentAnimator>().enabled = false;
        agentActionSystem.enabled = false;


        // The integer overload gives a sway frequency of 1, 2 or 3.
        float swayFrequency = Random.Range(1, 4);
        float swayDepth = Random.Range(0.1f, 0.8f);
        float swayStrength = Random.Range(0.1f, 1.5f);

        float speed = GetComponent<UnityEngine.AI.NavMeshAgent>().speed;
        // Sums the lengths between consecutive nodes; starting from nodes[0] makes the first term
        // zero. Nodes at (0,0,0), (3,0,0) and (3,0,4) give 0 + 3 + 4 = 7. The distance from the
        // agent to the first node is not counted, and the path needs at least one node.
        float totDist = 0;
        {
            Vector3 last = nodes[0].position;
            foreach (var node in nodes)
            {
                totDist += Vector3.Distance(last, node.position);
                last = node.position;
            }
        }

        float epoch = Time.time;
        Vector3 lastPath = transform.position;
        foreach (Transform node in nodes)
        {

            float dist = Vector3.Distance(lastPath, node.position);
            // Turns seconds into a fraction of this segment: a 6-unit segment at speed 2 gives 2 /
            // 6 ≈ 0.33 per second, so elapsed reaches 1 after 3 seconds.
            float timeScale = speed / dist;
            float start = Time.time;
            float elapsed = 0f;

            while ((elapsed = (Time.time - start) * timeScale) < 1f)
            {

                // Progress over the whole path, measured from when the walk began, so the sway
                // phase carries on smoothly from one segment to the next.
                float totElapsed = (Time.time - epoch) * speed / totDist;
                // The cross product of the segment direction with up is a horizontal sideways
                // vector; the nested sines stay within -1..1, so the sway never moves the agent
                // more than 0.13 units off the straight line.
                Vector3 target = Vector3.Lerp(lastPath, node.position, elapsed) + Vector3.Cross((node.position - lastPath).normalized, Vector3.up) * Mathf.Sin(Mathf.Sin(Mathf.Sin(totElapsed * swayFrequency * Mathf.PI) * swayDepth * Mathf.PI) * swayStrength * Mathf.PI) * 0.13f;

                // The vertical part of the segment is projected out, so the agent faces along the
                // path but stays upright on slopes.
                transform.rotation = Quaternion.LookRotation((node.position - lastPath - Vector3.Project(node.position - lastPath, Vector3.up)).normalized, Vector3.up);
                transform.position = target;
                yield return null;

            }
            // The next segment starts from the node's exact position, not from where the last
            // frame left the agent.
            lastPath = node.position;
        }

        // Hands control back to navigation and animation after the last node and frees the path
        // for the next agent.
        agentActionSystem.enabled = true;
        GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = true;
        GetComponent<AgentAnimator>().enabled = true;
        exit.locked = false;


    }

    /// <summary>
    /// Walks the entry path backwards with the same sway motion. The exit is not released here; the
    /// final state in Start releases it when it is left.
    /// </summary>
    IEnumerator Leave(AgentActionSystem.State.Context context)
    {
        GetComponent<AgentAnimator>().enabled = false;
        agentActionSystem.enabled = false;
        NavPath path = FindObjectOfType<NavPath>();
        // LINQ Reverse gives a sequence; ToArray makes it indexable so nodes[0] below is the old
        // last node.
        var nodes = path.path.Reverse().ToArray();

        GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = false;
        GetComponentInChildren<Animator>().SetFloat("Speed", GetComponent<NavMeshAgent>().speed);


        float swayFrequency = UnityEngine.Random.Range(1, 4);
        float swayDepth = UnityEngine.Random.Range(0.1f, 0.8f);
        float swayStrength = UnityEngine.Random.Range(0.1f, 1.5f);

        float speed = GetComponent<UnityEngine.AI.NavMeshAgent>().speed;
        float totDist = 0;
        {
            Vector3 last = nodes[0].position;
            foreach (var node in nodes)
            {
                totDist += Vector3.Distance(last, node.position);
                last = node.position;
            }
        }

        float epoch = Time.time;
        Vector3 lastPath = transform.position;
        foreach (Transform node in nodes)
        {

            float dist = Vector3.Distance(lastPath, node.position);
            float timeScale = speed / dist;
            float start = Time.time;
            float elapsed = 0f;

            while ((elapsed = (Time.time - start) * timeScale) < 1f)
            {

                float totElapsed = (Time.time - epoch) * speed / totDist;
                Vector3 target = Vector3.Lerp(lastPath, node.position, elapsed) + Vector3.Cross((node.position - lastPath).normalized, Vector3.up) * Mathf.Sin(Mathf.Sin(Mathf.Sin(totElapsed * swayFrequency * Mathf.PI) * swayDepth * Mathf.PI) * swayStrength * Mathf.PI) * 0.13f;

                transform.rotation = Quaternion.LookRotation((node.position - lastPath - Vector3.Project(node.position - lastPath, Vector3.up)).normalized, Vector3.up);
                transform.position = target;
                yield return null;

            }
            lastPath = node.position;
        }

        // The NavMeshAgent stays disabled here, since the agent is destroyed by the next state.
        agentActionSystem.enabled = true;
        GetComponent<AgentAnimator>().enabled = true;


    }
}
