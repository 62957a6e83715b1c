// Stand-in for UnityEngine's ParticleSystem (its settings and play state are kept, no particle is made).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        internal bool isPlaying, emitting = true;
        internal float speed = 1;
        internal MinMaxCurve rate;
        internal MinMaxGradient color;

        public EmissionModule emission { get { return new EmissionModule { ps = this }; } }

        public MainModule main { get { return new MainModule { ps = this }; } }

        public void Play()
        {
            foreach (var p in GetComponentsInChildren<ParticleSystem>()) p.isPlaying = true;
        }

        public void Stop() { Stop(true); }

        public void Stop(bool withChildren)
        {
            foreach (var p in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }) p.isPlaying = false;
        }

        // a simulated system is left paused
        public void Simulate(float t, bool withChildren, bool restart)
        {
            // In this stub t and restart are ignored, unlike Unity, which advances the particles
            // by t seconds and restarts them first when restart is true.
            foreach (var p in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }) p.isPlaying = false;
        }

        public struct EmissionModule
        {
            internal ParticleSystem ps;

            public bool enabled { set { ps.emitting = value; } }

            public MinMaxCurve rateOverTime { set { ps.rate = value; } }
        }

        public struct MainModule
        {
            internal ParticleSystem ps;

            public float simulationSpeed { set { ps.speed = value; } }

            public MinMaxGradient startColor { set { ps.color = value; } }
        }

        public struct MinMaxCurve
        {
            internal float constant;

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve { constant = constant }; }
        }

        public struct MinMaxGradient
        {
            internal Color min, max;
            internal Gradient gradient;

            public MinMaxGradient(Color min, Color max)
            {
                this.min = min;
                this.max = max;
                gradient = null;
            }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color, color); }

            public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient { gradient = gradient }; }
        }
    }
}
