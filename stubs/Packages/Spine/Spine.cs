// Stand-in for the Spine runtime (Spine, Spine.Unity). No drawing: a SkeletonDataAsset reads a small skeleton
// JSON from its TextAsset `skeletonJSON`, for example
//   {"width":200,"height":300,"bones":[{"name":"root"},{"name":"bone","parent":"root","x":10,"y":150}],
//    "skins":{"default":[-100,0,200,300]},"animations":{"idle":1,"walk":0.5}}
// (bones at positions local to their parent, each skin the box [x,y,w,h] its attachments cover around the
// root bone, each animation its duration in seconds). AnimationState plays animations on tracks and raises
// Complete; SkeletonAnimation and SkeletonGraphic advance their state every frame.
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

namespace Spine
{
    public class Animation
    {
        public string Name { get; internal set; }
        public float Duration { get; internal set; }
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        internal bool loop, done;
        internal float delay, time;
        internal TrackEntry next;
    }

    public class Bone
    {
        internal string name;
        public float WorldX { get; internal set; }
        public float WorldY { get; internal set; }
    }

    public class SkeletonData
    {
        internal class BoneJson { public string name, parent; public float x, y; }

        internal class Json
        {
            public float width, height;
            public BoneJson[] bones = new BoneJson[0];
            public Dictionary<string, float[]> skins = new Dictionary<string, float[]>();
            public Dictionary<string, float> animations = new Dictionary<string, float>();
        }

        internal readonly Json json;

        internal SkeletonData(string text) { json = JsonMapper.ToObject<Json>(text); }

        public float Width { get { return json.width; } }
        public float Height { get { return json.height; } }

        public Animation FindAnimation(string animationName)
        {
            float duration;
            return json.animations.TryGetValue(animationName, out duration) ? new Animation { Name = animationName, Duration = duration } : null;
        }
    }

    public class AnimationStateData
    {
        public SkeletonData SkeletonData { get; internal set; }
    }

    public class Skeleton
    {
        readonly List<Bone> bones = new List<Bone>();
        float[] skin;

        public SkeletonData Data { get; private set; }

        public Skeleton(SkeletonData data)
        {
            Data = data;
            foreach (SkeletonData.BoneJson b in data.json.bones)
            {
                Bone parent = b.parent == null ? null : FindBone(b.parent);
                // Each bone keeps the world position set here, its parents' offsets summed with no
                // rotation or scale, while Spine recomputes world positions through the hierarchy
                // on each UpdateWorldTransform.
                bones.Add(new Bone { name = b.name, WorldX = (parent != null ? parent.WorldX : 0) + b.x, WorldY = (parent != null ? parent.WorldY : 0) + b.y });
            }
            data.json.skins.TryGetValue("default", out skin);
        }

        public Bone FindBone(string boneName) { return bones.Find(b => b.name == boneName); }

        public void SetSkin(string skinName)
        {
            float[] box;
            if (!Data.json.skins.TryGetValue(skinName, out box)) throw new ArgumentException("Skin not found: " + skinName, "skinName");
            skin = box;
        }

        /// <summary>The box the current skin covers, placed at the root bone; zero without a skin.</summary>
        public void GetBounds(out float x, out float y, out float width, out float height, ref float[] vertexBuffer)
        {
            // vertexBuffer is left as it is here, while Spine fills it with the attachments' world
            // vertices that the bounds are measured from.
            float[] box = skin ?? new float[4];
            x = box[0] + (bones.Count > 0 ? bones[0].WorldX : 0);
            y = box[1] + (bones.Count > 0 ? bones[0].WorldY : 0);
            width = box[2];
            height = box[3];
        }
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        /// <summary>
        /// Complete is the only event here; Spine's AnimationState also raises Start, Interrupt,
        /// End, Dispose and Event.
        /// </summary>
        public event TrackEntryDelegate Complete;
        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public AnimationStateData Data { get; private set; }

        public AnimationState(AnimationStateData data) { Data = data; }

        TrackEntry Entry(int trackIndex, string animationName, bool loop, float delay)
        {
            Animation animation = Data.SkeletonData.FindAnimation(animationName);
            if (animation == null) throw new ArgumentException("Animation not found: " + animationName, "animationName");
            while (tracks.Count <= trackIndex) tracks.Add(null);
            return new TrackEntry { Animation = animation, loop = loop, delay = delay };
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            return tracks[trackIndex] = Entry(trackIndex, animationName, loop, 0);
        }

        /// <summary>Queues after the track's last entry, starting <paramref name="delay"/> seconds after that
        /// entry starts (0 or less: counted from its end); an empty track plays it at once.</summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            TrackEntry entry = Entry(trackIndex, animationName, loop, delay), last = tracks[trackIndex];
            if (last == null) return tracks[trackIndex] = entry;
            while (last.next != null) last = last.next;
            if (delay <= 0) entry.delay += last.Animation.Duration;
            return last.next = entry;
        }

        public void ClearTrack(int trackIndex) { if (trackIndex < tracks.Count) tracks[trackIndex] = null; }

        /// <summary>Advances every track; Complete is raised when an entry reaches its end (each loop when looping).</summary>
        public void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry e = tracks[i];
                if (e == null) continue;
                float t0 = e.time, d = e.Animation.Duration;
                e.time += delta;
                if (e.loop && d > 0 ? Math.Floor(e.time / d) > Math.Floor(t0 / d) : !e.done && e.time >= d)
                {
                    e.done = true;
                    if (Complete != null) Complete(e);
                }
                if (tracks[i] == e && e.next != null && e.time >= e.next.delay)
                {
                    e.next.time = e.time - e.next.delay;
                    tracks[i] = e.next;
                }
            }
        }

        public void AssignEventSubscribersFrom(AnimationState src) { Complete = src.Complete; }
    }
}

namespace Spine.Unity
{
    public abstract class AtlasAssetBase : UnityEngine.Object
    {
        public virtual void Clear() { }
    }

    public interface IAnimationStateComponent
    {
        AnimationState AnimationState { get; }
    }

    public class SkeletonDataAsset : UnityEngine.Object
    {
        public AtlasAssetBase[] atlasAssets = new AtlasAssetBase[0];
        public TextAsset skeletonJSON;
        [NonSerialized] SkeletonData m_data;

        public void Clear() { m_data = null; }

        /// <summary>The data read from skeletonJSON (kept until Clear); null, with an error unless quiet, without it.</summary>
        public SkeletonData GetSkeletonData(bool quiet)
        {
            // atlasAssets are never read here, as the data comes from the JSON alone, while Spine
            // also loads the atlases for the attachments.
            if (m_data == null && skeletonJSON != null) m_data = new SkeletonData(skeletonJSON.text);
            if (m_data == null && !quiet) Debug.LogError("Missing skeleton JSON on " + name);
            return m_data;
        }

        /// <summary>A new skeleton and animation state on this asset's data; false when it has none.</summary>
        internal bool Build(bool overwrite, ref Skeleton skeleton, ref AnimationState state)
        {
            SkeletonData data = GetSkeletonData(false);
            if (data == null || !overwrite && skeleton != null) return false;
            skeleton = new Skeleton(data);
            state = new AnimationState(new AnimationStateData { SkeletonData = data });
            return true;
        }
    }

    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public Skeleton skeleton;
        [NonSerialized] internal AnimationState state;
        public SkeletonDataAsset SkeletonDataAsset { get { return skeletonDataAsset; } }

        public virtual void Initialize(bool overwrite, bool quiet = false)
        {
            if (skeletonDataAsset != null) skeletonDataAsset.Build(overwrite, ref skeleton, ref state);
        }

        /// <summary>
        /// Nothing is drawn here, while Spine's LateUpdate builds the skeleton's mesh.
        /// </summary>
        public virtual void LateUpdate() { }
    }

    public class SkeletonAnimation : SkeletonRenderer, IAnimationStateComponent
    {
        public AnimationState AnimationState { get { return state; } }

        /// <summary>
        /// Only the tracks' times advance here; Spine's SkeletonAnimation also applies the state to
        /// the skeleton and updates its world transform.
        /// </summary>
        void Update() { if (state != null) state.Update(Time.deltaTime); }
    }

    public class SkeletonGraphic : MaskableGraphic, IAnimationStateComponent
    {
        public SkeletonDataAsset skeletonDataAsset;
        public float timeScale = 1f;
        [NonSerialized] Skeleton m_skeleton;
        [NonSerialized] AnimationState m_state;
        public AnimationState AnimationState { get { return m_state; } }
        public Skeleton Skeleton { get { return m_skeleton; } }
        public SkeletonDataAsset SkeletonDataAsset { get { return skeletonDataAsset; } }

        public void Initialize(bool overwrite)
        {
            if (skeletonDataAsset != null) skeletonDataAsset.Build(overwrite, ref m_skeleton, ref m_state);
        }

        void Update() { if (m_state != null) m_state.Update(Time.deltaTime * timeScale); }

        public virtual void LateUpdate() { }
    }
}
