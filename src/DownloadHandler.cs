/// <summary>
/// Told of a downloader's state on the main loop.
/// </summary>
public delegate void DownloadHandler(DownLoader downloader);
