// Stands in for the Spine runtime: skeleton data without art, where every animation lasts a fixed second.
using System.Collections.Generic;
using System.Text;

namespace Spine
{
    public class Animation
    {
        public Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }

        public string Name { get; private set; }
        public float Duration { get; set; }
    }

    public class Event
    {
    }

    public class SkeletonData
    {
        // No animation data ships, so each animation lasts this long.
        const float PlainDuration = 1f;

        public SkeletonData(string name)
        {
            Name = name;
            Animations = new List<Animation>();
        }

        public string Name { get; private set; }
        public List<Animation> Animations { get; private set; }

        // Animations are made on first use, since no data lists them.
        public Animation FindAnimation(string name)
        {
            // Spine's FindAnimation gives null for a name its data lacks; here any name succeeds,
            // so a misspelt animation still plays for one second.
            Animation a = Animations.Find(x => x.Name == name);
            if (a == null)
            {
                a = new Animation(name, PlainDuration);
                Animations.Add(a);
            }
            return a;
        }
    }

    public class Bone
    {
        public Bone(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        /// <summary>
        /// No animation ever poses these positions here; they stay where they were set (0 after
        /// SetToSetupPose), where Spine computes them from the animated skeleton.
        /// </summary>
        public float worldX;
        public float worldY;
    }

    public class Skeleton
    {
        /// <summary>
        /// Only a root bone exists, so FindBone gives null for any other name, where Spine finds
        /// every bone in the skeleton data.
        /// </summary>
        readonly List<Bone> bones = new List<Bone> { new Bone("root") };

        public Skeleton(SkeletonData data)
        {
            Data = data;
            R = G = B = A = 1f;
        }

        public SkeletonData Data { get; private set; }
        public float R { get; set; }
        public float G { get; set; }
        public float B { get; set; }
        public float A { get; set; }

        public Bone FindBone(string boneName)
        {
            return bones.Find(b => b.Name == boneName);
        }

        public void SetToSetupPose()
        {
            foreach (Bone b in bones)
            {
                b.worldX = 0f;
                b.worldY = 0f;
            }
            SetSlotsToSetupPose();
        }

        // Slots keep no attachments here, so there is nothing to reset.
        public void SetSlotsToSetupPose()
        {
        }
    }

    public class AnimationStateData
    {
        public AnimationStateData(SkeletonData skeletonData)
        {
            SkeletonData = skeletonData;
        }

        public SkeletonData SkeletonData { get; private set; }
        public float DefaultMix { get; set; }
    }

    public class TrackEntry
    {
        internal TrackEntry next;
        internal float delay;
        internal float time;
        internal float lastTime = -1f;
        internal bool loop;

        public Animation Animation { get; internal set; }

        public override string ToString()
        {
            return Animation == null ? "<none>" : Animation.Name;
        }
    }

    // Tracks play as in the Spine 2 runtime: Start when an entry becomes current, Complete at the
    // end of each loop, End when it is replaced or cleared; a non-looping entry clears itself
    // when its time has passed, and a queued entry starts its delay after the one before it.
    public class AnimationState
    {
        public delegate void StartEndDelegate(AnimationState state, int trackIndex);
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);
        public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);

        public event StartEndDelegate Start;
        public event StartEndDelegate End;
        public event CompleteDelegate Complete;

        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public AnimationState(AnimationStateData data)
        {
            Data = data;
        }

        public AnimationStateData Data { get; private set; }

        public void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry current = tracks[i];
                if (current == null)
                {
                    continue;
                }
                current.time += delta;
                float end = current.Animation.Duration;
                float last = current.lastTime < 0f ? 0f : current.lastTime;
                bool completed = current.loop
                    ? end > 0f && (int)(current.time / end) > (int)(last / end)
                    : current.lastTime < end && current.time >= end;
                current.lastTime = current.time;
                if (completed && Complete != null)
                {
                    Complete(this, i, end > 0f ? (int)(current.time / end) : 1);
                }
                if (tracks[i] != current)
                {
                    continue;
                }
                TrackEntry next = current.next;
                if (next != null)
                {
                    next.time = current.lastTime - next.delay;
                    if (next.time >= 0f)
                    {
                        SetCurrent(i, next);
                    }
                }
                else if (!current.loop && current.lastTime >= end)
                {
                    ClearTrack(i);
                }
            }
        }

        public void ClearTracks()
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                ClearTrack(i);
            }
            tracks.Clear();
        }

        public void ClearTrack(int trackIndex)
        {
            if (trackIndex >= tracks.Count || tracks[trackIndex] == null)
            {
                return;
            }
            if (End != null)
            {
                End(this, trackIndex);
            }
            tracks[trackIndex] = null;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry entry = NewEntry(animationName, loop);
            SetCurrent(trackIndex, entry);
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            TrackEntry entry = NewEntry(animationName, loop);
            TrackEntry last = GetCurrent(trackIndex);
            if (last == null)
            {
                SetCurrent(trackIndex, entry);
                entry.delay = 0f;
                return entry;
            }
            while (last.next != null)
            {
                last = last.next;
            }
            last.next = entry;
            if (delay <= 0f)
            {
                delay += last.Animation.Duration - Data.DefaultMix;
            }
            entry.delay = delay;
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        public override string ToString()
        {
            StringBuilder buffer = new StringBuilder();
            foreach (TrackEntry entry in tracks)
            {
                if (entry == null)
                {
                    continue;
                }
                if (buffer.Length > 0)
                {
                    buffer.Append(", ");
                }
                buffer.Append(entry.ToString());
            }
            return buffer.Length == 0 ? "<none>" : buffer.ToString();
        }

        TrackEntry NewEntry(string animationName, bool loop)
        {
            return new TrackEntry { Animation = Data.SkeletonData.FindAnimation(animationName), loop = loop };
        }

        void SetCurrent(int index, TrackEntry entry)
        {
            while (tracks.Count <= index)
            {
                tracks.Add(null);
            }
            if (tracks[index] != null && End != null)
            {
                End(this, index);
            }
            tracks[index] = entry;
            if (Start != null)
            {
                Start(this, index);
            }
        }
    }
}
