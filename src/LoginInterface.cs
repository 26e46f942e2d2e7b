/*
 * Static bridge to the Java class named by JAVA_CLASS_NAME, covering account login, payment and
 * related account actions. Every method opens that class through AndroidJavaClass, calls one
 * static Java method, and disposes the class in its using block before returning. Each Java
 * method's name is the C# name in lower camel case. Arguments go across unchanged. Only
 * GetSdkVersion and IsRealAuth read a value back; the others return nothing, so their results do
 * not come back through these calls.
 */
using UnityEngine;

public class LoginInterface
{
    public const string JAVA_CLASS_NAME = "com.melrinia.base.ThirdLogin";

    public static void Init(string param)
    {
        using (AndroidJavaClass jc = new AndroidJavaClass(JAVA_CLASS_NAME))
        {
            jc.CallStatic("init", param);
        }
    }

    public static void Login()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass(JAVA_CLASS_NAME))
        {
            jc.CallStatic("login");
        }
    }

    public static void Logout()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass(JAVA_CLASS_NAME))
        {
            jc.CallStatic("logout");
        }
    }

    public static void Exit()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass(JAVA_CLASS_NAME))
        {
            jc.CallStatic("exit");
        }
    }

    /// <summary>
    /// Pay, NotifyZone and CreateRole each hand over a single string argument untouched; the caller
    /// in LoginSdkManager logs it first.
    /// </summary>
    public static void Pay(string param)
    {
        using (AndroidJavaClass jc = new AndroidJavaClass(JAVA_CLASS_NAME))
        {
            jc.CallStatic("pay", param);
        }
    }

    /// <summary>
    /// The bool travels in the params array and reaches the Java method as its one argument.
    /// </summary>
    public static void SetShowFloatView(bool showFloatView)
    {
        using (AndroidJavaClass jc = new AndroidJavaClass(JAVA_CLASS_NAME))
        {
            jc.CallStatic("setShowFloatView", showFloatView);
        }
    }

    public static void GetUserInfo(string token)
    {
        using (AndroidJavaClass jc = new AndroidJavaClass(JAVA_CLASS_NAME))
        {
            jc.CallStatic("getUserInfo", token);
        }
    }

    public static void RealAuthorize()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass(JAVA_CLASS_NAME))
        {
            jc.CallStatic("realAuthorize");
        }
    }

    public static void SwitchAccount()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass(JAVA_CLASS_NAME))
        {
            jc.CallStatic("switchAccount");
        }
    }

    public static void ShowUserCenter()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass(JAVA_CLASS_NAME))
        {
            jc.CallStatic("showUserCenter");
        }
    }

    public static void UpgradeAccount()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass(JAVA_CLASS_NAME))
        {
            jc.CallStatic("upgradeAccount");
        }
    }

    /// <summary>
    /// CallStatic&lt;string&gt; converts the Java return value into a C# string; IsRealAuth below
    /// does the same for a bool.
    /// </summary>
    public static string GetSdkVersion()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass(JAVA_CLASS_NAME))
        {
            return jc.CallStatic<string>("getSdkVersion");
        }
    }

    public static bool IsRealAuth()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass(JAVA_CLASS_NAME))
        {
            return jc.CallStatic<bool>("isRealAuth");
        }
    }

    public static void NotifyZone(string param)
    {
        using (AndroidJavaClass jc = new AndroidJavaClass(JAVA_CLASS_NAME))
        {
            jc.CallStatic("notifyZone", param);
        }
    }

    public static void CreateRole(string param)
    {
        using (AndroidJavaClass jc = new AndroidJavaClass(JAVA_CLASS_NAME))
        {
            jc.CallStatic("createRole", param);
        }
    }
}
