// Stand-in for the engine: the player loop. The host and the tests drive it through EngineLoop: boot,
// one frame with a given delta, or a run of some seconds.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Drives the player loop: each Frame advances the clocks, runs pending Starts, then as many
    /// FixedUpdates as fit the elapsed time, then Update, coroutines, navigation, audio, animation,
    /// LateUpdate and OnGUI, and finally the timed destroys. Activation and enable changes send
    /// Awake, OnEnable and OnDisable at once through Activate and Deactivate. The attribute
    /// declared here takes no load type, unlike Unity's, and Boot runs every static method marked
    /// with it after the first scene loads.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute { }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
    }

    /// <summary>What the host or a test calls to run the game: boot, frames, quitting.</summary>
    public static class EngineLoop
    {
        /// <summary>Loads the first scene, then runs each [RuntimeInitializeOnLoadMethod] of the game assembly once,
        /// as the engine does at start.</summary>
        public static void Boot(Assembly game, string firstScene)
        {
            SceneManager.LoadFirst(firstScene);
            foreach (var m in game.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                         .Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))))
            {
                try { m.Invoke(null, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }

        /// <summary>One frame of the player loop, with the given real time since the last one.</summary>
        public static void Frame(float delta) => Engine.Frame(delta);

        /// <summary>Runs frames of the given delta for the given real seconds, or until the game quits.</summary>
        public static void Run(float seconds, float delta = 1f / 30f)
        {
            for (float t = 0; t < seconds - 1e-4f && !Application.quitRequested; t += delta) Engine.Frame(delta);
        }

        /// <summary>Ends the run as the engine does on quit: OnApplicationQuit, then the preferences are written.</summary>
        public static void Shutdown()
        {
            foreach (var go in Engine.LiveObjects().ToList())
                foreach (var c in go.components.OfType<MonoBehaviour>().ToList())
                    Messages.Invoke(c, "OnApplicationQuit");
            PlayerPrefs.Save();
        }
    }

    static class Engine
    {
        static readonly List<GameObject> live = new List<GameObject>();
        static readonly List<(Object obj, float at)> toDestroy = new List<(Object, float)>();
        internal static bool BuildingAsset;
        static float fixedTime;

        internal static IEnumerable<GameObject> LiveObjects() => live.Where(g => !g.destroyed).ToList();
        internal static void Register(GameObject go) => live.Add(go);

        internal static void ComponentAdded(Component c)
        {
            if (c is Behaviour b && c.gameObject.activeInHierarchy && !Cloner.Cloning) Activate(b);
        }

        static void Activate(Behaviour b)
        {
            if (!(b is MonoBehaviour) || !b) return;
            if (!b.awoken) { b.awoken = true; Messages.Invoke(b, "Awake"); }
            if (b.enabled && b && b.gameObject.activeInHierarchy && !b.enabledCalled)
            {
                b.enabledCalled = true;
                Messages.Invoke(b, "OnEnable");
            }
        }

        static void Deactivate(Behaviour b)
        {
            if (!b.enabledCalled) return;
            b.enabledCalled = false;
            if (b is MonoBehaviour mb) Coroutines.StopAll(mb, onlyInactive: true);
            Messages.Invoke(b, "OnDisable");
        }

        /// <summary>Sends Awake, OnEnable or OnDisable to a tree whose active state may have changed.</summary>
        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (go.isAsset || Cloner.Cloning) return;
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            if (now) { Awaken(go); return; }
            foreach (var t in Tree(go.transform).ToList())
                foreach (var b in t.gameObject.components.OfType<Behaviour>().ToList()) Deactivate(b);
        }

        /// <summary>Brings a freshly cloned or built tree to life.</summary>
        internal static void Awaken(GameObject root)
        {
            if (!root.activeInHierarchy) return;
            foreach (var t in Tree(root.transform).ToList())
                if (t.gameObject.activeInHierarchy)
                    foreach (var b in t.gameObject.components.OfType<Behaviour>().ToList()) Activate(b);
        }

        internal static IEnumerable<Transform> Tree(Transform t)
        {
            yield return t;
            foreach (var c in t.Children())
                foreach (var d in Tree(c)) yield return d;
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.gameObject.isAsset || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) Activate(b); else Deactivate(b);
        }

        internal static void ScheduleDestroy(Object obj, float t) => toDestroy.Add((obj, Time.time + t));

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var t in Tree(go.transform).Reverse().ToList())
                {
                    foreach (var c in t.gameObject.components.ToList()) TearDown(c);
                    t.gameObject.destroyed = true;
                }
                go.transform.DetachFromParent();
                live.RemoveAll(g => g.destroyed);
            }
            else if (obj is Transform tr) DestroyNow(tr.gameObject);
            else if (obj is Component c)
            {
                TearDown(c);
                c.gameObject?.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        /// <summary>OnDisable and OnDestroy for a live behaviour, its coroutines stopped, then the component is gone.</summary>
        static void TearDown(Component c)
        {
            if (c is Behaviour b && c.gameObject != null && !c.gameObject.isAsset)
            {
                if (c.gameObject.activeInHierarchy) Deactivate(b);
                if (b.awoken) Messages.Invoke(b, "OnDestroy");
            }
            if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
            c.destroyed = true;
        }

        /// <summary>Destroys every object of a scene, as unloading it does.</summary>
        internal static void UnloadObjects(Scene scene)
        {
            foreach (var go in LiveObjects().Where(g => g.transform.parent == null && g.scene == scene).ToList()) DestroyNow(go);
        }

        static void Broadcast(string message)
        {
            foreach (var go in LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components.ToList())
                    if (c is MonoBehaviour b && b.enabled && b.started && b && go.activeInHierarchy) Messages.Invoke(b, message);
            }
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 16; pass++)
            {
                var pending = LiveObjects().Where(g => g.activeInHierarchy)
                    .SelectMany(g => g.components.OfType<MonoBehaviour>())
                    .Where(b => b.awoken && !b.started && b.enabled).ToList();
                if (pending.Count == 0) return;
                foreach (var b in pending)
                {
                    if (!b || b.started || !b.isActiveAndEnabled) continue;
                    b.started = true;
                    Messages.Invoke(b, "Start");
                }
            }
        }

        internal static void Frame(float delta)
        {
            Time.unscaledDeltaTime = delta;
            Time.realtimeSinceStartup += delta;
            Time.deltaTime = delta * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.frameCount++;

            RunStarts();

            float frameDelta = Time.deltaTime;
            // No cap like Unity's Time.maximumDeltaTime applies here, so a long frame runs every
            // fixed step it covers: a delta of 1 s at the default 0.02 gives 50 FixedUpdates.
            while (fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
            }
            Time.deltaTime = frameDelta;

            Broadcast("Update");
            Coroutines.Step();
            AI.NavMeshAgent.StepAll();
            AudioSource.StepAll(delta);
            Animator.StepAll();
            Broadcast("LateUpdate");
            // OnGUI is sent once per frame here, while Unity calls it once for each GUI event,
            // several times a frame.
            Broadcast("OnGUI");

            foreach (var (obj, at) in toDestroy.Where(d => d.at <= Time.time).ToList())
            {
                toDestroy.Remove((obj, at));
                DestroyNow(obj);
            }
            SceneManager.EndOfFrame();
            Input.EndOfFrame();
        }
    }
}
