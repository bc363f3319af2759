// Stand-in for the Unity engine: Debug (to standard output), PlayerPrefs (kept in a file under
// Application.persistentDataPath), Application, Screen, SystemInfo, attributes and Resources (the project's resource
// prefabs as described in Resources/<path>.json beside the program, else blank placeholders).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>Every line logged since the start or the last Reset: what runs and tests read back.</summary>
        public static readonly List<string> Lines = new List<string>();
        /// <summary>
        /// Always true here, while Unity gives true only in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild => true;
        /// <summary>
        /// Unlike Unity, messages get a text prefix rather than a separate log type, the context
        /// object is ignored, and Application.logMessageReceived is never raised.
        /// </summary>
        static void Write(string prefix, object message)
        {
            var line = prefix + (message ?? "Null");
            lock (Lines) Lines.Add(line);
            Console.WriteLine(line);
        }
        public static void Log(object message) => Write("", message);
        public static void Log(object message, Object context) => Write("", message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogWarning(object message, Object context) => Write("Warning: ", message);
        public static void LogWarningFormat(string format, params object[] args) => Write("Warning: ", string.Format(format, args));
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogError(object message, Object context) => Write("Error: ", message);
        public static void LogErrorFormat(string format, params object[] args) => Write("Error: ", string.Format(format, args));
        public static void LogException(Exception e) => Write("Exception: ", e);
        public static void LogException(Exception e, Object context) => Write("Exception: ", e);
        public static void LogAssertion(object message) => Write("Assert: ", message);
        public static void Assert(bool condition, object message = null) { if (!condition) Write("Assert: ", message ?? "Assertion failed"); }
        /// <summary>
        /// DrawLine, DrawRay and Break do nothing here, while Unity draws in the scene view or
        /// pauses the editor.
        /// </summary>
        public static void DrawLine(Vector3 a, Vector3 b, Color c = default, float d = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 a, Vector3 dir, Color c = default, float d = 0f) { }
        public static void Break() { }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");
        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        int i = line.IndexOf('=');
                        if (i > 0) values[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
                    }
                return values;
            }
        }
        public static void SetInt(string key, int value) => Values[key] = "i:" + value.ToString(CultureInfo.InvariantCulture);
        public static void SetFloat(string key, float value) => Values[key] = "f:" + value.ToString("R", CultureInfo.InvariantCulture);
        public static void SetString(string key, string value) => Values[key] = "s:" + value;
        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out var v) && v.StartsWith("i:") ? int.Parse(v.Substring(2), CultureInfo.InvariantCulture) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) =>
            Values.TryGetValue(key, out var v) && v.StartsWith("f:") ? float.Parse(v.Substring(2), CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out var v) && v.StartsWith("s:") ? v.Substring(2) : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void DeleteAll() => Values.Clear();
        /// <summary>
        /// Values reach the file only through this call; unlike Unity, nothing here writes them on
        /// quit.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, Values.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
        }
        /// <summary>Forgets the values held in memory, so the next read comes from the file (a new start of the program).</summary>
        public static void Reload() { values = null; }
    }

    public enum RuntimePlatform { WindowsPlayer, WindowsEditor, OSXPlayer, OSXEditor, LinuxPlayer, LinuxEditor, Android, IPhonePlayer, WebGLPlayer }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { English, Unknown }
    public enum ThreadPriority { Low, BelowNormal, Normal, High }

    public static class Application
    {
        static string persistentPath;
        /// <summary>Folder of PlayerPrefs and saved files; a run may point it elsewhere (UNITY_PERSISTENT_DATA_PATH).</summary>
        public static string persistentDataPath
        {
            get => persistentPath ??= Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ?? Path.Combine(Path.GetTempPath(), "drone-player");
            // Settable here, and setting it reloads PlayerPrefs from the new folder, while Unity's
            // persistentDataPath is read-only.
            set { persistentPath = value; PlayerPrefs.Reload(); }
        }
        public static string dataPath => AppContext.BaseDirectory;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string temporaryCachePath => Path.GetTempPath();
        public static string version { get; set; } = "1.0";
        public static string productName => "Drone";
        public static string companyName => "Drone";
        public static string identifier => "com.drone.client";
        public static string unityVersion => "2022.3";
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static bool isMobilePlatform => false;
        public static bool isPlaying => true;
        public static bool isFocused => true;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static ThreadPriority backgroundLoadingPriority { get; set; }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static event Func<bool> wantsToQuit;
        public static event Action quitting;
        public static event Action<string, string, LogType> logMessageReceived;
        public static event Action<bool> focusChanged;
        public static void Quit() => Quit(0);
        /// <summary>
        /// The exit code is ignored. Unlike Unity, this call only raises OnApplicationQuit and sets
        /// Engine.QuitRequested, and a veto from any wantsToQuit handler still cancels it as in
        /// Unity.
        /// </summary>
        public static void Quit(int exitCode)
        {
            if (wantsToQuit != null && wantsToQuit.GetInvocationList().Cast<Func<bool>>().Any(f => !f())) return;
            Debug.Log("Application.Quit");
            quitting?.Invoke();
            Engine.Broadcast("OnApplicationQuit");
            Engine.QuitRequested = true;
        }
        /// <summary>
        /// Only logs the address, while Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
        internal static void ResetEvents() { wantsToQuit = null; quitting = null; logMessageReceived = null; focusChanged = null; }
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }
    public enum ScreenOrientation { Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = LandscapeLeft }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }
    public struct Resolution { public int width, height; public int refreshRate; public override string ToString() => $"{width} x {height} @ {refreshRate}Hz"; }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static float dpi => 96f;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static bool fullScreen { get; set; }
        public static FullScreenMode fullScreenMode { get; set; }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static Resolution[] resolutions => new[] { currentResolution };
        public static Rect safeArea => new Rect(0, 0, width, height);
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
        public static void SetResolution(int w, int h, FullScreenMode mode) { width = w; height = h; fullScreenMode = mode; }
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }
    public static class SystemInfo
    {
        public static int processorCount => Environment.ProcessorCount;
        public static int processorFrequency => 3000;
        public static string processorType => "CPU";
        public static int systemMemorySize => 16384;
        public static int graphicsMemorySize => 4096;
        public static string graphicsDeviceName => "Stand-in GPU";
        public static Rendering.GraphicsDeviceType graphicsDeviceType => Rendering.GraphicsDeviceType.Null;
        public static int graphicsShaderLevel => 50;
        public static string deviceUniqueIdentifier => "stand-in-device";
        public static string deviceModel => "PC";
        public static string deviceName => Environment.MachineName;
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static DeviceType deviceType => DeviceType.Desktop;
        public static float batteryLevel => 1f;
        public static bool supportsGyroscope => false;
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Class)] public sealed class SerializeReference : Attribute { }
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float h) { } }
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public sealed class MinAttribute : Attribute { public MinAttribute(float min) { } }
    public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int a, int b) { } }
    public sealed class MultilineAttribute : Attribute { public MultilineAttribute() { } public MultilineAttribute(int l) { } }
    public sealed class ContextMenu : Attribute { public ContextMenu(string name) { } }
    public sealed class ContextMenuItemAttribute : Attribute { public ContextMenuItemAttribute(string name, string function) { } }
    public sealed class ExecuteInEditMode : Attribute { }
    public sealed class ExecuteAlways : Attribute { }
    public sealed class DisallowMultipleComponent : Attribute { }
    public sealed class SelectionBaseAttribute : Attribute { }
    public sealed class ColorUsageAttribute : Attribute { public ColorUsageAttribute(bool a) { } public ColorUsageAttribute(bool a, bool h) { } }
    public sealed class DefaultExecutionOrder : Attribute { public DefaultExecutionOrder(int order) { } }
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { public RuntimeInitializeOnLoadMethodAttribute() { } public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType t) { } }
    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } public AddComponentMenu(string menu, int order) { } }
    public sealed class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; public int order; }
    public sealed class HelpURLAttribute : Attribute { public HelpURLAttribute(string url) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] types;
        public RequireComponent(Type t) { types = new[] { t }; }
        public RequireComponent(Type t, Type t2) { types = new[] { t, t2 }; }
        public RequireComponent(Type t, Type t2, Type t3) { types = new[] { t, t2, t3 }; }
    }
    public class PropertyAttribute : Attribute { }

    public static class Resources
    {
        /// <summary>
        /// A prefab that the project ships (src/Resources/PATH.json, copied beside the program) is built from its
        /// description; any other load gives a blank placeholder of the asked type.
        /// </summary>
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        /// <summary>
        /// Unlike Unity, which gives null for a missing resource, a load that finds nothing gives a
        /// blank placeholder instead.
        /// </summary>
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            Object o;
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if ((type == typeof(GameObject) || type == typeof(Object)) && File.Exists(file))
                o = Prefab(System.Text.Json.JsonDocument.Parse(File.ReadAllText(file)).RootElement, path, null);
            else if (type == typeof(GameObject) || type == typeof(Object)) o = Engine.NewPrefab(path);
            else if (typeof(Component).IsAssignableFrom(type)) o = Engine.NewPrefab(path).AddComponent(type);
            else if (type == typeof(Texture2D) || type == typeof(Texture)) o = new Texture2D(2, 2);
            else o = (Object)Activator.CreateInstance(type, true);
            o.name = System.IO.Path.GetFileName(path);
            return o;
        }
        /// <summary>
        /// A prefab object from its description: "active" (false for an inactive object), "components" (type name to
        /// its references, each a field name to the path of an object under this one: the object, its transform or
        /// its component of the field's type; for an asset field, such as an input action reference, the name of a new
        /// asset of that type) and "children" (name to description).
        /// </summary>
        static GameObject Prefab(System.Text.Json.JsonElement d, string name, Transform parent)
        {
            // Children are built before components, so that reference paths can already find the
            // objects below this one.
            var go = Engine.NewPrefab(name, parent);
            if (d.TryGetProperty("active", out var active)) go.SetActive(active.GetBoolean());
            if (d.TryGetProperty("children", out var children))
                foreach (var c in children.EnumerateObject()) Prefab(c.Value, c.Name, go.transform);
            if (!d.TryGetProperty("components", out var components)) return go;
            foreach (var c in components.EnumerateObject())
            {
                var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(c.Name) ?? a.GetType("UnityEngine." + c.Name)).First(t => t != null);
                var component = go.AddComponent(type);
                foreach (var r in c.Value.EnumerateObject())
                {
                    System.Reflection.FieldInfo f = null;
                    // Walks up the base types because GetField without FlattenHierarchy misses
                    // private fields declared in a base class.
                    for (var t = type; f == null; t = t.BaseType)
                        f = t.GetField(r.Name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                    if (typeof(ScriptableObject).IsAssignableFrom(f.FieldType))
                    {
                        var asset = ScriptableObject.CreateInstance(f.FieldType);
                        asset.name = r.Value.GetString();
                        f.SetValue(component, asset);
                        continue;
                    }
                    // Transform.Find resolves the path relative to this object.
                    var target = go.transform.Find(r.Value.GetString());
                    f.SetValue(component, f.FieldType == typeof(GameObject) ? target.gameObject : f.FieldType == typeof(Transform) ? target : (object)target.GetComponent(f.FieldType));
                }
            }
            return go;
        }
        /// <summary>
        /// Always empty here, while Unity loads every asset in the folder.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object => new T[0];
        /// <summary>
        /// The request is already complete when it is returned; Unity finishes it later.
        /// </summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { var r = new ResourceRequest { asset = Load<T>(path) }; r.Complete(); return r; }
        public static ResourceRequest LoadAsync(string path) { var r = new ResourceRequest { asset = Load(path) }; r.Complete(); return r; }
        /// <summary>
        /// Does nothing here, while Unity frees the asset.
        /// </summary>
        public static void UnloadAsset(Object o) { }
        public static AsyncOperation UnloadUnusedAssets() { var a = new AsyncOperation(); a.Complete(); return a; }
    }
    public class ResourceRequest : AsyncOperation { public Object asset; }
}

namespace UnityEngine
{
    /// <summary>Stand-in for Unity's JsonUtility: serialized fields to and from JSON (System.Text.Json).</summary>
    public static class JsonUtility
    {
        static readonly System.Text.Json.JsonSerializerOptions options = new System.Text.Json.JsonSerializerOptions
        {
            TypeInfoResolver = new System.Text.Json.Serialization.Metadata.DefaultJsonTypeInfoResolver { Modifiers = { SerializedFields } }
        };

        /// <summary>
        /// As Unity: an object's public and [SerializeField] fields, none readonly or [NonSerialized], no properties, and
        /// for an engine object only the fields of the script's own classes.
        /// </summary>
        static void SerializedFields(System.Text.Json.Serialization.Metadata.JsonTypeInfo info)
        {
            // Only object contracts are rewritten, so dictionaries still serialize here, while
            // Unity's JsonUtility skips them.
            if (info.Kind != System.Text.Json.Serialization.Metadata.JsonTypeInfoKind.Object) return;
            info.Properties.Clear();
            const System.Reflection.BindingFlags declared = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly;
            for (var t = info.Type; t != null && !(typeof(Object).IsAssignableFrom(t) && t.Assembly == typeof(Object).Assembly); t = t.BaseType)
                foreach (var f in t.GetFields(declared))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsInitOnly && !f.IsNotSerialized)
                    {
                        var p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                        p.Get = f.GetValue;
                        p.Set = f.SetValue;
                        info.Properties.Add(p);
                    }
        }
        public static string ToJson(object obj) => obj == null ? "" : System.Text.Json.JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static string ToJson(object obj, bool prettyPrint) =>
            obj == null ? "" : System.Text.Json.JsonSerializer.Serialize(obj, obj.GetType(), new System.Text.Json.JsonSerializerOptions(options) { WriteIndented = prettyPrint });
        public static T FromJson<T>(string json) => System.Text.Json.JsonSerializer.Deserialize<T>(json, options);
        public static object FromJson(string json, Type type) => System.Text.Json.JsonSerializer.Deserialize(json, type, options);
    }
}
