// Stand-in for UnityEngine's math helpers, curves, layers, logging and attributes (the engine is not here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Infinity = float.PositiveInfinity;
        public const float Rad2Deg = 360f / (PI * 2f);

        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int value) => Math.Abs(value);
        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static float Exp(float power) => (float)Math.Exp(power);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0f, 1f);
        public static int Max(int a, int b) => a > b ? a : b;
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static float Sign(float f) => f >= 0f ? 1f : -1f;
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);

        // Goes the short way round.
        public static float LerpAngle(float a, float b, float t)
        {
            float delta = (b - a) % 360f;
            if (delta < 0f) delta += 360f;
            if (delta > 180f) delta -= 360f;
            return a + delta * Clamp(t, 0f, 1f);
        }

        public static float SmoothStep(float from, float to, float t)
        {
            t = Clamp(t, 0f, 1f);
            t = -2f * t * t * t + 3f * t * t;
            return to * t + from * (1f - t);
        }
    }

    public static class Random
    {
        // Both ends can come out.
        public static float Range(float min, float max) => min + (max - min) * (System.Random.Shared.Next(16777217) / 16777216f);

        public static int Range(int min, int max) => min < max ? System.Random.Shared.Next(min, max) : min;

        public static Vector2 insideUnitCircle
        {
            get
            {
                float r = (float)Math.Sqrt(Range(0f, 1f)), angle = Range(0f, 2f * Mathf.PI);
                return new Vector2(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle));
            }
        }
    }

    public struct Rect
    {
        internal float x;
        internal float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Keyframe
    {
        internal float time;
        internal float value;

        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    // Keys have flat tangents, so the curve eases in and out between them; it holds the end values outside.
    public class AnimationCurve
    {
        List<Keyframe> keys = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys)
        {
            foreach (Keyframe k in keys) AddKey(k.time, k.value);
        }

        public int AddKey(float time, float value)
        {
            int i = keys.FindIndex(k => k.time >= time);
            if (i < 0) i = keys.Count;
            else if (keys[i].time == time) return -1;
            keys.Insert(i, new Keyframe(time, value));
            return i;
        }

        public float Evaluate(float time)
        {
            if (keys.Count == 0) return 0f;
            int i = keys.FindIndex(k => k.time > time);
            if (i <= 0) return keys[i < 0 ? keys.Count - 1 : 0].value;
            Keyframe a = keys[i - 1], b = keys[i];
            return Mathf.SmoothStep(a.value, b.value, (time - a.time) / (b.time - a.time));
        }
    }

    public struct LayerMask
    {
        // Default and UI are the engine's own layers; the game's start at 8.
        static readonly string[] layers = { "Default", null, null, null, null, "UI", null, null,
            "Ball", "Card", "Block", "Booster", "SideBorder", "FallingBall", "ExplodedBall", "NewBall", "Bug" };

        /// <summary>
        /// Slots 1 to 4 are empty, so built-in names such as "TransparentFX" or "Water" give -1
        /// here, while Unity gives them 1 and 4; names that no layer has give -1 in both.
        /// </summary>
        public static int NameToLayer(string layerName) => Array.IndexOf(layers, layerName);
    }

    public struct SortingLayer
    {
        /// <summary>
        /// Every name but "UI Layer" gives 0, the ID Unity gives the Default sorting layer, whereas
        /// Unity gives each sorting layer its own ID.
        /// </summary>
        public static int NameToID(string name) => name == "UI Layer" ? 1 : 0;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        /// <summary>
        /// Errors go to standard error exactly as Log does, with no mark of severity, whereas
        /// Unity's console flags LogError messages as errors.
        /// </summary>
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public class SerializeField : Attribute
    {
    }

    public class HideInInspector : Attribute
    {
    }

    public class RequireComponent : Attribute
    {
        internal Type type;

        public RequireComponent(Type type) { this.type = type; }
    }
}
