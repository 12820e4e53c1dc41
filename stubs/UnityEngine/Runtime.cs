// Stands in for Unity's runtime services: Time, Screen, Input, Application, Resources, Debug, rendering and audio components, yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1024 by 768 with a dpi of 160 here, whereas Unity reports the running display.
        /// </summary>
        public static int width => 1024;
        public static int height => 768;
        public static float dpi => 160;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1, SystemSetting = -2;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Menu = 319
    }

    public static class Input
    {
        static Vector3 mouse;
        static bool button;
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static Vector3 mousePosition => mouse;
        /// <summary>
        /// Only the left button, index 0, is ever down here; Unity also reports the right and
        /// middle buttons.
        /// </summary>
        public static bool GetMouseButton(int b) => b == 0 && button;
        public static bool GetKeyDown(KeyCode k) => keys.Contains(k);

        public static void SetMouse(Vector3 screenPos, bool down) { mouse = screenPos; button = down; }
        // Down during the next frame only.
        public static void PressKey(KeyCode k) => keys.Add(k);

        internal static void EndFrame() => keys.Clear();
        internal static void Reset() { keys.Clear(); mouse = Vector3.zero; button = false; }
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = "";
        public static bool isEditor => false;
        public static string persistentDataPath
        {
            get
            {
                // Taken from the BOCCE_DATA environment variable or a folder under the user's
                // home, not Unity's platform location, and the folder is created on every read.
                string p = Environment.GetEnvironmentVariable("BOCCE_DATA");
                if (string.IsNullOrEmpty(p))
                    p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "bocce");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static void LoadLevel(string name) => Engine.LoadScene(name);
        /// <summary>
        /// Opening a URL and quitting only print a line here instead of acting as in Unity.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
        public static void Quit() => Console.WriteLine("Quit");
    }

    public static class Resources
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            AllowTrailingCommas = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            Converters = { new JsonStringEnumConverter() }
        };

        // Resources/<name>.json beside the running assembly.
        public static Object Load(string name, Type type)
        {
            string path = Path.Combine(AppContext.BaseDirectory, "Resources", name + ".json");
            if (!File.Exists(path)) return null;
            var o = JsonSerializer.Deserialize(File.ReadAllText(path), type, options) as Object;
            if (o != null && o.name == null) o.name = Path.GetFileName(name);
            return o;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message?.ToString() ?? "Null");
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public class Material : Object
    {
        public Color color = Color.white;
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Material() { }
        public Material(Material source) { color = source.color; colors = new Dictionary<string, Color>(source.colors); }
        public Color GetColor(string n) => n == "_Color" ? color : colors.TryGetValue(n, out var c) ? c : Color.white;
        public void SetColor(string n, Color c) { if (n == "_Color") color = c; else colors[n] = c; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material shared;
        [NonSerialized] bool own;
        // One material per renderer: a copy of the shared one on first read.
        public Material material
        {
            get
            {
                if (!own) { shared = shared is null ? new Material() : new Material(shared); own = true; }
                return shared;
            }
            set { shared = value; own = false; }
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Plays nothing in this stub.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
        internal object wait;
        internal int frame, fixedStep;
        internal float until;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }
}
