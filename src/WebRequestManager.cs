/*
 * Sends one HTTP request on a coroutine hosted by GameManager and hands the outcome to a
 * Lua-facing callback as a JSON Reply.
 */
using LitJson;
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;

public class WebRequestManager
{
	public static void Request(string url, string postData, CSharp2LuaDelegate onComplete = null)
	{
		GameManager.Instance.StartCoroutine(_Request(url, postData, onComplete));
	}

	private static IEnumerator _Request(string url, string postData, CSharp2LuaDelegate onComplete)
	{
		UnityWebRequest _request;
		// An empty or null postData sends a GET; anything else sends a POST of that data.
		if (string.IsNullOrEmpty(postData))
		{
			_request = UnityWebRequest.Get(url);
		}
		else
		{
			_request = UnityWebRequest.Post(url, postData);
		}
		// The timeout is in seconds.
		_request.timeout = 5;
		yield return _request.SendWebRequest();
		var _result = string.Empty;
		var _error = string.Empty;
		var _code = -1L;
		if (!_request.isNetworkError && !_request.isHttpError)
		{
			_code = _request.responseCode;
			_result = _request.downloadHandler.text;
		}
		else
		{
			_code = _request.responseCode;
			_error = _request.error;
		}
		var _reply = new Reply
		{
			errcode = _code,
			msg = _result,
			error = _error,
		};
		_request.Dispose();
		// The callback gets JSON such as {"errcode":200,"msg":"ok","error":""}; on failure msg
		// stays empty and error holds the message.
		if (onComplete != null)
			onComplete(JsonMapper.ToJson(_reply));
	}

	public class Reply
	{
		public long errcode;
		public string msg;
		public string error;
	}
}
