/*
 * Decompresses one LZMA file into a target path, either at once on the caller's thread or queued
 * on DecompressManager. The file holds a 5-byte property header and an 8-byte unpacked length,
 * followed by the compressed data. The base class holds the public status: the decoder feeds
 * percent through DecompressProgress, and OnFinished marks the task done and detaches that
 * callback. Callers start a task with Decompress and poll isFinished, errmsg and percent.
 */
using SevenZip;
using SevenZip.Compression.LZMA;
using System;
using System.IO;
using System.Text;
using UnityEngine;

public class DecompressProgress : ICodeProgress
{
    private System.Action<long, long>
        callback;

    public DecompressProgress(System.Action<long, long> cb)
    {
        callback = cb;
    }

    public void SetProgress(long inSize, long outSize)
    {
        // After Free the callback is null and reports are ignored.
        callback?.Invoke(inSize, outSize);
    }

    public void Free()
    {
        callback = null;
    }
}

public abstract class FDecompressLzmaTaskBase
{
    public bool isFinished { get; protected set; }
    public string errmsg { get; protected set; }
    public float percent { get; protected set; } //解压率
    public string name { get; protected set; }

    //新版本已支持异步解压7z
    protected DecompressProgress progress { get; private set; }

    //解压出来
    protected string to = "";

    protected bool bAsync = true; //是否异步解压

    protected long unpackedLength;

    public abstract void Decompress();

    public FDecompressLzmaTaskBase(bool async)
    {
        isFinished = false;
        errmsg = null;
        bAsync = async;
        percent = 0f;
        progress = new DecompressProgress(SetProgress);
    }

    void SetProgress(long decompressed, long total)
    {
        // The decoder reports the bytes read and the bytes written so far; percent is the bytes
        // written over the unpacked length, so 200 of 800 gives 0.25.
        percent = (total * 1f) / unpackedLength;
    }

    protected void OnFinished()
    {
        isFinished = true;
        progress.Free();
        progress = null;
    }
}

/// <summary>
/// 解压LZMA文件
/// </summary>
public class FDecompressLzmaSingleFileTask : FDecompressLzmaTaskBase
{
    string source;

    public FDecompressLzmaSingleFileTask(string src, string to, bool async = true) :
        base(async)
    {
        source = src;
        // The output goes to the given path; src is removed once it has been unpacked.
        this.to = to;
        name = FileSystem.GetFileNameWithoutExtension(src);
    }

    /// <summary>
    /// The bytes are first written to the target path itself; RealDecompress then moves them to a
    /// .7z copy and overwrites the target with the unpacked output.
    /// </summary>
    public FDecompressLzmaSingleFileTask(string to, byte[] bytes, bool async = true) : base(async)
    {
        source = to;

        FileSystem.ReplaceFileBytes(source, bytes);
        this.to = to;
        name = FileSystem.GetFileName(to);
    }

    public override void Decompress()
    {
        // A missing source finishes the task right away with errmsg set.
        if (!FileSystem.Exists(source))
        {
            errmsg = "File not exist";
            isFinished = true;
            return;
        }

        if (bAsync)
        {
            DecompressManager.Instance.Join(RealDecompress);
        }
        else
        {
            RealDecompress();
        }
    }

    private void RealDecompress()
    {
        // Example: a source data/a.bin is copied to data/a.7z, the original is deleted, and the
        // .7z copy is what gets decoded and finally deleted.
        string actionFile = FileSystem.ChangeExtension(source, "7z");

        //集成安卓一开始会将文件后缀改为打包设置的格式，比如，实际上为7z，而后缀为了规避集成安卓读取包体编辑
        //这里解压前，将7z移除缓存后缀，并重设新后缀
        FileSystem.Copy(source, actionFile);
        File.Delete(source);
        source = actionFile;

        SevenZip.Compression.LZMA.Decoder decoder = new SevenZip.Compression.LZMA.Decoder();
        FileStream inStream = File.Open(source, FileMode.Open);
        FileStream outStream = File.Open(to, FileMode.Create);

        //读取源文件前5个字节的属性信息
        byte[] properties = new byte[5];
        inStream.Read(properties, 0, 5);

        //读取源文件接下来的8个字节表示，该字节为你所需要解压文件解压后的大小。
        byte[] lengthBytes = new byte[8];
        inStream.Read(lengthBytes, 0, 8);
        // Read with BitConverter; this size also drives percent.
        long length = BitConverter.ToInt64(lengthBytes, 0);
        unpackedLength = length;

        try
        {
            decoder.SetDecoderProperties(properties); //解压属性

            //进行解压操作
            decoder.Code(inStream, outStream, inStream.Length, length, progress);
        }
        catch (Exception e)
        {
            // Corrupt or truncated data: the task finishes with errmsg set, and the streams and the
            // copy are still released below.
            errmsg = e.Message;
        }
        // These run whether or not decoding failed, so partial output stays at the target and the
        // source copy is removed.
        outStream.Flush();
        inStream.Flush();
        inStream.Close();
        outStream.Close();
        FileSystem.DeleteFile(source);
        // isFinished is set even after an error, so callers check errmsg to tell success from
        // failure.
        OnFinished();
    }
}
