/*
 * Checks the game's device bridges: Java calls recorded in AndroidJavaObject.calls, replies sent
 * back by object name, address conversion, the HTML page view and screenshots. It also checks a
 * few helpers: ListPool, the MiniJson extensions and Layers. Replies are simulated with
 * SendMessage on the receiver found by GameObject.Find, so that object must exist before
 * DeviceReplies runs.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using LitJson;
using UnityEngine;
using Xunit;

public class DeviceTests : Scene
{
    /// <summary>
    /// Gives the newest recorded Java call; with none recorded the index is -1 and it throws.
    /// </summary>
    static string LastCall() { lock (AndroidJavaObject.calls) return AndroidJavaObject.calls[AndroidJavaObject.calls.Count - 1]; }

    // The device answers by UnitySendMessage: the receiver object is found by name and sent the reply.
    static void DeviceReplies(string receiver, string method, string message) { GameObject.Find(receiver).SendMessage(method, message); }

    [Fact]
    public void AdsReplyReachesItsHandlerAndAnUnknownFunctionIsLogged()
    {
        string loaded = null;
        AdsSdkManager.GetInstance().OnAdLoaded = p => loaded = p;
        AdsSdkManager.LoadRewardedVideo();
        // Each call is recorded as the full Java class name, then the method and its arguments.
        Assert.Equal("com.melrinia.ads.GameAds.loadRewardedVideoAd()", LastCall());
        string[] log = Logged(() =>
        {
            // A reply carries the handler's name in function and its argument in param; onAdLoaded
            // is known, onAdOpened is not.
            DeviceReplies(AdsSdkManager.RECEIVE_MSG_OBJECT_NAME, "onAdChanged", "{\"function\":\"onAdLoaded\",\"param\":\"reward\"}");
            DeviceReplies(AdsSdkManager.RECEIVE_MSG_OBJECT_NAME, "onAdChanged", "{\"function\":\"onAdOpened\"}");
        });
        Assert.Equal("reward", loaded);
        // Only the unknown function logs an error; other log lines are filtered out before the
        // compare.
        Assert.Equal(new[] { "[Error] Not supported function onAdOpened" }, log.Where(l => l.StartsWith("[Error] ")));
    }

    [Fact]
    public void LoginReachesTheJavaClassAndEachReplyReachesItsHandler()
    {
        LoginSdkManager sdk = LoginSdkManager.GetInstance();
        string login = null, upgraded = null;
        sdk.OnLogin = r => login = r;
        sdk.OnUpgradeAccount = r => upgraded = r;
        LoginSdkManager.Login();
        Assert.Equal("com.melrinia.base.ThirdLogin.login()", LastCall());
        LoginSdkManager.UpgradeAccount();
        Assert.Equal("com.melrinia.base.ThirdLogin.upgradeAccount()", LastCall());
        LoginSdkManager.Pay("{\"sku\":\"gems\"}");
        Assert.Equal("com.melrinia.base.ThirdLogin.pay({\"sku\":\"gems\"})", LastCall());
        DeviceReplies(LoginSdkManager.RECEIVE_MSG_OBJECT_NAME, "onLogin", "token-1");
        DeviceReplies(LoginSdkManager.RECEIVE_MSG_OBJECT_NAME, "onUpgradeAccount", "ok");
        Assert.Equal("token-1", login);
        Assert.Equal("ok", upgraded);
        Assert.False(LoginSdkManager.IsRealAuth());
    }

    [Fact]
    public void StatisticsCallReachesTheJavaClass()
    {
        ThirdStatisticsManager.StartGame("level-3");
        Assert.Equal("com.melrinia.base.Statistics.startGame(level-3)", LastCall());
    }

    [Theory]
    [InlineData("10.1.2.3", "127.0.0.1", "10.1.2.3", AddressFamily.InterNetwork)]
    [InlineData("not-an-ip", "::1", "::1", AddressFamily.InterNetworkV6)]
    public void ConvertIPAddressGivesTheAddressFamilyOrFallsBack(string ip, string backup, string address, AddressFamily family)
    {
        MobileInterface.ConvertIPAddress(ip, backup, out string got, out AddressFamily gotFamily);
        Assert.Equal(address, got);
        Assert.Equal(family, gotFamily);
    }

    static HTMLSceneManager Page(string url, string html)
    {
        GameObject go = new GameObject("page", typeof(RectTransform));
        // The object is inactive while url and htmlText are set, so the page's enable-time code
        // sees both when SetActive(true) runs it.
        go.SetActive(false);
        HTMLSceneManager page = go.AddComponent<HTMLSceneManager>();
        page.url = url;
        page.htmlText = html;
        go.SetActive(true);
        return page;
    }

    [Fact]
    public void PageMessageReachesOnRecievedMessageAsJson()
    {
        HTMLSceneManager page = Page("", "<p>notice</p>");
        Assert.Equal("<p>notice</p>", page.webView.HtmlString);
        Assert.True(page.webView.IsShowing);
        string got = null;
        page.onRecievedMessage = m => got = m;
        // The uniwebview link becomes JSON with the host as action and the query as args, with %20
        // decoded to a space.
        page.webView.Navigate("uniwebview://close?reason=read%20all&id=7");
        JsonData msg = JsonMapper.ToObject(got);
        Assert.Equal("close", (string)msg["action"]);
        Assert.Equal("read all", (string)msg["args"]["reason"]);
        Assert.Equal("7", (string)msg["args"]["id"]);
    }

    [Fact]
    public void PageLoadsItsUrlOrFileAndClosesThroughOnShouldClose()
    {
        // Given a url, the page loads it and ignores its html.
        HTMLSceneManager page = Page("http://127.0.0.1:1/help", "<p>ignored</p>");
        Assert.Equal("http://127.0.0.1:1/help", page.webView.Url);
        page.fileName = "faq.html";
        page.LoadFromFile();
        Assert.EndsWith("/streaming/local_www/faq.html", page.webView.Url);
        page.Hide();
        Assert.False(page.webView.IsShowing);
        bool closed = false;
        page.onShouldClose = () => closed = true;
        // The close request reaches onShouldClose a frame later, and by then the web view is
        // destroyed.
        page.webView.RequestClose();
        Frames(1);
        Assert.True(closed);
        Assert.True(page.webView == null);
    }

    [Fact]
    public void PortraitScreenshotIsSavedTurnedAndTheCallbackGetsTheScreen()
    {
        Screen.width = 64;
        Screen.height = 32;
        string file = Path.Combine(dir, "shot.png");
        Texture2D shot = null, empty = new Texture2D(1, 1);
        // An empty path calls back with null at once; empty starts non-null, so the null check
        // shows the callback ran.
        ScreenShot.Instance.TakeShot("", false, t => empty = t);
        Assert.Null(empty);
        ScreenShot.Instance.TakeShot(file, false, t => shot = t);
        Frames(1);
        byte[] png = File.ReadAllBytes(file);
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, png[..4]);
        // PNG headers hold the width at bytes 16 to 19 and the height at 20 to 23, big-endian, so
        // the 64 by 32 screen is saved turned, 32 wide and 64 tall, while the callback still gets
        // the 64 by 32 texture.
        Assert.Equal(32, png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19]);
        Assert.Equal(64, png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23]);
        Assert.Equal((64, 32), (shot.width, shot.height));
    }

    [Fact]
    public void ListPoolGivesBackAClearedList()
    {
        List<int> list = ListPool<int>.Get();
        list.AddRange(new[] { 1, 2, 3 });
        ListPool<int>.Release(list);
        List<int> again = ListPool<int>.Get();
        // Release then Get hands back the same list, emptied.
        Assert.Same(list, again);
        Assert.Empty(again);
    }

    [Fact]
    public void MiniJsonExtensionsRoundTripATableAndAnswerNullForOtherText()
    {
        Hashtable table = "{\"name\":\"knight\",\"tags\":[\"a\",3,true,null]}".hashtableFromJson().toJson().hashtableFromJson();
        Assert.Equal("knight", table["name"]);
        // Numbers parse as double, so 3 comes back as 3.0.
        Assert.Equal(new ArrayList { "a", 3.0, true, null }, (ArrayList)table["tags"]);
        // Empty text, and text of the wrong JSON kind, give null.
        Assert.Null("".hashtableFromJson());
        Assert.Null("42".arrayListFromJson());
    }

    [Fact]
    public void LayersNameTheProjectsLayers()
    {
        string root = Resources.root;
        // Resources.root is static; it points at the project's Resources folder for the lookup and
        // is put back in finally.
        Resources.root = Host.Repo("src/Resources");
        try { Assert.Equal((8, 9, 10), (Layers.Player, Layers.Obstacles, Layers.Building)); }
        finally { Resources.root = root; }
    }
}
