// Stand-in for UnityEngine.AssetBundle and its requests (the asset-loading issue fills in the format).
using System;

namespace UnityEngine
{
    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
        public Object[] allAssets { get; internal set; }
    }

    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromFile(string path) { throw new NotImplementedException(); }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) { throw new NotImplementedException(); }
        public T LoadAsset<T>(string name) where T : Object { throw new NotImplementedException(); }
        public AssetBundleRequest LoadAssetAsync(string name, Type type) { throw new NotImplementedException(); }
        public AssetBundleRequest LoadAssetWithSubAssetsAsync<T>(string name) where T : Object { throw new NotImplementedException(); }
        public Object[] LoadAllAssets() { throw new NotImplementedException(); }
        public void Unload(bool unloadAllLoadedObjects) { throw new NotImplementedException(); }
    }
}
