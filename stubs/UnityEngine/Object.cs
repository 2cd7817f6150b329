// Stand-in for the Unity engine (UnityEngine): objects, components, transforms and scripts, with
// only the members that the game's scripts and the host call. Own code, written from the callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public partial class Object {
        internal bool destroyed;
        public virtual string name { get; set; }

        public static bool operator ==(Object a, Object b) {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !(o is null) && !o.destroyed; }
        public override bool Equals(object o) { return o is Object u ? this == u : false; }
        public override int GetHashCode() { return base.GetHashCode(); }
        /// <summary>
        /// Gives only the name in this stub, unlike Unity, which adds the type in brackets.
        /// </summary>
        public override string ToString() { return name; }

        public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            GameObject clone = Engine.Clone(source, parent);
            clone.name = source.name + "(Clone)";
            Engine.AwakeTree(clone);
            if (original is GameObject) return clone as T;
            return clone.GetComponent(original.GetType()) as T;
        }
        /// <summary>
        /// Passing a Component as original throws here, while Unity clones the component's object.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
            GameObject clone = Instantiate(original as GameObject, null);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            return clone;
        }
        /// <summary>
        /// Destroys at once in this stub, unlike Unity, which waits until the end of the frame.
        /// </summary>
        public static void Destroy(Object obj) {
            if (obj is GameObject go) Engine.DestroyTree(go);
            else if (obj is Component c) { c.gameObject.components.Remove(c); c.destroyed = true; }
        }
        /// <summary>
        /// Keeps the root of a child object in this stub, unlike Unity, which only takes root
        /// objects.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj) {
            GameObject go = obj as GameObject ?? (obj as Component).gameObject;
            go.transform.root.gameObject.keep = true;
        }
        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static Object FindObjectOfType(Type type) { return Engine.Live(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return Engine.Live(typeof(T)).Cast<T>().ToArray(); }
    }

    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool self = true, asset, keep;
        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }
        /// <summary>A RectTransform among components makes a UI object.</summary>
        public GameObject(string name, params Type[] components) : this(name, components.Contains(typeof(RectTransform))) { }
        /// <summary>
        /// The public constructor above passes on only whether RectTransform was listed, so other
        /// listed types are not added, unlike in Unity.
        /// </summary>
        internal GameObject(string name, bool rect) {
            this.name = name;
            transform = rect ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public bool activeSelf { get { return self; } }
        public bool activeInHierarchy { get { return self && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        internal bool inScene { get { return !destroyed && !transform.root.gameObject.asset; } }
        public void SetActive(bool value) {
            self = value;
            if (value) Engine.AwakeTree(this);
        }

        public T AddComponent<T>() where T : Component { return AddComponent(typeof(T)) as T; }
        public Component AddComponent(Type type) {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            Engine.Defaults(c);
            components.Add(c);
            if (!Engine.loading) Engine.AwakeTree(this);
            return c;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c)); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>() {
            foreach (GameObject go in transform.Tree())
                if (go.activeInHierarchy && go.GetComponent(typeof(T)) != null) return go.GetComponent<T>();
            return default(T);
        }

        public void SendMessage(string method, object value) {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
                Engine.Call(b, method, value);
        }

        /// <summary>"a/b" finds an active object b whose parent is a; "b" any active object b.</summary>
        public static GameObject Find(string path) {
            string[] parts = path.Trim('/').Split('/');
            foreach (GameObject go in Engine.objects.ToList()) {
                if (!go.inScene || !go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform t = go.transform;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0 && match; i--) {
                    t = t.parent;
                    match = t != null && t.name == parts[i];
                }
                if (match) return go;
            }
            return null;
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public void SendMessage(string method, object value) { gameObject.SendMessage(method, value); }
    }

    public class Behaviour : Component {
        /// <summary>
        /// A plain field here, so changing it calls no OnEnable or OnDisable as Unity does.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken, started;

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.Start(this, routine); }
        public Coroutine StartCoroutine(string method) { return Engine.Start(this, (IEnumerator)Engine.Call(this, method, null)); }
        public void Invoke(string method, float time) { Engine.invokes.Add(new Engine.Pending { owner = this, method = method, at = Time.time + time }); }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal Coroutine waitFor;
        internal float resumeAt;
        internal int resumeFrame;
        internal bool done;
    }
    public sealed class WaitForSeconds : YieldInstruction {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Transform : Component, IEnumerable {
        internal Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return _parent; } set { SetParent(value); } }
        public Transform root { get { return _parent == null ? this : _parent.root; } }
        /// <summary>
        /// Keeps local values, so the world position moves, unlike Unity's SetParent, which keeps
        /// the world position by default.
        /// </summary>
        public void SetParent(Transform p) {
            if (_parent != null) _parent.children.Remove(this);
            _parent = p;
            if (p != null) p.children.Add(this);
        }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        /// <summary>
        /// Does nothing for a root object, while Unity reorders the scene's roots.
        /// </summary>
        public void SetSiblingIndex(int index) {
            if (_parent == null) return;
            _parent.children.Remove(this);
            _parent.children.Insert(Math.Min(Math.Max(index, 0), _parent.children.Count), this);
        }
        public Transform Find(string path) {
            Transform t = this;
            foreach (string part in path.Split('/')) {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
        internal IEnumerable<GameObject> Tree() {
            yield return gameObject;
            foreach (Transform c in children.ToList())
                foreach (GameObject go in c.Tree()) yield return go;
        }

        /// <summary>
        /// Ignores localScale, while Unity scales child positions by the parent's scale.
        /// </summary>
        public Vector3 position {
            get { return _parent == null ? localPosition : _parent.position + _parent.rotation * localPosition; }
            set { localPosition = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position); }
        }
        public Quaternion rotation {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public void Rotate(float x, float y, float z) { localRotation = localRotation * Quaternion.Euler(x, y, z); }
        public void Translate(Vector3 v) { position += rotation * v; }
    }

    public class RectTransform : Transform { }
}
