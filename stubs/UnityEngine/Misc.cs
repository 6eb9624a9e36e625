// Stands in for the Unity engine: Debug, Application, Time, PlayerPrefs, SystemInfo, attributes, and the
// rendering, sound and animation components, which keep their values and draw or play nothing.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }

    public enum SystemLanguage { English = 10 }

    public static class Debug
    {
        /// <summary>A development build, so the program opens its login window.</summary>
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message) { Write(LogType.Log, message, string.Empty); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, string.Empty); }
        public static void LogError(object message) { Write(LogType.Error, message, new StackTrace(1, true).ToString()); }
        /// <summary>
        /// Draws nothing in this stub; in Unity this draws a line in the Scene view of the editor.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }

        internal static void LogException(Exception e) { Write(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace); }

        /// <summary>Writes to standard output and raises Application.logMessageReceived.</summary>
        static void Write(LogType type, object message, string stackTrace)
        {
            var text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : "[" + type + "] " + text + (type == LogType.Exception ? Environment.NewLine + stackTrace : string.Empty));
            Application.Raise(text, stackTrace, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>The program runs as on an Android device (touch input, mobile paths).</summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        /// <summary>
        /// Fixed to true here, with isEditor and isWebPlayer below fixed to false, whereas Unity
        /// reports the platform the player actually runs on.
        /// </summary>
        public static bool isMobilePlatform { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isWebPlayer { get { return false; } }
        /// <summary>
        /// Always English in this stub; Unity returns the language of the device.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static int targetFrameRate { get; set; }

        /// <summary>No browser here: the URL is written to standard output.</summary>
        public static void OpenURL(string url) { Console.WriteLine("[OpenURL] " + url); }

        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            try
            {
                logMessageReceived?.Invoke(condition, stackTrace, type);
            }
            catch (Exception e)
            {
                Console.WriteLine("[Exception] in a log handler: " + e);
            }
        }

        internal static void ClearHandlers() { logMessageReceived = null; }
    }

    public static class Time
    {
        static readonly Stopwatch Clock = Stopwatch.StartNew();
        static float timeScaleValue = 1f;

        public static float deltaTime { get { return EngineHost.FrameTime * timeScaleValue; } }
        public static float time { get; private set; }
        public static float timeScale { get { return timeScaleValue; } set { timeScaleValue = value; } }
        /// <summary>
        /// Counts from when the Stopwatch field is initialized, at or before the first use of Time,
        /// whereas Unity counts from the start of the application.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)Clock.Elapsed.TotalSeconds; } }

        internal static void Advance() { time += deltaTime; }
        internal static void Reset() { time = 0; timeScaleValue = 1f; }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// These three are fixed strings here, with the identifier built only from the machine
        /// name, unlike Unity, which reads them from the device.
        /// </summary>
        public static string deviceUniqueIdentifier { get { return "stand-in-device-" + Environment.MachineName; } }
        public static string deviceModel { get { return "Stand-in device"; } }
        public static string operatingSystem { get { return "Android OS (stand-in)"; } }
    }

    /// <summary>Kept in the file EngineHost.PlayerPrefsPath: read on first use, written on each change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static string GetString(string key) { string v; return Values.TryGetValue(key, out v) && v.StartsWith("s") ? v.Substring(1) : string.Empty; }
        public static int GetInt(string key) { string v; int i; return Values.TryGetValue(key, out v) && v.StartsWith("i") && int.TryParse(v.Substring(1), out i) ? i : 0; }
        public static void SetString(string key, string value) { Set(key, "s" + value); }
        public static void SetInt(string key, int value) { Set(key, "i" + value); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) { Save(); } }

        static Dictionary<string, string> Values
        {
            get
            {
                var path = Path.GetFullPath(EngineHost.PlayerPrefsPath);
                if (values == null || loadedFrom != path)
                {
                    values = new Dictionary<string, string>();
                    loadedFrom = path;
                    if (File.Exists(path))
                    {
                        foreach (var line in File.ReadAllLines(path, Encoding.UTF8))
                        {
                            var i = line.IndexOf('\t');
                            if (i > 0) { values[Unescape(line.Substring(0, i))] = Unescape(line.Substring(i + 1)); }
                        }
                    }
                }

                return values;
            }
        }

        static void Set(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        static void Save()
        {
            var sb = new StringBuilder();
            foreach (var pair in values) { sb.Append(Escape(pair.Key)).Append('\t').Append(Escape(pair.Value)).Append('\n'); }
            File.WriteAllText(loadedFrom, sb.ToString(), new UTF8Encoding(false));
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length) { c = s[++i]; c = c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c; }
                sb.Append(c);
            }

            return sb.ToString();
        }
    }

    public static partial class EngineHost
    {
        public static string PlayerPrefsPath = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") ?? "PlayerPrefs.txt";
    }

    public static class GUI
    {
        /// <summary>
        /// Draws nothing in this stub; in Unity, called during OnGUI, it draws the text in the
        /// given rectangle.
        /// </summary>
        public static void Label(Rect position, string text) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public sealed class ExecuteInEditMode : Attribute { }

    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    public class Texture : Object { }

    public class Shader : Object { }

    public class AudioClip : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

        internal Material() { }

        public Material(Material source)
        {
            this.name = source.name;
            this.shader = source.shader;
            this.mainTexture = source.mainTexture;
            this.mainTextureOffset = source.mainTextureOffset;
            this.colors = new Dictionary<string, Color>(source.colors);
            this.scales = new Dictionary<string, Vector2>(source.scales);
        }

        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }
        public void SetColor(string name, Color color) { this.colors[name] = color; }
        public void SetTextureScale(string name, Vector2 scale) { this.scales[name] = scale; }
    }

    public class Renderer : Component
    {
        Material[] slots = new Material[1];

        public bool enabled { get; set; } = true;
        /// <summary>
        /// Always false in this stub; in Unity it is true while any camera can see the renderer.
        /// </summary>
        public bool isVisible { get { return false; } }
        /// <summary>
        /// Here material and sharedMaterial are the same slot, so a change through either reaches
        /// every holder of that Material; in Unity the material getter first copies the shared
        /// material into one owned by this renderer.
        /// </summary>
        public Material material { get { return this.slots[0] ?? (this.slots[0] = new Material()); } set { this.slots[0] = value; } }
        public Material sharedMaterial { get { return this.material; } set { this.material = value; } }
        public Material[] materials { get { return (Material[])this.slots.Clone(); } set { this.slots = value.Length > 0 ? (Material[])value.Clone() : new Material[1]; } }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        readonly Dictionary<int, Vector3> positions = new Dictionary<int, Vector3>();
        public void SetPosition(int index, Vector3 position) { this.positions[index] = position; }
    }

    public class TextMesh : Component
    {
        public string text { get; set; }
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    /// <summary>No clips here: nothing ever plays.</summary>
    public class Animation : Behaviour
    {
        public bool isPlaying { get { return false; } }
        public bool Play() { return false; }
        public bool Play(string animation) { return false; }
        public void Stop() { }
    }

    /// <summary>
    /// Keeps its bools. No clips here: Events (filled by the start program) lists per bool the methods the clip it starts calls
    /// at its events; when the bool turns true they are sent to the object's scripts, one a frame from the next frame on.
    /// </summary>
    public class Animator : Behaviour
    {
        public Dictionary<string, string[]> Events = new Dictionary<string, string[]>();
        readonly List<string> on = new List<string>(); // a list, so that Instantiate's copy gets its own

        public void SetBool(string name, bool value)
        {
            string[] events;
            var script = this.GetComponent<MonoBehaviour>();
            if (value && !this.on.Contains(name) && this.Events.TryGetValue(name, out events) && script != null) { script.StartCoroutine(this.Play(events)); }
            this.on.Remove(name);
            if (value) { this.on.Add(name); }
        }

        public bool GetBool(string name) { return this.on.Contains(name); }

        System.Collections.IEnumerator Play(string[] events)
        {
            foreach (var e in events)
            {
                yield return null;
                foreach (var c in this.gameObject.components.ToArray()) { EngineHost.Call(c, e); }
            }
        }
    }

    /// <summary>No particles here: nothing ever plays.</summary>
    public class ParticleSystem : Component
    {
        public bool isPlaying { get { return false; } }
        public void Play() { }
        public void Stop() { }
    }

    /// <summary>No sound here: keeps its settings, plays nothing.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public int priority { get; set; } = 128;
        public void Play() { }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>Only named in a using line of the program.</summary>
    public static class Assert { }
}
