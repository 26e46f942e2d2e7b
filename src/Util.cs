using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class Util
{
    public static string serverIP { get; set; }

    public static string serverPort { get; set; }

    public static BuildPlatform runtimePlatform
    {
        get { return Application.platform == RuntimePlatform.IPhonePlayer ? BuildPlatform.IOS : BuildPlatform.Android; }
    }

    public static float Byte2Mb(long bytes)
    {
        return bytes / 1048576f;
    }

    /// <summary>
    /// Seconds (or milliseconds) since the Unix epoch.
    /// </summary>
    public static long GetTimeStamp(bool bMillisecond)
    {
        DateTimeOffset now = DateTimeOffset.UtcNow;
        return bMillisecond ? now.ToUnixTimeMilliseconds() : now.ToUnixTimeSeconds();
    }

    /// <summary>
    /// The MD5 of the text's UTF-8 bytes, as lower-case hex.
    /// </summary>
    public static string Md5(string source)
    {
        byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(source));
        StringBuilder sb = new StringBuilder();
        foreach (byte b in hash)
            sb.Append(b.ToString("x2"));
        return sb.ToString();
    }

    /// <summary>
    /// The width that the text component needs to show the content on one line.
    /// </summary>
    public static float CalculateTextSize(Text text, string content)
    {
        TextGenerationSettings settings = text.GetGenerationSettings(Vector2.zero);
        return text.cachedTextGeneratorForLayout.GetPreferredWidth(content, settings) / text.pixelsPerUnit;
    }

    public static void ExitApplication()
    {
        Application.Quit();
    }

    public static void GetScreenResolution(out float width, out float height)
    {
        width = Screen.width;
        height = Screen.height;
    }

    /// <summary>
    /// The root canvas above the object, and the camera that draws it (null for an overlay canvas).
    /// </summary>
    public static (Canvas, Camera) GetUiCamera(GameObject obj)
    {
        Canvas canvas = obj.GetComponentInParent<Canvas>();
        if (canvas == null)
            return (null, null);
        canvas = canvas.rootCanvas;
        Camera camera = canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
        return (canvas, camera);
    }
}
