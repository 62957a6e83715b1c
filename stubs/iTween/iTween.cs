// Stand-in for iTween, the tween component driven by hashtables of arguments (the library is not here).
using System;
using System.Collections;
using UnityEngine;
using static DG.Tweening.ShortcutExtensions;

/// <summary>
/// Each tween call adds a new iTween component that holds its argument table and a setup function.
/// Update counts down the delay, then runs setup once to read the start values and build a setter,
/// and feeds that setter eased progress. At the end the component either reruns setup for a loop or
/// removes itself and sends the oncomplete message. A new tween of the same kind replaces a running
/// one on its first active frame.
/// </summary>
public class iTween : MonoBehaviour
{
    public enum EaseType { easeInQuad, easeOutQuad, easeInOutQuart, easeInSine, easeOutSine, easeInOutSine, linear }

    public enum LoopType { loop }

    Hashtable args;
    string kind;
    Func<iTween, Action<float>> setup;
    Action<float> set;
    float time, delay, elapsed;

    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    /// <summary>
    /// Does nothing here, unlike iTween's Init, which prepares the object ahead of its first tween.
    /// </summary>
    public static void Init(GameObject target)
    {
    }

    public static void Stop(GameObject target)
    {
        foreach (var t in target.GetComponents<iTween>()) t.Kill();
    }

    public static void FadeFrom(GameObject target, Hashtable args) { Fade(target, args, true); }

    public static void FadeTo(GameObject target, Hashtable args) { Fade(target, args, false); }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        var tr = target.transform;
        bool local = args["islocal"] is bool b && b;
        Add(target, args, "move", t =>
        {
            var a = local ? tr.localPosition : tr.position;
            float len;
            var at = Line(a, args["path"] as Vector3[] ?? new[] { t.Pick(a) }, out len);
            if (args["speed"] != null) t.time = len / t.F("speed", 1);
            return p =>
            {
                if (local) tr.localPosition = at(p);
                else tr.position = at(p);
            };
        });
    }

    public static void PunchPosition(GameObject target, Hashtable args)
    {
        var tr = target.transform;
        Add(target, args, "punchposition", t =>
        {
            var by = t.Pick(Vector3.zero);
            var last = Vector3.zero;
            return p =>
            {
                var o = by * Punch(p, 6);
                tr.localPosition += o - last;
                last = o;
            };
        });
    }

    public static void PunchRotation(GameObject target, Hashtable args)
    {
        Add(target, args, "punchrotation", t => Turn(target.transform, t.Pick(Vector3.zero), true));
    }

    public static void RotateBy(GameObject target, Hashtable args)
    {
        Add(target, args, "rotate", t => Turn(target.transform, t.Pick(Vector3.zero) * 360, false));
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        var tr = target.transform;
        Add(target, args, "rotate", t =>
        {
            var a = tr.eulerAngles;
            var b = t.Pick(a);
            return p => tr.eulerAngles = new Vector3(Mathf.LerpAngle(a.x, b.x, p), Mathf.LerpAngle(a.y, b.y, p), Mathf.LerpAngle(a.z, b.z, p));
        });
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        var tr = target.transform;
        Add(target, args, "scale", t =>
        {
            var a = tr.localScale;
            var b = args["scale"] is Vector3 v ? v : t.Pick(a);
            return p => tr.localScale = a + (b - a) * p;
        });
    }

    static void Fade(GameObject target, Hashtable args, bool from)
    {
        var rs = target.GetComponentsInChildren<SpriteRenderer>();
        float v = Convert.ToSingle(args["alpha"]);
        var b = Array.ConvertAll(rs, r => from ? r.color.a : v);
        if (from) foreach (var r in rs) Alpha(r, v);
        Add(target, args, "fade", t =>
        {
            var a = Array.ConvertAll(rs, r => r.color.a);
            return p =>
            {
                for (int i = 0; i < rs.Length; i++) Alpha(rs[i], a[i] + (b[i] - a[i]) * p);
            };
        });
    }

    static void Alpha(SpriteRenderer r, float a)
    {
        var c = r.color;
        c.a = a;
        r.color = c;
    }

    static Action<float> Turn(Transform tr, Vector3 by, bool punch)
    {
        var last = Vector3.zero;
        return p =>
        {
            var o = by * (punch ? Punch(p, 6) : p);
            var d = o - last;
            tr.Rotate(d.x, d.y, d.z);
            last = o;
        };
    }

    static void Add(GameObject target, Hashtable args, string kind, Func<iTween, Action<float>> setup)
    {
        var t = target.AddComponent<iTween>();
        t.args = args;
        t.kind = kind;
        t.setup = setup;
        t.time = t.F("time", 1);
        t.delay = t.F("delay", 0);
    }

    float F(string key, float value) { return args[key] == null ? value : Convert.ToSingle(args[key]); }

    Vector3 Pick(Vector3 v) { return new Vector3(F("x", v.x), F("y", v.y), F("z", v.z)); }

    void Kill()
    {
        enabled = false;
        Destroy(this);
    }

    void Update()
    {
        delay -= args["ignoretimescale"] is bool u && u ? Time.unscaledDeltaTime : Time.deltaTime;
        if (delay > 0) return;
        elapsed -= delay;
        delay = 0;
        if (set == null)
        {
            // A tween of the same kind that already runs on the object gives way.
            foreach (var t in gameObject.GetComponents<iTween>())
                if (t != this && t.kind == kind && t.set != null) t.Kill();
            set = setup(this);
        }
        if (elapsed < time)
        {
            set(Ease(elapsed / time));
            return;
        }
        set(1);
        if (args["looptype"] != null || args["loop"] != null)
        {
            elapsed -= time;
            set = setup(this);
            return;
        }
        Kill();
        var method = args["oncomplete"] as string;
        if (method != null) ((args["oncompletetarget"] as GameObject) ?? gameObject).SendMessageInternal(method, args["oncompleteparams"]);
    }

    float Ease(float t)
    {
        switch (args["easetype"] as EaseType?)
        {
            case EaseType.linear: return t;
            case EaseType.easeInQuad: return t * t;
            case EaseType.easeOutQuad: return t * (2 - t);
            case EaseType.easeInOutQuart: return t < 0.5f ? 8 * t * t * t * t : 1 - 8 * MathF.Pow(1 - t, 4);
            case EaseType.easeInSine: return 1 - MathF.Cos(t * MathF.PI / 2);
            case EaseType.easeOutSine: return MathF.Sin(t * MathF.PI / 2);
            case EaseType.easeInOutSine: return (1 - MathF.Cos(t * MathF.PI)) / 2;
            default: return 1 - MathF.Pow(2, -10 * t); // no easetype: an exponential ease-out, as in iTween
        }
    }
}
