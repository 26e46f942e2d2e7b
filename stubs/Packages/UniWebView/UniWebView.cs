// Stand-in for UniWebView (global namespace). No browser here: the view keeps its page (a URL or an HTML
// string), whether it is shown and its frame. The page's navigations arrive through Navigate: a
// "uniwebview://path?key=value" URL is parsed into a message and raised as OnMessageReceived; RequestClose is
// the user closing the view, which asks OnShouldClose.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum UniWebViewTransitionEdge { None, Top, Left, Bottom, Right }

public struct UniWebViewMessage
{
    public UniWebViewMessage(string rawMessage)
    {
        string rest = rawMessage.Substring(rawMessage.IndexOf("://", StringComparison.Ordinal) + 3);
        int query = rest.IndexOf('?');
        Path = Uri.UnescapeDataString(query < 0 ? rest : rest.Substring(0, query)).TrimEnd('/');
        Args = new Dictionary<string, string>();
        if (query < 0) return;
        foreach (string pair in rest.Substring(query + 1).Split('&'))
        {
            if (pair.Length == 0) continue;
            int eq = pair.IndexOf('=');
            string key = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
            Args[key] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
        }
    }

    public string Path { get; private set; }
    public Dictionary<string, string> Args { get; private set; }
}

public class UniWebViewHelper
{
    /// <summary>A file URL of a path under the streaming-assets folder.</summary>
    public static string StreamingAssetURLForPath(string path)
    {
        return new Uri(System.IO.Path.GetFullPath(System.IO.Path.Combine(Application.streamingAssetsPath, path))).AbsoluteUri;
    }
}

public class UniWebView : MonoBehaviour
{
    public delegate void MessageReceivedDelegate(UniWebView webView, UniWebViewMessage message);
    public delegate bool ShouldCloseDelegate(UniWebView webView);

    public event MessageReceivedDelegate OnMessageReceived;
    public event ShouldCloseDelegate OnShouldClose;

    public Color BackgroundColor { get; set; }
    public RectTransform ReferenceRectTransform { get; set; }
    public Rect Frame { get; private set; }
    public string Url { get; private set; }
    public string HtmlString { get; private set; }
    public bool IsShowing { get; private set; }

    public static void SetJavaScriptEnabled(bool enabled) { }

    public void Load(string url) { Url = url; HtmlString = null; UpdateFrame(); }
    public void LoadHTMLString(string htmlString, string baseUrl) { HtmlString = htmlString; Url = baseUrl; UpdateFrame(); }
    public bool Show(bool fade = false, UniWebViewTransitionEdge edge = UniWebViewTransitionEdge.None, float duration = 0.4f) { IsShowing = true; return true; }
    public bool Hide(bool fade = false, UniWebViewTransitionEdge edge = UniWebViewTransitionEdge.None, float duration = 0.4f) { IsShowing = false; return true; }
    public void CleanCache() { }
    public void SetBackButtonEnabled(bool enabled) { }
    public void SetHorizontalScrollBarEnabled(bool enabled) { }
    public void SetVerticalScrollBarEnabled(bool enabled) { }
    public void SetShowSpinnerWhileLoading(bool flag) { }
    public void SetUseWideViewPort(bool flag) { }

    /// <summary>Fits the view to its reference rect on the screen, or to the whole screen.</summary>
    public void UpdateFrame()
    {
        if (ReferenceRectTransform == null) { Frame = new Rect(0, 0, Screen.width, Screen.height); return; }
        Vector3[] corners = new Vector3[4];
        ReferenceRectTransform.GetWorldCorners(corners);
        Canvas canvas = ReferenceRectTransform.GetComponentInParent<Canvas>();
        Camera cam = canvas == null || canvas.rootCanvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.rootCanvas.worldCamera;
        Vector2 min = RectTransformUtility.WorldToScreenPoint(cam, corners[0]), max = RectTransformUtility.WorldToScreenPoint(cam, corners[2]);
        Frame = new Rect(min.x, Screen.height - max.y, max.x - min.x, max.y - min.y);
    }

    /// <summary>The page navigates to a URL: a uniwebview:// URL becomes a message, any other loads.</summary>
    public void Navigate(string url)
    {
        if (url.StartsWith("uniwebview://", StringComparison.OrdinalIgnoreCase))
            OnMessageReceived?.Invoke(this, new UniWebViewMessage(url));
        else
            Load(url);
    }

    /// <summary>The user closes the view; it closes unless a handler says no.</summary>
    public void RequestClose()
    {
        if (OnShouldClose != null && !OnShouldClose(this)) return;
        IsShowing = false;
        Destroy(this);
    }
}
