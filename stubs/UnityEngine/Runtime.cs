// Stand-in for the Unity engine: Time, Debug, Application, PlayerPrefs, Input, Screen, Cursor,
// Random, SystemInfo, the yield instructions and the script attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        /// <summary>
        /// The stopwatch starts when this class is first initialized, so this counts from then
        /// rather than from player startup as in Unity.
        /// </summary>
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
        internal static void BeginFrame(float frame)
        {
            unscaledDeltaTime = frame;
            deltaTime = frame * timeScale;
            unscaledTime += frame;
            time += deltaTime;
            frameCount++;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) => EngineLoop.Output(message?.ToString() ?? "Null");
        /// <summary>
        /// The context object is ignored here; Unity uses it to link the message to that object in
        /// the editor.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => EngineLoop.Output("Warning: " + message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => EngineLoop.Output("Error: " + message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => EngineLoop.LogException(exception);
        /// <summary>
        /// Empty in this stub, so nothing is drawn, unlike Unity, which draws the line in the Scene
        /// view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Application
    {
        // The persistent data folder: the setting UNITY_PERSISTENT_DATA, else a folder under the user's home.
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "Building");
                Directory.CreateDirectory(dir);
                return dir.Replace('\\', '/').TrimEnd('/');
            }
        }
        public static string dataPath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data").Replace('\\', '/');
        /// <summary>
        /// A fixed value here; Unity returns the version set in the player settings.
        /// </summary>
        public static string version => "1.0";
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Always true in this stub; Unity gives false in edit mode.
        /// </summary>
        public static bool isPlaying => true;
        public static bool isQuitting { get; private set; }
        public static event Func<bool> wantsToQuit;
        public static event Action quitting;
        // The player has no browser: it prints the address it was asked to open.
        public static void OpenURL(string url) => EngineLoop.Output("OpenURL: " + url);
        public static void Quit()
        {
            if (wantsToQuit != null && wantsToQuit.GetInvocationList().Cast<Func<bool>>().Any(f => !f())) return;
            isQuitting = true;
            quitting?.Invoke();
            foreach (GameObject go in GameObject.All.ToArray())
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb) EngineLoop.Send(mb, "OnApplicationQuit");
            EngineLoop.Output("Application.Quit");
        }
    }

    // Kept on disk in a file beside the persistent data folder.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string FilePath => Application.persistentDataPath + ".prefs";
        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int eq = line.IndexOf('=');
                        if (eq > 0) values[Uri.UnescapeDataString(line.Substring(0, eq))] = Uri.UnescapeDataString(line.Substring(eq + 1));
                    }
                return values;
            }
        }
        public static void Save() =>
            File.WriteAllLines(FilePath, Values.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
        /// <summary>
        /// Every set or delete writes the file at once, whereas Unity writes preferences on Save or
        /// when the application quits.
        /// </summary>
        static void Set(string key, string value) { Values[key] = value; Save(); }
        public static void SetInt(string key, int value) => Set(key, value.ToString());
        public static void SetFloat(string key, float value) => Set(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) =>
            Values.TryGetValue(key, out string v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string v) ? v : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        internal static void Reload() => values = null;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Delete = 127,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    // Input for the next frames is set by the player's `mouse` and `key` commands.
    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static readonly List<Touch> touches = new List<Touch>();
        /// <summary>
        /// Settable here, unlike Unity's mousePosition, which is read-only.
        /// </summary>
        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta => new Vector2(0f, GetAxis("Mouse ScrollWheel"));
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetMouseButton(int button) => held.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => up.Contains(KeyCode.Mouse0 + button);
        public static bool anyKey => held.Count > 0;
        public static bool anyKeyDown => down.Count > 0;
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
        /// <summary>
        /// No smoothing is applied, so the raw and smoothed axes give the same value, unlike Unity,
        /// where GetAxis is smoothed.
        /// </summary>
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];
        // The player sets the input for the next frames: a key pressed down is held until released.
        public static void Press(KeyCode key, string how)
        {
            if (how == "up") { held.Remove(key); up.Add(key); }
            else { if (!held.Contains(key)) down.Add(key); held.Add(key); if (how == "down") pressOnce.Add(key); }
        }
        static readonly HashSet<KeyCode> pressOnce = new HashSet<KeyCode>();
        // After a frame: a "down" press lasts one frame and is released after it.
        public static void EndFrame()
        {
            down.Clear();
            up.Clear();
            foreach (KeyCode k in pressOnce) { held.Remove(k); up.Add(k); }
            pressOnce.Clear();
            axes.Clear();
        }
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed defaults that nothing in this class updates; Unity's Screen.width and height are
        /// read-only and report the real window size.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static bool fullScreen { get; set; }
    }

    public enum CursorLockMode { None, Locked, Confined }
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class Random
    {
        /// <summary>
        /// Seeded with 0, so every run gives the same sequence; Unity seeds its generator anew for
        /// each run.
        /// </summary>
        static System.Random rng = new System.Random(0);
        public static void InitState(int seed) => rng = new System.Random(seed);
        public static float value => (float)rng.NextDouble();
        /// <summary>
        /// NextDouble stays below 1, so max is never returned; Unity's float Range includes max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 v;
                do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f);
                return v;
            }
        }
        public static Vector2 insideUnitCircle
        {
            get
            {
                Vector2 v;
                do v = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f);
                return v;
            }
        }
        public static Color ColorHSV() => Color.HSVToRGB(value, value, value);
    }

    // The player runs with no graphics device.
    public static class SystemInfo
    {
        /// <summary>
        /// These are the machine name or fixed values, not the device figures that Unity reports.
        /// </summary>
        public static string deviceUniqueIdentifier => Environment.MachineName;
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static string processorType => "CPU";
        public static int processorCount => Environment.ProcessorCount;
        public static int systemMemorySize => 0;
        public static string graphicsDeviceName => "Null Device";
        public static string graphicsDeviceVendor => "";
        public static string graphicsDeviceVersion => "";
        public static int graphicsMemorySize => 0;
        public static Rendering.GraphicsDeviceType graphicsDeviceType => Rendering.GraphicsDeviceType.Null;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        internal float until;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        internal float until;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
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
    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; } = true;
        /// <summary>
        /// Only 0 or 1 here; Unity also reports values in between while an operation runs.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        public bool allowSceneActivation { get; set; } = true;
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    /// <summary>
    /// The tooltip, header and range arguments are discarded here, and these derive from Attribute;
    /// Unity's keep them in public fields and derive from PropertyAttribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type[] types;
        public RequireComponent(Type requiredComponent) { types = new[] { requiredComponent }; }
        /// <summary>
        /// Unity also has a constructor that takes three required types; this stub accepts at most
        /// two.
        /// </summary>
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { types = new[] { requiredComponent, requiredComponent2 }; }
    }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType { Null = 4, Direct3D11 = 2, Direct3D12 = 18, OpenGLCore = 17, Vulkan = 21 }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }
    public static class SceneManager
    {
        static string current = "";
        // The player has no scene files: a load empties the scene (DontDestroyOnLoad objects stay)
        // and prints the name; the player's script then opens the objects of that scene.
        public static void LoadScene(string sceneName)
        {
            EngineLoop.UnloadScene();
            current = sceneName;
            EngineLoop.Output("LoadScene: " + sceneName);
        }
        /// <summary>
        /// The active scene then reports '#' followed by the index as its name, not the scene's
        /// real name as in Unity.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) => LoadScene("#" + sceneBuildIndex);
        public static Scene GetActiveScene() => new Scene { name = current };
    }
}
