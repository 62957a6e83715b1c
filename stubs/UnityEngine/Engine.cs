// Stand-in for the engine's player loop, which host/ drives frame by frame (the engine is not here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>(), starts = new List<MonoBehaviour>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        internal static List<(MonoBehaviour m, string name, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static List<(Object obj, float time)> destroys = new List<(Object, float)>();
        internal static Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static float fixedTime;

        internal static event Action FixedStep, FrameUpdate;

        // host: what the stand-ins recorded, in order
        public static readonly List<string> Records = new List<string>();

        internal static void Record(string line) { Records.Add(line); }

        // runs the action once, on the next frame (an outside service's answer)
        internal static void NextFrame(Action action)
        {
            Action run = null;
            run = () => { FrameUpdate -= run; action(); };
            FrameUpdate += run;
        }

        internal static IEnumerable<GameObject> LiveObjects { get { return objects.ToArray(); } }

        // host: an asset object (no messages, not in the scene)
        public static GameObject NewPrefab(string name) { return new GameObject(name, true); }

        // host: makes an asset loadable by Resources.Load(path)
        public static void RegisterPrefab(string path, Object asset) { prefabs[path] = asset; }

        // host: the application goes to or comes back from the background
        public static void ApplicationPause(bool pause)
        {
            foreach (var m in behaviours.ToList())
                if (m.isActiveAndEnabled) Send(m, "OnApplicationPause", pause);
        }

        // host: runs one frame of dt seconds
        public static void Step(float dt)
        {
            Time.frameCount++;
            Time.realtime += Time.unscaledDeltaTime = dt;
            Time.time += Time.deltaTime = dt * Time.timeScale;
            Time.smooth = Time.frameCount == 1 ? Time.deltaTime : Time.smooth + (Time.deltaTime - Time.smooth) * 0.2f;
            Input.Frame();
            while (starts.Count > 0)
            {
                var m = starts[0];
                starts.RemoveAt(0);
                if (m.started || !m.isActiveAndEnabled) continue;
                m.started = true;
                if (Send(m, "Start") is IEnumerator e) m.StartCoroutine(e);
            }
            var delta = Time.deltaTime;
            for (fixedTime += delta; fixedTime >= Time.fixedDeltaTime; fixedTime -= Time.fixedDeltaTime)
            {
                // Only deltaTime changes during the fixed steps and Time.time keeps the frame's
                // value; in Unity, Time.time read inside FixedUpdate gives the fixed-step clock.
                Time.deltaTime = Time.fixedDeltaTime;
                Raise(FixedStep);
                Tick(1);
            }
            Time.deltaTime = delta;
            Each("Update");
            foreach (var i in invokes.ToList())
                if (i.time <= Time.time && invokes.Remove(i) && i.m != null) Send(i.m, i.name);
            Tick(0);
            Raise(FrameUpdate);
            Each("LateUpdate");
            Tick(2);
            routines.RemoveAll(c => c.done);
            foreach (var d in destroys.ToList())
                if (d.time <= Time.time && destroys.Remove(d)) Kill(d.obj);
            if (SceneManager.pending != null) LoadScene();
        }

        static void Raise(Action e)
        {
            try { e?.Invoke(); }
            catch (Exception x) { Console.Error.WriteLine(x); }
        }

        // a script switched on while the message goes round gets it from the next frame on
        static void Each(string message)
        {
            foreach (var m in behaviours.Where(m => m.started && m.isActiveAndEnabled).ToList())
                if (m.isActiveAndEnabled) Send(m, message);
        }

        static void Tick(int phase)
        {
            foreach (var c in routines.ToList()) c.Tick(phase);
        }

        static void LoadScene()
        {
            foreach (var g in objects.Where(g => g.tr.parentT == null && !g.keep).ToList()) Kill(g);
            SceneManager.active = SceneManager.pending;
            SceneManager.pending = null;
            SceneManager.sceneBuilder?.Invoke(SceneManager.active);
        }

        // finds a message by name, of any visibility, and sends it; an exception is printed and the loop goes on
        internal static object Send(MonoBehaviour m, string name, object arg = null)
        {
            var t = m.GetType();
            if (!methods.TryGetValue((t, name), out var mi))
            {
                for (var x = t; x != null && mi == null; x = x.BaseType)
                    mi = x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(q => q.Name == name);
                methods[(t, name)] = mi;
            }
            if (mi == null) return null;
            try { return mi.Invoke(m, mi.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (TargetInvocationException e) { Console.Error.WriteLine(e.InnerException); return null; }
        }

        internal static void Wake(Component c)
        {
            if (!(c is MonoBehaviour m) || m.destroyed) return;
            if (!m.awoken) { m.awoken = true; Send(m, "Awake"); }
            if (!m.on || m.enabledSent || !m.go.live) return;
            m.enabledSent = true;
            Send(m, "OnEnable");
            if (!m.started && !starts.Contains(m)) starts.Add(m);
        }

        internal static void Disable(MonoBehaviour m)
        {
            if (!m.enabledSent) return;
            m.enabledSent = false;
            Send(m, "OnDisable");
        }

        /// <summary>
        /// A Transform passed here gets only its destroyed flag, so it compares equal to null while
        /// its object lives on; Unity refuses to destroy a Transform and logs an error.
        /// </summary>
        static void Kill(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                g.Deactivate();
                var tree = g.Tree().ToList();
                foreach (var m in tree.SelectMany(x => x.comps.OfType<MonoBehaviour>()).ToList())
                    if (m.awoken) Send(m, "OnDestroy");
                g.tr.parentT?.children.Remove(g.tr);
                foreach (var x in tree)
                {
                    x.destroyed = true;
                    objects.Remove(x);
                    foreach (var c in x.comps) Gone(c);
                }
            }
            else if (o is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour m)
                {
                    Disable(m);
                    if (m.awoken) Send(m, "OnDestroy");
                }
                c.go.comps.Remove(c);
                Gone(c);
            }
            else o.destroyed = true;
        }

        static void Gone(Component c)
        {
            c.destroyed = true;
            if (!(c is MonoBehaviour m)) return;
            behaviours.Remove(m);
            invokes.RemoveAll(i => i.m == m);
            m.StopAllCoroutines();
        }

        // copies a component's (or a serializable object's) instance fields into its clone; references into the cloned tree point at the clone
        internal static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            // Every instance field is copied, private and [NonSerialized] ones included; Unity's
            // Instantiate copies only serialized fields, so the others start from their
            // initializers.
            for (var t = from.GetType(); t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Transform) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(to, Map(f.GetValue(from), map));
            if (from is Behaviour b) ((Behaviour)to).on = b.on;
            if (from is Transform tr) ((Transform)to).CopyFrom(tr);
        }

        static object Map(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (map.TryGetValue(v, out var c)) return c;
            if (v is Array a)
            {
                var n = (Array)a.Clone();
                if (a.Rank == 1) for (int i = 0; i < a.Length; i++) n.SetValue(Map(a.GetValue(i), map), i);
                return n;
            }
            var type = v.GetType();
            // A UnityEvent comes out empty in the clone; Unity also copies its persistent
            // listeners.
            if (v is Events.UnityEventBase) return Activator.CreateInstance(type);
            if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !(v is string) && !(v is Delegate) && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var o = map[v] = Activator.CreateInstance(type);
                CopyFields(v, o, map);
                return o;
            }
            if (!type.IsGenericType || type.GetGenericTypeDefinition() != typeof(List<>)) return v;
            var list = (IList)Activator.CreateInstance(type);
            foreach (var x in (IList)v) list.Add(Map(x, map));
            return list;
        }
    }
}
