/*
 * Builds lookup tables for asset bundles from a JSON manifest of BundleBrief entries read through
 * FileSystem. Init must run before any lookup. When the game runs without bundles, Init leaves
 * every table empty, so lookups fall back to their defaults. Bundles are keyed by hash, with
 * separate maps from bundle name to hash, from asset to bundle hash, and from hash to the hashes
 * of its parent bundles.
 */
using LitJson;
using System.Text;
using System.Collections.Generic;

public class VersionControl : Singleton<VersionControl>
{
    public Dictionary<string, BundleBrief> abinfo { get; private set; }
    public Dictionary<string, string> asset2Bundle { get; private set; } 
    private Dictionary<string, string> name2Hash; 
    public readonly List<string> STATIC_BUNDLES = new List<string>();
    private Dictionary<string, List<string>> depends;

    public override void Init()
    {
        base.Init();
        this.abinfo = new Dictionary<string, BundleBrief>();
        this.name2Hash = new Dictionary<string, string>();
        this.asset2Bundle = new Dictionary<string, string>();
        this.depends = new Dictionary<string, List<string>>();
        if (!Singleton<GameMacro>.Instance.IsWithBundle)
            return;
        // This is a fixed file name; if the file is missing, Init stops with an exception.
        byte[] data = FileSystem.LoadFileBytes("558d92ccbd792b972abcd7474e9d96dc");
        if (data == null)
        {
            throw new System.Exception("Can't find asset dependents file...");
        }
        var assetbuns = JsonMapper.ToObject<List<BundleBrief>>(Encoding.UTF8.GetString(data));
        List<string> dependscollect = null;

        for (int i = 0, size = assetbuns.Count; i < size; i++)
        {
            var bundle = assetbuns[i];
            // Dictionary.Add throws on a duplicate hash, asset key or bundle name, so the manifest
            // must keep each of these unique.
            this.abinfo.Add(bundle.hash, bundle);
            if (bundle.IsStatic())
            {
                STATIC_BUNDLES.Add(bundle.hash);
            }
            if (bundle.IsSceneBundle())
            {
                for (int j = 0, length = bundle.includes.Count; j < length; j++)
                {
                    this.asset2Bundle.Add(FileSystem.GetFileNameWithoutExtension(bundle.includes[j]), bundle.hash);
                }
                // For a scene bundle named scenes_town.ab the name key is town, the text after the
                // first underscore without its extension; a name with no underscore makes the
                // index throw.
                this.name2Hash.Add(FileSystem.GetFileNameWithoutExtension(bundle.name.Split('_')[1]), bundle.hash);
            }
            else
            {
                for (int j = 0, length = bundle.includes.Count; j < length; j++)
                {
                    this.asset2Bundle.Add(bundle.includes[j], bundle.hash);
                }
                this.name2Hash.Add(bundle.name, bundle.hash);
            }
        }

        // 缓存bundle依赖
        foreach (var ab in this.abinfo)
        {
            // Parent names are turned into hashes here, so this pass must run after every bundle
            // has been added to name2Hash.
            dependscollect = null;
            if (!this.depends.TryGetValue(ab.Key, out dependscollect))
            {
                dependscollect = new List<string>();
                this.depends.Add(ab.Key, dependscollect);
            }
            foreach (var parent in ab.Value.parents)
                dependscollect.Add(GetBundleHashName(parent));
        }

        assetbuns = null;
    }

    public string GetBundleHashName(string name)
    {
        var hashname = "";
        if (string.IsNullOrEmpty(name))
            return hashname;
        // An empty or null name returns an empty string, while an unknown name is logged and
        // returns null, the value TryGetValue leaves in hashname.
        if (!this.name2Hash.TryGetValue(name, out hashname))
        {
            UnityEngine.Debug.LogErrorFormat("[VersionControl]:: missed bundle {0} ", name);
        }
        return hashname;
    }

    public List<string> GetBundleDepends(string name)
    {
        List<string> outdepends = null;
        // Keys are bundle hashes. The cached list itself is returned, so changes made by the
        // caller alter the cache, whereas a miss returns a new empty list.
        if (this.depends.TryGetValue(name, out outdepends))
            return outdepends;
        return new List<string>();
        
    }

    public string GetBundleName(string hash)
    {
        BundleBrief bundle = null;
        if (this.abinfo.TryGetValue(hash, out bundle))
        {
            return bundle.name;
        }
        return "";
    }

    public override void Dispose()
    {
        base.Dispose();
        STATIC_BUNDLES.Clear();
        this.abinfo.Clear();
        this.asset2Bundle.Clear(); 
        this.name2Hash.Clear();
    }
}
