/*
 * Shorthand builders that the scene files use through "using static". Each one makes a GameObject
 * with a RectTransform, parents it, sets it active or inactive and adds one component. Buttons and
 * toggles also get a persistent call. Sprites and Sprites() objects carry only a name.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Host {
    /// <summary>Small builders for the scenes' objects: art is a blank placeholder named after it.</summary>
    static class Make {
        public static GameObject Obj(string name, Transform parent = null, bool active = true) {
            GameObject go = new GameObject(name, typeof(RectTransform));
            // A null parent leaves a root object. An inactive object is hidden, and Game's Dump
            // skips its whole subtree.
            go.transform.SetParent(parent);
            go.SetActive(active);
            return go;
        }
        public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component {
            return Obj(name, parent, active).AddComponent<T>();
        }
        public static Text Text(string name, Transform parent, string text = "", bool active = true) {
            Text t = Add<Text>(name, parent, active);
            t.text = text;
            return t;
        }
        public static Image Image(string name, Transform parent, string sprite = null) {
            Image i = Add<Image>(name, parent);
            if (sprite != null) i.sprite = new Sprite(sprite);
            return i;
        }
        /// <summary>A button whose persistent call is METHOD on target, with an optional argument.</summary>
        public static Button Button(string name, Transform parent, UnityEngine.Object target = null, string method = null, object arg = null) {
            Button b = Add<Button>(name, parent);
            // Without a target the button gets no persistent call, as with the slot buttons that
            // the scene files link up themselves.
            if (target != null) b.onClick.AddPersistent(target, method, arg);
            return b;
        }
        public static Toggle Toggle(string name, Transform parent, UnityEngine.Object target = null, string method = null, object arg = null) {
            Toggle t = Add<Toggle>(name, parent);
            // The call goes on onValueChanged, with arg as its fixed argument.
            if (target != null) t.onValueChanged.AddPersistent(target, method, arg);
            return t;
        }
        public static Sprite[] Sprites(string prefix, int count) {
            Sprite[] s = new Sprite[count];
            // Names run from prefix0 to prefix(count-1); for example, Sprites("rank_", 24) gives
            // rank_0 to rank_23.
            for (int i = 0; i < count; i++) s[i] = new Sprite(prefix + i);
            return s;
        }
        public static T[] Array<T>(int count, Func<int, T> make) {
            T[] a = new T[count];
            // make is called with 0, 1, 2, … in order, so any objects it creates become siblings
            // in index order.
            for (int i = 0; i < count; i++) a[i] = make(i);
            return a;
        }
    }
}
