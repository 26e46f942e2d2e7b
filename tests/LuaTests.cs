/*
 * Runs the game's Lua on a LuaEnv, reaching C# through CS.* and through objects pushed as globals,
 * and checks both returned values and raised errors. The constructor writes settings.json with
 * build version 7 and channel test, which later calls read back; BuildUI makes the canvas, panel,
 * button and guide mask the scripts drive. Lua integers come back as long and floats as double,
 * and static state the scripts change, Resources.root and UIManager.notchWidth, is restored in
 * Dispose.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using XLua;
using Xunit;

/// <summary>
/// The game's Lua, on the XLua stand-in (real Lua 5.4), reaching C# through the six generated wrappers.
/// </summary>
public class LuaTests : Scene
{
    /// <summary>
    /// Resources.root as found at construction, put back in Dispose.
    /// </summary>
    readonly string resources = Resources.root;
    readonly LuaEnv env = new LuaEnv();
    UIGuideController ctl;
    GameObject button;

    public LuaTests()
    {
        ShippedResources();
        Write("res/settings.json", "{\"offline_mode\":true,\"build_version\":7,\"channel\":\"test\"}");
    }

    public override void Dispose()
    {
        base.Dispose();
        env.Dispose();
        Resources.root = resources;
        UIManager.notchWidth = 0;
    }

    void Write(string path, string text)
    {
        path = Path.Combine(dir, path);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
    }

    /// <summary>Puts a C# object in a Lua global, as the game's Lua would have got it from the engine's wrappers.</summary>
    void Global(string name, object value)
    {
        // The lua_State pointer is read from LuaEnv's private field handle; the value is pushed
        // through that state's ObjectTranslator and SetGlobal pops it into the named global.
        IntPtr L = (IntPtr)typeof(LuaEnv).GetField("handle", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(env);
        ObjectTranslatorPool.Instance.Find(L).Push(L, value);
        KeraLua.Lua.FromIntPtr(L).SetGlobal(name);
    }

    /// <summary>UIRoot: a canvas drawn by UICamera, a panel with a button, and a guide mask under GuidePanel.</summary>
    void BuildUI()
    {
        Camera camera = new GameObject("UICamera").AddComponent<Camera>();
        GameObject root = new GameObject("UIRoot", typeof(RectTransform));
        Canvas canvas = root.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        canvas.worldCamera = camera;
        GameObject panel = Ui("Panel", root.transform);
        button = Ui("Button", panel.transform, typeof(Image), typeof(Button));
        ((RectTransform)button.transform).sizeDelta = new Vector2(100, 100);
        GameObject mask = Ui("Mask", Ui("GuidePanel", root.transform).transform, typeof(Image));
        mask.SetActive(false);
        // Added while Mask is inactive and given both materials before Mask is reactivated; ctl
        // and panel then become Lua globals.
        ctl = mask.AddComponent<UIGuideController>();
        ctl.RectMat = new Material(Shader.Find("UI/Rect"));
        ctl.CircleMat = new Material(Shader.Find("UI/Circle"));
        mask.SetActive(true);
        Global("ctl", ctl);
        Global("panel", panel);
    }

    [Fact]
    public void StartRunsMainThroughGameManagersLoader()
    {
        Host.InstallStreamingAssets();
        Host.BuildBootScene();
        // main requires game.ui, which sets notchWidth to 30, so RunUntil waiting on that value
        // shows main ran; Lua's print joins its arguments with a tab, hence "channel\ttest".
        Write("Assets/Scripts/LuaGen/main.bytes", "require 'game.ui'\nprint('channel', CS.MobileInterface.GetChannel())");
        Write("Assets/Scripts/LuaGen/game/ui.bytes", "CS.UIManager.notchWidth = 30");
        NewRun();
        new GameObject("GameManager").AddComponent<GameManager>();
        string[] log = Logged(() => RunUntil(() => UIManager.notchWidth == 30f, 1000));
        Assert.Contains("channel\ttest", log);
        Assert.Null(GameObject.Find("UI_Update"));
    }

    [Theory]
    [InlineData("CS.NavMesh.RebuildNavMesh(1)", "invalid arguments to NavMesh.RebuildNavMesh!")]
    [InlineData("CS.Paths.IsPackedSprite()", "c# exception:System.NullReferenceException")]
    [InlineData("ctl.RectMat = ctl", "c# exception:System.InvalidCastException")]
    [InlineData("CS.Paths.rootPath = 'x'", "no field rootPath to set")]
    public void WrongCallsRaiseTheWrappersLuaError(string call, string error)
    {
        BuildUI();
        env.DoString("CS.UIManager():Init()");
        Exception e = Assert.Throws<Exception>(() => env.DoString(call));
        // Raised as a Lua error at the Lua caller's line.
        Assert.StartsWith("[string \"chunk\"]:1: " + error, e.Message);
    }

    [Fact]
    public void LuaFunctionsBecomeTheDelegatesTheWrappersAskFor()
    {
        BuildUI();
        GameObject a = new GameObject("a"), b = new GameObject("b");
        Global("a", a);
        Global("b", b);
        // f is registered on a and b, then removed from b, so destroying both should add only a to
        // dead; the Guide call ends with a Lua function as its arrival callback, which sets the
        // global arrived.
        env.DoString(@"
dead, clicks = {}, 0
local function f(go) dead[#dead + 1] = go end
CS.ObjectHelper.Get(a):RegisterCallback(f)
CS.ObjectHelper.Get(b):RegisterCallback(f)
CS.ObjectHelper.Get(b):RemoveCallback(f)
ctl.OnClickEvent = function() clicks = clicks + 1 end
ctl:Guide(panel, 'Button', 0, 1, 0, 1, 0.1, function(go) arrived = go end)");
        UnityEngine.Object.Destroy(a);
        UnityEngine.Object.Destroy(b);
        Frames(5);
        button.GetComponent<Button>().OnPointerClick(new PointerEventData(null));
        // The pointer click raised the Lua OnClickEvent once and the call here raises it again, so
        // clicks is 2.
        object[] r = env.DoString("ctl.OnClickEvent() return #dead, dead[1] == a, clicks, arrived");
        Assert.Equal(new object[] { 1L, true, 2L, button }, r);
    }

    [Fact]
    public void WrappersAnswerEachLuaType()
    {
        BuildUI();
        NewRun();
        AstarPath astar = new GameObject("A*").AddComponent<AstarPath>();
        astar.graphs = new Pathfinding.NavGraph[] { new Pathfinding.NavMeshGraph { name = "graph" }, new Pathfinding.NavMeshGraph { name = "other" } };
        Camera camera = Camera.FindObjectOfType<Camera>();
        // notchWidth 12 is read back later, CircleMat is replaced by RectMat, and the last Guide
        // puts the hole on Button, so ctl.Center rounds to (0, 0) and the screen centre (640, 360)
        // lies inside the hole.
        env.DoString(@"
local U, N = CS.UIManager, CS.NavMesh
U():Init()
U.notchWidth = 12
N.Init()
CS.Paths.Init()
ctl.CircleMat = ctl.RectMat
ctl:Guide(U.rootCanvas, nil, 1)
ctl:Guide(panel, 'Button', 0)");
        Frames(1);
        // Moved off centre so that UpdateUICameraPosition's return to (0, 0, -10) can be seen.
        camera.transform.position = new Vector3(3, 4, -10);
        object[] r = env.DoString(@"
local M, P, U, N = CS.MobileInterface, CS.Paths, CS.UIManager, CS.NavMesh
N.RebuildNavMesh(nil)
N.RebuildNavMesh('graph')
N.EnableBatchUpdate(true)
local types = {}
for _, f in ipairs{'GetNetState', 'GetNetType', 'GetSIMOperator', 'GetPhoneBrand', 'GetOS', 'GetRam', 'GetDeviceModel',
    'GetDeviceName', 'GetDeviceId', 'IsMatchNotch', 'GetBuildVersion', 'GetApplicationVersion', 'GetPlatform', 'GetChannel'} do
  types[#types + 1] = math.type(M[f]()) or type(M[f]())
end
local ip, family = M.ConvertIPAddress('bad', '::1')
local none, inet = M.ConvertIPAddress(nil, nil)
U.UpdateUICameraPosition()
local c, cam = ctl.Center, U.uiCamera
local valid = { ctl:IsRaycastLocationValid({ x = 640, y = 360 }, cam), ctl:IsRaycastLocationValid({ x = 0, y = 0 }, cam) }
ctl:CloseGuidePanel()
return table.concat(types, ' '), M.GetBuildVersion(), M.InstallApplication('game.apk'), ip, family, none, inet,
  P.GetAssetPath('a.txt'), P.IsPackedSprite(P.PACKED_SPRITE_PATH .. 'x.png'), P.rootPath, P.screenShotPath, P.headIconPath,
  P.projectName, P.applicationPath, cam, U.rootCanvas, U.uiRoot, U.canvasWidth, U.canvasHeight, U.notchWidth,
  type(c), math.floor(c.x + 0.5), math.floor(c.y + 0.5), valid[1], valid[2], ctl.CircleMat, CS.Paths()");
        string root = Application.persistentDataPath;
        // ConvertIPAddress returns an address with its AddressFamily number: 23 is InterNetworkV6
        // for '::1', 2 is InterNetwork when both arguments are nil. The centre is not a valid
        // raycast location for the mask, the corner is, and neither rebuild scans the graph named
        // other.
        Assert.Equal(new object[] {
            "integer integer string string string integer string string string boolean integer string integer string", 7L, 0L,
            "::1", 23L, null, 2L, Application.streamingAssetsPath + "/a.txt", true, root, root + "/screen/", root + "/icons/",
            "", Application.dataPath, camera, UIManager.rootCanvas, GameObject.Find("UIRoot"), 1280.0, 720.0, 12.0,
            "table", 0L, 0L, false, true, ctl.RectMat }, r.Take(26));
        // The 27th value, CS.Paths(), is a new Paths instance, checked by type only.
        Assert.IsType<Paths>(r[26]);
        Assert.Equal(new Vector3(0, 0, -10), camera.transform.position);
        Assert.True(astar.batchGraphUpdates);
        Assert.Equal(new[] { true, false }, astar.graphs.Select(g => g.isScanned));
        Assert.False(ctl.transform.parent.gameObject.activeSelf);
    }
}
