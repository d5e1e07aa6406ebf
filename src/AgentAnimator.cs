/*
 * Feeds the nav agent's speed into the child Animator's Speed float every frame, and looks for the
 * Animator again on frames where none was found.
 */
using UnityEngine;

[RequireComponent(typeof(UnityEngine.AI.NavMeshAgent))]
public class AgentAnimator : MonoBehaviour
{
    private Animator anim;
    private UnityEngine.AI.NavMeshAgent navAgent;

    private void Start()
    {
        anim = GetComponentInChildren<Animator>();
        navAgent = GetComponent<UnityEngine.AI.NavMeshAgent>();
    }

    protected virtual void Update()
    {
        if (anim != null)
            anim.SetFloat("Speed", navAgent.velocity.magnitude);
        else
            anim = GetComponentInChildren<Animator>();
    }
}
