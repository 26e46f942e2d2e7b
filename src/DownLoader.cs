/*
 * Downloads one file over HTTP into a .tmp file beside its target, optionally resuming from the
 * bytes already in that file, and renames it to the target once the received size matches the
 * expected size. Each DownLoader starts from its constructor, and the transfer runs either through
 * the DownloadManager queue or on its own background thread. Meanwhile Update, hooked to
 * Events.UpdateEvent, calls handler on the main loop until the download finishes or fails. Stop
 * and Dispose set a flag the read loop checks per chunk. BundleBrief is a serializable record
 * describing one bundle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using UnityEngine;

[Serializable]
public class BundleBrief
{
    public bool bEncrypt; //是否加密
    public string hash;
    public string name = "";
    public int size;
    public int zip_size;
    public EBunldeType bundle_type;

    public List<string> includes = new List<string>();
    public List<string> parents = new List<string>();

    public bool IsStatic()
    {
        return bundle_type == EBunldeType.permanent;
    }

    public bool IsSceneBundle()
    {
        return bundle_type == EBunldeType.scene;
    }

    /// <summary>
    /// A positive zip_size marks a compressed bundle; 0 or less means stored as is.
    /// </summary>
    public bool IsZipped()
    {
        return zip_size > 0;
    }
}

/// <summary>
/// 下载器
/// </summary>
public class DownLoader
{
    public DownloadHandler handler;

    /// <summary>
    /// 每次读取的缓存大小
    /// </summary>
    public const int READ_BUFFER_LEN = 1024;

    /// <summary>
    /// 超时(ms)
    /// </summary>
    public const int TIME_OUT = 10000;

    /// <summary>
    /// 最大尝试次数
    /// </summary>
    public const int MAX_RETRY = 3;

    /// <summary>
    /// 错误信息
    /// </summary>
    public string errmsg { get; private set; } = string.Empty;

    /// <summary>
    /// Starts as the constructor's fileSize, 1 by default, and is replaced by the length the server
    /// reports or by the size of an existing file.
    /// </summary>
    public long fileSize { get; private set; }

    public float fileSizeMb { get; private set; }

    /// <summary>
    /// 已下载大小
    /// </summary>
    public long downloadSize { get; private set; }

    /// <summary>
    /// 进度
    /// </summary>
    public float progress
    {
        get
        {
            if (fileSize == 0) return 0;

            // Example: 512 of 2048 bytes gives 0.25.
            return downloadSize * 1f / fileSize;
        }
    }

    /// <summary>
    /// Counts attempts that actually began in StartDownload, not calls to Retry.
    /// </summary>
    private int retryCount;

    private bool bForceExit;

    /// <summary>
    /// 下载链接
    /// </summary>
    private string url;

    public string filePath { get; private set; }

    /// <summary>
    /// 下载速度控制（毫秒(ms)),0:正常速度
    /// </summary>
    private int speedLimitLevel;

    /// <summary>
    /// 断点续传
    /// </summary>
    private bool bBreakpointContinue;

    public string fileHashCode;

    /// <summary>
    /// 是否立即开始下载（不进入下载队列）
    /// </summary>
    private bool bImmediately;

    public EDownLoadState state { get; private set; }

    /// <summary>
    /// 构造函数，用于开始一个下载任务
    /// </summary>
    /// <param name="url">下载链接</param>
    /// <param name="filePath">本地保存路径</param>
    /// <param name="fileSize">实际文件大小</param>
    /// <param name="bBreakpointContinue">是否启用断点续传</param>
    /// <param name="speedLimitLevel">下载速度控制（毫秒(ms)）,0:正常速度</param>
    /// <param name="urlArg">url后方参数</param>
    /// <param name="bImmediately">是否立即开始下载</param>
    public DownLoader(string url, string filePath, int fileSize = 1, bool bBreakpointContinue = false,
        int speedLimitLevel = 0, string urlArg = null, bool bImmediately = false)
    {
        // urlArg is appended after a question mark, so a url "x/b.bin" with "v=2" becomes
        // "x/b.bin?v=2".
        if (!string.IsNullOrEmpty(urlArg))
        {
            this.url = string.Format("{0}?{1}", url, urlArg);
        }
        else
        {
            this.url = url;
        }

        this.filePath = filePath;
        this.fileSize = fileSize;
        this.bBreakpointContinue = bBreakpointContinue;
        // bImmediately is stored before SetSpeedLimitLevel, which reads it to choose the clamp.
        this.bImmediately = bImmediately;

        SetSpeedLimitLevel(speedLimitLevel);

        // Without a path the downloader logs and stays unstarted: state keeps its default value
        // and nothing is queued.
        if (string.IsNullOrEmpty(filePath))
        {
            Debug.LogError("file path is null. please pass one");
            return;
        }

        state = EDownLoadState.Waiting;
        PreStart();
    }

    private void PreStart()
    {
        // Update relays state to the handler from the main loop, while the transfer runs on
        // another thread. It is hooked once, however often Retry comes here again.
        Events.UpdateEvent -= Update;
        Events.UpdateEvent += Update;

        if (!bImmediately)
        {
            // Queued downloads share DownloadManager's ten slots; immediate ones get a thread
            // each.
            DownloadManager.Instance.Request(StartDownload);
        }
        else
        {
            new Thread(StartDownload) { IsBackground = true }.Start();
        }
    }

    /// <summary>
    /// 强制停止下载
    /// </summary>
    public void Stop()
    {
        bForceExit = true;
        Events.UpdateEvent -= Update;
    }

    public void SetSpeedLimitLevel(int limitLevel)
    {
        limitLevel = limitLevel <= 0 ? 0 : limitLevel;

        // The level is a sleep in milliseconds after each read of up to 1024 bytes. Queued
        // downloads are held to 0–2 ms, so level 2 caps one at roughly 500 KB/s; immediate
        // downloads take any non-negative value.
        speedLimitLevel = bImmediately ? limitLevel : Mathf.Clamp(limitLevel, 0, 2);
    }

    /// <summary>
    /// 重试
    /// </summary>
    /// <returns>如果已经重试达到重试次数则返回失败</returns>
    public bool Retry()
    {
        // retryCount reaches 4 on the fourth started attempt, so at most four attempts run before
        // this returns false.
        if (retryCount > MAX_RETRY)
        {
            return false;
        }

        state = EDownLoadState.Waiting;
        PreStart();
        return true;
    }


    /// <summary>
    /// 开始进行下载工作
    /// </summary>
    private void StartDownload()
    {
        if (bForceExit) return;
        // Only a Waiting downloader starts, so a second pending start after one has run does
        // nothing.
        if (state != EDownLoadState.Waiting) return;

        retryCount++;
        state = EDownLoadState.Downloading;

        string tmpFilePath = filePath + ".tmp";

        //存在已下载好的bundle
        if (FileSystem.Exists(filePath))
        {
            // An existing target is taken as complete without any request; its length becomes both
            // fileSize and downloadSize, so progress reads 1.
            state = EDownLoadState.Finshed;

            FileStream fs = File.Open(filePath, FileMode.Open);

            if (fs != null)
            {
                fileSize = downloadSize = fs.Length;
                fs.Close();
            }

            //存在残余的断点续传的临时文件的话,删掉
            if (File.Exists(tmpFilePath))
            {
                FileSystem.DeleteFile(tmpFilePath);
            }

            fileSizeMb = Util.Byte2Mb(fileSize);

            return;
        }

        // This sets the process-wide default proxy to none, affecting every later WebRequest in
        // the process.
        WebRequest.DefaultWebProxy = null;

        HttpWebResponse webResponse = null;
        HttpWebRequest webRequest = null;
        FileStream tmpFileStream = null;
        Stream resStream = null;
        long startPosition = 0;

        try
        {
            string path = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            // Without resume, leftover partial data is discarded; with it, the .tmp length becomes
            // the range start.
            if (!bBreakpointContinue && File.Exists(tmpFilePath))
            {
                File.Delete(tmpFilePath);
            }

            tmpFileStream = File.Open(tmpFilePath, FileMode.OpenOrCreate);
            startPosition = tmpFileStream.Length;
            webRequest = WebRequest.Create(url) as HttpWebRequest;
            webRequest.Method = "GET";
            webRequest.Timeout = TIME_OUT;
            webRequest.KeepAlive = false;
            webRequest.ReadWriteTimeout = TIME_OUT;
            webRequest.AllowAutoRedirect = true;
            webRequest.MaximumAutomaticRedirections = 10;
            webRequest.ContentType = "application/octet-stream";
            // Identity encoding keeps the received bytes equal to the file bytes, so byte counts
            // and range offsets line up.
            webRequest.Headers.Add("Accept-Encoding", "identity");
            // Requests bytes from startPosition to the end; with an empty .tmp this is the whole
            // file.
            webRequest.AddRange(startPosition);


            webResponse = webRequest.GetResponse() as HttpWebResponse;
            // A server that ignores the range answers with the whole file: the partial data is dropped.
            if (webResponse.StatusCode != HttpStatusCode.PartialContent)
            {
                startPosition = 0;
                tmpFileStream.SetLength(0);
            }

            byte[] buffer = new byte[READ_BUFFER_LEN];
            // The server must report a Content-Length. Example: 3000 bytes kept and 7000 sent give
            // fileSize 10000, and downloadSize starts at 3000.
            fileSize = startPosition + (int)webResponse.ContentLength;
            downloadSize = startPosition;
            // The stream is at position 0 after opening, so seeking by startPosition from the
            // current position lands at the end of the kept data.
            tmpFileStream.Seek(startPosition, SeekOrigin.Current);
            fileSizeMb = Util.Byte2Mb(fileSize);
            resStream = webResponse.GetResponseStream();

            int readLength = 0;
            while ((readLength = resStream.Read(buffer, 0, buffer.Length)) > 0)
            {
                //强制停止下载
                if (bForceExit)
                {
                    //释放掉资源
                    webRequest.Abort();
                    resStream.Dispose();
                    resStream.Close();
                    webResponse.Close();
                    resStream = null;
                    webResponse = null;
                    webRequest = null;

                    if (tmpFileStream != null)
                    {
                        tmpFileStream.Close();

                        //如果没有开启断点续传的话 删除掉残留的临时文件
                        if (!bBreakpointContinue) File.Delete(tmpFilePath);

                        tmpFileStream = null;
                    }

                    // On Stop, a resumable .tmp is kept for a later attempt; the catch below then
                    // sees tmpFileStream as null and does not delete it.
                    throw new Exception("Force to stop down load!");
                }

                //写入文件
                tmpFileStream?.Write(buffer, 0, readLength);

                downloadSize += readLength;

                //0表示无限速
                if (speedLimitLevel > 0)
                {
                    Thread.Sleep(speedLimitLevel);
                }
            }

            // A size mismatch raises this, and the catch deletes the .tmp even when resume is on.
            if (downloadSize != fileSize)
            {
                throw new Exception("The downloaded file is incomplete!");
            }


            //下载完毕,释放掉资源
            webRequest.Abort();
            resStream.Dispose();
            resStream.Close();
            webResponse.Close();
            resStream = null;
            webResponse = null;
            webRequest = null;
            if (tmpFileStream != null)
            {
                tmpFileStream.Close();
                //覆盖文件
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }

                // The target name only appears once the whole file is in place.
                File.Move(tmpFilePath, filePath);
                tmpFileStream = null;
            }


            state = EDownLoadState.Finshed;
        }
        catch (Exception e)
        {
            //中断下载,释放掉资源
            webRequest?.Abort();
            if (resStream != null)
            {
                resStream.Dispose();
                resStream.Close();
            }

            webResponse?.Close();
            resStream = null;
            webResponse = null;
            webRequest = null;

            if (tmpFileStream != null)
            {
                tmpFileStream.Close();
                //删除掉临时文件
                File.Delete(tmpFilePath);
            }

            // Failure ends in state Exception with the message kept in errmsg; Retry can then
            // queue another attempt.
            errmsg = e.Message;
            state = EDownLoadState.Exception;
        }
    }

    public void Dispose()
    {
        Events.UpdateEvent -= Update;
        errmsg = null;
        url = null;
        filePath = null;
        // Setting bForceExit makes a running transfer abort at its next chunk and a queued start
        // return at once.
        bForceExit = true;
        handler = null;
    }

    private void Update()
    {
        // The handler is called on every tick while Downloading, for progress, and once more on
        // Finshed or Exception, after which Update unhooks itself.
        if (handler != null && state != EDownLoadState.Waiting)
        {
            handler?.Invoke(this);
            if (state == EDownLoadState.Finshed || state == EDownLoadState.Exception)
            {
                Events.UpdateEvent -= Update;
            }
        }
    }
}
