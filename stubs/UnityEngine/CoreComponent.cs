// Stand-in for UnityEngine's Component, Behaviour, MonoBehaviour and ScriptableObject (the engine is not here).
using System;
using System.Collections;
using System.Linq;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } internal set { go = value; } }

        public Transform transform { get { return go.tr; } }

        /// <summary>
        /// Read-only in this stub; Unity's Component.tag can also be set.
        /// </summary>
        public string tag { get { return go.tag; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }

        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }

        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool on = true, awoken, enabledSent, started;

        public bool enabled
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                if (!(this is MonoBehaviour m) || !awoken || !go.live) return;
                if (value) Engine.Wake(m); else Engine.Disable(m);
            }
        }

        // host:
        public bool isActiveAndEnabled { get { return on && !destroyed && go.live; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!go.live)
            {
                Console.Error.WriteLine("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this };
            c.stack.Add(routine);
            c.Run();
            if (!c.done) Engine.routines.Add(c);
            return c;
        }

        public void StopAllCoroutines()
        {
            foreach (var c in Engine.routines.Where(c => c.owner == this)) c.done = true;
        }

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add((this, methodName, Time.time + time));
        }

        public void CancelInvoke() { Engine.invokes.RemoveAll(i => i.m == this); }

        public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => i.m == this && i.name == methodName); }

        public bool IsInvoking(string methodName) { return Engine.invokes.Any(i => i.m == this && i.name == methodName); }

        public static void print(object message) { Debug.Log(message); }
    }

    /// <summary>
    /// Empty in this stub; Unity's ScriptableObject also has CreateInstance.
    /// </summary>
    public class ScriptableObject : Object
    {
    }
}
