using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host {
    /// <summary>
    /// Plays the engine's part for the game: the build list of scenes, the Resources prefabs, the
    /// frame loop at 60 frames a second, and the typed commands.
    /// </summary>
    public class Game {
        public const float FrameTime = 1f / 60f;
        readonly Action<string> print;
        public bool ended { get; private set; }

        public Game(string dataFile, Action<string> print) {
            this.print = print;
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Engine.Reset();
            Debug.output = print;
            PlayerPrefs.path = dataFile;
            PlayerPrefs.Reload();
            Engine.beforeUpdate += PhotonNetwork.Deliver;
            Scenes.Register();
            SceneManager.sceneLoaded += s => print("scene " + s.name);
            SceneManager.LoadScene(0);
            Engine.Frame(0f);
        }

        public void Wait(float seconds) {
            for (int i = 0; i < Math.Round(seconds / FrameTime) && !ended; i++) {
                Engine.Frame(FrameTime);
                if (Application.quitting) End();
            }
        }

        public void End() {
            if (ended) return;
            ended = true;
            PlayerPrefs.Save();
        }

        /// <summary>One typed command; what can't be carried out prints "error: ...".</summary>
        public void Command(string line) {
            string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) return;
            try {
                switch (w[0]) {
                    case "wait": Wait(float.Parse(w[1], CultureInfo.InvariantCulture)); break;
                    case "tap": Tap(w[1]); break;
                    case "call": Call(w[1], w[2], w.Length > 3 ? string.Join(" ", w.Skip(3)) : null); break;
                    case "set": Set(w[1], string.Join(" ", w.Skip(2))); break;
                    case "drag":
                        Input.touches.Add(new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(float.Parse(w[1]), float.Parse(w[2])) });
                        Wait(FrameTime);
                        break;
                    case "screen": print(Screen()); break;
                    case "add": Add(w[1]); break;
                    case "quit": End(); break;
                    default: print("error: unknown command " + w[0]); break;
                }
            } catch (Exception e) {
                print("error: " + e.Message);
            }
        }

        static GameObject Find(string path) {
            GameObject go = GameObject.Find(path);
            if (go == null) throw new ArgumentException("no active object " + path);
            return go;
        }

        public void Tap(string path) {
            GameObject go = Find(path);
            Button b = go.GetComponent<Button>();
            Toggle t = go.GetComponent<Toggle>();
            if (b != null && b.interactable) b.onClick.Invoke();
            else if (t != null && t.interactable) t.isOn = !t.isOn;
            else throw new ArgumentException(path + " has no interactable Button or Toggle");
        }

        /// <summary>What a button's persistent call does: METHOD on the scripts of the object.</summary>
        public void Call(string path, string method, string arg) {
            GameObject go = Find(path);
            foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>()) {
                for (Type t = b.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
                    MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1));
                    if (m == null) continue;
                    object[] args = arg == null ? null : new[] { Convert(arg, m.GetParameters()[0].ParameterType) };
                    try {
                        m.Invoke(b, args);
                    } catch (TargetInvocationException e) {
                        print(e.InnerException.GetType().Name + ": " + e.InnerException.Message + " (" + t.Name + "." + method + ")");
                    }
                    return;
                }
            }
            throw new ArgumentException(path + " has no script method " + method);
        }

        static object Convert(string arg, Type type) {
            if (typeof(Component).IsAssignableFrom(type)) return Find(arg).GetComponent(type);
            if (type == typeof(string)) return arg;
            if (type == typeof(bool)) return arg == "1" || arg == "true";
            return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
        }

        public void Set(string path, string value) {
            GameObject go = Find(path);
            if (go.GetComponent<InputField>() is InputField f) f.text = value;
            else if (go.GetComponent<Slider>() is Slider s) s.value = float.Parse(value, CultureInfo.InvariantCulture);
            else if (go.GetComponent<Toggle>() is Toggle t) t.isOn = value == "1" || value == "true";
            else throw new ArgumentException(path + " has no InputField, Slider or Toggle");
        }

        public void Add(string className) {
            Type type = typeof(gameManager).Assembly.GetType(className);
            if (type == null || !typeof(MonoBehaviour).IsAssignableFrom(type)) throw new ArgumentException("no script " + className);
            new GameObject(className).AddComponent(type);
        }

        /// <summary>Each active object by path, with its text, sprite and button state.</summary>
        public static string Screen() {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject root in Engine.Roots())
                Dump(root.transform, "", sb);
            return sb.ToString().TrimEnd('\n');
        }
        static void Dump(Transform t, string parent, StringBuilder sb) {
            if (!t.gameObject.activeSelf) return;
            string path = parent + t.name;
            sb.Append(path);
            if (t.GetComponent<Text>() is Text text) sb.Append(" \"" + text.text.Replace("\n", "\\n") + "\"");
            if (t.GetComponent<Image>() is Image img && img.sprite != null) sb.Append(" [" + img.sprite.name + "]");
            if (t.GetComponent<Selectable>() is Selectable s) sb.Append(s.interactable ? "" : " (off)");
            if (t.GetComponent<Toggle>() is Toggle tg) sb.Append(tg.isOn ? " (on)" : " (not on)");
            sb.Append('\n');
            foreach (Transform c in t) Dump(c, path + "/", sb);
        }
    }
}
