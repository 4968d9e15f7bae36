// Stand-in for the Spine runtime (Spine, Spine.Unity): a skeleton of named bones whose world
// positions the builder sets, and an animation state that remembers what each track plays and
// has queued. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    [Serializable]
    public class Bone
    {
        public string name;
        [SerializeField] private float worldX;
        [SerializeField] private float worldY;

        public Bone(string name, float worldX, float worldY)
        {
            this.name = name;
            this.worldX = worldX;
            this.worldY = worldY;
        }

        private Bone() { }

        public float WorldX => worldX;
        public float WorldY => worldY;
    }

    [Serializable]
    public class Skeleton
    {
        public List<Bone> bones = new List<Bone>();

        public Bone FindBone(string boneName) => bones.Find(b => b.name == boneName);
    }

    public class Animation
    {
        public string Name { get; }

        public Animation(string name) { Name = name; }
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        public TrackEntry Next { get; internal set; }
    }

    public class AnimationState
    {
        private readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

        public TrackEntry GetCurrent(int trackIndex) => tracks.TryGetValue(trackIndex, out var entry) ? entry : null;

        /// <summary>Plays at once on the track, dropping what was queued there.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry { Animation = new Animation(animationName) };
            tracks[trackIndex] = entry;
            return entry;
        }

        /// <summary>Queues after the last entry of the track, or plays at once on an empty track.</summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            var entry = new TrackEntry { Animation = new Animation(animationName) };
            var last = GetCurrent(trackIndex);
            if (last == null) tracks[trackIndex] = entry;
            else
            {
                while (last.Next != null) last = last.Next;
                last.Next = entry;
            }
            return entry;
        }
    }
}

namespace Spine.Unity
{
    public delegate void SkeletonRendererDelegate(SkeletonRenderer skeletonRenderer);

    public class SkeletonRenderer : MonoBehaviour
    {
        [SerializeField] private Skeleton m_Skeleton;

        public event SkeletonRendererDelegate OnRebuild = delegate { };

        public Skeleton skeleton
        {
            get => m_Skeleton;
            set => m_Skeleton = value;
        }

        public bool valid => m_Skeleton != null;
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        private AnimationState animationState;

        public AnimationState state => animationState ??= new AnimationState();
    }

    public class SpineBone : PropertyAttribute
    {
        public SpineBone(string startsWith = "", string dataField = "") { }
    }
}
