// Stand-in for UnityEngine's Animation, AnimationState and Animator (nothing moves; every clip lasts one second of game time; an Animator sends the animation events that host/ gives it).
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
        static readonly System.Collections.Generic.List<Animator> all = new System.Collections.Generic.List<Animator>();
        // host: the animation events of each state ("" is the state played on activation): seconds of unscaled time, message to the object's scripts
        public System.Collections.Generic.Dictionary<string, (float time, string message)[]> events = new System.Collections.Generic.Dictionary<string, (float, string)[]>();
        string state;
        float clock;
        bool shown;

        static Animator() { Engine.FrameUpdate += () => { all.RemoveAll(a => a.destroyed); foreach (var a in all.ToArray()) a.Run(); }; }

        public Animator() { all.Add(this); }

        public void SetTrigger(string name)
        {
            state = name;
            clock = 0;
            // a trigger set in the frame the object is switched on replaces the state played on activation
            shown = isActiveAndEnabled;
        }

        void Run()
        {
            if (!isActiveAndEnabled) { shown = false; return; }
            if (!shown) { shown = true; SetTrigger(""); }
            float from = clock;
            clock += Time.unscaledDeltaTime;
            if (events.TryGetValue(state, out var list))
                foreach (var e in list)
                    if (e.time >= from && e.time < clock) gameObject.SendMessageInternal(e.message);
        }
    }
}
