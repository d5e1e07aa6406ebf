// Stand-in for the engine: application, log, screen, input device, layers, attributes and other
// services. Device state (screen, touches, buttons, keys) is set by the host or a test.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { LinuxPlayer, Android }
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight }
    public enum CursorMode { Auto, ForceSoftware }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { ARGB32 = 5, RGBA32 = 4 }
    public enum RenderTextureFormat { ARGB32 = 0 }
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Application
    {
        /// <summary>Set by the environment variable UNITY_PERSISTENT_DATA_PATH, so each run points it at its own folder.</summary>
        public static string persistentDataPath =>
            Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ?? Path.Combine(AppContext.BaseDirectory, "PersistentData");
        public static string dataPath => AppContext.BaseDirectory;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static bool isPlaying => true;
        public static bool isEditor => false;
        /// <summary>Android when the setting UNITY_PLATFORM says so.</summary>
        public static RuntimePlatform platform { get; set; } =
            Environment.GetEnvironmentVariable("UNITY_PLATFORM") == "Android" ? RuntimePlatform.Android : RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate { get; set; } = -1;

        public static bool quitRequested { get; private set; }
        /// <summary>The URLs the game asked the system to open, in order.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>
        /// Unity closes the player here, but this stub only logs and sets quitRequested, which the
        /// host's frame loop checks to stop.
        /// </summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            quitRequested = true;
        }

        /// <summary>
        /// Nothing is opened here, unlike Unity, which hands the URL to the system; the URL is
        /// logged and kept in OpenedUrls.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL " + url);
            OpenedUrls.Add(url);
        }
    }

    public static class Debug
    {
        /// <summary>Every message logged, for the host to print and a test to read.</summary>
        public static readonly List<(LogType type, string message)> Messages = new List<(LogType, string)>();
        public static event Action<LogType, string> MessageLogged;

        static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            lock (Messages) Messages.Add((type, text));
            MessageLogged?.Invoke(type, text);
        }

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
    }

    public static class Screen
    {
        /// <summary>
        /// Unlike Unity's read-only width, height and dpi, these can be set, so the host or a test
        /// chooses the screen.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static float dpi { get; set; } = 96;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Escape = 27,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        RightControl = 305, LeftControl = 306
    }

    /// <summary>
    /// The input device. Its state is set through the setters and Touch/Release calls; the engine works out
    /// the per-frame "down" and "up" edges. A touch also drives the mouse and "Fire1", as on a phone.
    /// </summary>
    public static class Input
    {
        static readonly HashSet<string> buttons = new HashSet<string>(), lastButtons = new HashSet<string>();
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount => touches.Length;
        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static string inputString { get; set; } = "";

        public static bool GetButton(string name) => buttons.Contains(name);
        public static bool GetButtonDown(string name) => buttons.Contains(name) && !lastButtons.Contains(name);
        public static bool GetButtonUp(string name) => !buttons.Contains(name) && lastButtons.Contains(name);
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key) && !lastKeys.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !keys.Contains(key) && lastKeys.Contains(key);
        /// <summary>
        /// An axis or button that was never set reads as 0 or false here, whereas Unity throws for
        /// a name not set up in its input settings.
        /// </summary>
        public static float GetAxisRaw(string name) => axes.TryGetValue(name, out var v) ? v : 0f;

        public static void SetButton(string name, bool held) { if (held) buttons.Add(name); else buttons.Remove(name); }
        public static void SetKey(KeyCode key, bool held) { if (held) keys.Add(key); else keys.Remove(key); }
        public static void SetAxis(string name, float value) => axes[name] = value;

        /// <summary>A finger on the screen at this point (began, or moved if it was already down).</summary>
        public static void TouchAt(Vector2 position)
        {
            // Only one finger is modelled, with fingerId 0. A repeated TouchAt at the same point
            // reports Moved, where Unity would report Stationary.
            var phase = touches.Length > 0 && touches[0].phase != TouchPhase.Ended ? TouchPhase.Moved : TouchPhase.Began;
            touches = new[] { new Touch { position = position, phase = phase } };
            mousePosition = position;
            SetButton("Fire1", true);
        }

        /// <summary>The finger is lifted: the touch ends this frame and is gone the next.</summary>
        public static void Release()
        {
            touches = touches.Select(t => new Touch { position = t.position, phase = TouchPhase.Ended }).ToArray();
            SetButton("Fire1", false);
        }

        internal static void EndOfFrame()
        {
            touches = touches.Where(t => t.phase != TouchPhase.Ended)
                .Select(t => new Touch { position = t.position, phase = TouchPhase.Stationary }).ToArray();
            lastButtons.Clear(); lastButtons.UnionWith(buttons);
            lastKeys.Clear(); lastKeys.UnionWith(keys);
            inputString = "";
            mouseScrollDelta = Vector2.zero;
        }
    }

    public struct LayerMask
    {
        static readonly List<string> names = new List<string>
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI"
        };

        public int value;
        public static implicit operator int(LayerMask m) => m.value;

        /// <summary>Built-in layers keep their slots; the game's own layer names take the free ones from 8 on, in first-use order.</summary>
        public static int NameToLayer(string name)
        {
            lock (names)
            {
                int i = names.IndexOf(name);
                if (i >= 0) return i;
                while (names.Count < 8) names.Add("");
                // An unknown name gets a new layer here, whereas Unity's NameToLayer returns -1
                // for a layer that is not defined. GetMask therefore sets a bit for every name.
                names.Add(name);
                return names.Count - 1;
            }
        }

        public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (m, n) => m | 1 << NameToLayer(n));
    }

    public static class QualitySettings
    {
        /// <summary>
        /// The quality level is fixed at 3 here rather than read from the current settings.
        /// </summary>
        public static int GetQualityLevel() => 3;
    }

    public static class Cursor
    {
        /// <summary>
        /// The body is empty, so the cursor never changes, unlike Unity.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    public static class GUI
    {
        /// <summary>The last label drawn, for a test to read.</summary>
        public static string lastLabel { get; private set; }
        /// <summary>
        /// Nothing is drawn; the text is only stored.
        /// </summary>
        public static void Label(Rect position, string text) => lastLabel = text;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute() { }
        public TextAreaAttribute(int minLines, int maxLines) { }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        /// <summary>Every event sent, kept for a test to read; nothing leaves the machine.</summary>
        public static readonly List<(string name, IDictionary<string, object> data)> Events = new List<(string, IDictionary<string, object>)>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Debug.Log("Analytics event " + customEventName);
            Events.Add((customEventName, eventData));
            return AnalyticsResult.Ok;
        }
    }

    public enum AnalyticsResult { Ok }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine.Networking
{
    /// <summary>Web requests are not made: no network here.</summary>
    public sealed class UnityWebRequest { }
}

namespace UnityEngine
{
    public class WWWForm
    {
        /// <summary>
        /// Both overloads drop the field, unlike Unity's WWWForm, which adds it to the request
        /// body.
        /// </summary>
        public void AddField(string fieldName, string value) { }
        public void AddField(string fieldName, int i) { }
    }

    /// <summary>A web request that never reaches the network: it is done at once, with an empty page and an error.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public WWW(string url, WWWForm form) { Debug.LogWarning("No network for " + url); }
        public override bool keepWaiting => false;
        public string text => "";
        public string error => "No network";
        public void Dispose() { }
    }
}
