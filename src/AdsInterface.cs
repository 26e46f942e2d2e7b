/*
 * Static wrappers that send ad requests (init, banner, interstitial and rewarded video) to static
 * methods of the Java class named by JAVA_CLASS_NAME, through Unity's Android bridge. Every call
 * goes through one of the two CallNativeFunc helpers, which open the class, invoke one method by
 * name and dispose the class again. Only the two Has* queries read a value back, a bool from the
 * generic helper.
 */
using UnityEngine;

public class AdsInterface
{
    const string JAVA_CLASS_NAME = "com.melrinia.ads.GameAds";

    public static void Init(string provider, string param)
    {
        Debug.LogFormat("Init ads => {0} {1}", provider, param);
        CallNativeFunc("init", provider, param);
    }

    public static void LoadBanner()
    {
        CallNativeFunc("loadBanner");
    }

    public static void ShowBanner()
    {
        CallNativeFunc("showBanner");
    }

    public static void HideBanner()
    {
        CallNativeFunc("hideBanner");
    }

    public static bool HasLoadInterstitial()
    {
        return CallNativeFunc<bool>("hasInterstitialAd");
    }

    public static void LoadInterstitial()
    {
        CallNativeFunc("loadInterstitialAd");
    }

    public static void ShowInterstitial()
    {
        CallNativeFunc("showInterstitialAd");
    }

    public static bool HasLoadRewardedVideo()
    {
        return CallNativeFunc<bool>("hasRewardedVideoAd");
    }

    public static void LoadRewardedVideo()
    {
        CallNativeFunc("loadRewardedVideoAd");
    }

    public static void ShowRewardedVideo()
    {
        CallNativeFunc("showRewardedVideoAd");
    }

    /// <summary>
    /// Opens a fresh AndroidJavaClass for each call, and the using declaration disposes it when the
    /// method returns; the params array is handed to the Java method as its argument list.
    /// </summary>
    static void CallNativeFunc(string func, params object[] param)
    {
        using var jc = new AndroidJavaClass(JAVA_CLASS_NAME);
        jc.CallStatic(func, param);
    }

    /// <summary>
    /// Same as the helper above, but takes no arguments and converts the Java return value to
    /// ReturnType.
    /// </summary>
    static ReturnType CallNativeFunc<ReturnType>(string func)
    {
        using var jc = new AndroidJavaClass(JAVA_CLASS_NAME);

        return jc.CallStatic<ReturnType>(func);
    }
}
