/*
 * Builds five zip bundles and a JSON manifest, starts VersionControl and ResourceManager on them,
 * then drives ResourceManager, AssetCache and SpriteLoader through sync and async loads. The
 * constructor builds the bundles: b1 holds textures, b2 a prefab depending on b1 by name, b3 a
 * permanent bundle under the streaming path, b4 a packed sprite atlas and b5 a Lua text asset. The
 * frame counts in the asserts mark when async callbacks and deferred releases land. CanUnloadAsset
 * gates unloading and is reset after each test.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The update has installed bundles and their manifest; the game starts its asset loading as
/// GameManager does and loads through ResourceManager.
/// </summary>
public class AssetTests : Scene
{
    /// <summary>
    /// Face is a folder under the packed-sprite path; its atlas is the entry Face.png inside it,
    /// and sprites are asked for as Face plus a file name, with no atlas in the path.
    /// </summary>
    const string Panel = "Assets/Content/Prefabs/Panel.prefab", Bg = "Assets/Content/Tex/Bg.png",
        Icon = "Assets/Content/Tex/Icon.png", Gone = "Assets/Content/Tex/Gone.png",
        Logo = "Assets/Content/Static/Logo.png", Face = Paths.PACKED_SPRITE_PATH + "Face/",
        Lua = "Assets/Scripts/LuaGen/net/login.bytes";

    public AssetTests()
    {
        NewRun();
        Paths.Init();
        Singleton<GameMacro>.Instance.Init();

        List<BundleBrief> briefs = new List<BundleBrief>();
        // b2 names common, b1's name, as its parent, so loading Panel pulls in b1 too; b3 is the
        // only permanent bundle and the only one under streamingAssetPath.
        Bundle(briefs, Paths.assetsPath, "b1", "common", EBunldeType.normal, null, Bg, Icon, Gone);
        Bundle(briefs, Paths.assetsPath, "b2", "ui", EBunldeType.normal, "common", Panel);
        Bundle(briefs, Paths.streamingAssetPath, "b3", "static", EBunldeType.permanent, null, Logo);
        Bundle(briefs, Paths.assetsPath, "b4", "emoji", EBunldeType.normal, null, Face + "Face.png", Face + "Face.png/smile.png", Face + "Face.png/cry.png");
        Bundle(briefs, Paths.assetsPath, "b5", "lua", EBunldeType.normal, null, Lua);
        // One manifest lists all five briefs, and it is written before VersionControl and
        // ResourceManager are initialised.
        File.WriteAllText(Paths.assetsPath + "558d92ccbd792b972abcd7474e9d96dc", JsonMapper.ToJson(briefs));

        Singleton<VersionControl>.Instance.Init();
        ResourceManager.Instance.Init();
    }

    public override void Dispose()
    {
        // CanUnloadAsset is static and one test turns it on, so it goes back to false before the
        // base teardown.
        SceneLoadManager.CanUnloadAsset = false;
        base.Dispose();
    }

    /// <summary>A bundle file named by its hash: its assets as entries (PNG images, or their own path as text), all but
    /// Gone; an atlas's sprites are entries under its path and are not in the manifest.</summary>
    static void Bundle(List<BundleBrief> briefs, string folder, string hash, string name, EBunldeType type, string parent, params string[] assets)
    {
        BundleBrief brief = new BundleBrief { hash = hash, name = name, bundle_type = type };
        if (parent != null) brief.parents.Add(parent);
        Directory.CreateDirectory(folder);
        using (ZipArchive zip = ZipFile.Open(Path.Combine(folder, hash), ZipArchiveMode.Create))
        {
            zip.Comment = name;
            foreach (string asset in assets)
            {
                // Atlas sprite entries, marked by .png/ in their path, stay out of includes; Gone
                // goes into includes but gets no entry, so the manifest names an asset its bundle
                // lacks.
                if (!asset.Contains(".png/")) brief.includes.Add(asset);
                if (asset == Gone) continue;
                using (Stream s = zip.CreateEntry(asset).Open())
                    s.Write(asset.EndsWith(".png") ? new Texture2D(20, 10).EncodeToPNG() : Encoding.UTF8.GetBytes(asset));
            }
        }
        briefs.Add(brief);
    }

    [Theory, InlineData(false), InlineData(true)]
    public void LoadsAnAssetWhoseBundleDependsOnAnother(bool async)
    {
        GameObject prefab = null;
        if (async)
        {
            // The async callback does not run at once; two frames bring the prefab in.
            ResourceManager.LoadAssetAsync(typeof(GameObject), Panel, o => prefab = (GameObject)o);
            Assert.Null(prefab);
            Frames(2);
        }
        else prefab = (GameObject)ResourceManager.LoadAsset(typeof(GameObject), Panel);

        Assert.Equal("Panel", prefab.name);
        Assert.Null(GameObject.Find("Panel"));
        // Loading alone leaves b1, the dependency, with a reference and b2 without one; b2 gets
        // one only once AddObjectRef ties a clone to its prefab.
        Assert.True(ResourceManager.CheckBundleRef("b1"));
        Assert.False(ResourceManager.CheckBundleRef("b2"));
        Assert.Same(prefab, ResourceManager.LoadAsset<GameObject>(Panel));
        GameObject clone = Object.Instantiate(prefab);
        ResourceManager.AddObjectRef(prefab, clone);
        Assert.True(ResourceManager.CheckBundleRef("b2"));

        List<Sprite> sprites = null;
        ResourceManager.LoadAssets<Sprite>(new List<string> { Icon, Bg }, l => sprites = l);
        // Sprites come back in the order asked, Icon then Bg, not the order they sit in b1.
        Assert.Equal(new[] { "Icon", "Bg" }, sprites.Select(s => s.name));
    }

    [Fact]
    public void ABundleUnloadsWithItsDependencyOnceNoReferenceHoldsItAndAStaticOneStays()
    {
        GameObject prefab = ResourceManager.LoadAsset<GameObject>(Panel);
        Texture2D bg = ResourceManager.LoadAsset<Texture2D>(Bg), logo = ResourceManager.LoadAsset<Texture2D>(Logo);
        bool loaded = false;
        ResourceManager.LoadBundleAsync("b2", AssetCache.EUnloadWay.WithScene, () => loaded = true);
        // b2 is already loaded, so the bundle callback runs before LoadBundleAsync returns.
        Assert.True(loaded);

        GameObject clone = Object.Instantiate(prefab);
        ResourceManager.AddObjectRef(prefab, clone);
        clone.AddComponent<AssetReference>();
        Object.Destroy(clone);
        // Destroy takes effect at the frame end, so b2 keeps its reference until one frame passes.
        Assert.True(ResourceManager.CheckBundleRef("b2"));
        Frames(1);
        Assert.False(ResourceManager.CheckBundleRef("b2"));

        SceneLoadManager.CanUnloadAsset = true;
        Frames(1);
        SceneLoadManager.CanUnloadAsset = false;
        // One frame with unloading allowed unloads b2 and b1: their assets compare equal to null
        // by Unity's == rule, while the logo from the permanent b3 stays the same object.
        Assert.True(prefab == null && bg == null);
        Assert.False(ResourceManager.CheckBundleRef("b1"));
        Assert.Same(logo, ResourceManager.LoadAsset<Texture2D>(Logo));
        Assert.True(logo != null);
        Assert.True(ResourceManager.LoadAsset<GameObject>(Panel) != null);
    }

    [Fact]
    public void AsyncLoadsCallBackInOrderWithNullForAMissingAssetOrBundle()
    {
        List<Sprite> sprites = null;
        // Gone is in the manifest but not in its bundle, and Nowhere is in no bundle; both get a
        // null slot while the list keeps its order, and the callback comes on the fourth frame,
        // not the third.
        ResourceManager.LoadAssetsAsync<Sprite>(new List<string> { Icon, Gone, "Assets/Content/Tex/Nowhere.png", Bg }, l => sprites = l);
        Frames(3);
        Assert.Null(sprites);
        Frames(1);
        Assert.Equal(new[] { "Icon", null, null, "Bg" }, sprites.Select(s => s?.name));

        // With b2's file removed the prefab cannot load: the sync call gives null and the async
        // one calls back with null after two frames.
        File.Delete(Path.Combine(Paths.assetsPath, "b2"));
        Assert.Null(ResourceManager.LoadAsset<GameObject>(Panel));
        bool called = false;
        ResourceManager.LoadAssetAsync<GameObject>(Panel, o => called = o == null);
        Frames(2);
        Assert.True(called);
    }

    [Fact]
    public void APackedSpriteLoadsItsAtlasOnceAndEverySpriteInItIsCached()
    {
        Sprite smile = null, cry = null, angry = null, early = null;
        ResourceManager.LoadAssetAsync<Sprite>(Face + "smile.png", s => smile = s);
        ResourceManager.LoadAssetAsync<Sprite>(Face + "cry.png", s => early = s); // while the atlas is loading
        // Two requests for sprites of the same atlas, made before the atlas arrives, are both
        // answered after two frames.
        Frames(2);
        Assert.Equal("smile", smile.name);
        Assert.Equal("cry", early.name);

        ResourceManager.LoadAssetAsync<Sprite>(Face + "cry.png", s => cry = s);
        // Once the atlas is in, a cached sprite's async callback runs at once, with no frame, and
        // the sync load gives the same object.
        Assert.Equal("cry", cry.name);
        Assert.Same(cry, ResourceManager.LoadAsset<Sprite>(Face + "cry.png"));

        bool called = false;
        ResourceManager.LoadAssetAsync<Sprite>(Face + "angry.png", s => { angry = s; called = true; });
        Frames(1);
        Assert.True(called);
        // A name not in the atlas still gets its callback, with null, after one frame.
        Assert.Null(angry);
    }

    [Fact]
    public void LoadProtocolReadsALuaTextAssetByItsDottedName()
    {
        // The dotted name maps to the login.bytes path, whose entry holds its own path as text, so
        // the bytes decode back to Lua.
        Assert.Equal(Lua, Encoding.UTF8.GetString(ResourceManager.LoadProtocol("net.login")));
        Assert.Null(ResourceManager.LoadProtocol("net.logout"));
    }

    [Fact]
    public void RemoveAssetFromCacheReleasesAMixedCasePathButNotAPermanentOne()
    {
        AssetCache cache = ResourceManager.Instance.GetComponent<AssetCache>();
        Texture2D bg = ResourceManager.LoadAsset<Texture2D>(Bg);
        ResourceManager.LoadProtocol("net.login");
        ResourceManager.RemoveAssetFromCache(Bg);
        ResourceManager.RemoveAssetFromCache(Lua);
        // Removal is deferred: the texture stays cached until a frame passes, and the text asset
        // loaded by LoadProtocol stays cached after it.
        Assert.Same(bg, cache.Get<Texture2D>(Bg));
        Frames(1);
        Assert.Null(cache.Get<Texture2D>(Bg));
        Assert.NotNull(cache.Get<TextAsset>(Lua));
    }

    [Fact]
    public void SpriteLoaderShowsALoadedSpriteIgnoresItsCurrentPathAndHidesTheImageWhenTheSpriteIsMissing()
    {
        GameObject go = new GameObject("icon", typeof(RectTransform));
        Image image = go.AddComponent<Image>();
        image.color = Color.red;
        SpriteLoader.Load(go, Icon);
        Frames(2);
        Assert.Equal("Icon", image.sprite.name);
        Assert.Equal(Color.red, image.color);
        // The rect takes the sprite's 20 by 10 size while the image keeps its red tint.
        Assert.Equal(new Vector2(20, 10), image.rectTransform.sizeDelta);
        SpriteLoader.LoadInverse(go, Icon, true, false);
        Assert.Equal(Color.red, image.color);

        SpriteLoader.Load(go, Gone, true, false);
        // A missing sprite hides the image by zeroing its alpha.
        Assert.Equal(0f, image.color.a);

        // An async load overtaken by a sync one does not overwrite the newer sprite when it arrives.
        SpriteLoader.Load(go, Logo);
        SpriteLoader.Load(go, Bg, true, false);
        Frames(3);
        Assert.Equal("Bg", image.sprite.name);
    }
}
