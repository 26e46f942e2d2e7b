/// <summary>
/// Whether a scene is loading, and whether cached assets may be unloaded now.
/// </summary>
public class SceneLoadManager
{
    public static bool isLoadingScene { get; set; }

    public static bool CanUnloadAsset { get; set; }
}
