/// <summary>
/// The version file: the app's build and the assets' version.
/// </summary>
public class FUpdateInfo
{
    public int app_version;
    public int asset_version;
}
