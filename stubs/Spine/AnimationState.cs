// Stand-in for the Spine runtime's AnimationState, TrackEntry, Skeleton and AtlasPage (no animation data here: every animation lasts one second).
using System;
using System.Collections.Generic;

namespace Spine
{
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        public event TrackEntryDelegate Complete;

        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            while (tracks.Count <= trackIndex) tracks.Add(null);
            return tracks[trackIndex] = new TrackEntry { name = animationName, loop = loop };
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            var last = GetCurrent(trackIndex);
            if (last == null) return SetAnimation(trackIndex, animationName, loop);
            while (last.next != null) last = last.next;
            return last.next = new TrackEntry { name = animationName, loop = loop, delay = delay };
        }

        public void ClearTracks() { tracks.Clear(); }

        public TrackEntry GetCurrent(int trackIndex) { return trackIndex < tracks.Count ? tracks[trackIndex] : null; }

        /// <summary>
        /// Tracks are dropped at once, with no mix-out over mixDuration and no empty entries left
        /// on them as Spine does.
        /// </summary>
        public void SetEmptyAnimations(float mixDuration) { tracks.Clear(); }

        internal void ClearTrack(int trackIndex)
        {
            if (trackIndex < tracks.Count) tracks[trackIndex] = null;
        }

        internal void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                var e = tracks[i];
                if (e == null) continue;
                float before = e.TrackTime;
                e.TrackTime += delta;
                // A queued entry starts its delay after the start of the one before, or (delay <= 0) at its end.
                var n = e.next;
                float start = n == null ? 0 : n.delay > 0 ? n.delay : 1 + n.delay;
                if (n != null && e.TrackTime >= start)
                {
                    n.TrackTime = e.TrackTime - start;
                    tracks[i] = n;
                }
                if (e.TrackTime >= 1 && (e.loop ? (int)e.TrackTime > (int)Math.Max(before, 0) : before < 1) && Complete != null) Complete(e);
            }
        }
    }

    public class TrackEntry
    {
        internal string name;
        internal bool loop;
        internal float delay;
        internal TrackEntry next;

        public float TrackTime { get; set; }
    }

    public class Skeleton
    {
    }

    public class AtlasPage
    {
    }
}
