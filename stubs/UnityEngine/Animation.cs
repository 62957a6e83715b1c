// Stand-in for UnityEngine's Animation, AnimationState and Animator (nothing moves; every clip lasts one second of game time).
namespace UnityEngine
{
    public class Animation : Behaviour
    {
        internal string clip;
        internal float end;

        public bool isPlaying { get { return Time.time < end; } }

        public AnimationState_ this[string name] { get { return new AnimationState_(this, name); } }

        public bool Play() { return Play(""); }

        public bool Play(string animation)
        {
            clip = animation;
            end = Time.time + 1;
            return true;
        }

        public void Stop() { end = 0; }
    }

    public class AnimationState_
    {
        readonly Animation anim;
        readonly string name;

        internal AnimationState_(Animation anim, string name)
        {
            this.anim = anim;
            this.name = name;
        }

        // moves the clip to this time when it is the one playing
        public float time { set { if (anim.clip == name && anim.isPlaying) anim.end = Time.time + 1 - value; } }
    }

    public class Animator : Behaviour
    {
        public void SetTrigger(string name) { }
    }
}
