// Stand-in for the Spine runtime (spine-csharp): skeleton data made on demand by name, skins, and an AnimationState whose tracks run on the host's clock.
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        internal Animation(string name) { Name = name; }
        public string Name { get; }
        public float Duration { get; set; }
        // The art's timeline events: name and time into the animation (none unless a level gives them).
        public Dictionary<string, float> Events { get; } = new Dictionary<string, float>();
    }

    public class Skin
    {
        public Skin(string name) { Name = name; }
        public string Name { get; }
    }

    public class EventData
    {
        public EventData(string name) { Name = name; }
        public string Name { get; }
    }

    public class Event
    {
        public Event(float time, EventData data) { Data = data; }
        public EventData Data { get; }
    }

    // No art files: an animation or skin asked for by name is made once (Duration 0) and kept.
    public class SkeletonData
    {
        internal static readonly SkeletonData Default = new SkeletonData();
        readonly Dictionary<string, Animation> animations = new Dictionary<string, Animation>();
        readonly Dictionary<string, Skin> skins = new Dictionary<string, Skin>();

        public Animation FindAnimation(string animationName)
        {
            if (animationName == null) throw new System.ArgumentNullException(nameof(animationName));
            if (!animations.TryGetValue(animationName, out var a)) animations[animationName] = a = new Animation(animationName);
            return a;
        }

        public Skin FindSkin(string skinName)
        {
            if (skinName == null) throw new System.ArgumentNullException(nameof(skinName));
            if (!skins.TryGetValue(skinName, out var s)) skins[skinName] = s = new Skin(skinName);
            return s;
        }
    }

    public class Skeleton
    {
        public Skeleton(SkeletonData data) { Data = data; }
        public SkeletonData Data { get; }
        public Skin Skin { get; set; }
        public float R = 1f, G = 1f, B = 1f, A = 1f;
        public float ScaleX { get; set; } = 1f;
        public bool FlipX { get => ScaleX < 0f; set => ScaleX = value ? -System.Math.Abs(ScaleX) : System.Math.Abs(ScaleX); }
        public void SetSkin(string skinName) { Skin = Data.FindSkin(skinName); }
        public void SetSlotsToSetupPose() { }
    }

    public class TrackEntry
    {
        internal TrackEntry next;
        internal bool loop;
        internal float delay;
        public Animation Animation { get; internal set; }
        public float TrackTime { get; set; }
    }

    public class AnimationStateData
    {
        public AnimationStateData(SkeletonData skeletonData) { SkeletonData = skeletonData; }
        public SkeletonData SkeletonData { get; }

        public struct AnimationPair
        {
            public readonly Animation a1, a2;
            public AnimationPair(Animation a1, Animation a2) { this.a1 = a1; this.a2 = a2; }
        }
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);
        public event TrackEntryDelegate Start, End;
        // Raised when a track's time passes one of its animation's Events.
        public event TrackEntryEventDelegate Event;
        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public AnimationState(AnimationStateData data) { Data = data; }
        public AnimationStateData Data { get; }
        public float TimeScale { get; set; } = 1f;

        public TrackEntry GetCurrent(int trackIndex) => trackIndex < tracks.Count ? tracks[trackIndex] : null;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) =>
            SetAnimation(trackIndex, Data.SkeletonData.FindAnimation(animationName), loop);

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            if (animation == null) throw new System.ArgumentNullException(nameof(animation));
            var e = new TrackEntry { Animation = animation, loop = loop };
            SetCurrent(trackIndex, e);
            return e;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay) =>
            AddAnimation(trackIndex, Data.SkeletonData.FindAnimation(animationName), loop, delay);

        // The queued entry starts when the previous one's track time reaches the delay (delay <= 0: at the end of its loop).
        public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
        {
            var last = GetCurrent(trackIndex);
            if (last == null) return SetAnimation(trackIndex, animation, loop);
            if (animation == null) throw new System.ArgumentNullException(nameof(animation));
            while (last.next != null) last = last.next;
            if (delay <= 0f)
            {
                float d = last.Animation.Duration;
                if (d != 0f) delay += last.loop ? d * (1 + (int)(last.TrackTime / d)) : System.Math.Max(d, last.TrackTime);
                else delay = last.TrackTime;
            }
            var e = new TrackEntry { Animation = animation, loop = loop, delay = delay };
            last.next = e;
            return e;
        }

        public void ClearTracks()
        {
            for (int i = 0; i < tracks.Count; i++) SetCurrent(i, null);
        }

        public void Update(float delta)
        {
            delta *= TimeScale;
            for (int i = 0; i < tracks.Count; i++)
            {
                var e = tracks[i];
                if (e == null) continue;
                float from = e.TrackTime;
                e.TrackTime += delta;
                Fire(e, from);
                while (e.next != null && e.TrackTime >= e.next.delay)
                {
                    var n = e.next;
                    n.TrackTime = e.TrackTime - n.delay;
                    SetCurrent(i, n);
                    e = n;
                    Fire(e, 0f);
                }
            }
        }

        public bool Apply(Skeleton skeleton)
        {
            foreach (var e in tracks) if (e != null) return true;
            return false;
        }

        void Fire(TrackEntry e, float from)
        {
            foreach (var ev in e.Animation.Events)
                if (ev.Value >= from && ev.Value < e.TrackTime) Event?.Invoke(e, new Event(ev.Value, new EventData(ev.Key)));
        }

        void SetCurrent(int trackIndex, TrackEntry e)
        {
            while (tracks.Count <= trackIndex) tracks.Add(null);
            var old = tracks[trackIndex];
            tracks[trackIndex] = e;
            if (e != null) Start?.Invoke(e);
            if (old != null) End?.Invoke(old);
        }
    }
}
