/*
 * This is a Lua-facing login manager with two halves. The static methods log some arguments and
 * forward to LoginInterface. The instance methods named on* take a response string, invoke the
 * matching Lua handler stored on the singleton, then log the response. GetInstance creates the one
 * GameObject, named RECEIVE_MSG_OBJECT_NAME, that carries the component and its handler fields.
 * Lua has to assign handlers on that instance beforehand, because a response that arrives with no
 * handler set is only logged.
 */
using UnityEngine;
using XLua;

[LuaCallCSharp(GenFlag.No)]
public class LoginSdkManager : MonoBehaviour
{
    public const string RECEIVE_MSG_OBJECT_NAME = "LoginSdkManager";

    /// <summary>
    /// Public static, so other code can reach the instance; within this class, only GetInstance
    /// sets it.
    /// </summary>
    public static LoginSdkManager ins;

    /// <summary>
    /// Each handler gets the raw response string as is. Unlike the ad manager, nothing here parses
    /// it as JSON first.
    /// </summary>
    public CSharp2LuaDelegate OnInitialized;
    public CSharp2LuaDelegate OnLogin;
    public CSharp2LuaDelegate OnGetUserInfo;
    public CSharp2LuaDelegate OnLogout;
    public CSharp2LuaDelegate OnRealAuthorize;
    public CSharp2LuaDelegate OnSwitchAccount;
    public CSharp2LuaDelegate OnUpgradeAccount;
    public CSharp2LuaDelegate OnPayment;
    public CSharp2LuaDelegate OnExit;
    public CSharp2LuaDelegate OnAccountInvalid;

    /// <summary>
    /// Builds the object on the first call, or whenever ins compares equal to null, and returns the
    /// same instance after that.
    /// </summary>
    static public LoginSdkManager GetInstance()
    {
        if (ins == null)
        {
            GameObject obj = new GameObject(RECEIVE_MSG_OBJECT_NAME);
            ins = obj.AddComponent<LoginSdkManager>();
            obj.GetComponentDefault<DontDestroy>();
        }

        return ins;
    }

    public static void Init(string param)
    {
        Debug.LogFormat("Init => {0}", param);
        LoginInterface.Init(param);
    }

    public static void Login()
    {
        LoginInterface.Login();
    }

    public static void Logout()
    {
        LoginInterface.Logout();
    }

    public static void Exit()
    {
        LoginInterface.Exit();
    }

    /// <summary>
    /// Logs the payment argument before passing it on. Init, NotifyZone and CreateRole log their
    /// arguments the same way.
    /// </summary>
    public static void Pay(string param)
    {
        Debug.LogFormat("Pay => {0}", param);
        LoginInterface.Pay(param);
    }

    public static void SetShowFloatView(bool showFloatView)
    {
        LoginInterface.SetShowFloatView(showFloatView);
    }

    /// <summary>
    /// Only the fact of the call is logged, not the token.
    /// </summary>
    public static void GetUserInfo(string token)
    {
        Debug.Log("GetUserInfo");
        LoginInterface.GetUserInfo(token);
    }

    public static void RealAuthorize()
    {
        LoginInterface.RealAuthorize();
    }

    public static void SwitchAccount()
    {
        LoginInterface.SwitchAccount();
    }

    public static void ShowUserCenter()
    {
        LoginInterface.ShowUserCenter();
    }

    public static void UpgradeAccount()
    {
        LoginInterface.UpgradeAccount();
    }

    public static string GetSdkVersion()
    {
        return LoginInterface.GetSdkVersion();
    }

    public static bool IsRealAuth()
    {
        return LoginInterface.IsRealAuth();
    }

    public static void NotifyZone(string param)
    {
        Debug.LogFormat("NotifyZone => {0}", param);
        LoginInterface.NotifyZone(param);
    }

    public static void CreateRole(string param)
    {
        Debug.LogFormat("CreateRole => {0}", param);
        LoginInterface.CreateRole(param);
    }

    /// <summary>
    /// Reads the handler from ins rather than this; with one instance these are the same object.
    /// The handler runs before the log line, so an exception thrown by the handler skips the log.
    /// </summary>
    void onInitialized(string rsp)
    {
        if (ins.OnInitialized != null) ins.OnInitialized(rsp);
        Debug.Log("OnInitialized => " + rsp);
    }

    void onLogin(string rsp)
    {
        if (ins.OnLogin != null) ins.OnLogin(rsp);
        Debug.Log("OnLogin => " + rsp);
    }

    void onGetUserInfo(string rsp)
    {
        if (ins.OnGetUserInfo != null) ins.OnGetUserInfo(rsp);
        Debug.Log("OnGetUserInfo => " + rsp);
    }

    void onLogout(string rsp)
    {
        if (ins.OnLogout != null) ins.OnLogout(rsp);
        Debug.Log("OnLogout => " + rsp);
    }

    /// <summary>
    /// The method name ends in "ed", while the field and the log text use OnRealAuthorize.
    /// </summary>
    void onRealAuthorized(string rsp)
    {
        if (ins.OnRealAuthorize != null) ins.OnRealAuthorize(rsp);
        Debug.Log("OnRealAuthorize => " + rsp);
    }

    void onPayment(string rsp)
    {
        if (ins.OnPayment != null) ins.OnPayment(rsp);
        Debug.Log("OnPayment => " + rsp);
    }

    void onUpgradeAccount(string rsp)
    {
        if (ins.OnUpgradeAccount != null) ins.OnUpgradeAccount(rsp);
        Debug.Log("OnUpgradeAccount => " + rsp);
    }

    void onSwitchAccount(string rsp)
    {
        if (ins.OnSwitchAccount != null) ins.OnSwitchAccount(rsp);
        Debug.Log("OnSwitchAccount => " + rsp);
    }

    void onExit(string rsp)
    {
        if (ins.OnExit != null) ins.OnExit(rsp);
        Debug.Log("OnExit => " + rsp);
    }

    /// <summary>
    /// Same relay pattern as the other on* methods: handler first, then the log.
    /// </summary>
    void onAccountInvalid(string rsp)
    {
        if (ins.OnAccountInvalid != null) ins.OnAccountInvalid(rsp);
        Debug.Log("OnAccountInvalid => " + rsp);
    }

}
