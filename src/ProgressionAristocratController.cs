/*
 * Coroutines that script a critic agent, each taking an AgentActionSystem context. ViewPainting
 * shows timed speech bubbles about the target painting. Enter and Leave walk the agent along the
 * act's NavPath, forwards and in reverse, by moving the transform directly with a sideways sway.
 * During the walk the action system is switched off and then back on. Enter also treats the
 * scene's Exit as a lock, so it waits until the Exit is free, holds it while walking and releases
 * it at the end.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.AI;

[RequireComponent(typeof(AgentActionSystem))]
public class ProgressionAristocratController : MonoBehaviour
{
    // Public Events
    public class OpenInviteEvent : UnityEvent<Sprite, string, UnityAction<WinUI>> { }
    /// <summary>
    /// Subscribers get a sprite, a string and a callback that receives a WinUI.
    /// </summary>
    public readonly OpenInviteEvent OnOpenInvite = new OpenInviteEvent();

    // Private fields
    private AgentActionSystem agentActionSystem;

    [SerializeField]
    private string luaFile;

    [SerializeField]
    private Sprite sprite;

    [SerializeField]
    private string nextLevel;

    [HideInInspector]
    public InteractablePainting target;

    private void Start()
    {
        agentActionSystem = GetComponent<AgentActionSystem>();
    }

    private void Update()
    {
    }

    IEnumerator ViewPainting(AgentActionSystem.State.Context context)
    {
        yield return new WaitForSeconds(1f);

        SpeechBubbleInstance firstComment = UISystem.instance.speechManager.CreateTimedBubble("The Critic", string.Empty, 2f, sprite);
        // Both bubbles show the painting currently held by the target, so target must be set
        // before this runs.
        firstComment.SetPainting(target.container.GetPainting().source, target.container.GetPainting().isPortrait);
        firstComment.StartCoroutine(firstComment.PlaySequence(transform));
        yield return new WaitForSeconds(3f);

        SpeechBubbleInstance secondComment = UISystem.instance.speechManager.CreateTimedBubble("The Critic", "I see.", 5f, sprite);
        secondComment.SetPainting(target.container.GetPainting().source, target.container.GetPainting().isPortrait);
        secondComment.StartCoroutine(secondComment.PlaySequence(transform));
        yield return new WaitForSeconds(2f);
    }

    IEnumerator Enter(AgentActionSystem.State.Context context) {
        Exit exit = GameObject.FindGameObjectWithTag("Exit").GetComponent<Exit>();
        // Waits one frame at a time until the lock is free, then takes it, so only one agent walks
        // in at a time.
        while (exit.locked) {
            yield return null;
        }

        exit.locked = true;
        Transform[] nodes = ActManager.inst
            .GetComponentInChildren<NavPath>().path;

        GetComponentInChildren<Animator>().SetFloat("Speed", GetComponent<NavMeshAgent>().speed);
        agentActionSystem.enabled = false;


        // The int overload excludes its maximum, so the frequency is 1, 2 or 3; the float ranges
        // include both ends.
        var swayFrequency = Random.Range(1, 4);
        var swayDepth = Random.Range(0.1f, 0.8f);
        var swayStrength = Random.Range(0.1f, 1.5f);

        // Figure total distance
        var speed = GetComponent<NavMeshAgent>().speed;

        // Sums the gaps from the first node onward; the first gap is zero, and the stretch from
        // the current position to the first node is not included.
        var totDist = 0f;

        {
            var last = nodes[0].position;
            foreach (var node in nodes)
            {
                totDist += Vector3.Distance(last, node.position);
                last = node.position;
            }
        }

        var epoch = Time.time;

        var lastPath = transform.position;
        foreach (var node in nodes)
        {
            var dist = Vector3.Distance(lastPath, node.position);
            // Segment progress runs from 0 to 1 in dist / speed seconds; for example, 4 units at
            // speed 2 take 2 seconds. A zero-length segment gives 0 times infinity, which is NaN,
            // so the comparison fails and the segment is skipped.
            var timeScale = speed / dist;
            var start = Time.time;
            for (var elapsed = (Time.time - start) * timeScale; elapsed < 1; elapsed = (Time.time - start) * timeScale)
            {
                var totElapsed = (Time.time - epoch) * speed / totDist;
                // Adds a sideways offset of at most 0.13 units, perpendicular to the segment. It
                // oscillates with nested sines of overall path progress, shaped by the random sway
                // values.
                var target = Vector3.Lerp(lastPath, node.position, elapsed) + Vector3.Cross((node.position - lastPath).normalized, Vector3.up) * Mathf.Sin(Mathf.Sin(Mathf.Sin(totElapsed * swayFrequency * Mathf.PI) * swayDepth * Mathf.PI) * swayStrength * Mathf.PI) * .13f;
                // Faces the horizontal part of the segment direction, so height changes do not
                // tilt the agent.
                transform.rotation = Quaternion.LookRotation((node.position - lastPath - Vector3.Project(node.position - lastPath, Vector3.up)).normalized, Vector3.up);
                transform.position = target;
                yield return null;
            }

            lastPath = node.position;
        }
        agentActionSystem.enabled = true;
        GetComponent<NavMeshAgent>().enabled = true;
        exit.locked = false;
    }

    IEnumerator Leave(AgentActionSystem.State.Context context)
    {
        Debug.Log("LEAVING");
        GetComponent<AgentAnimator>().enabled = false;
        agentActionSystem.enabled = false;
        Transform[] nodes = ActManager
            .inst.GetComponentInChildren<NavPath>()
            .path.Reverse().ToArray();

        // Disabling the NavMeshAgent lets the coroutine place the transform directly; its speed is
        // still read afterwards.
        GetComponent<NavMeshAgent>().enabled = false;

        GetComponentInChildren<Animator>().SetFloat("Speed", GetComponent<NavMeshAgent>().speed);

        var swayFrequency = Random.Range(1, 4);
        var swayDepth = Random.Range(0.1f, 0.8f);
        var swayStrength = Random.Range(0.1f, 1.5f);

        // Figure total distance
        var speed = GetComponent<NavMeshAgent>().speed;

        var totDist = 0f;

        {
            var last = nodes[0].position;
            foreach (var node in nodes)
            {
                totDist += Vector3.Distance(last, node.position);
                last = node.position;
            }
        }

        var epoch = Time.time;

        var lastPath = transform.position;
        foreach (var node in nodes)
        {
            var dist = Vector3.Distance(lastPath, node.position);
            var timeScale = speed / dist;
            var start = Time.time;
            for (var elapsed = (Time.time - start) * timeScale; elapsed < 1; elapsed = (Time.time - start) * timeScale)
            {
                var totElapsed = (Time.time - epoch) * speed / totDist;
                // Uses the same sway as Enter, here over the reversed node order.
                var target = Vector3.Lerp(lastPath, node.position, elapsed) + Vector3.Cross((node.position - lastPath).normalized, Vector3.up) * Mathf.Sin(Mathf.Sin(Mathf.Sin(totElapsed * swayFrequency * Mathf.PI) * swayDepth * Mathf.PI) * swayStrength * Mathf.PI) * .13f;
                transform.rotation = Quaternion.LookRotation((node.position - lastPath - Vector3.Project(node.position - lastPath, Vector3.up)).normalized, Vector3.up);
                transform.position = target;
                yield return null;
            }

            lastPath = node.position;
        }
        agentActionSystem.enabled = true;
        GetComponent<AgentAnimator>().enabled = true;
    }
}
