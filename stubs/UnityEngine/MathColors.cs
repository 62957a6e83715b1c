// Stand-in for UnityEngine's colours and gradients (the engine is not here).
namespace UnityEngine
{
    public struct Color
    {
        /// <summary>
        /// r, g and b are internal in this stub, so code outside the assembly cannot read them;
        /// Unity's Color has public r, g, b and a fields.
        /// </summary>
        internal float r;
        internal float g;
        internal float b;
        public float a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public static Color black => new Color(0f, 0f, 0f, 1f);
        public static Color clear => new Color(0f, 0f, 0f, 0f);
        public static Color red => new Color(1f, 0f, 0f, 1f);
        public static Color white => new Color(1f, 1f, 1f, 1f);

        public static bool operator ==(Color x, Color y)
        {
            float dr = x.r - y.r, dg = x.g - y.g, db = x.b - y.b, da = x.a - y.a;
            return dr * dr + dg * dg + db * db + da * da < 9.99999944E-11f;
        }

        public static bool operator !=(Color x, Color y) => !(x == y);
    }

    /// <summary>
    /// Empty in this stub; Unity's Color32 holds byte r, g, b and a fields.
    /// </summary>
    public struct Color32
    {
    }

    public enum GradientMode { Blend, Fixed }

    public struct GradientColorKey
    {
        internal Color color;
        internal float time;

        public GradientColorKey(Color color, float time) { this.color = color; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        internal float alpha;
        internal float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    public class Gradient
    {
        internal GradientColorKey[] colorKeys = new GradientColorKey[0];
        internal GradientAlphaKey[] alphaKeys = new GradientAlphaKey[0];

        public GradientMode mode { get; set; }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }
    }
}
