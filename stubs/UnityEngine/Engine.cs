// Stand-in for the Unity engine's player loop: life cycle (Awake, Start, Update, LateUpdate),
// coroutines, Invoke, SendMessage, Instantiate's clone, serialized defaults and scene loading.
// The host drives it a frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {
    public static class Engine {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Pending> invokes = new List<Pending>();
        internal static bool loading;
        static int frame;
        /// <summary>Runs every frame after the new scripts' Start, before Update (the network
        /// stand-ins deliver here, as their handler's Update would).</summary>
        public static event Action beforeUpdate;

        internal class Pending {
            public MonoBehaviour owner;
            public string method;
            public float at;
        }

        /// <summary>Ends every object and clears the loop, as a new run of the player.</summary>
        public static void Reset() {
            foreach (GameObject go in objects.ToList()) go.destroyed = true;
            objects.Clear(); coroutines.Clear(); invokes.Clear();
            beforeUpdate = null;
            Time.Reset();
            SceneManager.Reset();
            Input.touches.Clear();
        }

        /// <summary>One frame of the player loop, frameTime seconds of real time long.</summary>
        public static void Frame(float frameTime) {
            Time.Step(frameTime);
            frame++;
            SceneManager.LoadPending();
            List<MonoBehaviour> scripts = Scripts();
            foreach (MonoBehaviour b in scripts)
                if (!b.started && Runs(b)) { b.started = true; Call(b, "Start", null); }
            beforeUpdate?.Invoke();
            foreach (MonoBehaviour b in scripts) if (b.started && Runs(b)) Call(b, "Update", null);
            foreach (Pending p in invokes.ToList())
                if (p.at <= Time.time) { invokes.Remove(p); if (p.owner && p.owner.gameObject.activeInHierarchy) Call(p.owner, p.method, null); }
            foreach (Coroutine c in coroutines.ToList()) Step(c);
            foreach (MonoBehaviour b in scripts) if (b.started && Runs(b)) Call(b, "LateUpdate", null);
            Input.touches.Clear();
            SceneManager.LoadPending();
        }

        /// <summary>The scene's root objects, in the order they were made.</summary>
        public static List<GameObject> Roots() { return objects.Where(go => go.inScene && go.transform.parent == null).ToList(); }
        /// <summary>An object that is no part of a scene: a prefab, for Instantiate or Resources.</summary>
        public static GameObject Prefab(string name, params Type[] components) {
            GameObject go = new GameObject(name, components);
            go.asset = true;
            return go;
        }

        static bool Runs(MonoBehaviour b) { return b && b.enabled && b.gameObject.activeInHierarchy && b.gameObject.inScene; }
        internal static List<MonoBehaviour> Scripts() {
            return objects.Where(go => go.inScene).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
        }
        internal static IEnumerable<Component> Live(Type type) {
            return objects.Where(go => go.inScene && go.activeInHierarchy).SelectMany(go => go.components).Where(type.IsInstanceOfType).ToList();
        }
        /// <summary>The message sent to every script of the scene, as Photon's callbacks are.</summary>
        public static void Broadcast(string method, params object[] args) {
            foreach (MonoBehaviour b in Scripts()) if (b && b.gameObject.activeInHierarchy) Call(b, method, args);
        }

        internal static void AwakeTree(GameObject root) {
            if (loading || !root.inScene || !root.activeInHierarchy) return;
            foreach (GameObject go in root.transform.Tree().ToList())
                if (go.activeInHierarchy)
                    foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
                        if (!b.awoken) { b.awoken = true; Call(b, "Awake", null); }
        }

        internal static void DestroyTree(GameObject go) {
            foreach (GameObject g in go.transform.Tree().ToList()) {
                g.destroyed = true;
                foreach (Component c in g.components) c.destroyed = true;
                objects.Remove(g);
            }
            go.transform.SetParent(null);
        }

        static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
        static MethodInfo[] Methods(Type type, string name) {
            if (!methods.TryGetValue((type, name), out MethodInfo[] found)) {
                List<MethodInfo> list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == name));
                methods[(type, name)] = found = list.ToArray();
            }
            return found;
        }
        /// <summary>Calls a script's method by name, with arg (or args) when it takes them, and a
        /// null arg for a method that takes one; an exception is printed and the frame goes on, as
        /// in the engine.</summary>
        internal static object Call(object target, string name, object arg) {
            object[] args = arg as object[] ?? (arg == null ? new object[0] : new[] { arg });
            MethodInfo[] found = Methods(target.GetType(), name);
            MethodInfo m = found.FirstOrDefault(x => x.GetParameters().Length == args.Length) ?? found.FirstOrDefault(x => x.GetParameters().Length == 0);
            if (m == null && arg == null) { m = found.FirstOrDefault(x => x.GetParameters().Length == 1); args = new object[1]; }
            if (m == null) return null;
            try {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : args);
            } catch (TargetInvocationException e) {
                Debug.Log(e.InnerException.GetType().Name + ": " + e.InnerException.Message + " (" + target.GetType().Name + "." + name + ")");
                return null;
            }
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine) {
            Coroutine c = new Coroutine { owner = owner };
            if (routine == null) { c.done = true; return c; }
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }
        static void Step(Coroutine c) {
            while (!c.done) {
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; break; }
                if (c.waitFor != null && !c.waitFor.done) return;
                c.waitFor = null;
                if (c.resumeFrame > frame || c.resumeAt > Time.time) return;
                IEnumerator top = c.stack.Peek();
                bool moved;
                try {
                    moved = top.MoveNext();
                } catch (Exception e) {
                    Debug.Log(e.GetType().Name + ": " + e.Message + " (" + c.owner.GetType().Name + ")");
                    c.done = true;
                    break;
                }
                if (!moved) {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                if (y is Coroutine other) { c.waitFor = other; continue; }
                if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                else c.resumeFrame = frame + 1;
                return;
            }
            coroutines.Remove(c);
        }

        /// <summary>The engine's serializer: a public string reads "", a public array or List an
        /// empty one, a UnityEvent a new one.</summary>
        internal static void Defaults(Component c) {
            // Only public fields are filled here, so a private field marked SerializeField stays
            // null in this stub, unlike Unity, whose serializer treats it as it does a public
            // field.
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) {
                if (f.GetValue(c) != null) continue;
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(c, "");
                else if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
                else if (typeof(Events.UnityEventBase).IsAssignableFrom(t)) f.SetValue(c, Activator.CreateInstance(t));
            }
        }

        /// <summary>Instantiate: the whole hierarchy is copied and references inside it point at
        /// the copy.</summary>
        internal static GameObject Clone(GameObject source, Transform parent) {
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject clone = CloneTree(source, parent, map);
            foreach (object copy in map.Values.ToList())
                if (copy is Component c && !(c is Transform)) Remap(c, map);
            return clone;
        }
        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map) {
            GameObject go = new GameObject(source.name, source.transform is RectTransform);
            go.self = source.self;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.SetParent(parent);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components.Skip(1)) {
                // Copy is a shallow MemberwiseClone, and Remap replaces only Object references,
                // UnityEvents and arrays of Objects. A List field, or an array of any other type,
                // is therefore the very object the source holds, and any Object references inside
                // a List still point at the source hierarchy. Unity's Instantiate instead gives
                // the clone its own copies, with references inside the hierarchy pointing at the
                // clone.
                Component copy = (Component)c.Copy();
                copy.gameObject = go;
                if (copy is MonoBehaviour b) { b.awoken = false; b.started = false; }
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children.ToList()) CloneTree(child.gameObject, go.transform, map);
            return go;
        }
        static void Remap(object target, Dictionary<object, object> map) {
            for (Type t = target.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    object v = f.GetValue(target);
                    if (v is Object o && map.TryGetValue(o, out object to)) f.SetValue(target, to);
                    else if (v is Events.UnityEventBase e) f.SetValue(target, e.CopyFor(map));
                    else if (v is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType())) {
                        Array copy = (Array)a.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object x && map.TryGetValue(x, out object y)) copy.SetValue(y, i);
                        f.SetValue(target, copy);
                    }
                }
        }
    }

    public partial class Object {
        internal object Copy() { return MemberwiseClone(); }
    }
}
