using System.IO;
using UnityEngine;
using XLua;

/// <summary>
/// What the boot scene starts: sets up the paths and macros, runs the hot update, and once it has
/// finished, sets up the bundle index and the resource manager, closes the update screen and starts the game's
/// Lua (`require 'main'`).
/// It raises Events.UpdateEvent every frame.
/// </summary>
public class GameManager : MonoSingleton<GameManager>
{
    LuaEnv luaEnv;

    protected override void Awake()
    {
        base.Awake();
        Paths.Init();
        Singleton<GameMacro>.Instance.Init();
        Events.UpdateEvent += Singleton<DownloadManager>.Instance.Update;
    }

    void Start()
    {
        UpdateManager updater = Singleton<UpdateManager>.Instance;
        updater.Init();
        updater.onUpdateFinished = OnUpdateFinished;
        updater.StartUpdate();
    }

    void Update()
    {
        Events.RaiseUpdate();
    }

    void OnUpdateFinished()
    {
        Singleton<VersionControl>.Instance.Init();
        ResourceManager.Instance.Init();
        UI_Update.Destroy();
        luaEnv = new LuaEnv();
        luaEnv.AddLoader(LoadLua);
        luaEnv.DoString("require 'main'");
    }

    /// <summary>
    /// A Lua module from the bundles (ResourceManager.LoadProtocol) or, while Lua is not bundled, from the same path
    /// on disk: Paths.LuaPath + the dotted name as folders + Paths.LuaExtention, relative to the project folder,
    /// taken as Application.dataPath's parent (dataPath is the project's Assets folder, as in the Unity editor).
    /// </summary>
    static byte[] LoadLua(ref string filepath)
    {
        if (Singleton<GameMacro>.Instance.LuaIsWithBundle)
            return ResourceManager.LoadProtocol(filepath);
        string path = Paths.LuaPath + filepath.Replace('.', '/') + Paths.LuaExtention;
        string file = Path.Combine(Application.dataPath, "..", path);
        if (!File.Exists(file))
            return null;
        filepath = path;
        return File.ReadAllBytes(file);
    }
}
