// Stand-in for UniWebView (global namespace). No browser here; the web-page issue fills it in.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum UniWebViewTransitionEdge { None, Top, Left, Bottom, Right }

public struct UniWebViewMessage
{
    public string RawMessage { get; private set; }
    public string Scheme { get; private set; }
    public string Path { get; private set; }
    public Dictionary<string, string> Args { get; private set; }
}

public class UniWebViewHelper
{
    public static string StreamingAssetURLForPath(string path) { throw new NotImplementedException(); }
}

public class UniWebView : MonoBehaviour
{
    public delegate void MessageReceivedDelegate(UniWebView webView, UniWebViewMessage message);
    public delegate bool ShouldCloseDelegate(UniWebView webView);

    public event MessageReceivedDelegate OnMessageReceived;
    public event ShouldCloseDelegate OnShouldClose;

    public Color BackgroundColor { get; set; }
    public RectTransform ReferenceRectTransform { get; set; }

    public static void SetJavaScriptEnabled(bool enabled) { }
    public void CleanCache() { throw new NotImplementedException(); }
    public bool Hide(bool fade = false, UniWebViewTransitionEdge edge = UniWebViewTransitionEdge.None, float duration = 0.4f) { throw new NotImplementedException(); }
    public bool Show(bool fade = false, UniWebViewTransitionEdge edge = UniWebViewTransitionEdge.None, float duration = 0.4f) { throw new NotImplementedException(); }
    public void Load(string url) { throw new NotImplementedException(); }
    public void LoadHTMLString(string htmlString, string baseUrl) { throw new NotImplementedException(); }
    public void SetBackButtonEnabled(bool enabled) { throw new NotImplementedException(); }
    public void SetHorizontalScrollBarEnabled(bool enabled) { throw new NotImplementedException(); }
    public void SetVerticalScrollBarEnabled(bool enabled) { throw new NotImplementedException(); }
    public void SetShowSpinnerWhileLoading(bool flag) { throw new NotImplementedException(); }
    public void SetUseWideViewPort(bool flag) { throw new NotImplementedException(); }
    public void UpdateFrame() { throw new NotImplementedException(); }
}
