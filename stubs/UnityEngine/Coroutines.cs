// Stand-in for the engine: coroutines and the yield instructions they wait on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Runs coroutines by polling: Start advances a routine to its first yield, Step resumes once
    /// per frame each one whose awaited value is ready, and Finish resumes parents waiting on a
    /// nested routine as it ends, unless they already advanced this frame.
    /// </summary>
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal object waitingOn;
        internal float resumeAt;
        internal bool done;
        internal int lastFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

        internal bool Ready()
        {
            switch (waitingOn)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= resumeAt;
                case Coroutine c: return c.done;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case AsyncOperation op: return op.isDone;
                // WaitForEndOfFrame lands here, so the coroutine resumes in the next frame's Step,
                // whereas Unity resumes it at the end of the same frame.
                default: return true;
            }
        }
    }

    static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            if (routine == null) { co.done = true; return co; }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                co.done = true;
                return co;
            }
            running.Add(co);
            Advance(co);
            return co;
        }

        /// <summary>Runs a coroutine to its next yield and records what it waits on.</summary>
        static void Advance(Coroutine co)
        {
            co.lastFrame = Time.frameCount;
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more) { Finish(co); return; }

            object yielded = co.routine.Current;
            if (yielded is IEnumerator nested && !(yielded is CustomYieldInstruction)) yielded = Start(co.owner, nested);
            co.waitingOn = yielded;
            if (yielded is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            running.Remove(co);
            foreach (var parent in running.Where(p => p.waitingOn == co && !p.done).ToList())
                if (parent.lastFrame != Time.frameCount) Advance(parent);
        }

        internal static void Step()
        {
            foreach (var co in running.ToList())
            {
                if (co.done || co.lastFrame == Time.frameCount) continue;
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) { Kill(co); continue; }
                if (co.Ready()) Advance(co);
            }
        }

        static void Kill(Coroutine co)
        {
            co.done = true;
            running.Remove(co);
        }

        internal static void Stop(Coroutine co)
        {
            if (co != null) Kill(co);
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in running.Where(c => c.owner == (object)owner && c.routine == routine).ToList()) Kill(co);
        }

        internal static void StopAll(MonoBehaviour owner, bool onlyInactive = false)
        {
            if (onlyInactive && owner.gameObject != null && owner.gameObject.activeInHierarchy) return;
            foreach (var co in running.Where(c => ReferenceEquals(c.owner, owner)).ToList()) Kill(co);
        }
    }
}
