using UnityEngine;

/// <summary>
/// What the boot scene starts: sets up the paths and macros, runs the hot update, and once it has
/// finished, sets up the bundle index and the resource manager and closes the update screen.
/// It raises Events.UpdateEvent every frame.
/// </summary>
public class GameManager : MonoSingleton<GameManager>
{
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
    }
}
