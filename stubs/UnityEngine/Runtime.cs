// Stand-in for UnityEngine's runtime services: Time, Application, PlayerPrefs (a JSON file, setting
// UNITY_PLAYERPREFS), SystemInfo, Screen, Debug, Resources, Input, Camera, sprites and text assets,
// particle systems and curves. Only the members the game calls, with Unity's names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        internal static float s_Time, s_Delta, s_UnscaledDelta, s_FixedTime;
        internal static int s_FrameCount;
        internal static bool s_InFixed;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float time { get { return s_InFixed ? s_FixedTime : s_Time; } }
        public static float deltaTime { get { return s_InFixed ? fixedDeltaTime : s_Delta; } }
        public static int frameCount { get { return s_FrameCount; } }
        internal static void reset()
        {
            s_Time = s_Delta = s_UnscaledDelta = s_FixedTime = 0f;
            s_FrameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public enum SystemLanguage
    {
        Chinese = 6, English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Polish = 27,
        Portuguese = 28, Russian = 30, Spanish = 34, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
    }

    public static class Application
    {
        public static string version = "1.0.0";
        /// <summary>
        /// A fixed value here, whereas Unity reports the bundle identifier set for the build.
        /// </summary>
        public static string identifier = "com.example.triglav";
        public static bool isEditor { get { return false; } }
        /// <summary>From the user's culture, as a device reports its language.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo c = CultureInfo.CurrentUICulture;
                switch (c.TwoLetterISOLanguageName)
                {
                    case "ja": return SystemLanguage.Japanese;
                    case "fr": return SystemLanguage.French;
                    case "de": return SystemLanguage.German;
                    case "it": return SystemLanguage.Italian;
                    case "pl": return SystemLanguage.Polish;
                    case "pt": return SystemLanguage.Portuguese;
                    case "ru": return SystemLanguage.Russian;
                    case "es": return SystemLanguage.Spanish;
                    case "zh": return c.Name.Contains("Hant") || c.Name.EndsWith("TW") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                    // Any other language, including ones Unity names, such as Korean or Dutch,
                    // reads as English here rather than as itself.
                    default: return SystemLanguage.English;
                }
            }
        }
        /// <summary>As Unity does on quitting, PlayerPrefs are written to disk first.</summary>
        public static void Quit() { Debug.Log("Application.Quit"); PlayerPrefs.Save(); Engine.onQuit(); }
        /// <summary>
        /// Only logs the address, whereas Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Built from the machine name, so all runs on one machine share it, unlike Unity's
        /// per-device identifier.
        /// </summary>
        public static string deviceUniqueIdentifier { get { return Environment.MachineName.ToLowerInvariant() + "-device"; } }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed, settable fields here, whereas Unity's width and height are read-only properties
        /// of the real screen or window.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    /// <summary>Kept in a JSON file: UNITY_PLAYERPREFS, else ~/.triglav/playerprefs.json. Read at start, written by Save().</summary>
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }
        static Store s_Store = new Store();

        public static string path
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
                return string.IsNullOrEmpty(p)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".triglav", "playerprefs.json") : p;
            }
        }

        internal static void reload()
        {
            string text = File.Exists(path) ? File.ReadAllText(path) : "";
            s_Store = string.IsNullOrWhiteSpace(text) ? new Store() : JsonSerializer.Deserialize<Store>(text) ?? new Store();
        }

        public static void Save()
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(dir);
            File.WriteAllText(path, JsonSerializer.Serialize(s_Store));
        }

        public static int GetInt(string key, int defaultValue = 0) { return s_Store.ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { DeleteKey(key); s_Store.ints[key] = value; }
        public static float GetFloat(string key, float defaultValue = 0f) { return s_Store.floats.TryGetValue(key, out float v) ? v : defaultValue; }
        public static void SetFloat(string key, float value) { DeleteKey(key); s_Store.floats[key] = value; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return s_Store.strings.TryGetValue(key, out string v) ? v : defaultValue; }
        public static void SetString(string key, string value) { DeleteKey(key); s_Store.strings[key] = value; }
        public static bool HasKey(string key) { return s_Store.ints.ContainsKey(key) || s_Store.floats.ContainsKey(key) || s_Store.strings.ContainsKey(key); }
        public static void DeleteKey(string key) { s_Store.ints.Remove(key); s_Store.floats.Remove(key); s_Store.strings.Remove(key); }
    }

    public sealed class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset { get { return m_Asset; } }
    }

    /// <summary>Serves what the host registered, and TextAssets from the game's Resources folder.</summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            return load(path, typeof(T)) as T;
        }

        static Object load(string path, Type type)
        {
            if (Engine.tryResource(path, out Object asset)) return asset;
            // Without a registration from the host, only text assets come from disk; any other
            // type gives null, where Unity would load that asset.
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                foreach (string ext in new[] { ".txt", ".json", ".csv", ".tsv", ".bytes" })
                {
                    string file = Path.Combine(Engine.resourcesFolder, path + ext);
                    if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
                }
            }
            return null;
        }

        /// <summary>Done in the next frame, as an asynchronous load is.</summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            ResourceRequest r = new ResourceRequest();
            int frame = Time.frameCount;
            r.m_Poll = () =>
            {
                if (Time.frameCount == frame) return false;
                r.m_Asset = load(path, typeof(T)) as T;
                return true;
            };
            return r;
        }
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276
    }

    /// <summary>Fed by the host (Engine.PressKey, Engine.Touch) one frame at a time.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_KeysNext = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        internal static readonly List<Vector2> s_TapsNext = new List<Vector2>();
        static Touch[] s_Touches = new Touch[0];
        static readonly List<Touch> s_Ending = new List<Touch>();

        public static Touch[] touches { get { return s_Touches; } }
        public static bool GetKeyDown(KeyCode key) { return s_Keys.Contains(key); }

        internal static void reset()
        {
            s_KeysNext.Clear(); s_Keys.Clear(); s_TapsNext.Clear(); s_Ending.Clear();
            s_Touches = new Touch[0];
        }

        /// <summary>Input of the next frame: keys pressed and taps begun since, and last frame's taps ended.</summary>
        internal static void endFrame()
        {
            s_Keys = new HashSet<KeyCode>(s_KeysNext);
            s_KeysNext.Clear();
            List<Touch> now = new List<Touch>(s_Ending);
            s_Ending.Clear();
            foreach (Vector2 p in s_TapsNext)
            {
                Touch t = new Touch { position = p, phase = TouchPhase.Began };
                now.Add(t);
                t.phase = TouchPhase.Ended;
                s_Ending.Add(t);
            }
            s_TapsNext.Clear();
            s_Touches = now.ToArray();
        }
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public bool orthographic = true;
        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.allLiveObjects())
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>Through an orthographic camera, or the screen point itself for an overlay (null camera).</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            if (cam == null)
            {
                worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
                return true;
            }
            // Always returns true and ignores camera rotation and perspective, mapping the point
            // as if an orthographic camera looked straight along the z axis. Unity intersects the
            // screen ray with the rectangle's plane and can return false.
            float unitsPerPixel = 2f * cam.orthographicSize / Screen.height;
            Vector3 c = cam.transform.position;
            worldPoint = new Vector3(c.x + (screenPoint.x - Screen.width / 2f) * unitsPerPixel,
                                     c.y + (screenPoint.y - Screen.height / 2f) * unitsPerPixel, rect.position.z);
            return true;
        }
    }

    /// <summary>A blank placeholder picture with a size.</summary>
    public sealed class Sprite : Object
    {
        /// <summary>
        /// Every sprite here is a 32 by 32 pixel rectangle with its pivot at the centre.
        /// </summary>
        public Rect rect = new Rect(0f, 0f, 32f, 32f);
        public Vector2 pivot = new Vector2(16f, 16f);
        public float pixelsPerUnit = 1f;
        public Sprite(string name) { this.name = name; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public sealed class TextAsset : Object
    {
        readonly string m_Text;
        public TextAsset(string text) { m_Text = text; }
        public string text { get { return m_Text; } }
    }

    public sealed class ParticleSystem : Component
    {
        public float duration = 1f;
        [NonSerialized] float m_StartedAt = float.NegativeInfinity;
        [NonSerialized] bool m_Playing;
        public void Play() { m_Playing = true; m_StartedAt = Time.time; }
        public void Stop() { m_Playing = false; }
        public void Clear() { m_StartedAt = float.NegativeInfinity; }
        /// <summary>
        /// This turns false once duration seconds have passed, even without Stop, as if the system
        /// never loops, whereas a looping Unity particle system keeps playing until stopped.
        /// </summary>
        public bool isPlaying { get { return m_Playing && IsAlive(); } }
        /// <summary>Alive while its particles last: duration seconds since the last Play.</summary>
        public bool IsAlive() { return Time.time < m_StartedAt + duration; }
    }

    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }

    [Serializable]
    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>Linear between keys, held at the ends.</summary>
    [Serializable]
    public sealed class AnimationCurve
    {
        public Keyframe[] keys;
        public WrapMode postWrapMode = WrapMode.ClampForever;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }
        /// <summary>
        /// Straight lines between keys, whereas Unity interpolates with each key's tangents, so
        /// eased curves come out different. postWrapMode is never read, so Loop and PingPong still
        /// hold the last key's value.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    float span = keys[i].time - keys[i - 1].time;
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, span <= 0f ? 1f : (time - keys[i - 1].time) / span);
                }
            }
            return keys[keys.Length - 1].value;
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color; public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public sealed class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public Color Evaluate(float time)
        {
            GradientColorKey[] k = colorKeys;
            if (time <= k[0].time) return k[0].color;
            for (int i = 1; i < k.Length; i++)
            {
                if (time <= k[i].time) return Color.Lerp(k[i - 1].color, k[i].color, (time - k[i - 1].time) / (k[i].time - k[i - 1].time));
            }
            return k[k.Length - 1].color;
        }
    }

    /// <summary>No Java here: only a parameter type of the Android install check.</summary>
    public class AndroidJavaObject { }

    public sealed class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}
