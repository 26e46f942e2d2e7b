// Stand-in for the Spine runtime (Spine, Spine.Unity); the Spine issue fills in skeleton data and animation state.
using System;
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
    }

    public class Bone
    {
        public float WorldX { get; internal set; }
        public float WorldY { get; internal set; }
    }

    public class SkeletonData
    {
        public float Width { get; internal set; }
        public float Height { get; internal set; }
        public Animation FindAnimation(string animationName) { throw new NotImplementedException(); }
    }

    public class AnimationStateData
    {
        public SkeletonData SkeletonData { get; internal set; }
    }

    public class Skeleton
    {
        public SkeletonData Data { get; internal set; }
        public Bone FindBone(string boneName) { throw new NotImplementedException(); }
        public void SetSkin(string skinName) { throw new NotImplementedException(); }
        public void GetBounds(out float x, out float y, out float width, out float height, ref float[] vertexBuffer) { throw new NotImplementedException(); }
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public event TrackEntryDelegate Complete;
        public AnimationStateData Data { get; internal set; }
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) { throw new NotImplementedException(); }
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay) { throw new NotImplementedException(); }
        public void ClearTrack(int trackIndex) { throw new NotImplementedException(); }
        public void Update(float delta) { throw new NotImplementedException(); }
        public void AssignEventSubscribersFrom(AnimationState src) { throw new NotImplementedException(); }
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
        public void Clear() { throw new NotImplementedException(); }
        public SkeletonData GetSkeletonData(bool quiet) { throw new NotImplementedException(); }
    }

    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public Skeleton skeleton;
        public SkeletonDataAsset SkeletonDataAsset { get { return skeletonDataAsset; } }
        public virtual void Initialize(bool overwrite, bool quiet = false) { throw new NotImplementedException(); }
        public virtual void LateUpdate() { }
    }

    public class SkeletonAnimation : SkeletonRenderer, IAnimationStateComponent
    {
        public AnimationState AnimationState { get { throw new NotImplementedException(); } }
    }

    public class SkeletonGraphic : MaskableGraphic, IAnimationStateComponent
    {
        public SkeletonDataAsset skeletonDataAsset;
        public float timeScale = 1f;
        public AnimationState AnimationState { get { throw new NotImplementedException(); } }
        public Skeleton Skeleton { get { throw new NotImplementedException(); } }
        public SkeletonDataAsset SkeletonDataAsset { get { return skeletonDataAsset; } }
        public void Initialize(bool overwrite) { throw new NotImplementedException(); }
        public virtual void LateUpdate() { }
    }
}
