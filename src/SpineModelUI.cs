/*
 * Drives a SkeletonGraphic on the same object, so callers can play and clear animations, switch
 * among skeleton data assets by group index, change skins, read the skeleton size and animation
 * durations, and scale playback speed. Init runs once from Awake: it caches the skeleton and
 * animation state, subscribes the completion handler and plays any request made earlier. Each
 * rebuild renews those references and the subscription.
 */
using System;
using UnityEngine;
using Spine;
using Spine.Unity;
using UnityEngine.UI;

public class SpineModelUI : MonoBehaviour
{
	public SkeletonDataAsset[] SkeletonDataAssets;
	
	private bool isDestroyed;
	[HideInInspector]
	public Action<string> onAnimationComplete;
	private SkeletonGraphic skeletonGraphic;
	private Skeleton skeleton;
	private Spine.AnimationState animationState;
	int trackIndex;
	string animationName;
	bool loop;
	/// <summary>
	/// Holds the index of the SkeletonDataAssets entry in use. Init sets it to 0 whatever asset the
	/// component starts with.
	/// </summary>
	private int groupIndex;
	private bool bInit;
	
	void Awake()
	{
		if (!bInit)
		{
			Init();
		}
	}

	private void Init()
	{
		if (bInit)
		{
			return;
		}

		bInit = true;
		groupIndex = 0;
		skeletonGraphic = GetComponent<SkeletonGraphic>();
		if (skeletonGraphic.AnimationState == null)
		{
			skeletonGraphic.Initialize(true);
		}
		skeleton = skeletonGraphic.Skeleton;
		animationState = skeletonGraphic.AnimationState;
		animationState.Complete += OnAnimationComplete;
		if (animationName != null)
		{
			// The stored request is replayed on group 0, because a group index passed before Init
			// is not kept.
			PlayAnimation(trackIndex, animationName, loop, 0);
			animationName = null;
		}
	}
	private void OnAnimationComplete (TrackEntry trackEntry) 
	{
		if (onAnimationComplete != null)
		{
			onAnimationComplete(trackEntry.Animation.Name);
		}
	}
	
	private void ChangeSkeletonDataAsset(SkeletonDataAsset skeletonDataAsset)
	{
		skeletonGraphic.skeletonDataAsset = skeletonDataAsset;
		skeletonGraphic.Initialize(true);
		animationState = skeletonGraphic.AnimationState;
		animationState.Complete += OnAnimationComplete;
		skeleton = skeletonGraphic.Skeleton;
	}
	
	public bool PlayAnimation(int trackIndex, string animationName, bool loop, int gIndex = 0)
	{
		if (skeletonGraphic == null)
		{
			// Before Init the request is kept, and Init plays it.
			this.trackIndex = trackIndex;
			this.animationName = animationName;
			this.loop = loop;
			return false;
		}
		// The asset switches only when the index changes. The index is recorded even when that
		// entry is null, in which case the current asset stays. An index outside the array throws.
		if (gIndex != groupIndex)
		{
			groupIndex = gIndex;
			var skeletonDataAsset = SkeletonDataAssets[groupIndex];
			if (skeletonDataAsset != null)
			{
				ChangeSkeletonDataAsset(skeletonDataAsset);
			}	
		}
		
		if (animationState.Data.SkeletonData.FindAnimation(animationName) != null)
		{
			animationState.SetAnimation(trackIndex, animationName, loop);
			// Update(0) processes the new entry at once without advancing time. An unknown name
			// returns false.
			animationState.Update(0);
			return true;
		}
		return false;
	}

	public void ClearTrack(int trackIndex = 0)
	{
		if (animationState != null)
		{
			animationState.ClearTrack(trackIndex);
		}
	}	
	
	public static void ReloadSkeletonDataAssetAndComponent (SkeletonGraphic component) {
		if (component == null) return;
		ReloadSkeletonDataAsset(component.skeletonDataAsset);
		ReinitializeComponent(component);
	}
	
	/// <summary>
	/// Subscribers are not copied here, unlike in SpineModelController; SetSkin subscribes again
	/// through ChangeSkeletonDataAsset.
	/// </summary>
	static void ReinitializeComponent (SkeletonGraphic component) {
		if (component == null) return;
		if (!SkeletonDataAssetIsValid(component.SkeletonDataAsset)) return;
		component.Initialize(true);
		component.LateUpdate();
	}

	static bool SkeletonDataAssetIsValid (SkeletonDataAsset asset) {
		return asset != null && asset.GetSkeletonData(true) != null;
	}

	static void ReloadSkeletonDataAsset (SkeletonDataAsset skeletonDataAsset) {
		if (skeletonDataAsset != null) {
			foreach (AtlasAssetBase aa in skeletonDataAsset.atlasAssets)
			{
				if (aa != null)
				{
					aa.Clear();
				}

			}

			skeletonDataAsset.Clear();
		}

		skeletonDataAsset.GetSkeletonData(true);
	}
	
	public void SetSkin(string skinName)
	{
		ReloadSkeletonDataAssetAndComponent(skeletonGraphic);
		ChangeSkeletonDataAsset(skeletonGraphic.SkeletonDataAsset);
		skeleton.SetSkin(skinName);
	}

	public float GetSkeletonHeight()
	{
		// Width and height come from the skeleton data, not from the current pose, so they do not
		// change as animations play.
		return skeletonGraphic.skeletonDataAsset.GetSkeletonData(false).Height;
	}

	public float GetSkeletonWidth()
	{
		return skeletonGraphic.skeletonDataAsset.GetSkeletonData(false).Width;
	}

	public void SetTimeScale(float timeScale)
	{
		// Multiplies the playback speed for this graphic; ResetTimeScale restores the normal speed
		// of 1.
		skeletonGraphic.timeScale = timeScale;
	}

	public void ResetTimeScale()
	{
		skeletonGraphic.timeScale = 1;
	}

	public float GetAnimationDuration(string animationName)
	{
		Spine.Animation animation = animationState.Data.SkeletonData.FindAnimation(animationName);


		// Returns 0 when the current data has no animation with that name.
		if (animation != null)
			return animation.Duration;
		return 0;
	}
	
	private void OnDestroy()
	{
		isDestroyed = true;
		skeletonGraphic = null;
		onAnimationComplete = null;
		Destroy(gameObject);
	}

	private void animationComplete(TrackEntry trackEntry)
	{
		onAnimationComplete?.Invoke(trackEntry == null ? "" : trackEntry.Animation.Name);
	}
}
