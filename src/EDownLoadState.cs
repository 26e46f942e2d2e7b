/// <summary>
/// A download's states: Waiting, Downloading, Finshed, and Exception.
/// </summary>
public enum EDownLoadState
{
    Waiting,
    Downloading,
    Finshed,
    Exception,
}
