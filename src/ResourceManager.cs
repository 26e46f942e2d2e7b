/*
 * Loads Unity assets from asset bundles, caches them by path, and counts references to each bundle
 * so that it can be fully unloaded once nothing holds it. An asset path maps to a bundle name
 * through a table taken from the version object. Bundles load their dependencies first, either
 * from file at once or through async requests whose callbacks are merged per bundle name. Loaded
 * objects are recorded by instance ID against their bundle, and callers such as SpriteLoader
 * release them through DecObjectRef. When the bundle cache unloads an entry, OnUnloadBundle lowers
 * dependency counts and unloads bundles whose counts have reached zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using XLua;

/// <summary>
/// Static methods forward to the instance stored in ins by Init, so Init must run before any of
/// them; some return null or do nothing while ins is unset, while LoadBundle, LoadAssetAsync and
/// LoadBundleAsync use it without a check.
/// </summary>
[XLua.LuaCallCSharp(XLua.GenFlag.No)]
public class ResourceManager : MonoSingleton<ResourceManager>
{
    /// <summary>
    /// Counts kept per bundle name in ab2Ref. CheckBundleRef treats a bundle as held while either
    /// count is above zero, and UnloadBundle fully unloads only a bundle that is not held.
    /// </summary>
    internal class FBundleReference
    {
        /// <summary>
        /// 被其他AB依赖的次数
        /// </summary>
        public int nRefBundle = 0;
        /// <summary>
        /// 单独加载AB的引用计数
        /// </summary>
        public int nRefObject = 0;
    }

    /// <summary>
    /// Maps an asset path to the name of the bundle that contains it; assigned from the version
    /// object in Init and cleared in OnDestroy.
    /// </summary>
    private Dictionary<string, string> asset2Bundle;
    /// <summary>
    /// Holds the names of bundles whose load has started and not yet finished; finished bundles
    /// live in the bundles cache instead.
    /// </summary>
    private HashSet<string> bundleLoaded;
    /// <summary>
    /// For each bundle name with an async load in flight, the combined delegate of every caller
    /// waiting on it; the entry is read and removed when the request completes.
    /// </summary>
    private Dictionary<string, Action> bundleCallbacks = new Dictionary<string, Action>();

    /// <summary>
    /// Set in Init and cleared in OnDestroy; every static entry point goes through it.
    /// </summary>
    private static ResourceManager ins;
    private VersionControl version;
    /// <summary>
    /// Two separate AssetCache components on the same GameObject: assets is keyed by asset path,
    /// bundles by bundle name.
    /// </summary>
    private AssetCache assets;
    private AssetCache bundles;
    private AsyncAssetLoaderCache asyncLoadCache;

    /// <summary>
    /// 用于记录Object和该Asset所属所有Bundle
    /// </summary>
    private Dictionary<int, string> obj2Bundle;
    private const string RESOURCES_DIRECTORY_NAME = "Resources/";
    private Dictionary<string, FBundleReference> ab2Ref;

    [BlackList]
    public override void Init () {
		// A repeated Init returns here, so the caches and listeners are created only once.
		if (isInitilized)
			return;
		base.Init ();

		this.version = VersionControl.Instance;
		this.asset2Bundle = version.asset2Bundle;

		this.assets = gameObject.AddComponent<AssetCache>();
		this.asyncLoadCache = gameObject.AddComponent<AsyncAssetLoaderCache>();
		this.bundles = gameObject.AddComponent<AssetCache>();
		bundleLoaded = new HashSet<string>();
		obj2Bundle = new Dictionary<int, string>();
        ab2Ref = new Dictionary<string, FBundleReference>();

		// Eviction from the bundle cache reaches OnUnloadBundle, which decides whether the bundle
		// is really unloaded.
		this.bundles.onUnload.AddListener(OnUnloadBundle);

		// Set before the static bundles below are loaded, because LoadBundle reaches the instance
		// through ins.
		ins = ResourceManager.Instance;

		// 加载静态Bundle
		foreach (string bundleName in this.version.STATIC_BUNDLES) {
			// Static bundles are cached with the Nerver unload way and have all their assets
			// loaded up front.
			AssetBundle bundle = ResourceManager.LoadBundle(bundleName, AssetCache.EUnloadWay.Nerver);
			if (bundle != null)
				bundle.LoadAllAssets();
		}
	}
	#region 资源管理

	/// <summary>
	/// Raises the dependency count when bDependBundle is true and the object count otherwise,
	/// creating the entry on first use. For example, the first call for "c" as a dependency leaves
	/// nRefBundle 1 and nRefObject 0.
	/// </summary>
	private void AddBundleRef(string name, bool bDependBundle)
    {
        FBundleReference pFBundleReference = null;
        if (ab2Ref.TryGetValue(name, out pFBundleReference))
        {
            if (bDependBundle)
            {
                pFBundleReference.nRefBundle++;
            }
            else
            {
                pFBundleReference.nRefObject++;
            }
            return;
        }

        pFBundleReference = new FBundleReference();
        if (bDependBundle)
        {
            pFBundleReference.nRefBundle++;
        }
        else
        {
            pFBundleReference.nRefObject ++;
        }
        ab2Ref.Add(name, pFBundleReference);
    }

    /// <summary>
    /// Lowers one count and clamps it at zero, so an extra release never makes a count negative (0
    /// becomes -1, then is clamped back to 0). Names without an entry are ignored, and the entry
    /// itself stays until UnloadBundle removes it.
    /// </summary>
    private void DelBundleRef(string name, bool bDependBundle)
    {
        FBundleReference pFBundleReference = null;
        if (ab2Ref.TryGetValue(name, out pFBundleReference))
        {
            if (bDependBundle)
            {
                pFBundleReference.nRefBundle = Mathf.Clamp(--pFBundleReference.nRefBundle, 0, int.MaxValue);
            }
            else
            {
                pFBundleReference.nRefObject = Mathf.Clamp(--pFBundleReference.nRefObject, 0, int.MaxValue);
            }
        }
    }

    /// <summary>
    /// Records which bundle an object came from; the first mapping for an instance ID is kept and
    /// later ones are ignored. No count is changed here. Only objects whose exact type is TextAsset
    /// are skipped.
    /// </summary>
    public static void AddObjectCache(UnityEngine.Object obj, string bundleName)
    {
        if (ins == null || obj == null) return;


		// TextAsset资源不要加缓存
		if (obj.GetType() == typeof(TextAsset))
			return;

        int nInstanceID = obj.GetInstanceID();
        if (!ins.obj2Bundle.ContainsKey(nInstanceID))
        {
            ins.obj2Bundle.Add(nInstanceID, bundleName);
        }
    }

    /// <summary>
    /// 有别的地方Clone该Object需要调用该方法
    /// </summary>
    /// <param name="obj"></param>
    public static void AddObjectRef(UnityEngine.Object obj, UnityEngine.Object clone)
    {
        // Only an object already recorded by AddObjectCache has an effect: its bundle's object
        // count goes up by one and the clone is recorded against the same bundle. Releasing the
        // clone through DecObjectRef then lowers that count again.
        if (ins == null || obj == null) return;
            
		// TextAsset资源不要加缓存
		if (obj.GetType() == typeof(TextAsset))
			return;

		int nInstanceID = obj.GetInstanceID();
        string bundleName;
        if (ins.obj2Bundle.TryGetValue(nInstanceID, out bundleName))
        {
            ins.AddBundleRef(bundleName, false);
            AddObjectCache(clone, bundleName);
        }
    }

    /// <summary>
    /// Drops only the cached path; bundle counts and obj2Bundle are left as they are.
    /// </summary>
    public static void RemoveAssetFromCache(string path) {
        Debug.Log("remove asset from cache " + path);
        if (ins == null || string.IsNullOrEmpty(path))
            return;
        ins.assets.Delete(path);
    }

    /// <summary>
    /// Lowers the bundle's object count and forgets the instance ID, so a second call for the same
    /// object finds nothing and changes nothing. No bundle is unloaded here; that happens only
    /// through the bundle cache's unload event.
    /// </summary>
    public static void DecObjectRef(UnityEngine.Object obj)
    {
        if (ins == null || obj == null) return;

        int nInstanceID = obj.GetInstanceID();
        string bundleName;
        if (ins.obj2Bundle.TryGetValue(nInstanceID, out bundleName))
        {
            ins.DelBundleRef(bundleName, false);
            ins.obj2Bundle.Remove(nInstanceID);
        }
    }

    /// <summary>
    /// True while either count is above zero. A name that has no entry counts as unreferenced.
    /// </summary>
    public static bool CheckBundleRef(string name)
    {
        if (ins == null) return false;
        FBundleReference pFBundleReference = null;
        if (ins.ab2Ref.TryGetValue(name, out pFBundleReference))
        {
            return pFBundleReference.nRefBundle > 0 || pFBundleReference.nRefObject > 0;
        }
        return false;
    }
    #endregion

    #region 加载Bundle资源
    /// <summary>
    /// 加载AssetBundle
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    [BlackList]
    public static AssetBundle LoadBundle(string name, AssetCache.EUnloadWay way) {
		// An empty name returns null before ins is used; any other name requires Init to have run.
		if (string.IsNullOrEmpty(name))
			return null;
		return ins.InternalLoadBundle(name, way);

	}

	private AssetBundle InternalLoadBundle(string name, AssetCache.EUnloadWay way)
    {
        // A cached bundle is returned without touching any counts.
        AssetBundle bundle = bundles.Get<AssetBundle>(name);
        if (bundle != null)
            return bundle;

        // Returns null for a name whose load is still in progress. This covers a name started by
        // InternalLoadBundleAsync and not yet completed, and a name reached again through a
        // dependency cycle, which ends the recursion because the mark is set before the
        // dependencies are walked.
        if (IsLoadingBundle(name))
            return null;
        
        bundleLoaded.Add(name);

        // Each dependency gains one dependency count every time a bundle that needs it is loaded
        // from file, even when the dependency is already cached. If bundles a and b both depend on
        // c, loading both leaves c with nRefBundle 2.
        ICollection<string> depends = version.GetBundleDepends(name);
        foreach (string depend in depends)
        {
            AddBundleRef(depend, true);
            InternalLoadBundle(depend, way);
        }

        var path = Paths.GetAssetPath(name);
        // Synchronous load; the calling frame waits until the file is read.
        bundle = AssetBundle.LoadFromFile(path);
        if (bundle == null)
        {
            Debug.LogErrorFormat("missing assetbundle => {0}  {1}", path, version.GetBundleName(name));
        }
        else
        {
            bundles.Add(name, bundle, way);
        }

        // The loading mark is cleared either way, so a missing file does not leave the name stuck
        // as loading.
        bundleLoaded.Remove(name);
        return bundle;
    }

    /// <summary>
    /// 加载指定类型资源
    /// </summary>
    /// <param name="path"></param>
    /// <param name="unloadWay"></param>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public static T LoadAsset<T>(string path, AssetCache.EUnloadWay unloadWay = AssetCache.EUnloadWay.WithScene) where T : UnityEngine.Object
    {
        if (string.IsNullOrEmpty(path) || ins == null)
            return null;

        T asset = ins.assets.Get<T>(path);
        if (asset != null)
            return asset;
        string bundleName = "";

        // When bundle mode is off or the path has no bundle, the result is null, since the cache
        // lookup above already missed.
        if (Singleton<GameMacro>.Instance.IsWithBundle && ins.asset2Bundle.TryGetValue(path, out bundleName))
        {
            var bundle = ins.bundles.Get<AssetBundle>(bundleName);
            // LoadBundle returns null while the bundle is mid-load, including an async load; the
            // asset then stays null and the failure is logged below.
            bundle = bundle == null ? LoadBundle(bundleName, unloadWay) : bundle;

            if (bundle != null)
            {
                asset = bundle.LoadAsset<T>(path);
            }

            if (asset == null)
            {
                Debug.LogErrorFormat("Failed to load asset => {0}", path);
            }
            else
            {
                // The asset is cached under its path and recorded against its bundle.
                // AddObjectCache does not raise the bundle's object count.
                ins.assets.Add(path, asset, unloadWay);
                AddObjectCache(asset, bundleName);
            }
            return asset;
        }
        else
        {
            Debug.LogErrorFormat("Failed to load assets => {0}", path);
            return asset;
        }
    }
    
    /// <summary>
    /// 加载AssetBundle，不会返回AB，使用LoadAsset之后可能返回AB
    /// </summary>
    /// <param name="paths"></param>
    /// <param name="callback"></param>
    /// <param name="unloadWay"></param>
    /// <typeparam name="T"></typeparam>
    public static void LoadAssets<T>(List<string> paths, Action<List<T>> callback,
        AssetCache.EUnloadWay unloadWay = AssetCache.EUnloadWay.WithScene) where T : UnityEngine.Object
    {
        // Runs entirely synchronously through a self-calling delegate. The callback runs once and
        // receives the results in path order; failed loads add null, so indices still line up with
        // paths.
        if (ins == null) {
            Debug.LogError("[ResourceManager]::has not been initilized");
            return;
        }
            
        if (paths == null || callback == null)
        {
            Debug.LogError("[ResourceManager]::Load assets invalid params ");
            return;
        }
        var rets = new List<T>();
        Action<int> pLoad = null;
        pLoad = delegate(int idx)
        {
            // If a scene is being loaded when a step starts, the callback gets only the results
            // collected so far.
            if (idx >= paths.Count || SceneLoadManager.isLoadingScene)
            {
                callback(rets);
            }
            else
            {
                T asset = ResourceManager.LoadAsset<T>(paths[idx], unloadWay);
                rets.Add(asset);
                pLoad(idx + 1);
            }
        };
        pLoad(0);
    }

    /// <summary>
    /// Only five types are routed to the generic loader. Passing an
    /// Action&lt;UnityEngine.Object&gt; where an Action&lt;GameObject&gt; is expected works through
    /// delegate contravariance. Any other type logs an error and calls back with null.
    /// </summary>
    public static void LoadAssetAsync(Type type, string path, Action<UnityEngine.Object> callback,
        AssetCache.EUnloadWay unloadWay = AssetCache.EUnloadWay.WithScene)
    {
        if (type == typeof(GameObject))
        {
            LoadAssetAsync<GameObject>(path, callback, unloadWay);
        }
        else if (type == typeof(Sprite))
        {
            LoadAssetAsync<Sprite>(path, callback, unloadWay);
        }
        else if (type == typeof(Texture2D))
        {
            LoadAssetAsync<Texture2D>(path, callback, unloadWay);
        }
        else if (type == typeof(AudioClip))
        {
            LoadAssetAsync<AudioClip>(path, callback, unloadWay);
        }
        else if (type == typeof(UnityEngine.Video.VideoClip))
        {
            LoadAssetAsync<UnityEngine.Video.VideoClip>(path, callback, unloadWay);
        }
        else
        {
            Debug.LogError("Not supported " + type.Name);
            if (callback != null)
                callback(null);
        }
    }

    /// <summary>
    /// Same five-type dispatch as the async overload; any other type logs an error and returns
    /// null.
    /// </summary>
    public static UnityEngine.Object LoadAsset(Type type, string path,
        AssetCache.EUnloadWay unloadWay = AssetCache.EUnloadWay.WithScene)
    {
        if (type == typeof(GameObject))
        {
            return LoadAsset<GameObject>(path, unloadWay);
        }
        else if (type == typeof(Sprite))
        {
            return LoadAsset<Sprite>(path, unloadWay);
        }
        else if (type == typeof(Texture2D))
        {
            return LoadAsset<Texture2D>(path, unloadWay);
        }
        else if (type == typeof(AudioClip))
        {
            return LoadAsset<AudioClip>(path, unloadWay);
        }
        else if (type == typeof(UnityEngine.Video.VideoClip))
        {
            return LoadAsset<UnityEngine.Video.VideoClip>(path, unloadWay);
        }
        else
        {
            Debug.LogError("Not supported " + type.Name);
            return null;
        }
    }

    /// <summary>
    /// 异步加载指定类型资源
    /// </summary>
    /// <param name="path"></param>
    /// <param name="callback"></param>
    /// <param name="unloadWay"></param>
    /// <typeparam name="T"></typeparam>
    public static void LoadAssetAsync<T>(string path, Action<T> callback, AssetCache.EUnloadWay unloadWay = AssetCache.EUnloadWay.WithScene) where T : UnityEngine.Object
    {
        // Uses ins without a null check, so Init must have run.
        ins.InternalLoadAssetAsync(path, callback, unloadWay);
    }

    /// <summary>
    /// 异步加载AssetBundle
    /// </summary>
    /// <param name="path"></param>
    /// <param name="callback"></param>
    [BlackList]
    public static void LoadBundleAsync(string name, AssetCache.EUnloadWay way = AssetCache.EUnloadWay.WithScene, Action callback = null)
    {
        // Uses ins without a null check, like the generic async asset loader.
        ins.InternalLoadBundleAsync(name, way, callback);
    }

    internal void InternalLoadBundleAsync(string name, AssetCache.EUnloadWay way, Action callback)
    {
        // A request for a name already loading is called back when that load completes; the
        // mark is set after the cache check, so a cached bundle calls back and leaves no mark.
        if (IsLoadingBundle(name))
        {
            // The callback joins the delegate that the running request will invoke once it
            // completes.
            bundleCallbacks[name] += callback;
            return;
        }


        AssetBundle bundle = bundles.Get<AssetBundle>(name);
        if (bundle != null) {
            if (callback != null)
                callback();
            return;
        }
        // The mark and the callback entry are set together; the completion handler removes both.
        bundleLoaded.Add(name);
        bundleCallbacks[name] = callback;

        // Dependencies are loaded synchronously before the async request for this bundle starts,
        // so they are already in the cache when it finishes. Each one also gains a dependency
        // count.
        ICollection<string> depends = version.GetBundleDepends(name);
        foreach (string depend in depends)
        {
            AddBundleRef(depend, true);

            // 只使用ref引用关联
            LoadBundle(depend, way);
        }

        var path = Paths.GetAssetPath(name);
        AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(path);
        // The mark is cleared only when the request completes, which then calls back every request
        // for the same name made in the meantime.
        request.completed += operation =>
        {
            // The captured local is reused to hold the finished bundle.
            bundle = request.assetBundle;
            bundleLoaded.Remove(name);
            // The delegate is read at completion time, so callbacks added while the load was
            // running are included.
            callback = bundleCallbacks[name];
            // The mark and the entry are both gone before any callback runs, so a callback that
            // asks for the same bundle again starts a fresh load or gets a cache hit.
            bundleCallbacks.Remove(name);
            if (bundle == null)
            {
                Debug.LogErrorFormat("missing assetbundle => {0}  {1}", path, version.GetBundleName(name));
            }
            else
            {
                bundles.Add(name, bundle, way);
            }
            if (callback != null)
                callback();
        };
    }

    private bool IsLoadingBundle(string bundleName) {
        return bundleLoaded.Contains(bundleName);
	}

    /// <summary>
    /// 异步加载Bundle完成，加载bundle中的资源
    /// </summary>
    /// <param name="bundleName"></param>
    private void OnLoadBundleAsyncCompleted(string bundleName)
    {
        // Serves every pending request that asyncLoadCache holds for this bundle, walking the list
        // from last to first. If the bundle is missing, each callback gets null at once. Otherwise
        // each asset is requested asynchronously, and its callback runs after the asset has been
        // cached and recorded.
        AssetBundle bundle = bundles.Get<AssetBundle>(bundleName);
        var loader = asyncLoadCache.Get(bundleName);
        // One local shared by every completion handler; each handler assigns it before its own
        // callback reads it.
        UnityEngine.Object asset = null;
        if (loader != null)
        {
            List<AsyncAssetLoaderCache.FSingleLoad> loaders = loader.GetLoaders();
            for (int i = loaders.Count - 1; i >= 0; i--)
            {
                AsyncAssetLoaderCache.FSingleLoad opt = loaders[i];
                Action<UnityEngine.Object> callback = opt.callback;
                if (bundle == null)
                {
                    Debug.LogErrorFormat("--> Assets.Load<T> failed to load bundle {0} for asset : {1}", bundleName, opt.path);
                    if (callback != null)
                        callback(asset);
                }
                else
                {
                    AssetBundleRequest request = bundle.LoadAssetAsync(opt.path, opt.type);
                    var path = opt.path;
                    request.completed += operation =>
                    {
                        asset = request.asset;
                        if (asset != null)
                        {
                            AddObjectCache(asset, bundleName);
                            // Cached with the unload way of that particular request, not of the
                            // bundle.
                            ins.assets.Add(path, asset, opt.unloadWay);
                        }
                        else
                        {
                            Debug.LogErrorFormat("Failed to load assets {0} ", path);
                        }
                        if (callback != null)
                            callback(asset);
                    };
                }

                // Each entry is handed back to the loader cache after its request has been issued.
                asyncLoadCache.Enqueue(opt);
            }
        }

    }

    private void InternalLoadAssetAsync<T>(string path, Action<T> callback, AssetCache.EUnloadWay unloadWay = AssetCache.EUnloadWay.WithScene) where T : UnityEngine.Object
    {
        if (string.IsNullOrEmpty(path))
        {
            if (callback != null)
                callback(null);
            return;
        }
        // 处理图集图片
        if (typeof(T) == typeof(Sprite) && Paths.IsPackedSprite(path))
        {
            LoadPackedSpriteAsync<T>(path, callback, unloadWay);
            return;
        }

        T asset = ins.assets.Get<T>(path);
        if (asset != null)
        {
            if (callback != null)
                callback(asset);
            return;
        }

        string bundleName = "";
        // The request is queued first, so OnLoadBundleAsyncCompleted can find it whether it runs
        // now or after the bundle arrives.
        if (Singleton<GameMacro>.Instance.IsWithBundle && asset2Bundle.TryGetValue(path, out bundleName))
        {
            // 将任务加入队列
            asyncLoadCache.Add<T>(bundleName, path, callback, unloadWay);

            // 如果Bundle还未加载则发起下载任务，否则直接完成任务
            if (bundles.Get<AssetBundle>(bundleName) == null)
            {
                // If the bundle is already loading, this completion is attached to that load's
                // callbacks rather than starting a second request.
                LoadBundleAsync(bundleName, unloadWay, () =>
                {
                    OnLoadBundleAsyncCompleted(bundleName);
                });
            }
            else
            {
                OnLoadBundleAsyncCompleted(bundleName);
            }
        }
        else
        {
            // The asset is null here because the cache lookup missed, so the callback receives
            // null.
            Debug.LogErrorFormat("Failed to load asset from resource dir => {0} ", path);
            if (callback != null)
                callback(asset);

        }
    }

    /// <summary>
    /// 加载图集当中的图片
    /// </summary>
    /// <param name="path"></param>
    /// <param name="callback"></param>
    /// <param name="unloadWay"></param>
    /// <typeparam name="T"></typeparam>
    public static void LoadPackedSpriteAsync<T>(string path, Action<T> callback,
        AssetCache.EUnloadWay unloadWay = AssetCache.EUnloadWay.WithScene) where T : UnityEngine.Object
    {
        // A cache hit skips the atlas entirely; entries are put there by earlier atlas loads.
        if (string.IsNullOrEmpty(path) || ins == null)
        {
            if (callback != null)
                callback(null);
            return;
        }

        Sprite asset = ins.assets.Get<Sprite>(path);
        if (asset != null)
        {
            if (callback != null)
                callback(asset as T);
            return;
        }

        string assetName = FileSystem.GetFileNameWithoutExtension(path);
        string dirPath = FileSystem.GetDirectoryName(path);
        // The atlas takes its name from the sprite's folder. For a directory path "UI/Icons",
        // folderName is "Icons" and packedPath is "UI/Icons/Icons.png". With no '/', LastIndexOf
        // gives -1 and the whole directory path is used.
        string folderName = dirPath.Substring(dirPath.LastIndexOf('/') + 1);
        string packedPath = string.Format("{0}/{1}.png", dirPath, folderName);

        if (ins.asset2Bundle.ContainsKey(packedPath))
        {
            string bundleName = ins.asset2Bundle[packedPath];
            var bundle = ins.bundles.Get<AssetBundle>(bundleName);
            Action pLoad = null;
            // The bundle is looked up again when this runs, since it may run only after an async
            // bundle load has finished.
            pLoad = () =>
            {
                bundle = ins.bundles.Get<AssetBundle>(bundleName);
                if (bundle == null)
                {
                    Debug.LogErrorFormat("Missing bundle {0} for packed sprite: {1}", ins.version.GetBundleName(bundleName), path);
                    if (callback != null)
                        callback(null);
                    return;
                }

                AssetBundleRequest request = bundle.LoadAssetWithSubAssetsAsync<Sprite>(packedPath);
                request.completed += opt =>
                {
                    // Every sprite in the atlas is cached under its folder and name, so requests
                    // for sibling sprites hit the cache. A sub-asset "shield" is stored as
                    // "UI/Icons/shield.png". These sprites are not recorded with AddObjectCache,
                    // so DecObjectRef finds no entry for them.
                    for (int i = 0; i < request.allAssets.Length; i++)
                    {
                        UnityEngine.Object one = request.allAssets[i];
                        if (one.name == assetName)
                        {
                            asset = one as Sprite;
                        }
                        ins.assets.Add(dirPath + "/" + one.name + ".png", one, unloadWay);
                    }

                    // A missing name inside a found atlas is logged and the callback gets null.
                    if (asset == null)
                    {
                        Debug.LogErrorFormat("Asset.Load(ab) file {0} is null", path);
                    }
                    if (callback != null)
                        callback(asset as T);
                };
            };

            if (bundle == null)
            {
                LoadBundleAsync(bundleName, unloadWay, pLoad);
            } else
            {
                pLoad();
            }
        }
        else
        {
            // The cache lookup above already missed, so this path logs the failure and calls back
            // with null.
            if (asset == null)
            {
                Debug.LogErrorFormat("failed to load asset: {0}", path);
            }
            if (callback != null)
                callback(asset == null ? null : asset as T);
        }
    }

	/// <summary>
	/// 异步加载Assets
	/// </summary>
	/// <param name="paths"></param>
	/// <param name="callback"></param>
	/// <param name="unloadWay"></param>
	/// <typeparam name="T"></typeparam>
	public static void LoadAssetsAsync<T>(List<string> paths, Action<List<T>> callback,
        AssetCache.EUnloadWay unloadWay = AssetCache.EUnloadWay.WithScene) where T : UnityEngine.Object
    {
        // Loads one path at a time; the next load starts inside the previous one's callback, so
        // results stay in path order. Failed loads add null.
        if (ins == null)
        {
            Debug.LogError("[ResourceManager]::has not been initilized");
            return;
        }
        if (paths == null || callback == null)
        {
            Debug.LogError("[ResourceManager]::Load assets async invalid params ");
            return;
        }
        var rets = new List<T>();
        Action<int> pLoad = null;

        pLoad = delegate (int idx)
        {
            // A scene load in progress at any step ends the chain early with a shorter list.
            if (idx >= paths.Count || SceneLoadManager.isLoadingScene)
            {
                callback(rets);
            }
            else
            {
                LoadAssetAsync<T>(paths[idx], (asset) =>
                {
                    rets.Add(asset);
                    pLoad(idx + 1);
                }, unloadWay);
            }
        };
        pLoad(0);
    }

    #endregion

    public static byte[] LoadProtocol(string path) {
        // Dots become folder separators. For example, "proto.login" becomes Paths.LuaPath +
        // "proto/login" + Paths.LuaExtention.
        path = string.Format("{0}{1}{2}", Paths.LuaPath, path.Replace('.', '/'), Paths.LuaExtention);
        // Kept with the Nerver unload way. As a TextAsset it is never recorded in obj2Bundle.
        TextAsset asset = ResourceManager.LoadAsset<TextAsset>(path, AssetCache.EUnloadWay.Nerver);
        if (asset != null) {
            return asset.bytes;
        }
        return null;
    }

    #region 释放资源

    /// <summary>
    /// Called when the bundle cache unloads an entry. The bundle's name is turned into its lookup
    /// key; while the bundle still holds counts, nothing happens. Otherwise each dependency loses
    /// one dependency count and is unloaded if it is no longer held, and then the bundle itself is.
    /// If a and b both keep c at nRefBundle 2, unloading a leaves c at 1, so c stays loaded.
    /// </summary>
    private void OnUnloadBundle(string path, UnityEngine.Object obj)
    {
        AssetBundle bundle = (AssetBundle)obj;
        if (bundle == null)
            return;

        string key = version.GetBundleHashName(bundle.name);

        if (CheckBundleRef(key))
        {
            return;
        }

        ICollection<string> depends = version.GetBundleDepends(key);
        foreach (string depend in depends)
        {
            DelBundleRef(depend, true);
            UnloadBundle(depend);
        }
        UnloadBundle(key);
    }

    private void UnloadBundle(string hashName) {
        // Static bundles are never unloaded here.
        if (bundles.IsStatic(hashName))
            return;
        
        bool hasRef = CheckBundleRef(hashName);
        AssetBundle bundle = bundles.Get<AssetBundle>(hashName);
        // Only a bundle that is unreferenced and still cached is unloaded; its entry in ab2Ref is
        // dropped first.
        if (!hasRef && bundle != null)
        {
            ab2Ref.Remove(hashName);

            Debug.LogWarningFormat("[ResourceManager]:: full unload bundle <color=#00FF00>{0}</color>", bundle.name);
            // Unload(true) also destroys every object loaded from the bundle, so references
            // obtained from it become invalid.
            bundle.Unload(true);
        }
    }

    protected override void OnDestroy() {
        base.OnDestroy();

        // Clears all tables and the static instance; static calls made after this return early or
        // fail on the null instance.
        ab2Ref.Clear();
        asset2Bundle.Clear();
        obj2Bundle.Clear();

        assets = null;
        bundles = null;
        ins = null;
    }

    #endregion
}

// ReSharper disable once CheckNamespace
/// <summary>
/// 加载图片的脚本
/// </summary>
[RequireComponent(typeof(UnityEngine.UI.Image))]
[DisallowMultipleComponent]
public class SpriteLoader : MonoBehaviour , IDestroy
{
    /// <summary>
    /// White with zero alpha, used to hide the graphic while no sprite is shown.
    /// </summary>
    private readonly Color Transparent = new Color(1, 1, 1, 0);
    private Color originalColor = Color.white;
    /// <summary>
    /// Colour applied instead of originalColor when a sprite is loaded through LoadInverse.
    /// </summary>
    private Color inverseColor = Color.black;
	private string assetPath;
	private Sprite asset;
	private SpriteRenderer _spriteRenderer;
    /// <summary>
    /// On first access, the renderer's current colour is saved as originalColor, and the renderer
    /// is hidden if it has no sprite yet. The image property writes the same originalColor field,
    /// so whichever is read first sets it, and a later first access overwrites it.
    /// </summary>
    private SpriteRenderer SpriteRenderer
    {
        get
        {
            if(_spriteRenderer == null)
            {
                _spriteRenderer = transform.GetComponent<SpriteRenderer>();
                originalColor = _spriteRenderer.color;
                _spriteRenderer.color = _spriteRenderer.sprite == null ? Transparent : originalColor;
            }
            return _spriteRenderer;
        }
    }
    private UnityEngine.UI.Image _image;
	private UnityEngine.UI.Image image {
		get {
			if (_image == null) {
				_image = transform.GetComponent<UnityEngine.UI.Image>();
				// Reading the property here does not recurse, because _image is already assigned.
				originalColor = image.color;
				image.color = image.sprite == null ? Transparent : originalColor;
			}
			return _image;
		}
	}

	public static void Load(GameObject obj, string path, bool bNative = true, bool bAsync = true)
    {
        if (obj == null)
        {
            Debug.LogError("SpriteLoader.Load():the gameObject is null");
            return;
        }

        // Returns quietly when GetComponentDefault yields null.
        var sl = obj.GetComponentDefault<SpriteLoader>();
        if (sl == null)
            return;

		sl.InternalLoad(path, bNative, bAsync);
	}

    public static void LoadInverse(GameObject obj, string path, bool bNative = true, bool bAsync = true)
    {
        if (obj == null)
        {
            Debug.LogError("SpriteLoader.Load():the gameObject is null");
            return;
        }

        var sl = obj.GetComponentDefault<SpriteLoader>();
        if (sl == null)
            return;

        sl.InternalLoad(path, bNative, bAsync, true);
    }

    public static void LoadSpriteRenderer(GameObject obj, string path, bool bNative = true, bool bAsync = true)
    {
        if (obj == null)
        {
            Debug.LogError("SpriteLoader.Load():the gameObject is null");
            return;
        }

        var sl = obj.GetComponentDefault<SpriteLoader>();
        if (sl == null)
            return;

        sl.InternalLoadSpriteRenderer(path, bNative, bAsync);
    }

    internal void InternalLoad(string path, bool bNative, bool bAsync, bool inverse = false)
    {
        bool hasPath = !string.IsNullOrEmpty(assetPath);
        // A request for the path already set is ignored, as is any request after disposal.
        if (bDisposed || (hasPath && assetPath.Equals(path)))
            return;
        // The path is recorded before loading, so the latest call decides which result the async
        // callback accepts.
        assetPath = path;

        if (!bAsync)
        {
            // Synchronous loads are cached with the WithScene unload way.
            OnAssetLoaded(ResourceManager.LoadAsset<Sprite>(path, AssetCache.EUnloadWay.WithScene), bNative, inverse);
            return;
        }

        ResourceManager.LoadAssetAsync<Sprite>(path, (sprite) =>
        {
            // A result that a later request has overtaken is released instead of shown.
            if (path != assetPath)
            {
                ResourceManager.DecObjectRef(sprite);
                return;
            }
            OnAssetLoaded(sprite, bNative, inverse);
        });
    }

    internal void InternalLoadSpriteRenderer(string path, bool bNative, bool bAsync)
    {
        bool hasPath = !string.IsNullOrEmpty(assetPath);
        if (bDisposed || (hasPath && assetPath.Equals(path)))
            return;
        assetPath = path;

        if (!bAsync)
        {
            OnAssetLoadedSpriteRenderer(ResourceManager.LoadAsset<Sprite>(path, AssetCache.EUnloadWay.WithScene), bNative);
            return;
        }

        ResourceManager.LoadAssetAsync<Sprite>(path, (sprite) =>
        {
            // A result that a later request has overtaken is released instead of shown.
            if (path != assetPath)
            {
                ResourceManager.DecObjectRef(sprite);
                return;
            }
            OnAssetLoadedSpriteRenderer(sprite, bNative);
        });
    }

    private void OnAssetLoaded(Sprite sprite, bool bNative, bool inverse)
    {
        // The previously shown sprite is released before it is replaced.
        if (asset != null)
        {
            ResourceManager.DecObjectRef(asset);
        }

        if (bDisposed)
        {
            // A sprite that arrives after disposal is released at once and never shown.
            ResourceManager.DecObjectRef(sprite);
            return;
        }

        asset = sprite;
        if(asset == null)
        {
            // A failed load leaves asset null and hides the image with the transparent colour.
            image.color = Transparent;
            return;
        }
        image.sprite = asset;
        if (!inverse)
        {
            image.color = originalColor;
        } else
        {
            image.color = inverseColor;
        }

        // Native sizing always acts on the Image, which RequireComponent keeps present.
        if (bNative)
            image.SetNativeSize();
    }

    private void OnAssetLoadedSpriteRenderer(Sprite sprite, bool bNative)
    {
        if (asset != null)
        {
            ResourceManager.DecObjectRef(asset);
        }

        if (bDisposed)
        {
            ResourceManager.DecObjectRef(sprite);
            return;
        }

        asset = sprite;
        if(asset == null)
        {
            SpriteRenderer.color = Transparent;
            return;
        }
        SpriteRenderer.sprite = asset;
        SpriteRenderer.color = originalColor;

        // Native sizing is applied to the Image component, not to the SpriteRenderer.
        if (bNative)
            image.SetNativeSize();
    }

    void OnDestroy()
	{
		Destroy();
	}

	/// <summary>
	/// Once set, new loads return early, and pending async results are released, because assetPath
	/// is null and no longer matches their path.
	/// </summary>
	private bool bDisposed = false;
	/// <summary>
	/// Releases the sprite currently held and clears the path and the cached Image. The onlySelf
	/// parameter is not read.
	/// </summary>
	public void  Destroy (bool onlySelf = false) {
		if (asset != null)
        {
            ResourceManager.DecObjectRef(asset);
        }

        asset = null;
		assetPath = null;
		_image = null;

		bDisposed = true;
    }
}
