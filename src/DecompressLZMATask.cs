/*
 * Unpacks an LZMA-compressed bundle of files, read from a path or a MemoryStream, into an output
 * folder on a worker thread. Begin starts the thread, and decompress first decodes the whole
 * payload into a memory buffer. From that buffer it reads a file count and then, per entry, a
 * relative path, an 8-byte length and that many bytes, writing each to disk. Other threads can
 * poll State, Progress, FileWriteCount and FileTotalCount while it runs; State moves from Init to
 * Decompressing to WriteFile to Finsh.
 */
using System;
using System.Threading;
using SevenZip.Compression.LZMA;
using UnityEngine;
using System.IO;

/// <summary>
/// 压缩包解压任务
/// </summary>
public class DecompressLZMATask
{
    private string filePath;

    private string outDirectoryPath;

    private MemoryStream fileStream;

    /// <summary>
    /// Created by Begin and handed to the decoder, which updates its byte counts from the worker
    /// thread.
    /// </summary>
    public LZMATaskProgress Progress { get; private set; }
    public EDecompressState State { get; private set; }
    public int FileWriteCount { get; private set; }
    public int FileTotalCount { get; private set; }


    public DecompressLZMATask(string filePath, string outDirectoryPath = null)
    {
        this.filePath = filePath;
        if (string.IsNullOrEmpty(outDirectoryPath))
        {
            // Without an output folder, files land beside the archive.
            this.outDirectoryPath = Path.GetDirectoryName(filePath);
        }
        else
        {
            this.outDirectoryPath = outDirectoryPath;
        }

        State = EDecompressState.Init;
    }

    public DecompressLZMATask(MemoryStream fileStream, string outDirectoryPath = null)
    {
        this.fileStream = fileStream;
        if (string.IsNullOrEmpty(outDirectoryPath))
        {
            // A stream has no folder of its own: it unpacks into the current one.
            this.outDirectoryPath = Directory.GetCurrentDirectory();
        }
        else
        {
            this.outDirectoryPath = outDirectoryPath;
        }

        State = EDecompressState.Init;
    }


    public void Begin()
    {
        // A stream-based task skips the file check; when the file is missing nothing starts and
        // State stays Init.
        if (fileStream == null && !File.Exists(filePath))
        {
            Debug.Log("文件不存在：" + filePath);
            return;
        }

        Progress = new LZMATaskProgress();
        State = EDecompressState.Decompressing;
        new Thread(decompress).Start();
    }

    private void decompress()
    {
        Stream fileStream;
        if (this.fileStream == null)
        {
            fileStream = new FileStream(filePath, FileMode.Open);
        }
        else
        {
            fileStream = this.fileStream;
        }

        MemoryStream cachesStream = new MemoryStream();


        // Header: 5 bytes of decoder properties, then the unpacked size as an 8-byte integer read
        // with BitConverter.
        byte[] properties = new byte[5];
        fileStream.Read(properties, 0, 5);

        byte[] fileLengthBytes = new byte[8];
        fileStream.Read(fileLengthBytes, 0, 8);
        long longFileLength = BitConverter.ToInt64(fileLengthBytes, 0);


        Decoder decoder = new Decoder();
        decoder.SetDecoderProperties(properties);
        // The whole unpacked payload is held in memory before any file is written.
        decoder.Code(fileStream, cachesStream, fileStream.Length, longFileLength, Progress);

        //释放资源
        fileStream.Close();
        // A MemoryStream given to the constructor has been closed above as well and is dropped
        // here, so the caller cannot reuse it.
        fileStream = null;
        this.fileStream = null;


        cachesStream.Position = 0;
        FileTotalCount = FileSystem.ReadInt(cachesStream);
        State = EDecompressState.WriteFile;

        for (int i = 0; i < FileTotalCount; i++)
        {
            string includeFilePath = FileSystem.ReadString(cachesStream);
            longFileLength = BitConverter.ToInt64(FileSystem.ReadBytes(cachesStream, 8), 0);


            string filePath = Path.Combine(outDirectoryPath, includeFilePath);
            // An entry whose path leads outside the output folder, such as one with .. segments or
            // an absolute path, stops the task by throwing on the worker thread, leaving State at
            // WriteFile.
            if (!IsInsideDirectory(outDirectoryPath, filePath))
            {
                throw new IOException("Archive entry outside of output directory: " + includeFilePath);
            }

            string directoryPath = Path.GetDirectoryName(filePath);
            Debug.Log("123123123123123" + filePath + "----" + includeFilePath);
            if (Directory.Exists(directoryPath) == false)
            {
                Directory.CreateDirectory(directoryPath);
            }

            fileStream = new FileStream(filePath, FileMode.Create);

            while (longFileLength > 0)
            {
                // Copies in chunks of at most 1024 bytes: a 2500-byte entry is written as 1024,
                // 1024 and 452.
                int count = 1024L < longFileLength ? 1024 : (int)(longFileLength);
                longFileLength -= count;
                fileStream.Write(FileSystem.ReadBytes(cachesStream, count), 0, count);
            }

            fileStream.Flush();
            fileStream.Close();
            // Counted after the file is closed, so FileWriteCount only includes entries fully
            // written.
            FileWriteCount += 1;
        }


        cachesStream.Close();
        State = EDecompressState.Finsh;
    }

    private static bool IsInsideDirectory(string baseDirectory, string path)
    {
        // The trailing separator keeps a sibling such as /out2 from matching the base /out; an
        // empty base means the current folder.
        string fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseDirectory) ? "." : baseDirectory)
            .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string fullPath = Path.GetFullPath(path);
        return fullPath.StartsWith(fullBase, StringComparison.Ordinal);
    }
}

/// <summary>
/// Keeps the latest input and output byte counts the LZMA decoder reports.
/// </summary>
public class LZMATaskProgress : SevenZip.ICodeProgress
{
    public long InSize { get; private set; }
    public long OutSize { get; private set; }

    public void SetProgress(long inSize, long outSize)
    {
        InSize = inSize;
        OutSize = outSize;
    }
}
