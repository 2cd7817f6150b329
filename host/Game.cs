/*
 * Runs the game one command at a time. The constructor sets the culture, saved prefs, network
 * delivery and scenes, then loads scene 0. After that, each typed line goes through Command, which
 * sends it to a method that finds an active object by path and then presses it, sets it, calls it
 * or reports on it. Wait advances the engine in fixed frames until the time is used up or End has
 * run, and End saves the prefs once. Room, Join and Leave act as other clients on the network
 * side, and Screen prints the active hierarchy one object per line.
 */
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
        /// <summary>
        /// Every Wait step and every drag advances the engine by exactly this much. For example,
        /// waiting 0.5 s gives Math.Round(0.5 / (1/60)) = 30 frames.
        /// </summary>
        public const float FrameTime = 1f / 60f;
        readonly Action<string> print;
        /// <summary>
        /// Only End sets this, and nothing clears it. Wait stops stepping as soon as it is true.
        /// </summary>
        public bool ended { get; private set; }

        public Game(string dataFile, Action<string> print) {
            this.print = print;
            // Sets invariant culture for new threads and for this one, so the culture-less
            // float.Parse in drag and the number strings in Room read and write '.' decimals
            // whatever the machine's locale.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Engine.Reset();
            Debug.output = print;
            // The prefs file is set and read before any scene loads, so scripts see saved values
            // from their first frame.
            PlayerPrefs.path = dataFile;
            PlayerPrefs.Reload();
            // Hands network delivery to PhotonNetwork.Deliver through the engine's beforeUpdate
            // hook, each frame.
            Engine.beforeUpdate += PhotonNetwork.Deliver;
            // Scenes must be registered before LoadScene(0) can find build index 0.
            Scenes.Register();
            // Prints "scene NAME" on every scene load, including the first one below.
            SceneManager.sceneLoaded += s => print("scene " + s.name);
            SceneManager.LoadScene(0);
            // A zero-length frame lets the first scene start before any command arrives.
            Engine.Frame(0f);
        }

        public void Wait(float seconds) {
            // The frame count is rounded, so a wait under half a frame runs no frames. A quit
            // request seen after a frame calls End, which also ends the loop.
            for (int i = 0; i < Math.Round(seconds / FrameTime) && !ended; i++) {
                Engine.Frame(FrameTime);
                if (Application.quitting) End();
            }
        }

        public void End() {
            // Only the first call saves the prefs; later calls return at once.
            if (ended) return;
            ended = true;
            PlayerPrefs.Save();
        }

        /// <summary>One typed command; what can't be carried out prints "error: ...".</summary>
        public void Command(string line) {
            // Splits on spaces and drops empty words, so runs of spaces don't matter and a blank
            // line does nothing. A missing word throws an index error, which the catch below
            // prints as "error: ...".
            string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) return;
            try {
                switch (w[0]) {
                    case "wait": Wait(float.Parse(w[1], CultureInfo.InvariantCulture)); break;
                    case "tap": Tap(w[1]); break;
                    // Everything after the method name becomes one string argument. For example,
                    // "call a/b M two words" passes "two words". With no extra words, only a
                    // parameterless method matches.
                    case "call": Call(w[1], w[2], w.Length > 3 ? new[] { string.Join(" ", w.Skip(3)) } : new string[0], false); break;
                    // The value keeps its inner spaces, so an InputField can be given a whole
                    // sentence.
                    case "set": Set(w[1], string.Join(" ", w.Skip(2))); break;
                    case "drag":
                        // Adds a single Moved touch with the given delta, then runs one frame so
                        // that scripts reading Input.touches see it.
                        Input.touches.Add(new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(float.Parse(w[1]), float.Parse(w[2])) });
                        Wait(FrameTime);
                        break;
                    case "screen": print(Screen()); break;
                    case "add": Add(w[1]); break;
                    case "room": Room(w[1], w[2], w.Skip(3).ToArray()); break;
                    case "join": Join(w[1], w.Length > 2 ? w[2] : "FPSControllerBhop"); break;
                    case "leave": Leave(w[1]); break;
                    case "rpc":
                        // Unlike call, rpc needs a PhotonView on the object, takes each word after
                        // the method as its own argument, and only matches [PunRPC] methods.
                        if (Find(w[1]).GetComponent<PhotonView>() == null) throw new ArgumentException(w[1] + " has no PhotonView");
                        Call(w[1], w[2], w.Skip(3).ToArray(), true);
                        break;
                    case "quit": End(); break;
                    default: print("error: unknown command " + w[0]); break;
                }
            } catch (Exception e) {
                print("error: " + e.Message);
            }
        }

        static GameObject Find(string path) {
            // Throws instead of returning null, so a command with an unknown or inactive path
            // fails with a readable message.
            GameObject go = GameObject.Find(path);
            if (go == null) throw new ArgumentException("no active object " + path);
            return go;
        }

        public void Tap(string path) {
            GameObject go = Find(path);
            Button b = go.GetComponent<Button>();
            Toggle t = go.GetComponent<Toggle>();
            // A Button is tried before a Toggle. A disabled Button falls through to the Toggle
            // check, and if the Toggle is also disabled or missing, this throws.
            if (b != null && b.interactable) b.onClick.Invoke();
            else if (t != null && t.interactable) t.isOn = !t.isOn;
            else throw new ArgumentException(path + " has no interactable Button or Toggle");
        }

        /// <summary>What a button's persistent call does: METHOD on the scripts of the object, each
        /// ARG taken as the parameter of its place; with rpc, another client's RPC to all, which
        /// runs a [PunRPC] method here.</summary>
        public void Call(string path, string method, string[] arg, bool rpc) {
            GameObject go = Find(path);
            // Scripts are tried in component order. For each one, its class chain is walked from
            // its own type up to, but not including, MonoBehaviour. DeclaredOnly stops a level's
            // methods from being seen twice. The first method with the right name and parameter
            // count (and, for rpc, the PunRPC attribute) is invoked, and the search stops.
            foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>()) {
                for (Type t = b.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
                    MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == arg.Length && (!rpc || x.IsDefined(typeof(PunRPC))));
                    if (m == null) continue;
                    // Arguments are converted outside the try, so a bad argument reaches Command's
                    // catch as "error: ...".
                    object[] args = m.GetParameters().Select((p, i) => Convert(arg[i], p.ParameterType)).ToArray();
                    try {
                        m.Invoke(b, args);
                    } catch (TargetInvocationException e) {
                        // An exception inside the called method is printed as "TYPE: message
                        // (Class.method)" and not rethrown, so Command prints no "error:" line for
                        // it.
                        print(e.InnerException.GetType().Name + ": " + e.InnerException.Message + " (" + t.Name + "." + method + ")");
                    }
                    return;
                }
            }
            // Reached only when no script on the object, at any level of its class chain, has a
            // matching method.
            throw new ArgumentException(path + " has no script method " + method);
        }

        static object Convert(string arg, Type type) {
            // A Component parameter takes an object path and gets that component type from the
            // object. The result is null if the object lacks it.
            if (typeof(Component).IsAssignableFrom(type)) return Find(arg).GetComponent(type);
            if (type == typeof(string)) return arg;
            // Only "1" and "true" give true. Anything else, "True" included, gives false.
            if (type == typeof(bool)) return arg == "1" || arg == "true";
            // Splits on commas; for example, "a,b,c" gives three strings.
            if (type == typeof(string[])) return arg.Split(',');
            // Any other type goes through ChangeType with invariant culture, so "2.5" becomes the
            // float 2.5. A string that can't be converted throws.
            return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
        }

        public void Set(string path, string value) {
            GameObject go = Find(path);
            // Tried in the order InputField, Slider, Toggle. The slider value parses with
            // invariant culture, and the toggle follows the same "1"/"true" rule as Convert.
            if (go.GetComponent<InputField>() is InputField f) f.text = value;
            else if (go.GetComponent<Slider>() is Slider s) s.value = float.Parse(value, CultureInfo.InvariantCulture);
            else if (go.GetComponent<Toggle>() is Toggle t) t.isOn = value == "1" || value == "true";
            else throw new ArgumentException(path + " has no InputField, Slider or Toggle");
        }

        /// <summary>Another client's room NAME with "map" MAP and "val" the server's time now, and
        /// each NICK a player in it with its "FPSControllerBhop". A room that exists publishes the
        /// two anew, as a race's winner does.</summary>
        public void Room(string name, string map, string[] nicks) {
            // "val" is the current network time as an invariant string, so each call stamps a new
            // value.
            var properties = new ExitGames.Client.Photon.Hashtable { { "map", map }, { "val", PhotonNetwork.time.ToString(CultureInfo.InvariantCulture) } };
            // A room with this name that already exists keeps its players and only gets new
            // properties; otherwise a new room is made.
            Room room = PhotonServer.rooms.FirstOrDefault(r => r.Name == name);
            if (room != null) room.SetCustomProperties(properties);
            else room = PhotonServer.AddRoom(name, properties, 100);
            // Every nick becomes a new player with a FPSControllerBhop at Others, even when the
            // room already existed.
            foreach (string nick in nicks)
                PhotonServer.Instantiate(room, PhotonServer.AddPlayer(room, nick), "FPSControllerBhop", Others, Quaternion.identity);
        }
        /// <summary>Where other clients' players are made: beside the level's start.</summary>
        static readonly Vector3 Others = new Vector3(3, 1, 0);

        /// <summary>Another client joins this client's room with its prefab.</summary>
        public void Join(string nick, string prefab) {
            // This only works once this client is in a room. The viewID is printed so the new
            // object's view can be told apart.
            if (PhotonNetwork.room == null) throw new ArgumentException("not in a room");
            GameObject go = PhotonServer.Instantiate(PhotonNetwork.room, PhotonServer.AddPlayer(PhotonNetwork.room, nick), prefab, Others, Quaternion.identity);
            print(nick + " joined with view " + go.GetComponent<PhotonView>().viewID);
        }

        /// <summary>Another client leaves this client's room, and its objects go with it.</summary>
        public void Leave(string nick) {
            // Matches by nick among remote players only, so this can never remove the local
            // player. If nicks repeat, the first match is taken.
            PhotonPlayer player = PhotonNetwork.playerList.FirstOrDefault(p => !p.IsLocal && p.NickName == nick);
            if (PhotonNetwork.room == null || player == null) throw new ArgumentException("no other player " + nick + " in the room");
            PhotonServer.RemovePlayer(PhotonNetwork.room, player);
        }

        public void Add(string className) {
            // The name is looked up in the assembly holding gameManager and must be the full type
            // name. The script goes on a new root object named after it.
            Type type = typeof(gameManager).Assembly.GetType(className);
            if (type == null || !typeof(MonoBehaviour).IsAssignableFrom(type)) throw new ArgumentException("no script " + className);
            new GameObject(className).AddComponent(type);
        }

        /// <summary>Each active object by path, with its text, sprite and button state.</summary>
        public static string Screen() {
            StringBuilder sb = new StringBuilder();
            // Roots come in Engine.Roots order, and each subtree is walked depth first, with
            // children in transform order.
            foreach (GameObject root in Engine.Roots())
                Dump(root.transform, "", sb);
            // Only the final newline is trimmed.
            return sb.ToString().TrimEnd('\n');
        }
        static void Dump(Transform t, string parent, StringBuilder sb) {
            // This tests activeSelf, so an inactive object hides its whole subtree.
            if (!t.gameObject.activeSelf) return;
            string path = parent + t.name;
            sb.Append(path);
            // Newlines inside a text are written as \n so each object stays on one line; for
            // example, menuCanvas/lobby/races/header "Races".
            if (t.GetComponent<Text>() is Text text) sb.Append(" \"" + text.text.Replace("\n", "\\n") + "\"");
            if (t.GetComponent<Image>() is Image img && img.sprite != null) sb.Append(" [" + img.sprite.name + "]");
            // An interactable Selectable adds nothing. A Toggle is also a Selectable, so one line
            // can carry both "(off)" and "(on)" or "(not on)".
            if (t.GetComponent<Selectable>() is Selectable s) sb.Append(s.interactable ? "" : " (off)");
            if (t.GetComponent<Toggle>() is Toggle tg) sb.Append(tg.isOn ? " (on)" : " (not on)");
            sb.Append('\n');
            foreach (Transform c in t) Dump(c, path + "/", sb);
        }
    }
}
