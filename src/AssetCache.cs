/*
 * Keeps loaded Unity objects by path in pooled FAsset wrappers and frees them during Update. Add
 * wraps an object, Get reads it back cast to the requested type, and Delete only flags an entry.
 * Each Update collects every entry whose IsCanUnload is true and raises onUnload for it when
 * IsBundleCache is set. It then removes the entry from the map and returns the wrapper to the pool
 * after Clear. OnDestroy sets bDisposed, which stops the sweep, and drops both collections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;

public class AssetCache : MonoBehaviour
{

    private Queue<FAsset> assets = new Queue<FAsset>();
    private Dictionary<string, FAsset> maps = new Dictionary<string, FAsset>();
    /// <summary>
    /// Paths found unloadable during the sweep; they are removed afterwards because a Dictionary
    /// cannot be modified while it is being enumerated.
    /// </summary>
    private List<string> unloaded = new List<string>();
    /// <summary>
    /// Max marks an empty wrapper, as set by FAsset's initializer and by Clear.
    /// </summary>
    public enum EUnloadWay
    {
        Nerver = 0,
        WithScene = 1,
        Max
    }

    private UnloadEvent m_OnUnload;
    public UnloadEvent onUnload
    {
        get { return m_OnUnload ?? (m_OnUnload = new UnloadEvent()); }
    }

    // prefab
    public T Get<T>(string path) where T : UnityEngine.Object
    {
        // Returns null when the path is absent or the stored object is not a T.
        FAsset fAsset = null;
        maps.TryGetValue(path, out fAsset);
        return fAsset?.obj as T;
    }

    public bool IsStatic(string path)
    {
        FAsset asset = null;
        maps.TryGetValue(path, out asset);
        if (asset != null && asset.unloadWay == EUnloadWay.Nerver)
            return true;
        return false;
    }

    private bool IsBundleCache;

    public void Add(string path, UnityEngine.Object obj, EUnloadWay unloadWay)
    {
        if (maps.ContainsKey(path)) return;

        // obj must not be null, since GetType is called on it. This flag is overwritten by every
        // non-duplicate Add, so the most recently added object decides whether onUnload fires for
        // all entries.
        IsBundleCache = obj.GetType() == typeof(AssetBundle);
        FAsset asset = Dequeue();
        asset.Set(obj, unloadWay, path);
        maps.Add(path, asset);
    }

    public void Delete(string path)
    {
        FAsset asset = null;
        if (maps.TryGetValue(path, out asset))
        {
            // Only marks the entry; the next Update removes it, except for Nerver entries, which
            // IsCanUnload never releases.
            asset.Delete();
        }
    }

    void Update()
    {
        if (bDisposed)
            return;

        FAsset asset = null;
        foreach (KeyValuePair<string, FAsset> pair in maps)
        {
            asset = pair.Value;
            if (asset.IsCanUnload)
            {
                if (IsBundleCache)
                {
                    onUnload?.Invoke(asset.path, asset.obj);
                }
                unloaded.Add(asset.path);
            }
        }

        for (int i = 0; i < unloaded.Count; ++i)
        {
            if (maps.TryGetValue(unloaded[i], out asset))
            {
                maps.Remove(unloaded[i]);
                Enqueue(asset);
            }
        }
        unloaded.Clear();
    }

    internal class FAsset
    {
        public UnityEngine.Object obj { get; private set; }
        public EUnloadWay unloadWay { get; private set; } = EUnloadWay.Max;
        public float unloadTime { get; private set; }
        public string path { get; private set; }

        public bool bDisposed { get; private set; }

        public void Set(UnityEngine.Object obj, EUnloadWay unloadWay, string path)
        {
            this.obj = obj;
            this.unloadWay = unloadWay;
            this.path = path;
            this.bDisposed = false;
        }

        /// <summary>
        /// Nerver overrides even a Delete; otherwise a deleted entry or one past a positive
        /// unloadTime is released, and the rest follow SceneLoadManager.CanUnloadAsset.
        /// </summary>
        public bool IsCanUnload
        {
            get
            {
                if (unloadWay == EUnloadWay.Nerver) return false;
                if (bDisposed || unloadTime > 0 && Time.time > unloadTime)
                    return true;
                return SceneLoadManager.CanUnloadAsset;
            }
        }

        public void Delete()
        {
            bDisposed = true;
        }

        public void Clear()
        {
            // Drops the object reference so a pooled wrapper does not keep the asset alive; path
            // and bDisposed are overwritten by the next Set.
            obj = null;
            unloadWay = EUnloadWay.Max;
            unloadTime = 0;
        }
    }

    public class UnloadEvent : UnityEvent<string, UnityEngine.Object> { }

    private FAsset Dequeue()
    {
        if (assets.Count <= 0) return new FAsset();
        return assets.Dequeue();
    }

    private void Enqueue(FAsset asset)
    {
        asset.Clear();
        assets.Enqueue(asset);
    }

    private bool bDisposed = false;
    private void OnDestroy()
    {
        bDisposed = true;
        onUnload?.RemoveAllListeners();
        unloaded.Clear();
        maps.Clear();
        maps = null;
        assets.Clear();
        assets = null;
    }
}
