// Stand-in for DOTween's shortcut tweens on Unity objects (the library is not here).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOBlendableColor(this Material target, Color endValue, float duration)
        {
            // This stub lerps from the colour read at start, so two such tweens on one material
            // overwrite each other; DOTween's blendable tweens add their changes together.
            return DOTween.To(target, duration, () =>
            {
                var a = target.color;
                return p => target.color = Lerp(a, endValue, p);
            });
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return DOTween.To(target, duration, () =>
            {
                var a = target.color;
                return p => target.color = Lerp(a, endValue, p);
            });
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Float(target, () => target.color.a, v => { var c = target.color; c.a = v; target.color = c; }, endValue, duration);
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return Float(target, () => target.color.a, v => { var c = target.color; c.a = v; target.color = c; }, endValue, duration);
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return Float(target, () => target.volume, v => target.volume = v, endValue, duration);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Float(target, () => target.alpha, v => target.alpha = v, endValue, duration);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            int n = 0;
            foreach (var t in DOTween.running.Concat(DOTween.added).ToList())
                if ((object)t.target == target && !t.killed)
                {
                    if (complete) t.Advance(1e9f);
                    t.killed = true;
                    n++;
                }
            return n;
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            // The snapping argument is ignored here and in the other moves; DOTween rounds the
            // values to whole numbers when it is true.
            return Vector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.localPosition.y, v => { var l = target.localPosition; l.y = v; target.localPosition = l; }, endValue, duration);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.position, v => target.position = v, endValue, duration);
        }

        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType)
        {
            // The path type is ignored here and in DOPath, and the object always moves along
            // straight segments; with CatmullRom, DOTween curves through the points.
            return DOTween.To(target, duration, () =>
            {
                var at = Line(target.localPosition, path, out _);
                return p => target.localPosition = at(p);
            });
        }

        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType)
        {
            return DOTween.To(target, duration, () =>
            {
                var at = Line(target.position, path, out _);
                return p => target.position = at(p);
            });
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            // Elasticity is ignored in this stub; in DOTween it sets how far the punch swings back
            // past the start value.
            return DOTween.To(target, duration, () =>
            {
                var a = target.localScale;
                return p => target.localScale = a + punch * Punch(p, vibrato);
            });
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            return DOTween.To(target, duration, () =>
            {
                float done = 0;
                return p =>
                {
                    var d = endValue * (p - done);
                    target.Rotate(d.x, d.y, d.z);
                    done = p;
                };
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOShakePosition(this Camera target, float duration, float strength = 3, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            var t = target.transform;
            // The vibrato and randomness arguments are ignored here, and a new random offset is
            // drawn every frame; DOTween uses them to shape the shake.
            return DOTween.To(target, duration, () =>
            {
                var a = t.localPosition;
                return p => t.localPosition = p < 1 ? a + (Vector3)(Random.insideUnitCircle * strength * (fadeOut ? 1 - p : 1)) : a;
            });
        }

        static Tweener Float(Object target, Func<float> get, Action<float> set, float endValue, float duration)
        {
            return DOTween.To(target, duration, () =>
            {
                float a = get();
                return p => set(a + (endValue - a) * p);
            });
        }

        static Tweener Vector(Object target, Func<Vector3> get, Action<Vector3> set, Vector3 endValue, float duration)
        {
            return DOTween.To(target, duration, () =>
            {
                var a = get();
                return p => set(a + (endValue - a) * p);
            });
        }

        static Color Lerp(Color a, Color b, float p)
        {
            return new Color(a.r + (b.r - a.r) * p, a.g + (b.g - a.g) * p, a.b + (b.b - a.b) * p, a.a + (b.a - a.a) * p);
        }

        // A swing that dies out over the tween: 0 at both ends.
        internal static float Punch(float p, int vibrato)
        {
            return MathF.Sin(p * MathF.PI * vibrato) * (1 - p);
        }

        // A polyline from the start through the points, walked at even speed (p 0..1).
        internal static Func<float, Vector3> Line(Vector3 start, Vector3[] path, out float length)
        {
            var pts = new List<Vector3> { start };
            pts.AddRange(path);
            float len = 0;
            for (int i = 1; i < pts.Count; i++) len += (pts[i] - pts[i - 1]).magnitude;
            length = len;
            return p =>
            {
                float s = p * len;
                for (int i = 1; i < pts.Count; i++)
                {
                    float l = (pts[i] - pts[i - 1]).magnitude;
                    if (s <= l || i == pts.Count - 1) return pts[i - 1] + (pts[i] - pts[i - 1]) * (l > 0 ? s / l : 1);
                    s -= l;
                }
                return start;
            };
        }
    }
}
