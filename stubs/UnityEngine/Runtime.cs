// Stand-in for the Unity engine's runtime services: Time, Debug, PlayerPrefs (kept in a file),
// Application, Screen, Input, Camera, audio, Resources, sprites and the UI enums.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine {
    public static class Time {
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        internal static void Step(float frameTime) {
            deltaTime = frameTime * timeScale;
            time += deltaTime;
            unscaledTime += frameTime;
        }
        internal static void Reset() { timeScale = 1f; deltaTime = 0f; time = 0f; unscaledTime = 0f; }
    }

    public static class Debug {
        /// <summary>Where the game's print and Debug.Log lines go; the host prints them.</summary>
        public static Action<string> output = Console.WriteLine;
        public static void Log(object message) { output(message == null ? "Null" : message.ToString()); }
    }

    /// <summary>Keys kept in a JSON file (path), so a second run sees the first run's data.</summary>
    public static class PlayerPrefs {
        public static string path = "playerprefs.json";
        static Dictionary<string, JsonElement> keys;
        static Dictionary<string, JsonElement> Keys {
            get {
                if (keys == null)
                    keys = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)) : new Dictionary<string, JsonElement>();
                return keys;
            }
        }
        /// <summary>Forgets what is in memory, so the file is read again (a new run).</summary>
        public static void Reload() { keys = null; }
        static void Set(string key, object value) { Keys[key] = JsonSerializer.SerializeToElement(value); }
        public static bool HasKey(string key) { return Keys.ContainsKey(key); }
        public static void DeleteKey(string key) { Keys.Remove(key); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue = 0) {
            return Keys.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : defaultValue;
        }
        public static float GetFloat(string key, float defaultValue = 0f) {
            return Keys.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;
        }
        public static string GetString(string key, string defaultValue = "") {
            return Keys.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        }
        public static void Save() {
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(dir);
            File.WriteAllText(path, JsonSerializer.Serialize(Keys));
        }
    }

    public enum RuntimePlatform { Android, WindowsEditor, WindowsPlayer, OSXEditor, WebGLPlayer }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application {
        /// <summary>The game's own target.</summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        /// <summary>The build's integrity: the stand-in's build is unaltered; a test may say otherwise.</summary>
        public static bool genuine = true;
        public static int targetFrameRate;
        public static bool runInBackground;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>Set by Quit; the host ends when it is.</summary>
        public static bool quitting;
        /// <summary>
        /// Only sets a flag and logs, while Unity ends the player.
        /// </summary>
        public static void Quit() { quitting = true; Debug.Log("Application.Quit"); }
        /// <summary>
        /// Only logs the URL, while Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("open " + url); }
    }

    public enum ScreenOrientation { Portrait, LandscapeLeft, LandscapeRight, AutoRotation }
    public static class Screen {
        public static bool autorotateToPortrait = true, autorotateToPortraitUpsideDown = true;
        public static bool autorotateToLandscapeLeft = true, autorotateToLandscapeRight = true;
        public static ScreenOrientation orientation = ScreenOrientation.Portrait;
        public static bool fullScreen = true;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }
    public static class Input {
        /// <summary>This frame's touches; the host puts a drag here for one frame.</summary>
        public static readonly List<Touch> touches = new List<Touch>();
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static Gyroscope gyro = new Gyroscope();
    }
    public class Gyroscope {
        public bool enabled;
        public Quaternion attitude = Quaternion.identity;
    }

    public class Camera : Behaviour {
        /// <summary>
        /// Takes the first enabled camera in this stub, while Unity needs the MainCamera tag.
        /// </summary>
        public static Camera main { get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled); } }
    }
    public class AudioClip : Object { }
    public class AudioListener : Behaviour { }
    public class AudioSource : Behaviour {
        /// <summary>
        /// Only logs the clip's name and plays no sound.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { Debug.Log("sound " + (clip == null ? "none" : clip.name)); }
    }
    /// <summary>Art is a blank placeholder: a sprite is its name.</summary>
    public class Sprite : Object {
        public Sprite(string name) { this.name = name; }
    }
    public enum TextAnchor { UpperLeft, MiddleCenter, LowerCenter }

    public static class Resources {
        /// <summary>The project's Resources folder; the host puts its prefabs here.</summary>
        public static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        public static Object Load(string path) { return prefabs.TryGetValue(path, out GameObject go) ? go : null; }
    }

    public class SerializeField : Attribute { }
    public class RequireComponent : Attribute {
        /// <summary>
        /// The type is ignored in this stub, while Unity adds the required component along with the
        /// script.
        /// </summary>
        public RequireComponent(Type type) { }
    }
}

namespace UnityEngine.SceneManagement {
    public struct Scene {
        public string name;
        public int buildIndex;
    }
    public static class SceneManager {
        /// <summary>The build list: each scene's name and the code that builds its objects.</summary>
        public static readonly List<(string name, Action build)> buildList = new List<(string, Action)>();
        public static event Action<Scene> sceneLoaded;
        static Scene active = new Scene { name = "", buildIndex = -1 };
        static int pending = -1;
        internal static void Reset() { active = new Scene { name = "", buildIndex = -1 }; pending = -1; }
        public static Scene GetActiveScene() { return active; }
        public static void LoadScene(string name) { LoadScene(buildList.FindIndex(s => s.name == name)); }
        public static void LoadScene(int buildIndex) {
            if (buildIndex < 0 || buildIndex >= buildList.Count) { Debug.Log("Scene can't be loaded: " + buildIndex); return; }
            pending = buildIndex;
        }
        /// <summary>Ends the scene's objects (not DontDestroyOnLoad ones) and builds the next.</summary>
        internal static void LoadPending() {
            if (pending < 0) return;
            int index = pending;
            pending = -1;
            foreach (GameObject go in Engine.objects.ToList())
                if (go.transform.parent == null && go.inScene && !go.keep) Engine.DestroyTree(go);
            active = new Scene { name = buildList[index].name, buildIndex = index };
            // Fires before the new scene's objects are built, while Unity fires sceneLoaded after
            // their Awake and OnEnable.
            sceneLoaded?.Invoke(active);
            int first = Engine.objects.Count;
            Engine.loading = true;
            try {
                buildList[index].build();
            } finally {
                Engine.loading = false;
            }
            foreach (GameObject go in Engine.objects.Skip(first).ToList()) Engine.AwakeTree(go);
        }
    }
}
