// Stand-in for UnityEngine's AudioSource and AudioClip (nothing is heard; a clip plays for its length in real time).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal AudioClip() { }

        // host: seconds the clip plays
        public float length { get; internal set; } = 1;
    }

    public class AudioSource : Behaviour
    {
        static float clock;
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        float end, left;

        static AudioSource() { Engine.FrameUpdate += () => clock += Time.unscaledDeltaTime; }

        public bool isPlaying { get { return clock < end; } }

        public void Play()
        {
            left = 0;
            end = clip == null ? 0 : loop ? float.PositiveInfinity : clock + clip.length;
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1); }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null && left == 0) end = System.Math.Max(end, clock + clip.length);
        }

        public void Stop() { end = left = 0; }

        public void Pause()
        {
            if (!isPlaying) return;
            left = end - clock;
            end = 0;
        }

        public void UnPause()
        {
            if (left == 0) return;
            end = clock + left;
            left = 0;
        }
    }
}
