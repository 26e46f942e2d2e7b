/*
 * Queues pending typed load requests per bundle name and reuses request records from a pool. Add
 * takes a record from Dequeue, fills in the type, path, callback and unload way, and appends it to
 * that bundle's FAsyncLoadAssetLoader, creating one on first use. Get finds the loader, or null if
 * there is none. GetLoaders hands over and empties its pending list, and Enqueue resets a record
 * and returns it to the pool.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AsyncAssetLoaderCache : MonoBehaviour
{

    private Queue<FSingleLoad> unused = new Queue<FSingleLoad>();

    private Dictionary<string, FAsyncLoadAssetLoader> assetsAsyncLoader =
        new Dictionary<string, FAsyncLoadAssetLoader>();

    public class FSingleLoad
    {
        public Type type;
        public string path;
        public AssetCache.EUnloadWay unloadWay;

        public Action<UnityEngine.Object> callback { get; private set; }

        /// <summary>
        /// unloadWay is not cleared here; Add overwrites it.
        /// </summary>
        public void Reset()
        {
            callback = null;
            type = null;
            path = string.Empty;
        }

        public void SetCallback<T>(Action<T> cb) where T : UnityEngine.Object
        {
            // Wraps the typed callback in one that takes Object; the cast uses as, so an object
            // that is not a T reaches cb as null.
            callback = (o) =>
            {
                cb?.Invoke(o as T);
            };
        }
    }

    public class FAsyncLoadAssetLoader
    {
        private List<FSingleLoad> options;

        public FAsyncLoadAssetLoader()
        {
            options = new List<FSingleLoad>();
        }

        public void Add(FSingleLoad opt)
        {
            options.Add(opt);
        }

        public List<FSingleLoad> GetLoaders()
        {
            // Copying before clearing means requests added while the caller works through the
            // returned list go into the emptied pending list rather than the one being iterated;
            // the loader itself stays in the dictionary.
            var loaders = new List<FSingleLoad>(options);
            options.Clear();
            return loaders;
        }
    }

    public FSingleLoad Dequeue()
    {
        if (unused.Count <= 0) return new FSingleLoad();
        return unused.Dequeue();
    }

    public void Add<T>(string bundleName, string path, Action<T> callback, AssetCache.EUnloadWay unloadWay) where T : UnityEngine.Object
    {
        FAsyncLoadAssetLoader loader = null;
        if (!assetsAsyncLoader.TryGetValue(bundleName, out loader))
        {
            loader = new FAsyncLoadAssetLoader();
            assetsAsyncLoader.Add(bundleName, loader);
        }
        var load = Dequeue();
        load.type = typeof(T);
        load.path = path;
        load.SetCallback(callback);
        load.unloadWay = unloadWay;

        loader.Add(load);
    }

    public void Enqueue(FSingleLoad load)
    {
        if (load != null)
        {
            load.Reset();
        }
        unused.Enqueue(load);
    }

    public FAsyncLoadAssetLoader Get(string bundleName)
    {
        FAsyncLoadAssetLoader loader = null;
        assetsAsyncLoader.TryGetValue(bundleName, out loader);
        return loader;
    }
}
