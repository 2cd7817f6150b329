// Stand-in for the Unity engine's UnityEngine.UI (Text, Image, Button, Toggle, InputField, Slider)
// and UnityEngine.Events.UnityEvent, with persistent calls that a scene sets up by method name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events {
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase {
        /// <summary>A call set up in the scene: METHOD on the scripts (or the object) of target,
        /// with a fixed argument, or the event's own value when arg is null.</summary>
        internal readonly List<(Object target, string method, object arg)> persistent = new List<(Object, string, object)>();
        public void AddPersistent(Object target, string method, object arg = null) { persistent.Add((target, method, arg)); }

        protected void InvokePersistent(object value) {
            foreach ((Object target, string method, object arg) in persistent.ToList()) {
                if (!target) continue;
                object a = arg ?? value;
                if (target is GameObject go) {
                    MethodInfo m = typeof(GameObject).GetMethod(method);
                    if (m != null) { m.Invoke(go, a == null ? null : new[] { a }); continue; }
                    go.SendMessage(method, a);
                } else {
                    Engine.Call(target, method, a);
                }
            }
        }
        internal UnityEventBase CopyFor(Dictionary<object, object> map) {
            UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (var p in persistent)
                copy.persistent.Add(((Object)(map.TryGetValue(p.target, out object to) ? to : p.target), p.method,
                    p.arg is Object a && map.TryGetValue(a, out object arg) ? arg : p.arg));
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        /// <summary>Drops the listeners added by scripts; the scene's persistent calls stay.</summary>
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke() {
            InvokePersistent(null);
            foreach (UnityAction a in listeners.ToList()) a();
        }
    }

    public class UnityEvent<T0> : UnityEventBase {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 value) {
            InvokePersistent(value);
            foreach (UnityAction<T0> a in listeners.ToList()) a(value);
        }
    }
}

namespace UnityEngine.EventSystems {
    /// <summary>Keeps the namespace that the scripts import; nothing of it is called.</summary>
    class EventSystem { }
}

namespace UnityEngine.UI {
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour {
        public Color color = Color.white;
    }
    public class Text : Graphic {
        string value = "";
        /// <summary>Null reads "", as the engine's Text keeps it.</summary>
        public string text { get { return value; } set { this.value = value ?? ""; } }
        public TextAnchor alignment;
        public int fontSize = 14;
    }
    public class Image : Graphic {
        public Sprite sprite;
    }
    public class Selectable : MonoBehaviour {
        public bool interactable { get; set; } = true;
    }
    public class Button : Selectable {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
    public class Toggle : Selectable {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool on;
        public bool isOn {
            get { return on; }
            set { if (on == value) return; on = value; onValueChanged.Invoke(value); }
        }
    }
    public class InputField : Selectable {
        public class OnChangeEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        string value = "";
        public string text {
            get { return value; }
            // Null is stored and passed to listeners as it is in this stub; Unity's InputField
            // turns null text into an empty string before storing it.
            set { if (this.value == value) return; this.value = value; onValueChanged.Invoke(value); }
        }
    }
    public class Slider : Selectable {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue = 0f, maxValue = 1f;
        float current;
        public float value {
            get { return current; }
            set { value = Mathf.Clamp(value, minValue, maxValue); if (current == value) return; current = value; onValueChanged.Invoke(value); }
        }
    }
}
