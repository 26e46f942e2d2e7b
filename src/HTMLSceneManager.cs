/*
 * Hosts a UniWebView on this object's RectTransform and connects it to callers through two
 * callbacks. Awake builds the view and loads the url when one is set, otherwise the inline HTML
 * text. The Load methods can be called later to switch content, and each one reuses the existing
 * view. Messages posted by the page are repackaged as a JSON string with an action and args and
 * passed to onRecievedMessage. A close request from the page fires onShouldClose.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using XLua;

public class HTMLSceneManager : MonoBehaviour
{
	/// <summary>
	/// 视图地址
	/// </summary>
	[Tooltip("local html file name")]
	public string fileName = string.Empty;
	/// <summary>
	/// 视图文本
	/// </summary>
	[Tooltip("local html file text")]
	public string htmlText = string.Empty;
	/// <summary>
	/// 网址
	/// </summary>
	[Tooltip("web url")]
	public string url = string.Empty;
	/// <summary>
	/// 淡入
	/// </summary>
	public bool fade = true;
	/// <summary>
	/// 持续时间
	/// </summary>
	public float duration = 0.4f;
	/// <summary>
	/// 视图组件
	/// </summary>
	public UniWebView webView { get; private set; }

	/// <summary>
	/// Receives JSON such as {"action":"close","args":{}} for a page message with path close and no
	/// arguments.
	/// </summary>
	public Action<string> onRecievedMessage;
	public Action onShouldClose;

	[BlackList]
	protected class FMessage
	{
		public string action;
		public Dictionary<string, string> args;
	}

	private void Awake()
	{
		CreateWebView();
		if (string.IsNullOrEmpty(url))
		{
			LoadFromText();
		}
		else
		{
			LoadFromUrl();
		}
	}

	private void CreateWebView()
	{
		// A second call only refreshes the frame, so the event handlers below are attached just
		// once.
		if (webView != null)
		{
			webView.UpdateFrame();
			return;
		}

		webView = gameObject.AddComponent<UniWebView>();
		webView.SetHorizontalScrollBarEnabled(false);
		webView.SetVerticalScrollBarEnabled(true);
		webView.BackgroundColor = new Color(0f, 0f, 0f, 0f);
		// The frame is taken from this object's RectTransform; on an object without one the cast
		// yields null.
		webView.ReferenceRectTransform = transform as RectTransform;
		webView.SetShowSpinnerWhileLoading(true);
		webView.SetBackButtonEnabled(false);
		webView.SetUseWideViewPort(true);
		// This is a static setting on UniWebView rather than one for this view alone.
		UniWebView.SetJavaScriptEnabled(true);

		webView.OnMessageReceived += OnMessageReceived;
		webView.OnShouldClose += OnShouldClose;
	}

	public void LoadFromFile()
	{
		if (!string.IsNullOrEmpty(fileName))
		{
			// For fileName help.html this becomes local_www/help.html under StreamingAssets;
			// unlike the other loaders it does not check isActiveAndEnabled.
			var _path = string.Format("local_www/{0}", fileName);
			var _uri = UniWebViewHelper.StreamingAssetURLForPath(_path);
			CreateWebView();
			webView.Load(_uri);
			webView.Show(fade, UniWebViewTransitionEdge.None, duration);
		}
	}

	public void LoadFromText()
	{
		if (!string.IsNullOrEmpty(htmlText) && isActiveAndEnabled)
		{
			CreateWebView();
			webView.LoadHTMLString(htmlText, "");
			webView.Show(fade, UniWebViewTransitionEdge.None, duration);
		}
	}

	public void LoadFromUrl()
	{
		if (!string.IsNullOrEmpty(url) && isActiveAndEnabled)
		{
			CreateWebView();
			webView.Load(url);
			webView.Show(fade, UniWebViewTransitionEdge.None, duration);
		}
	}

	public void UpdateFrame()
	{
		if (webView)
		{
			webView.UpdateFrame();
		}
	}

	private void OnMessageReceived(UniWebView webView, UniWebViewMessage message)
	{
		// Null args become an empty dictionary, so the JSON always carries an args object.
		var _response = JsonMapper.ToJson(new FMessage()
		{
			action = message.Path,
			args = (message.Args == null) ? new Dictionary<string, string>() : message.Args
		});
		if (onRecievedMessage != null)
			onRecievedMessage(_response);
	}

	private bool OnShouldClose(UniWebView webView)
	{
		if (onShouldClose != null)
			onShouldClose();
		// Returning true lets UniWebView go ahead and close the view.
		return true;
	}

	public void Hide()
	{
		if (webView)
		{
			// Hides at once without fading, then clears the web cache.
			webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f);
			webView.CleanCache();
		}
	}

	private void OnDestroy()
	{
		if (webView)
		{
			webView.CleanCache();
		}
		onRecievedMessage = null;
		webView = null;
	}
}
