/*
 * Drives one agent through a stack of states. Unity's Update, FixedUpdate and LateUpdate call the
 * matching method of the top state, and a false return from any of them marks that state for
 * popping in LateUpdate. Pushes are queued and applied at the end of LateUpdate, after any pop,
 * while the stop methods act at once. States share a Context built in Start, and the component
 * lists itself with the Player while it exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UnityEngine.AI.NavMeshAgent))]
[AddComponentMenu("")]
//Stack-based state machine driving a single agent; only the top state is updated
public class AgentActionSystem : MonoBehaviour
{
    /// <summary>
    /// The top is the running state. States beneath it are suspended and, except after a silent
    /// stop, get OnEnter again when they return to the top.
    /// </summary>
    private Stack<State> objectives = new Stack<State>();
    private Queue<StateCommand> addedObjectives = new Queue<StateCommand>();

    /// <summary>
    /// Set by any false return during a frame and cleared when a push, pop or by-the-book stop
    /// changes the top, so a finished state's flag never pops the state that replaces it.
    /// </summary>
    private bool shouldPopState = false;
    private State.Context stateContext;

    private void Awake()
    {
        MonoSingleton<Player>.Instance.CurrentActionSystems.Add(this);
    }

    private void OnDestroy()
    {
        if (MonoSingleton<Player>.Instance)
        {
            MonoSingleton<Player>.Instance.CurrentActionSystems.Remove(this);
        }
    }

    #region Public Methods
    public void PushObjective(State state)
    {
        //Delay action until an appropriate point
        addedObjectives.Enqueue(new StateCommand() { obj = state, action = PushObjective_Internal });
    }

    /// <summary>
    /// Runs only from the LateUpdate drain. The old top gets OnLeave before the new state is pushed
    /// and entered.
    /// </summary>
    private void PushObjective_Internal(State state)
    {
        if (objectives.Count > 0)
            objectives.Peek().OnLeave(stateContext);

        objectives.Push(state);
        objectives.Peek().OnEnter(stateContext);

        shouldPopState = false;
    }

    /// <summary>
    /// Acts immediately instead of being queued. With byTheBook false the state is dropped
    /// silently: it gets no OnLeave, the state beneath gets no OnEnter, and the pending-pop flag
    /// keeps its value.
    /// </summary>
    public void StopCurrentObjective(bool byTheBook = true)
    {
        if (objectives.Count > 0)
        {
            var currentState = objectives.Pop();

            if (byTheBook)
            {
                currentState.OnLeave(stateContext);

                if (objectives.Count > 0)
                    objectives.Peek().OnEnter(stateContext);

                shouldPopState = false;
            }
        }
    }

    /// <summary>
    /// With byTheBook, each state that comes to the top briefly gets OnEnter before it too is
    /// popped and left. Queued pushes survive and are applied in the next LateUpdate.
    /// </summary>
    public void StopAllObjectives(bool byTheBook = true)
    {
        while (objectives.Count > 0)
        {
            var currentState = objectives.Pop();

            if (byTheBook)
            {
                currentState.OnLeave(stateContext);

                //There shouldnt really be any but just to be sure
                if (objectives.Count > 0)
                    objectives.Peek().OnEnter(stateContext);
            }
        }

        shouldPopState = false;
    }

    #endregion

    #region Private Methods

    private void Start()
    {
        stateContext = new State.Context()
        {
            navAgent = GetComponent<UnityEngine.AI.NavMeshAgent>(),
            stateMachine = this
        };

        gameObject.AddComponent<AgentAnimator>();
    }

    private void Update()
    {
        if (objectives.Count > 0)
            shouldPopState |= !objectives.Peek().Update(stateContext);
    }

    private void FixedUpdate()
    {
        if (objectives.Count > 0)
            shouldPopState |= !objectives.Peek().FixedUpdate(stateContext);
    }

    private void LateUpdate()
    {
        if (objectives.Count > 0)
        {
            shouldPopState |= !objectives.Peek().LateUpdate(stateContext);

            // At most one state is popped per frame.
            if (shouldPopState && objectives.Count > 0)
            {
                objectives.Pop().OnLeave(stateContext);

                if (objectives.Count > 0)
                    objectives.Peek().OnEnter(stateContext);

                shouldPopState = false;
            }
        }

        // Example: state A returns false and pushed B during the same frame. A is popped, the
        // state below is entered and then left again, and B goes on top.
        while(addedObjectives.Count > 0)
        {
            var obj = addedObjectives.Dequeue();
            obj.action(obj.obj);
        }
    }

    #endregion

    #region State

    /// <summary>
    /// Returning true from an update keeps the state running. The base versions always return true,
    /// so a state ends only through an override that returns false or a stop call.
    /// </summary>
    public abstract class State
    {
        protected State() { }

        //Primary update aligned with Unity Update
        public virtual bool Update(Context context)
        {
            return true;
        }

        //Updates aligned with Unity FixedUpdate
        public virtual bool FixedUpdate(Context context)
        {
            return true;
        }

        //Secondary update which runs after the main Update loop of all classes has been ran
        public virtual bool LateUpdate(Context context)
        {
            return true;
        }

        //Called when the object is placed on top of the stack
        public virtual void OnEnter(Context context) { }

        //Called when the object is no longer on top of the stack
        public virtual void OnLeave(Context context) { }

        public class Context
        {
            public Context() { }

            public UnityEngine.AI.NavMeshAgent navAgent { get; set; }
            public AgentActionSystem stateMachine { get; set; }
        }
    }
    # endregion

    #region StateCommand
    private class StateCommand
    {
        public State obj;
        public Action<State> action;
    }
    #endregion
}
