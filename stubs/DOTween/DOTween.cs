// Stand-in for DOTween's tweens, sequences and their settings (the library is not here).
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, OutSine, InOutSine, OutQuad, InOutQuint, InBack, OutBack }

    /// <summary>
    /// Only Yoyo exists here, so every looped tween in this stub plays forward, then back; DOTween
    /// also offers Restart and Incremental loops.
    /// </summary>
    public enum LoopType { Yoyo }

    public enum PathType { Linear, CatmullRom }

    public enum RotateMode { LocalAxisAdd }

    public static class DOTween
    {
        // Tweens made during a frame start on the next one.
        internal static List<Tween> running = new List<Tween>(), added = new List<Tween>();

        static DOTween() { Engine.FrameUpdate += Update; }

        public static Sequence Sequence() { return Add(new Sequence()); }

        internal static Tweener To(Object target, float duration, Func<Action<float>> setup)
        {
            return Add(new Core.ValueTweener { target = target, duration = duration, setup = setup });
        }

        static T Add<T>(T t) where T : Tween
        {
            added.Add(t);
            return t;
        }

        static void Update()
        {
            foreach (var t in running.ToArray())
                if (!t.killed) t.Advance(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
            running.RemoveAll(t => t.killed);
            running.AddRange(added);
            added.Clear();
        }
    }

    public abstract class Tween
    {
        internal Object target;
        internal float delay, duration;
        internal int loops = 1;
        internal bool yoyo, unscaled, flipped, killed;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;

        // Returns the time left over when the tween ends in this step, else -1.
        internal float Advance(float dt)
        {
            if ((object)target != null && target == null)
            {
                killed = true;
                return 0;
            }
            delay -= dt;
            if (delay > 0) return -1;
            float left = Run(-delay);
            delay = 0;
            if (left >= 0)
            {
                killed = true;
                if (onComplete != null) onComplete();
            }
            return left;
        }

        internal abstract float Run(float dt);
    }

    public abstract class Tweener : Tween
    {
        internal Func<Action<float>> setup;
        Action<float> set;
        float elapsed;

        internal override float Run(float dt)
        {
            if (set == null) set = setup();
            elapsed += dt;
            float end = duration * loops;
            bool done = loops >= 0 && elapsed >= end;
            int n = done ? loops - 1 : duration > 0 ? (int)(elapsed / duration) : 0;
            float t = done || duration <= 0 ? 1 : elapsed / duration - n;
            if (yoyo && n % 2 == 1) t = 1 - t;
            set(Eased(flipped ? 1 - t : t));
            return done ? elapsed - end : -1;
        }

        float Eased(float t)
        {
            const float c = 1.70158f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutSine: return MathF.Sin(t * MathF.PI / 2);
                case Ease.InOutSine: return (1 - MathF.Cos(t * MathF.PI)) / 2;
                case Ease.InOutQuint: return t < 0.5f ? 16 * t * t * t * t * t : 1 - MathF.Pow(2 - 2 * t, 5) / 2;
                case Ease.InBack: return t * t * ((c + 1) * t - c);
                case Ease.OutBack: t -= 1; return t * t * ((c + 1) * t + c) + 1;
                default: return t * (2 - t);
            }
        }
    }

    public class Sequence : Tween
    {
        internal List<Tween> parts = new List<Tween>();
        int at;

        internal override float Run(float dt)
        {
            for (; at < parts.Count; at++)
                if ((dt = parts[at].Advance(dt)) < 0) return -1;
            return dt;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static Sequence Append(this Sequence s, Tween t)
        {
            DOTween.added.Remove(t);
            DOTween.running.Remove(t);
            s.parts.Add(t);
            return s;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.yoyo = loopType == LoopType.Yoyo;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
    }

    public static class TweenExtensions
    {
        /// <summary>
        /// This stub only mirrors the fraction from now on, so a tween flipped midway jumps from p
        /// to 1-p and then runs on to its start; DOTween's Flip turns the tween back from where it
        /// is.
        /// </summary>
        public static void Flip(this Tween t) { t.flipped = !t.flipped; }
    }
}

namespace DG.Tweening.Core
{
    // Every shortcut tween: its setup reads the start value and returns the setter of the eased fraction.
    internal sealed class ValueTweener : Tweener
    {
    }
}
