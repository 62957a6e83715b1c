// Stand-in for UnityEngine's Object and GameObject (the engine is not here).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal string _name;
        internal bool destroyed;

        /// <summary>
        /// Read-only in this stub; Unity's Object.name can also be set.
        /// </summary>
        public string name { get { var c = this as Component; return c != null ? c.gameObject._name : _name; } }

        public static bool operator ==(Object a, Object b)
        {
            bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
            return an || bn ? an && bn : (object)a == b;
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return o != null; }

        public override bool Equals(object o) { return base.Equals(o); }

        public override int GetHashCode() { return base.GetHashCode(); }

        public static void Destroy(Object obj) { Destroy(obj, 0); }

        public static void Destroy(Object obj, float t)
        {
            if (obj != null) Engine.destroys.Add((obj, Time.time + t));
        }

        /// <summary>
        /// Marks any object, root or not, but a scene load only checks roots, so a kept child still
        /// goes with its root; Unity works only on root objects and warns about the others.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.keep = true;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        /// <summary>
        /// A null original reaches MemberwiseClone and throws NullReferenceException here; Unity
        /// throws ArgumentException.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var go = original as GameObject ?? (original as Component)?.gameObject;
            // Any other object is copied shallowly and keeps its name unchanged; Unity copies its
            // serialized fields and adds "(Clone)" to the name.
            if (go == null) return (Object)original.MemberwiseClone();
            var map = new Dictionary<object, object>();
            var clone = CloneTree(go, map);
            foreach (var p in map.ToList())
                if (p.Key is Component) Engine.CopyFields(p.Key, p.Value, map);
            clone._name = go._name + "(Clone)";
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            clone.SetAsset(false);
            clone.Activate();
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject go, Dictionary<object, object> map)
        {
            var c = new GameObject(go._name, true) { active = go.active, tag = go.tag, layer = go.layer };
            map[go] = c;
            map[go.tr] = go.tr.GetType() == typeof(Transform) ? c.tr : c.Add(go.tr.GetType());
            foreach (var comp in go.comps)
                if (!(comp is Transform)) map[comp] = c.Add(comp.GetType());
            foreach (var ch in go.transform.children)
                CloneTree(ch.gameObject, map).transform.SetParent(c.transform, false);
            return c;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> comps = new List<Component>();
        internal Transform tr;
        internal bool active = true, asset, keep;

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool asset)
        {
            _name = name;
            this.asset = asset;
            tr = (Transform)Add(typeof(Transform));
            if (!asset) Engine.objects.Add(this);
        }

        public Transform transform { get { return tr; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return active; } }

        // host:
        public bool activeInHierarchy { get { return active && (tr.parentT == null || tr.parentT.gameObject.activeInHierarchy); } }

        internal bool live { get { return !asset && !destroyed && activeInHierarchy; } }

        // host:
        public string tag { get; set; } = "Untagged";

        public int layer { get; set; }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public void SetActive(bool value)
        {
            if (active == value) return;
            if (value) { active = true; Activate(); }
            else { Deactivate(); active = false; }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        // host:
        public Component AddComponent(Type type)
        {
            var c = Add(type);
            if (live) Engine.Wake(c);
            return c;
        }

        internal Component Add(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type) && tr != null)
            {
                var t = (Transform)Activator.CreateInstance(type, true);
                t.gameObject = this;
                t.Take(tr);
                comps[0] = tr = t;
                return t;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            comps.Add(c);
            if (c is MonoBehaviour m) Engine.behaviours.Add(m);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in comps)
                if (c is T t && !c.destroyed) return t;
            return default;
        }

        // host:
        public T[] GetComponents<T>() { return comps.Where(c => !c.destroyed).OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>() { return Tree().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray(); }

        /// <summary>
        /// Matches the whole name only; Unity's GameObject.Find also accepts a path such as "a/b".
        /// </summary>
        public static GameObject Find(string name) { return Engine.objects.FirstOrDefault(g => g.name == name && g.live); }

        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (var ch in tr.children.ToList())
                foreach (var g in ch.gameObject.Tree()) yield return g;
        }

        internal void SetAsset(bool value)
        {
            foreach (var g in Tree())
            {
                if (g.asset == value) continue;
                g.asset = value;
                if (value) Engine.objects.Remove(g); else Engine.objects.Add(g);
            }
        }

        // Awake and OnEnable for the objects of this tree that are now active
        internal void Activate()
        {
            if (!live) return;
            foreach (var g in Tree())
                if (g.live) foreach (var c in g.comps.ToList()) Engine.Wake(c);
        }

        internal void Deactivate()
        {
            if (!live) return;
            foreach (var g in Tree())
                if (g.live) foreach (var m in g.comps.OfType<MonoBehaviour>().ToList()) { m.StopAllCoroutines(); Engine.Disable(m); }
        }

        internal void SendMessageInternal(string method, object arg = null)
        {
            foreach (var m in comps.OfType<MonoBehaviour>().ToList())
                if (!m.destroyed) Engine.Send(m, method, arg);
        }
    }
}
