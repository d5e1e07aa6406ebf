// Stand-in for the engine: camera, box-collider raycasts, animator parameters, audio state and
// straight-line navigation. Nothing is drawn or heard; the state is kept as the engine keeps it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main => allCameras.FirstOrDefault(c => c.CompareTag("MainCamera"));
        public static Camera[] allCameras =>
            Object.FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled).ToArray();

        public int cullingMask { get; set; } = -1;
        public float fieldOfView { get; set; } = 60f;
        public RenderTexture targetTexture { get; set; }

        public void Render() { }

        /// <summary>A ray from the camera through a screen point, from its pose and vertical field of view.</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float tan = Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float aspect = Screen.width / (float)Screen.height;
            var local = new Vector3((2f * pos.x / Screen.width - 1f) * tan * aspect, (2f * pos.y / Screen.height - 1f) * tan, 1f);
            // The ray starts at the camera's position, where Unity starts it on the near clip
            // plane. The viewport is always the whole screen, not the camera's pixel rect or
            // target texture.
            return new Ray(transform.position, transform.rotation * local);
        }
    }

    public class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
    }

    public abstract class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get; set; }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        /// <summary>
        /// The layer mask here is -1, so every layer counts. Unity's default,
        /// Physics.DefaultRaycastLayers, leaves out the Ignore Raycast layer.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, Mathf.Infinity, -1);

        /// <summary>The nearest enabled box collider on the masked layers that the ray passes through.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float best = maxDistance;
            bool found = false;
            foreach (var box in Object.FindObjectsOfType<BoxCollider>())
            {
                if (!box.enabled || (layerMask & (1 << box.gameObject.layer)) == 0) continue;
                Transform t = box.transform;
                Vector3 origin = t.InverseTransformPoint(ray.origin) - box.center;
                Vector3 dir = t.InverseTransformPoint(ray.origin + ray.direction) - box.center - origin;
                Vector3 half = box.size * 0.5f;
                if (!Slab(origin.x, dir.x, half.x, out float n0, out float f0) || !Slab(origin.y, dir.y, half.y, out float n1, out float f1)
                    || !Slab(origin.z, dir.z, half.z, out float n2, out float f2)) continue;
                float near = Math.Max(n0, Math.Max(n1, n2)), far = Math.Min(f0, Math.Min(f1, f2));
                if (near > far || far < 0) continue;
                // When the origin is inside a box, near is negative, so the hit is the origin
                // itself at distance 0. Unity does not report a collider that contains the ray's
                // origin.
                Vector3 point = ray.origin + ray.direction * Math.Max(near, 0);
                float distance = Vector3.Distance(ray.origin, point);
                if (distance > best) continue;
                best = distance;
                hitInfo = new RaycastHit { point = point, distance = distance, collider = box };
                found = true;
            }
            return found;
        }

        static bool Slab(float o, float d, float half, out float near, out float far)
        {
            if (Math.Abs(d) < 1e-9f) { near = float.NegativeInfinity; far = float.PositiveInfinity; return Math.Abs(o) <= half; }
            float a = (-half - o) / d, b = (half - o) / d;
            near = Math.Min(a, b); far = Math.Max(a, b);
            return true;
        }
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        /// <summary>
        /// Only the exact stored name matches here. Unity's IsName also accepts the name prefixed
        /// by its layer, such as "Base Layer.Run".
        /// </summary>
        public bool IsName(string name) => state == name;
    }

    /// <summary>Keeps its parameters as a controller would; a trigger lasts until the animator's next update.</summary>
    public class Animator : Behaviour
    {
        static readonly List<Animator> all = new List<Animator>();
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly HashSet<string> triggers = new HashSet<string>();
        string state = "";

        public Animator() { lock (all) all.Add(this); }

        /// <summary>
        /// Any name is stored, whether or not a controller would define it. Unity warns that the
        /// parameter does not exist and stores nothing.
        /// </summary>
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => triggers.Contains(name) || parameters.TryGetValue(name, out var v) && v is bool b && b;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;
        public void SetTrigger(string name) => triggers.Add(name);
        public void ResetTrigger(string name) => triggers.Remove(name);
        public void Play(string stateName) => state = stateName;
        public bool IsInTransition(int layerIndex) => false;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { state = state };

        internal static void StepAll()
        {
            lock (all)
            {
                all.RemoveAll(a => a.destroyed || a.gameObject == null || a.gameObject.destroyed);
                // Every trigger is cleared on each step, whether used or not. In Unity a trigger
                // stays set until a transition consumes it or ResetTrigger is called.
                foreach (var a in all.Where(a => a.isActiveAndEnabled)) a.triggers.Clear();
            }
        }
    }

    public class Animation : Behaviour { }

    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

    public class AudioClip : Object
    {
        [SerializeField] float m_Length;
        public float length { get => m_Length; set => m_Length = value; }
        public AudioDataLoadState loadState { get; private set; } = AudioDataLoadState.Unloaded;
        public bool LoadAudioData() { loadState = AudioDataLoadState.Loaded; return true; }
    }

    public static class AudioSettings
    {
        public static double dspTime => Time.realtimeSinceStartup;
    }

    /// <summary>Play state of a source: a clip plays for its length at its pitch, or until stopped.</summary>
    public class AudioSource : Behaviour
    {
        static readonly List<AudioSource> all = new List<AudioSource>();
        double scheduledAt = -1;
        float playTime;

        public AudioSource() { lock (all) all.Add(this); }

        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] float m_PanStereo;
        [SerializeField] float m_SpatialBlend;
        [SerializeField] bool m_Loop;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = value; }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public float panStereo { get => m_PanStereo; set => m_PanStereo = value; }
        public float spatialBlend { get => m_SpatialBlend; set => m_SpatialBlend = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool isPlaying { get; private set; }
        /// <summary>The last clip played as a one-shot, for a test to read.</summary>
        public AudioClip lastOneShot { get; private set; }

        public void Play() { isPlaying = clip != null; playTime = 0; scheduledAt = -1; }
        public void PlayScheduled(double time) { Play(); scheduledAt = time; }
        public void Stop() { isPlaying = false; scheduledAt = -1; }
        public void PlayOneShot(AudioClip clip) => lastOneShot = clip;
        public void PlayOneShot(AudioClip clip, float volumeScale) => lastOneShot = clip;

        internal static void StepAll(float delta)
        {
            lock (all)
            {
                all.RemoveAll(a => a.destroyed || a.gameObject == null || a.gameObject.destroyed);
                foreach (var a in all.Where(a => a.isPlaying && a.isActiveAndEnabled))
                {
                    if (a.scheduledAt > AudioSettings.dspTime) continue;
                    a.playTime += delta * a.pitch;
                    if (!a.loop && a.playTime >= a.clip.length) a.isPlaying = false;
                }
            }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> exposed = new Dictionary<string, float>();
        /// <summary>
        /// Any name is stored and true is returned, where Unity returns false for a parameter the
        /// mixer does not expose. GetFloat here is false for a name never set, where Unity reads
        /// the exposed parameter's current value.
        /// </summary>
        public bool SetFloat(string name, float value) { exposed[name] = value; return true; }
        public bool GetFloat(string name, out float value) => exposed.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; set; } = new AudioMixer();
    }

    public class AudioMixerSnapshot : Object
    {
        /// <summary>The snapshot most recently transitioned to, for a test to read.</summary>
        public static AudioMixerSnapshot lastTransitioned { get; private set; }
        public void TransitionTo(float timeToReach) => lastTransitioned = this;
    }
}

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; internal set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>The whole world is walkable: a sample finds the point itself.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }

        public static int GetAreaFromName(string areaName) => areaName == "Walkable" ? 0 : areaName == "Not Walkable" ? 1 : areaName == "Jump" ? 2 : -1;
    }

    public class NavMeshObstacle : Behaviour { }

    /// <summary>Walks its transform straight to the destination at its speed, turning to face the way it goes.</summary>
    public class NavMeshAgent : Behaviour
    {
        static readonly List<NavMeshAgent> all = new List<NavMeshAgent>();
        Vector3 target;

        public NavMeshAgent() { lock (all) all.Add(this); }

        [SerializeField] float m_Speed = 3.5f;
        [SerializeField] float m_AngularSpeed = 120f;
        [SerializeField] float m_Radius = 0.5f;
        [SerializeField] float m_StoppingDistance;
        [SerializeField] int m_AvoidancePriority = 50;

        public float speed { get => m_Speed; set => m_Speed = value; }
        public float angularSpeed { get => m_AngularSpeed; set => m_AngularSpeed = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }
        public float stoppingDistance { get => m_StoppingDistance; set => m_StoppingDistance = value; }
        public int avoidancePriority { get => m_AvoidancePriority; set => m_AvoidancePriority = value; }
        public bool pathPending => false;
        public bool hasPath { get; private set; }
        public Vector3 velocity { get; private set; }
        public Vector3 destination { get => hasPath ? target : transform.position; set => SetDestination(value); }
        public float remainingDistance => hasPath ? Vector3.Distance(transform.position, target) : 0f;

        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            this.target = target;
            hasPath = true;
            return true;
        }

        public void ResetPath() { hasPath = false; velocity = Vector3.zero; }
        public bool Warp(Vector3 newPosition) { transform.position = newPosition; ResetPath(); return true; }
        public void Move(Vector3 offset) => transform.position += offset;

        internal static void StepAll()
        {
            List<NavMeshAgent> agents;
            lock (all)
            {
                all.RemoveAll(a => a.destroyed || a.gameObject == null || a.gameObject.destroyed);
                agents = all.ToList();
            }
            foreach (var a in agents)
            {
                if (!a.isActiveAndEnabled) { a.ResetPath(); continue; }
                if (!a.hasPath || Time.deltaTime <= 0) { a.velocity = Vector3.zero; continue; }
                Vector3 to = a.target - a.transform.position;
                float step = a.speed * Time.deltaTime;
                if (to.magnitude <= Math.Max(a.stoppingDistance, 1e-4f) || (a.stoppingDistance == 0 && to.magnitude <= step))
                {
                    if (a.stoppingDistance == 0) a.transform.position = a.target;
                    a.ResetPath();
                    continue;
                }
                Vector3 move = to.normalized * Math.Min(step, to.magnitude - a.stoppingDistance);
                a.transform.position += move;
                a.velocity = move / Time.deltaTime;
                Vector3 flat = Vector3.ProjectOnPlane(move, Vector3.up);
                if (flat.sqrMagnitude > 1e-8f)
                    a.transform.rotation = Quaternion.RotateTowards(a.transform.rotation, Quaternion.LookRotation(flat), a.angularSpeed * Time.deltaTime);
            }
        }
    }
}
