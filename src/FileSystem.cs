using System;
using System.IO;
using System.Text;

/// <summary>
/// File and folder helpers, and the readers of the unpacked archive layout.
/// </summary>
public class FileSystem
{
    public static bool Exists(string path)
    {
        return File.Exists(path);
    }

    public static bool ExistDir(string path)
    {
        return Directory.Exists(path);
    }

    public static void CreatePath(string path)
    {
        if (!string.IsNullOrEmpty(path))
            Directory.CreateDirectory(path);
    }

    /// <summary>
    /// Deletes everything inside the folder and keeps the folder.
    /// </summary>
    public static void ClearPath(string path)
    {
        DirectoryInfo dir = new DirectoryInfo(path);
        if (!dir.Exists)
            return;
        foreach (FileInfo file in dir.GetFiles())
            file.Delete();
        foreach (DirectoryInfo sub in dir.GetDirectories())
            sub.Delete(true);
    }

    public static void DeleteFile(string path)
    {
        if (File.Exists(path))
            File.Delete(path);
    }

    public static void Copy(string src, string dst)
    {
        File.Copy(src, dst, true);
    }

    public static string ChangeExtension(string path, string extension)
    {
        return Path.ChangeExtension(path, extension);
    }

    public static string GetDirectoryName(string path)
    {
        return Path.GetDirectoryName(path).Replace('\\', '/');
    }

    public static string GetFileName(string path)
    {
        return Path.GetFileName(path);
    }

    public static string GetFileNameWithoutExtension(string path)
    {
        return Path.GetFileNameWithoutExtension(path);
    }

    public static string ReadFile(string path)
    {
        return File.ReadAllText(path);
    }

    /// <summary>
    /// A file by its path, or by its name under Paths.assetsPath; null when there is none.
    /// </summary>
    public static byte[] LoadFileBytes(string path)
    {
        if (!Path.IsPathRooted(path))
            path = Path.Combine(Paths.assetsPath, path);
        return File.Exists(path) ? File.ReadAllBytes(path) : null;
    }

    public static void ReplaceFile(string path, string content)
    {
        ReplaceFileBytes(path, Encoding.UTF8.GetBytes(content));
    }

    public static void ReplaceFileBytes(string path, byte[] bytes)
    {
        string dir = Path.GetDirectoryName(path);
        if (!string.IsNullOrEmpty(dir))
            Directory.CreateDirectory(dir);
        File.WriteAllBytes(path, bytes);
    }

    public static byte[] ReadBytes(Stream stream, int count)
    {
        byte[] bytes = new byte[count];
        stream.ReadExactly(bytes, 0, count);
        return bytes;
    }

    /// <summary>
    /// A 4-byte little-endian integer.
    /// </summary>
    public static int ReadInt(Stream stream)
    {
        return BitConverter.ToInt32(ReadBytes(stream, 4), 0);
    }

    /// <summary>
    /// A string written as its UTF-8 byte count (ReadInt) and the bytes.
    /// </summary>
    public static string ReadString(Stream stream)
    {
        int length = ReadInt(stream);
        return Encoding.UTF8.GetString(ReadBytes(stream, length));
    }
}
