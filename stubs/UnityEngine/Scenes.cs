// Stand-in for the engine: scenes. A loaded scene holds nothing; the objects a scene would hold are
// built by whoever runs the game (the host or a test).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal Action onComplete;
        internal int readyFrame;
        bool completed;

        public bool allowSceneActivation { get; set; } = true;
        public float progress => isDone ? 1f : allowSceneActivation ? 0f : 0.9f;

        /// <summary>Done on a later frame than the one it was started on, once activation is allowed.</summary>
        public bool isDone
        {
            get
            {
                if (!completed && Time.frameCount >= readyFrame && allowSceneActivation)
                {
                    completed = true;
                    onComplete?.Invoke();
                }
                return completed;
            }
        }

        internal AsyncOperation() { readyFrame = Time.frameCount + 1; }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Func<Object> load;
        Object loaded;
        public Object asset => isDone ? loaded ?? (loaded = load()) : null;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        internal int handle;
        internal string sceneName;

        public string name => sceneName;
        public bool isLoaded => SceneManager.loaded.Contains(this);
        public bool IsValid() => handle != 0;
        public int buildIndex => -1;

        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public bool Equals(Scene o) => handle == o.handle;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => handle;
        public override string ToString() => sceneName;
    }

    public static class SceneManager
    {
        static int nextHandle;
        internal static readonly List<Scene> loaded = new List<Scene>();
        static Scene active;
        static readonly List<AsyncOperation> pending = new List<AsyncOperation>();
        internal static readonly Scene dontDestroyOnLoadScene = new Scene { handle = -1, sceneName = "DontDestroyOnLoad" };

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;

        public static int sceneCount => loaded.Count;
        public static Scene GetActiveScene() => active;
        public static Scene GetSceneAt(int index) => loaded[index];
        public static Scene GetSceneByName(string name) => loaded.FirstOrDefault(s => s.name == name);

        public static bool SetActiveScene(Scene scene)
        {
            if (!loaded.Contains(scene)) return false;
            active = scene;
            return true;
        }

        public static Scene CreateScene(string name)
        {
            var s = new Scene { handle = ++nextHandle, sceneName = name };
            loaded.Add(s);
            return s;
        }

        /// <summary>Loads on the next frame, as the engine does.</summary>
        public static void LoadScene(string name) => LoadScene(name, LoadSceneMode.Single);
        public static void LoadScene(string name, LoadSceneMode mode) => LoadSceneAsync(name, mode);

        public static AsyncOperation LoadSceneAsync(string name) => LoadSceneAsync(name, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            op.onComplete = () => Load(name, mode);
            pending.Add(op);
            return op;
        }

        internal static void LoadFirst(string name) => Load(name, LoadSceneMode.Single);

        static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var s in loaded.ToList()) Unload(s);
            var scene = CreateScene(name);
            if (mode == LoadSceneMode.Single || !active.IsValid()) active = scene;
            Debug.Log("Loaded scene " + name);
            sceneLoaded?.Invoke(scene, mode);
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            Unload(scene);
            return new AsyncOperation();
        }

        static void Unload(Scene scene)
        {
            if (!loaded.Remove(scene)) return;
            Engine.UnloadObjects(scene);
            if (active == scene) active = loaded.LastOrDefault();
            sceneUnloaded?.Invoke(scene);
        }

        /// <summary>Finishes the loads whose time has come.</summary>
        internal static void EndOfFrame()
        {
            foreach (var op in pending.ToList())
                if (op.isDone) pending.Remove(op);
        }
    }
}
