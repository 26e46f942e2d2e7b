/// <summary>
/// The update's steps; the number keys the state text in UpdateLocalize (updatestate_N).
/// </summary>
public enum EUpdateStep
{
    Prestart = 0,
    Downlading = 1,
    Installing = 2,
    InstallApk = 3,
    InitialGame = 4,
    Max = 5,
}
