/// <summary>
/// What the device's installer answers for a package.
/// </summary>
public enum EInstallError
{
    Success = 0,
    HasInstalled = 1,
    VersionSmaller = 2,
    PathInvalid = 3,
    BadApplication = 4,
    NotGranted = 5,
}
