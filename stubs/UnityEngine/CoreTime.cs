// Stand-in for UnityEngine's Time, coroutines and yield instructions (the engine is not here).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// fixedDeltaTime is fixed at 0.02 here and cannot be set, unlike Unity, where scripts can
    /// change it.
    /// </summary>
    public static class Time
    {
        internal static float realtime, smooth;

        public static float time { get; internal set; }

        public static float deltaTime { get; internal set; }

        public static float unscaledDeltaTime { get; internal set; }

        public static float smoothDeltaTime { get { return smooth; } }

        public static float timeScale { get; set; } = 1;

        // host:
        public static int frameCount { get; internal set; }

        // host:
        public static float fixedDeltaTime { get; } = 0.02f;
    }

    public class YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float seconds, until = -1;

        public WaitForSecondsRealtime(float time) { seconds = time; }

        public override bool keepWaiting
        {
            get
            {
                if (until < 0) until = Time.realtime + seconds;
                if (Time.realtime < until) return true;
                until = -1;
                return false;
            }
        }
    }

    public class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class WaitForFixedUpdate : YieldInstruction
    {
    }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal List<IEnumerator> stack = new List<IEnumerator>();
        internal object wait;
        internal float until;
        internal int frame;
        internal bool done;

        // 0: after Update, 1: after a fixed step, 2: at the end of the frame
        internal void Tick(int phase)
        {
            if (done || owner == null || !owner.go.live) { done = true; return; }
            if (wait is WaitForEndOfFrame ? phase != 2 : wait is WaitForFixedUpdate ? phase != 1 : phase != 0 || frame == Time.frameCount) return;
            if (wait is WaitForSeconds && Time.time < until || wait is Coroutine c && !c.done || wait is CustomYieldInstruction y && y.keepWaiting) return;
            Run();
        }

        internal void Run()
        {
            while (!done)
            {
                var top = stack[stack.Count - 1];
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Console.Error.WriteLine(e); done = true; return; }
                if (!more)
                {
                    stack.RemoveAt(stack.Count - 1);
                    done = stack.Count == 0;
                    continue;
                }
                wait = top.Current;
                if (wait is IEnumerator e2) { stack.Add(e2); continue; }
                frame = Time.frameCount;
                if (wait is WaitForSeconds w) until = Time.time + w.seconds;
                return;
            }
        }
    }
}
