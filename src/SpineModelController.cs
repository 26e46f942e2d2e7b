/*
 * Wraps a Spine SkeletonAnimation found in the children, marked for Lua access. Callers can use it
 * to play, queue and clear animations, switch among skeleton data assets, change skins, read bone
 * positions and tint the mesh through a property block. Init runs once from Awake: it caches the
 * animation state, skeleton, hip bone position, renderer and shader IDs, and it plays any request
 * made earlier. Each later rebuild goes through ChangeSkeletonDataAsset, which renews those cached
 * references and the Complete subscription that forwards animation names to onAnimationComplete.
 */
using System;
using UnityEngine;
using Spine;
using Spine.Unity;
using XLua;

[LuaCallCSharp(GenFlag.No)]
public class SpineModelController : MonoBehaviour 
{
	/// <summary>
	/// These are read only in Init to compute the property IDs, so changing them afterwards has no
	/// effect on an initialized instance.
	/// </summary>
	public static string darkProperty = "_Darkness";
	public static string colorProperty = "_Color";

	private bool isDestroyed;
	[HideInInspector]
	public Action<string> onAnimationComplete;

	private Spine.AnimationState animationState;
	private SkeletonAnimation skeletonAnimation;
	private Skeleton skeleton;
	private bool bClickEnabled;
	int trackIndex;
	string animationName;
	bool loop;
	private float hipBoneWorldX;//骨骼的绝对位置，不考虑挂载这个骨骼的物体的坐标
	private float hipBoneWorldY;//骨骼的绝对位置，不考虑挂载这个骨骼的物体的坐标

	public GameObject Body
	{
		get
		{
			if (meshRender != null)
				return meshRender.gameObject;
			return null;
		}
	}

	public MeshRenderer meshRender;
	private Material material;
	private MaterialPropertyBlock matPropertyBlock;

	public SkeletonDataAsset[] SkeletonDataAssets;
	public SkeletonData SkeletonData;
	private int darkId;
	private int colorId;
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
		skeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
		//如果AnimationState为空，就Init骨骼组件。确保AnimationState不空
		if (skeletonAnimation.AnimationState == null)
		{
			skeletonAnimation.Initialize(true);
		}

		animationState = skeletonAnimation.AnimationState;
		animationState.Complete += OnAnimationComplete;
		skeleton = skeletonAnimation.skeleton;
		SkeletonData = skeleton.Data;
		// The bone named "bone" is read once, right after initialization, and that skeleton-space
		// position is what GetHipBonePos returns later, whatever the current pose.
		Bone hipBone = skeleton.FindBone("bone");
		if (hipBone != null)
		{
			hipBoneWorldX = hipBone.WorldX;
			hipBoneWorldY = hipBone.WorldY;
		}
		
		// A PlayAnimation call made before Init stored its arguments. It is replayed here and then
		// cleared, so it plays only once.
		if (animationName != null)
		{
			PlayAnimation(trackIndex, animationName, loop);
			animationName = null;
		}

		meshRender = GetComponentInChildren<MeshRenderer>();
		material = meshRender.sharedMaterial;
		matPropertyBlock = new MaterialPropertyBlock();
		darkId = Shader.PropertyToID(darkProperty);
		colorId = Shader.PropertyToID(colorProperty);
		if (transform.GetComponent<BoxCollider2D>() == null)
		{
			BoxCollider2D boxCollider2D = gameObject.GetComponentDefault<BoxCollider2D>();
			// The skeleton bounds are divided by 100, and the collider is shifted up by half its
			// height so it spans from the origin upward. A height of 300 gives size.y 3 and
			// offset.y 1.5.
			boxCollider2D.offset = new Vector2(0, SkeletonData.Height / 100 / 2);
			boxCollider2D.size = new Vector2(SkeletonData.Width / 100, SkeletonData.Height / 100);
		}
	}

	public void GetBounds(out float x, out float y, out float width, out float height)
	{
		float[] temp = new float[0];
		skeleton.GetBounds(out  x, out  y, out  width, out  height,ref temp);
	}

	private void ChangeSkeletonDataAsset(SkeletonDataAsset skeletonDataAsset)
	{
		// Initialize(true) rebuilds the skeleton and the animation state, so the cached references
		// and the Complete subscription are renewed on the new objects. If the new skeleton has no
		// "bone", the old hip position stays.
		skeletonAnimation.skeletonDataAsset = skeletonDataAsset;
		skeletonAnimation.Initialize(true);
		animationState = skeletonAnimation.AnimationState;
		animationState.Complete += OnAnimationComplete;
		skeleton = skeletonAnimation.skeleton;
		SkeletonData = skeleton.Data;

		Bone hipBone = skeleton.FindBone("bone");
		if (hipBone != null)
		{
			hipBoneWorldX = hipBone.WorldX;
			hipBoneWorldY = hipBone.WorldY;
		}
	}

	//播放特定动作
	public bool PlayAnimation(int trackIndex, string animationName, bool loop, int groupIndex = 0)
	{
		// The skeleton and animation state are rebuilt only when the chosen entry is another data
		// asset, so other tracks and queued entries stay. An index outside the array throws.
		SkeletonDataAsset skeletonDataAsset = SkeletonDataAssets[groupIndex];
		if (skeletonDataAsset != null && skeleton != null && skeletonDataAsset != skeletonAnimation.skeletonDataAsset)
		{
			ChangeSkeletonDataAsset(skeletonDataAsset);
		}

		if (skeleton == null)
		{
			// Before Init the request is kept, and Init plays it.
			this.trackIndex = trackIndex;
			this.animationName = animationName;
			this.loop = loop;
			return false;
		}
		
		// An unknown name returns false and leaves the tracks unchanged. Update(0) processes the
		// new entry at once without advancing time.
		if (animationState.Data.SkeletonData.FindAnimation(animationName) != null)
		{
			animationState.SetAnimation(trackIndex, animationName, loop);
			animationState.Update(0);
			return true;
		}
		return false;
	}

	
	void ReloadSkeletonDataAssetAndComponent (SkeletonRenderer component) {
		if (component == null) return;
		// Clears the atlas and data caches and reloads the data, then rebuilds the component from
		// it.
		ReloadSkeletonDataAsset(component.skeletonDataAsset);
		ReinitializeComponent(component);
	}
	void ReloadSkeletonDataAsset (SkeletonDataAsset skeletonDataAsset) {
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
	
	bool SkeletonDataAssetIsValid (Spine.Unity.SkeletonDataAsset asset) {
		return asset != null && asset.GetSkeletonData(true) != null;
	}
	
	void ReinitializeComponent (SkeletonRenderer component) {
		if (component == null) return;
		if (!SkeletonDataAssetIsValid(component.SkeletonDataAsset)) return;

		// Subscribers on the old animation state are copied to the rebuilt one, and LateUpdate
		// regenerates the mesh at once instead of a frame later.
		var componentAnimationState = component as Spine.Unity.IAnimationStateComponent;
		Spine.AnimationState oldAnimationState = null;
		if (componentAnimationState != null) {
			oldAnimationState = componentAnimationState.AnimationState;
		}

		component.Initialize(true);

		if (oldAnimationState != null) {
			componentAnimationState.AnimationState.AssignEventSubscribersFrom(oldAnimationState);
		} 

		component.LateUpdate();
	}
	
	public void SetSkin(string skinName)
	{
		// The reload rebuilds the component, and ChangeSkeletonDataAsset then refreshes the cached
		// skeleton and state, so the skin is set on the skeleton this class now holds.
		ReloadSkeletonDataAssetAndComponent(skeletonAnimation);
		ChangeSkeletonDataAsset(skeletonAnimation.SkeletonDataAsset);
		skeleton.SetSkin(skinName);
	}
	
	public void ClearTrack(int trackIndex = 0)
	{
		if (animationState != null)
		{
			animationState.ClearTrack(trackIndex);
		}
	}

	private void OnAnimationComplete (TrackEntry trackEntry) 
	{
		if (onAnimationComplete != null)
		{
			onAnimationComplete(trackEntry.Animation.Name);
		}
	}
	
	private void OnDestroy()
	{
		isDestroyed = true;
		skeleton = null;
		skeletonAnimation = null;
		onAnimationComplete = null;
		Destroy(gameObject);
	}

	private void animationComplete(TrackEntry trackEntry)
	{
		onAnimationComplete?.Invoke(trackEntry == null ? "" : trackEntry.Animation.Name);
	}

	public float GetAnimationDuration(string animName)
	{
		// Returns 0 before Init or when no animation has that name.
		if (skeletonAnimation == null)
			return 0;
		Spine.Animation animation = animationState.Data.SkeletonData.FindAnimation(animName);
		if (animation != null)
			return animation.Duration;
		return 0;
	}

	public bool AddAnimation(int trackIndex, string animationName, bool loop, float delay)
	{
		// Queues the animation after the current entry on the track. Returns false before Init or
		// for an unknown name.
		if (skeletonAnimation == null)
			return false;
		if (animationState.Data.SkeletonData.FindAnimation(animationName) != null)
		{
			animationState.AddAnimation(trackIndex, animationName, loop, delay);
			return true;
		}
		return false;
	}

	//取到当前动作下的骨骼的位置
	public Vector3 GetBonePos(string boneName)
	{
		if (skeleton == null)
			return Vector3.zero;
		Bone bone = skeleton.FindBone(boneName);
		if (bone == null)
			return Vector3.zero;
		// Bone world coordinates are in skeleton space from the last pose update, and the
		// SkeletonAnimation transform turns them into scene coordinates.
		return skeletonAnimation.transform.TransformPoint(bone.WorldX, bone.WorldY, 0);
	}

	/// <summary>
	/// 返回模型hip骨骼位置，这个是直接读取模型的骨骼的初始状态下的位置
	/// </summary>
	/// <returns></returns>
	public Vector3 GetHipBonePos()
	{
		if (skeletonAnimation == null)
			return Vector3.zero;
		return skeletonAnimation.transform.TransformPoint(hipBoneWorldX, hipBoneWorldY, 0);
	}

	public void SetDarkness(float dark)
	{
		// The shader receives the inverse of the clamped value: a dark of 0.3 writes 0.7, and any
		// dark of 1 or more writes 0.
		dark = Mathf.Clamp(dark, 0f, 1f);
		if (meshRender == null || matPropertyBlock == null)
		{
			return;
		}

		// Reading the block first keeps the renderer's other per-renderer values, and the block
		// changes only this renderer, not the shared material.
		meshRender.GetPropertyBlock(matPropertyBlock);
		matPropertyBlock.SetFloat(darkId, 1 - dark);
		meshRender.SetPropertyBlock(matPropertyBlock);
	}

	public void SetColor(float r, float g, float b, float a)
	{
		if (meshRender == null || matPropertyBlock == null)
		{
			return;
		}
		meshRender.GetPropertyBlock(matPropertyBlock);
		matPropertyBlock.SetColor(colorId, new Color(r, g, b, a));
		meshRender.SetPropertyBlock(matPropertyBlock);
	}


}
