/*
 * This is a Lua-facing ad manager. The static methods pass requests straight to AdsInterface,
 * while a single scene object carrying this component holds the Lua handlers for ad results.
 * onAdChanged parses a JSON reply, picks the handler named by its function field and passes that
 * handler the param string. GetInstance has to run first so the object exists and handlers can be
 * assigned on it. OnDestroy drops the handlers and the static reference.
 */
using LitJson;
using UnityEngine;
using XLua;

[LuaCallCSharp(GenFlag.No)]
public class AdsSdkManager : MonoBehaviour
{
    public const string RECEIVE_MSG_OBJECT_NAME = "AdsSdkManager";


    public enum EAdError
    {
        Success,
        LoadFailure,
        ShowFailure,
        GrantRewardFailure,
        InitializeFailure,
    }

    public enum EAdType
    {
        RewardedVideo,
        Interstitial,
        InterstitialVideo,
        Banner,
    }

    /// <summary>
    /// Created lazily by GetInstance and cleared in OnDestroy.
    /// </summary>
    private static AdsSdkManager ins;

    public CSharp2LuaDelegate OnAdLoaded;
    public CSharp2LuaDelegate OnAdClosed;
    public CSharp2LuaDelegate OnGrantRewards;
    public CSharp2LuaDelegate OnAdShowFailure;
    public CSharp2LuaDelegate OnInitialized;

    /// <summary>
    /// Shape of the JSON reply. param starts as an empty string, so when the JSON leaves it out,
    /// handlers get "" rather than null.
    /// </summary>
    internal class Reply
    {
        public string function;
        public string param = "";
    }

    /// <summary>
    /// Creates a GameObject named RECEIVE_MSG_OBJECT_NAME with this component on the first call, or
    /// when ins compares equal to null. Later calls return that same instance.
    /// </summary>
    public static AdsSdkManager GetInstance()
    {
        if (ins == null)
        {
            GameObject obj = new GameObject(RECEIVE_MSG_OBJECT_NAME);
            ins = obj.AddComponent<AdsSdkManager>();
            obj.GetComponentDefault<DontDestroy>();
        }

        return ins;
    }

    public static void Init(string provider, string param)
    {
        Debug.LogFormat("Init => {0}", param);
        AdsInterface.Init(provider, param);
    }

    public static void LoadBanner()
    {
        AdsInterface.LoadBanner();
    }

    public static void ShowBanner()
    {
        AdsInterface.ShowBanner();
    }

    public static void HideBanner()
    {
        AdsInterface.HideBanner();
    }

    public static bool HasLoadInterstitial()
    {
        return AdsInterface.HasLoadInterstitial();
    }

    public static void LoadInterstitial()
    {
        AdsInterface.LoadInterstitial();
    }

    public static void ShowInterstitial()
    {
        AdsInterface.ShowInterstitial();
    }

    public static bool HasLoadRewardedVideo()
    {
        return AdsInterface.HasLoadRewardedVideo();
    }

    public static void LoadRewardedVideo()
    {
        AdsInterface.LoadRewardedVideo();
    }

    public static void ShowRewardedVideo()
    {
        AdsInterface.ShowRewardedVideo();
    }

    /// <summary>
    /// Example: {"function":"onAdClosed","param":"x"} invokes OnAdClosed with "x". A missing or
    /// unknown function name is logged as an error and nothing is invoked. A known name whose
    /// handler is unassigned is skipped silently.
    /// </summary>
    void onAdChanged(string rsp)
    {
        Reply result = JsonMapper.ToObject<Reply>(rsp);

        CSharp2LuaDelegate action = null;
        switch (result.function)
        {
            case "onAdLoaded": action = OnAdLoaded; break;
            case "onAdClosed": action = OnAdClosed; break;
            case "onGrantRewards": action = OnGrantRewards; break;
            case "onAdShowFailure": action = OnAdShowFailure; break;
            case "onInitialized": action = OnInitialized; break;
            default: Debug.LogError("Not supported function " + result.function); return;
        }
        action?.Invoke(result.param);
    }

    /// <summary>
    /// Clearing ins makes the next GetInstance build a new object instead of handing back the
    /// destroyed one.
    /// </summary>
    private void OnDestroy()
    {
        OnAdClosed = null;
        OnAdLoaded = null;
        OnAdShowFailure = null;
        OnGrantRewards = null;
        ins = null;
    }
}
