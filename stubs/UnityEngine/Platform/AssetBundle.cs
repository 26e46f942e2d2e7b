// Stand-in for UnityEngine.AssetBundle and its requests. A bundle is a zip file whose entries are named by
// asset path and whose comment holds the bundle's name; a sprite sheet's sprites are the entries under
// "<sheet path>/". An entry loads as the object its extension and the requested type call for (a TextAsset of
// its bytes, or a named Texture2D (PNG size), Sprite, GameObject kept out of the scene, AudioClip or
// VideoClip), made once; requests complete on the next frame; Unload(true) destroys what was made.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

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
        readonly Dictionary<string, byte[]> m_entries = new Dictionary<string, byte[]>();
        readonly Dictionary<string, Object> m_made = new Dictionary<string, Object>();

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) return null;
            AssetBundle bundle = new AssetBundle();
            using (ZipArchive zip = ZipFile.OpenRead(path))
            {
                bundle.name = zip.Comment;
                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    MemoryStream bytes = new MemoryStream();
                    using (Stream s = entry.Open()) s.CopyTo(bytes);
                    bundle.m_entries[entry.FullName] = bytes.ToArray();
                }
            }
            return bundle;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            AssetBundleCreateRequest request = new AssetBundleCreateRequest { assetBundle = LoadFromFile(path) };
            Engine.NextFrame(request.Complete);
            return request;
        }

        public T LoadAsset<T>(string name) where T : Object { return (T)Load(name, typeof(T)); }

        public AssetBundleRequest LoadAssetAsync(string name, Type type) { return Request(new[] { Load(name, type) }); }

        /// <summary>The sprites (or other objects of type T) under the asset's path, or the asset itself when it has none.</summary>
        public AssetBundleRequest LoadAssetWithSubAssetsAsync<T>(string name) where T : Object
        {
            List<Object> all = new List<Object>();
            foreach (string entry in m_entries.Keys)
                if (entry.StartsWith(name + "/")) all.Add(Load(entry, typeof(T)));
            if (all.Count == 0) all.Add(Load(name, typeof(T)));
            return Request(all.FindAll(o => o != null).ToArray());
        }

        public Object[] LoadAllAssets()
        {
            List<Object> all = new List<Object>();
            foreach (string entry in m_entries.Keys) all.Add(Load(entry, typeof(Object)));
            return all.ToArray();
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (Object o in m_made.Values) DestroyImmediate(o);
            m_made.Clear();
            m_entries.Clear();
            DestroyImmediate(this);
        }

        static AssetBundleRequest Request(Object[] all)
        {
            AssetBundleRequest request = new AssetBundleRequest { allAssets = all, asset = all.Length > 0 ? all[0] : null };
            Engine.NextFrame(request.Complete);
            return request;
        }

        Object Load(string name, Type type)
        {
            byte[] bytes;
            if (!m_entries.TryGetValue(name, out bytes)) return null;
            Type kind;
            switch (Path.GetExtension(name).ToLowerInvariant())
            {
                case ".prefab": kind = typeof(GameObject); break;
                case ".png": case ".jpg": kind = type == typeof(Sprite) ? typeof(Sprite) : typeof(Texture2D); break;
                case ".mp3": case ".ogg": case ".wav": kind = typeof(AudioClip); break;
                case ".mp4": case ".webm": kind = typeof(Video.VideoClip); break;
                default: kind = typeof(TextAsset); break;
            }
            Object made;
            if (!type.IsAssignableFrom(kind)) return null;
            if (m_made.TryGetValue(name + ":" + kind.Name, out made)) return made;
            if (kind == typeof(TextAsset)) made = new TextAsset(bytes);
            else if (kind == typeof(Texture2D))
            {
                bool png = bytes.Length >= 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G';
                made = png ? new Texture2D(BigEndian(bytes, 16), BigEndian(bytes, 20)) : new Texture2D(1, 1);
            }
            else if (kind == typeof(Sprite))
            {
                Texture2D texture = (Texture2D)Load(name, typeof(Texture2D));
                made = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            else if (kind == typeof(GameObject))
            {
                GameObject prefab = new GameObject();
                Engine.Unregister(prefab);
                made = prefab;
            }
            else made = (Object)Activator.CreateInstance(kind);
            made.name = Path.GetFileNameWithoutExtension(name);
            m_made[name + ":" + kind.Name] = made;
            return made;
        }

        static int BigEndian(byte[] b, int at) { return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]; }
    }
}
