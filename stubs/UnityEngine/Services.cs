// Stand-in for Unity's static services (not Unity): scenes, resources, time, input, player prefs,
// JSON and logging, with only the members that the game's scripts, the example and the tests use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        static string active = string.Empty, pending;

        /// <summary>Set by the host: builds the scene of that name in code (there are no scene files).</summary>
        public static Action<string> sceneBuilder;

        /// <summary>Takes effect at the end of the frame, as in Unity.</summary>
        public static void LoadScene(string sceneName) { pending = sceneName; }
        public static Scene GetActiveScene() => new Scene { name = active };

        internal static void ApplyPendingLoad()
        {
            if (pending == null) return;
            active = pending;
            pending = null;
            Engine.UnloadScene();
            Engine.Build(() => sceneBuilder?.Invoke(active));
        }
    }
}

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<(string, Type), Object> art = new Dictionary<(string, Type), Object>();

        /// <summary>Host side: the prefab behind a path. It leaves the scene: no Awake, no Update, not found by Find.</summary>
        public static void Register(string path, GameObject prefab)
        {
            Engine.MarkPrefab(prefab);
            prefabs[path] = prefab;
        }

        /// <summary>A GameObject path gives its registered prefab; any art is a blank placeholder named after its path.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(GameObject)) return prefabs.TryGetValue(path, out var p) ? (T)(Object)p : null;
            if (!art.TryGetValue((path, typeof(T)), out var a))
            {
                a = (Object)Activator.CreateInstance(typeof(T));
                a.name = path;
                art[(path, typeof(T))] = a;
            }
            return (T)a;
        }

        public static Object Load(string path) => prefabs.TryGetValue(path, out var p) ? p : Load<Texture>(path);
    }

    public static class Time
    {
        public static float deltaTime => 0.02f;
        public static float fixedDeltaTime => 0.02f;
        public static float time => (float)Engine.Now;
    }

    public static class Application
    {
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "ropeswing");
        public static int targetFrameRate;
        /// <summary>Set by Quit; the host stops.</summary>
        public static bool quitRequested;
        public static void Quit()
        {
            quitRequested = true;
            Debug.Log("Application.Quit");
        }
    }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
    }

    public enum KeyCode { None, C, R, Escape }

    /// <summary>Set by the host each frame; "down" and "up" hold for one frame.</summary>
    public static class Input
    {
        static bool down, up;
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysHeld = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; set; }

        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetKey(KeyCode key) => keysHeld.Contains(key);
        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);

        public static void PressMouse() { down = true; }
        public static void ReleaseMouse() { up = true; }
        public static void PressKey(KeyCode key) { keysDown.Add(key); keysHeld.Add(key); }
        public static void ReleaseKey(KeyCode key) { keysHeld.Remove(key); keysUp.Add(key); }

        internal static void EndFrame()
        {
            down = up = false;
            keysDown.Clear();
            keysUp.Clear();
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    /// <summary>In memory; Save writes them to a file in persistentDataPath, read back on first use.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        static string loadedFrom;
        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null || loadedFrom != Application.persistentDataPath)
                {
                    loadedFrom = Application.persistentDataPath;
                    values = System.IO.File.Exists(File)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(System.IO.File.ReadAllText(File))
                        : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }

        static void Set<T>(string key, T value) { Values[key] = JsonSerializer.SerializeToElement(value); }

        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        public static void SetString(string key, string value) => Set(key, value);
        public static void DeleteAll() => Values.Clear();
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllText(File, JsonSerializer.Serialize(Values));
        }
    }

    /// <summary>Public fields only, as Unity's JsonUtility; System.Text.Json does the work.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver
            {
                Modifiers = { info => { if (info.Kind == JsonTypeInfoKind.Object) RemoveProperties(info); } }
            }
        };

        static void RemoveProperties(JsonTypeInfo info)
        {
            for (int i = info.Properties.Count - 1; i >= 0; i--)
                if (info.Properties[i].AttributeProvider is PropertyInfo) info.Properties.RemoveAt(i);
        }

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }
}
