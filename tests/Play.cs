using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;

namespace Tests {
    /// <summary>
    /// One run of the game through the host, as a player starts it, on a fresh data file. The
    /// scripts and stand-ins keep static state, as a player's process does; each run puts it back
    /// to the values of a new process first.
    /// </summary>
    public sealed class Play {
        static Dictionary<FieldInfo, object> fresh;
        public readonly List<string> log = new List<string>();
        public readonly string data = Path.Combine(Path.GetTempPath(), "bhop-test-" + Guid.NewGuid().ToString("N") + ".json");
        public Game game;

        public Play(bool start = true) {
            ResetStatics();
            if (start) Start();
        }

        /// <summary>A saved value in the data file, as an earlier run left it.</summary>
        public Play Prefs(string key, object value) {
            PlayerPrefs.path = data;
            PlayerPrefs.Reload();
            if (value is int i) PlayerPrefs.SetInt(key, i);
            else if (value is float f) PlayerPrefs.SetFloat(key, f);
            else PlayerPrefs.SetString(key, (string)value);
            PlayerPrefs.Save();
            return this;
        }

        public Play Start() {
            game = new Game(data, log.Add);
            return this;
        }

        /// <summary>A second run of the game on the same data file, in a new process.</summary>
        public Play Restart() {
            game.End();
            ResetStatics();
            return Start();
        }

        public Play Run(params string[] commands) {
            foreach (string c in commands) game.Command(c);
            return this;
        }

        /// <summary>From the start to the menu (the auth scene waits 2 s).</summary>
        public Play ToMenu() { return Run("wait 2.5"); }

        /// <summary>From the start to a map of the menu's list in a mode of modeManager.</summary>
        public Play Level(string mode, string map = "bhop_blocks") {
            int i = System.Array.IndexOf(Scenes.Maps, map);
            return ToMenu().Run("call modeManager " + mode, "call modeManager setDifficulty " + (i > 40 ? 2 : i > 21 ? 1 : 0),
                "wait 0.1", "tap maps/group" + (i > 40 ? 2 : i > 21 ? 1 : 0) + "/" + map, "wait 0.2");
        }
        public static Transform Player { get { return GameObject.Find("playa_local").transform; } }
        public static BHopController Controller { get { return Player.GetComponent<BHopController>(); } }

        public static T Find<T>(string path) where T : Component { return GameObject.Find(path).GetComponent<T>(); }
        public static T One<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }
        public string Text(string path) { return Find<UnityEngine.UI.Text>(path).text; }
        public bool Active(string path) { return GameObject.Find(path) != null; }
        public bool Logged(string line) { return log.Contains(line); }

        static void ResetStatics() {
            Assembly[] assemblies = { typeof(gameManager).Assembly, typeof(Engine).Assembly, typeof(Game).Assembly };
            IEnumerable<FieldInfo> fields = assemblies.SelectMany(a => a.GetTypes())
                .Where(t => !t.IsGenericTypeDefinition)
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsLiteral);
            if (fresh == null) fresh = fields.ToDictionary(f => f, f => f.GetValue(null));
            foreach (var f in fresh) {
                if (!f.Key.IsInitOnly) f.Key.SetValue(null, f.Value);
                if (f.Value is IList list && !list.IsFixedSize) list.Clear();
                if (f.Value is IDictionary dict) dict.Clear();
            }
        }
    }
}
