/*
 * Drives the game's start and hot update end to end against a local file server whose answers are
 * files written under the test's folder, then checks the requests served, the files left in the
 * persistent assets folder and the texts on the update screen. Each test begins from reset static
 * state and a free loopback port, with default site files that report an open server, the same
 * build and asset version 1. Tests that need another answer overwrite those files before calling
 * Boot or Launch. The later tests drive single parts directly: the archive unpacker, the bundle
 * index, the resuming downloader and the download and unpack queues, with Lzma and Archive
 * building the packed input they read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using LitJson;
using SharpCompress.Compressors.LZMA;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The start and the hot update, driven as the game runs them: the boot scene with GameManager, against the
/// server stand-in on 127.0.0.1 serving this test's folder.
/// </summary>
public class UpdateTests : Scene
{
    /// <summary>
    /// Names of files in the assets folder. The server copy under MANIFEST is the packed list of
    /// bundles, and the local file under BACKUP maps each installed name to its hash, which the
    /// update rewrites after installing.
    /// </summary>
    const string MANIFEST = "558d92ccbd792b972abcd7474e9d96dc", BACKUP = "47af772cc4a4ef1532fc4a701b9ea210";
    /// <summary>
    /// Used to reach the private static UpdateEvent field so it can be cleared between tests.
    /// </summary>
    const BindingFlags STATIC = BindingFlags.NonPublic | BindingFlags.Static;
    readonly FileServer server = new FileServer();
    /// <summary>
    /// Gets one "METHOD /path status" entry per request, in arrival order. The lock guards the adds
    /// made by the server's callback while a test reads the list.
    /// </summary>
    readonly List<string> served = new List<string>();
    readonly int port;
    UI_Update screen;

    public UpdateTests()
    {
        ResetStatics();
        // Binding port 0 lets the system pick a free loopback port. The probe is stopped at once
        // so the file server can bind that same number, which every URL in the site files then
        // carries.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        server.served += s => { lock (served) served.Add(s); };
        // Site with an empty path and null content only creates the site folder and returns it,
        // and that folder becomes the server's root.
        server.Start(Site("", null), port);
        // Default answers: the server is open, the server build is 1 to match build_version 1 in
        // the settings, and the asset version is 1, so a plain launch starts the game without
        // downloading anything.
        Site("api/server_state", "{\"e\":0,\"d\":{\"status\":\"Entrance\"}}");
        ServerBuild(1);
        Site("update/android/1.0.0/version", "{\"app_version\":1,\"asset_version\":1}");
        Application.dataPath = Host.Repo("example/Assets");
        ShippedResources();
        Settings(false);
        Host.InstallStreamingAssets();
    }

    public override void Dispose()
    {
        server.Stop();
        ResetStatics();
        base.Dispose();
    }

    /// <summary>The update's static state as a new process has it (Paths inits once a process).</summary>
    static void ResetStatics()
    {
        NewRun();
        AndroidJavaObject.calls.Clear();
        // Clears the handlers that earlier downloaders hooked to the frame event; otherwise a
        // stale handler would run on the next RaiseUpdate.
        typeof(Events).GetField("UpdateEvent", STATIC).SetValue(null, null);
        DecompressManager.Instance.Dispose();
        Singleton<UpdateManager>.Instance.Dispose();
        Singleton<GameMacro>.Instance.Dispose();
        // Reset to a local network so the mobile-data prompt only appears in the test that
        // switches to a carrier network.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    /// <summary>A file the server answers (text or bytes); the full path.</summary>
    string Site(string path, object content)
    {
        string file = Path.Combine(dir, "site", path);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        // Null content only returns the path, which is used for deleting or for the root. A byte
        // array is written as it is; any other content must be a string and is written as UTF-8,
        // and any other type fails the cast.
        if (content != null) File.WriteAllBytes(file, content as byte[] ?? Encoding.UTF8.GetBytes((string)content));
        return file;
    }

    void ServerBuild(int build)
    {
        // The version answer carries the package URL and the update server on this port. A build
        // higher than the settings' build_version of 1 makes the launch ask for an upgrade, as the
        // cases with build 2 show.
        Site("api/get_version", "{\"e\":0,\"d\":{\"url\":\"http://127.0.0.1:" + port + "/app.apk\",\"version\":\"" + build +
            "\",\"update_server\":\"http://127.0.0.1:" + port + "/update\"}}");
    }

    void Settings(bool offline)
    {
        // With offline_mode true the launch contacts no server at all; the theory checks this with
        // an empty served list.
        File.WriteAllText(Path.Combine(Resources.root, "settings.json"), "{\"game_server\":\"http://127.0.0.1:" + port +
            "\",\"offline_mode\":" + (offline ? "true" : "false") + ",\"build_version\":1,\"channel\":\"official\"}");
    }

    /// <summary>The file layout FDecompressLzmaSingleFileTask reads: 5 property bytes, the 8-byte length, the LZMA data.</summary>
    static byte[] Lzma(byte[] data)
    {
        MemoryStream packed = new MemoryStream();
        LzmaStream lzma = new LzmaStream(new LzmaEncoderProperties(), false, packed);
        lzma.Write(data, 0, data.Length);
        // The encoder must be disposed before packed is read, so that it flushes its last
        // compressed bytes into the stream.
        lzma.Dispose();
        // For "new A" this gives the encoder's property bytes, then 5 as an 8-byte long in the
        // machine's byte order, then the compressed bytes.
        return lzma.Properties.Concat(BitConverter.GetBytes((long)data.Length)).Concat(packed.ToArray()).ToArray();
    }

    static byte[] Lzma(string text) { return Lzma(Encoding.UTF8.GetBytes(text)); }

    GameObject Tip { get { return Ui("root_tip"); } }
    GameObject Ui(string path) { return screen.transform.Find(path).gameObject; }
    string Txt(string path) { return Ui(path).GetComponent<Text>().text; }
    /// <summary>
    /// A run counts as done when the update screen is gone, as after the game starts, or when its
    /// tip window is showing, as for any prompt or failure.
    /// </summary>
    bool Done() { return screen == null || Tip.activeSelf; }
    static bool Run(Func<bool> until) { return RunUntil(until, 5000); }
    /// <summary>
    /// Sends a click straight to the button's click handler, with no pointer position or raycast
    /// involved.
    /// </summary>
    static void Click(GameObject button) { ExecuteEvents.Execute(button, new PointerEventData(null), ExecuteEvents.pointerClickHandler); }

    void Boot()
    {
        screen = Host.BuildBootScene();
        // Adding GameManager starts the launch flow on the boot scene that was just built.
        new GameObject("GameManager").AddComponent<GameManager>();
    }

    void Launch()
    {
        Boot();
        Assert.True(Run(Done));
    }

    [Fact]
    public void FirstLaunchOnTheShippedAssetVersionStartsTheGame()
    {
        Launch();

        Assert.True(screen == null);
        Assert.Empty(VersionControl.Instance.abinfo);
        Assert.True(ResourceManager.Instance.isInitilized);
        // Only three requests are made: the state check, the version check and the update server's
        // version file. With equal asset versions no manifest is fetched.
        Assert.Equal(new[] { "GET /api/server_state 200", "POST /api/get_version 200", "GET /update/android/1.0.0/version 200" }, served);
        // The map of installed files is written empty, because nothing was installed.
        Assert.Equal("{}", File.ReadAllText(Paths.assetsPath + BACKUP));
        Assert.Equal(1, PlayerPrefs.GetInt("game_build")); // the asset version, as the next launch reads it
    }

    [Theory]
    [InlineData("Maintenance", false, 1, false, null)]
    [InlineData("Maintenance", true, 1, false, "started")]
    [InlineData("Entrance", false, 2, false, "A new version of the game is out. Please upgrade.")]
    [InlineData("Maintenance", false, 2, true, "started")]
    [InlineData(null, false, 1, false, "Cannot reach the server. Please check the network.")]
    public void ServerStateDecidesWhetherTheUpdateGoesOn(string status, bool whitelisted, int serverBuild, bool offline, string outcome)
    {
        // Still written when status is null (as the string "null"); the next line then deletes it,
        // so the server answers that path with 404.
        Site("api/server_state", "{\"e\":0,\"d\":{\"status\":\"" + status + "\",\"whitelist\":" + whitelisted.ToString().ToLower() + "}}");
        if (status == null) File.Delete(Site("api/server_state", null));
        ServerBuild(serverBuild);
        Settings(offline);
        Boot();
        // When no outcome is expected the flow stops quietly after its first request, so waiting
        // ends as soon as anything is served. The 200 extra frames that follow show that nothing
        // more happens.
        Run(() => Done() || served.Count > 0 && outcome == null);
        RunUntil(() => false, 200);

        if (outcome == null)
        {
            Assert.False(Tip.activeSelf);
            Assert.Null(VersionControl.Instance.abinfo);
            Assert.Equal(new[] { "GET /api/server_state 200" }, served);
        }
        else if (outcome == "started")
            Assert.True(screen == null && VersionControl.Instance.abinfo != null);
        else
            Assert.Equal(outcome, Txt("root_tip/txt_content"));
        // Offline mode skips every request, even when the server is in maintenance and has a newer
        // build.
        if (offline) Assert.Empty(served);
        // Without a state answer the check is made five times, each answered 404, before the
        // network message shows.
        if (status == null) Assert.Equal(Enumerable.Repeat("GET /api/server_state 404", 5), served);
    }

    [Theory]
    [InlineData(false, false)]
    [InlineData(true, false)]
    [InlineData(false, true)]
    [InlineData(false, false, true)] // C's packed data is cut short: its unpacking fails, and the update ends as failed
    public void NewerAssetsAreDownloadedUnpackedAndRecorded(bool mobile, bool oneMissing, bool corrupt = false)
    {
        string assets = Path.Combine(Application.persistentDataPath, "assets");
        Directory.CreateDirectory(assets);
        // Installed before the update: A as a1 and B as b1, marked by the prefs below as a later
        // launch of build 1.
        File.WriteAllText(Path.Combine(assets, BACKUP), "{\"A\":\"a1\",\"B\":\"b1\"}");
        File.WriteAllText(Path.Combine(assets, MANIFEST), "[]");
        File.WriteAllText(Path.Combine(assets, "a1"), "old A");
        File.WriteAllText(Path.Combine(assets, "b1"), "old B");
        PlayerPrefs.SetInt("game_version", 1);
        PlayerPrefs.SetInt("is_first_launch", 0);
        PlayerPrefs.SetInt("game_build", 1);
        Site("update/android/1.0.0/version", "{\"app_version\":1,\"asset_version\":2}");
        Site("update/android/1.0.0/a2", Lzma("new A"));
        Site("update/android/1.0.0/c1", corrupt ? Lzma("new C").Take(16).ToArray() : Lzma("new C"));
        // The new list replaces A with a2, adds C and drops B. The optional D has no file on the
        // server, so asking for it gets 404.
        Site("update/android/1.0.0/" + MANIFEST, Lzma("[{\"name\":\"A\",\"hash\":\"a2\",\"size\":5,\"zip_size\":60000000},{\"name\":\"C\",\"hash\":\"c1\",\"size\":5}" +
            (oneMissing ? ",{\"name\":\"D\",\"hash\":\"d1\",\"size\":5}]" : "]")));
        if (mobile) Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;

        Launch();
        // Over mobile data the launch stops at the prompt before any asset is fetched; pressing OK
        // lets it go on.
        if (mobile)
        {
            Assert.Equal("The update is large. Continue over mobile data, or switch to Wi-Fi?", Txt("root_tip/txt_content"));
            Assert.False(File.Exists(Path.Combine(assets, "c1")));
            Click(Ui("root_tip/btn_ok"));
            Assert.True(Run(Done));
        }

        Assert.Equal("new A", File.ReadAllText(Path.Combine(assets, "a2")));
        if (!corrupt) Assert.Equal("new C", File.ReadAllText(Path.Combine(assets, "c1")));
        // b1 (dropped) is deleted and nothing packed is left; a1 (replaced) stays, as the code leaves it.
        Assert.Equal(new[] { BACKUP, MANIFEST, "a1", "a2", "c1" }.Order(), Directory.GetFiles(assets).Select(Path.GetFileName).Order());
        Dictionary<string, string> installed = JsonMapper.ToObject<Dictionary<string, string>>(File.ReadAllText(Path.Combine(assets, BACKUP)));
        // A corrupt C is left out of the map, so a later launch does not count it as installed.
        Assert.Equal(corrupt ? new Dictionary<string, string> { { "A", "a2" } } : new Dictionary<string, string> { { "A", "a2" }, { "C", "c1" } }, installed);
        // Four requests for d1, all answered 404, before the update ends as failed.
        Assert.Equal(oneMissing ? 4 : 0, served.Count(s => s == "GET /update/android/1.0.0/d1 404"));
        if (oneMissing || corrupt) Assert.Equal("The update could not be downloaded. Please try again later.", Txt("root_tip/txt_content"));
        else Assert.True(screen == null);
    }

    [Fact]
    public void UpgradeDownloadsThePackageResumingAPartialFileAndHandsItToTheInstaller()
    {
        // Byte values follow their offsets modulo 256, so data appended at a wrong offset would
        // not match.
        byte[] package = Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray();
        Site("app.apk", package);
        ServerBuild(2);
        Launch();
        byte[] partial = Enumerable.Repeat((byte)7, 1200).ToArray();
        // Written after the upgrade prompt shows and before OK is pressed, so the download finds a
        // partial file of 1200 bytes of value 7.
        File.WriteAllBytes(Paths.archivePath + ".tmp", partial);

        Click(Ui("root_tip/btn_ok"));
        Assert.True(Run(() => AndroidJavaObject.calls.Count > 0));

        // The resumed file keeps the 1200 local bytes and appends the server's bytes from offset
        // 1200, which shows the partial file was reused rather than fetched again.
        Assert.Equal(partial.Concat(package.Skip(1200)), File.ReadAllBytes(Paths.archivePath));
        Assert.Equal("com.melrinia.base.Device.installApplication(" + Paths.archivePath + ")", AndroidJavaObject.calls.Single());
        // 206 is Partial Content, the answer to a range request.
        Assert.Contains("GET /app.apk 206", served);
        Assert.True(Run(() => screen == null));
    }

    [Fact]
    public void UpdateScreenShowsLocalizedStepsAndAFailureWindowWithTheCalledBackButtons()
    {
        Host.BuildBootScene();
        screen = Host.BuildBootScene(); // a second screen replaces the first, whose destroy comes at the frame's end
        Frames(1);
        UI_Update.SetUpdateStateText(EUpdateStep.Prestart);
        Assert.Equal("Checking the game version...", Txt("txt_state"));
        // 3 of 4 gives 75.00% and a slider value of 0.75; Installing takes a single fraction, so
        // 0.5 shows 50.00%.
        UI_Update.SetUpdateStateText(EUpdateStep.Downlading, 3f, 4f);
        Assert.Equal("Downloading 75.00%", Txt("txt_state"));
        Assert.Equal(0.75f, Ui("slider/progress").GetComponent<Slider>().value);
        UI_Update.SetUpdateStateText(EUpdateStep.Installing, 0.5f);
        Assert.Equal("Installing 50.00%", Txt("txt_state"));
        UI_Update.SetUpdateStateText(EUpdateStep.InstallApk);
        Assert.Equal("Installing the new version...", Txt("txt_state"));
        UI_Update.SetUpdateStateText(EUpdateStep.InitialGame);
        Assert.Equal("Starting the game...", Txt("txt_state"));
        UI_Update.SetUpdateStateText(EUpdateStep.Max);
        // Max clears the text and hides the slider.
        Assert.Equal("", Txt("txt_state"));
        Assert.False(Ui("slider").activeSelf);

        int ok = 0, cancel = 0;
        // With one callback the cancel button is hidden and OK is labelled Quit.
        UI_Update.ShowFailureWindow(EUpdateResult.disk_not_enough, () => ok++);
        Assert.Equal(new[] { "Not enough free storage for the update.", "Quit" }, new[] { Txt("root_tip/txt_content"), Txt("root_tip/btn_ok/txt_ok") });
        Assert.False(Ui("root_tip/btn_cancel").activeSelf);
        Click(Ui("root_tip/btn_ok"));
        // The window closes on the first click, so the second click does not run the callback
        // again.
        Click(Ui("root_tip/btn_ok"));
        Assert.Equal(1, ok);
        Assert.False(Tip.activeSelf);

        // With two callbacks a cancel button labelled Wi-Fi shows, and clicking it runs only the
        // cancel callback.
        UI_Update.ShowFailureWindow(EUpdateResult.use_wifi, () => ok++, () => cancel++);
        Assert.Equal("Wi-Fi", Txt("root_tip/btn_cancel/txt_cancel"));
        Click(Ui("root_tip/btn_cancel"));
        Assert.Equal(new[] { 1, 1 }, new[] { ok, cancel });
        Assert.False(Tip.activeSelf);

        // A callback that opens the window again leaves it open, with the new message.
        UI_Update.ShowFailureWindow(EUpdateResult.bind_server_failure, () => UI_Update.ShowFailureWindow(EUpdateResult.download_failure, () => ok++));
        Click(Ui("root_tip/btn_ok"));
        Assert.True(Tip.activeSelf);
        Assert.Equal("The update could not be downloaded. Please try again later.", Txt("root_tip/txt_content"));
    }

    /// <summary>
    /// Before packing, the layout is: an int count of entries, then for each entry the path length
    /// as an int, the UTF-8 path, the data length as a long, and the data. Archive("a.txt","alpha")
    /// gives 1, 5, "a.txt", 5L, "alpha". An odd number of arguments fails when reading the text
    /// that is missing.
    /// </summary>
    static byte[] Archive(params string[] pathsAndTexts)
    {
        MemoryStream s = new MemoryStream();
        s.Write(BitConverter.GetBytes(pathsAndTexts.Length / 2));
        for (int i = 0; i < pathsAndTexts.Length; i += 2)
        {
            byte[] path = Encoding.UTF8.GetBytes(pathsAndTexts[i]), data = Encoding.UTF8.GetBytes(pathsAndTexts[i + 1]);
            s.Write(BitConverter.GetBytes(path.Length));
            s.Write(path);
            s.Write(BitConverter.GetBytes((long)data.Length));
            s.Write(data);
        }
        return Lzma(s.ToArray());
    }

    [Fact]
    public void ArchiveUnpacksEveryFileAndRefusesAnEntryOutsideItsFolder()
    {
        string pack = Path.Combine(dir, "pack"), output = Path.Combine(dir, "out");
        string big = new string('x', 2500);
        // The second entry is a multi-kilobyte file inside the subfolder lua, so the folder has to
        // be created and the long data copied whole.
        File.WriteAllBytes(pack, Archive("a.txt", "alpha", "lua/main.lua", big));
        DecompressLZMATask task = new DecompressLZMATask(pack, output);
        task.Begin();
        Assert.True(SpinWait.SpinUntil(() => task.State == EDecompressState.Finsh, 5000));
        Assert.Equal("alpha", File.ReadAllText(Path.Combine(output, "a.txt")));
        Assert.Equal(big, File.ReadAllText(Path.Combine(output, "lua/main.lua")));
        // The two counters report files written and the total count from the archive's header.
        Assert.Equal(new[] { 2, 2 }, new[] { task.FileWriteCount, task.FileTotalCount });

        // A stream given no output folder unpacks into the current one.
        string cwd = Directory.GetCurrentDirectory();
        Directory.SetCurrentDirectory(output);
        task = new DecompressLZMATask(new MemoryStream(Archive("s.txt", "3")));
        task.Begin();
        bool finished = SpinWait.SpinUntil(() => task.State == EDecompressState.Finsh, 5000);
        // The working folder is restored before the assert, so a timeout does not leave the
        // process inside output.
        Directory.SetCurrentDirectory(cwd);
        Assert.True(finished);
        Assert.Equal("3", File.ReadAllText(Path.Combine(output, "s.txt")));

        // On its thread the refusal would end the process: run the same work here to see it.
        task = new DecompressLZMATask(new MemoryStream(Archive("ok.txt", "1", "../evil.txt", "2")), output);
        // Calling decompress by reflection runs it on the test thread, and reflection wraps its
        // IOException in a TargetInvocationException.
        Exception refused = Assert.Throws<TargetInvocationException>(() => typeof(DecompressLZMATask).GetMethod("decompress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(task, null));
        Assert.IsType<IOException>(refused.InnerException);
        Assert.False(File.Exists(Path.Combine(dir, "evil.txt")));
        // The entry before the refused one is already written, so entries are handled in order and
        // work stops at the first refusal.
        Assert.Equal(1, task.FileWriteCount);
    }

    [Fact]
    public void BundleIndexMapsAssetsScenesAndDependencies()
    {
        Paths.Init();
        // Three bundles: type 1 is the static one and type 2 is a scene, and ui/panel has a
        // parent, ui/gone, that is not in the list.
        File.WriteAllText(Paths.assetsPath + MANIFEST, "[" +
            "{\"hash\":\"h1\",\"name\":\"ui/common\",\"bundle_type\":1,\"includes\":[\"Assets/UI/a.png\"]}," +
            "{\"hash\":\"h2\",\"name\":\"ui/panel\",\"includes\":[\"Assets/UI/panel.prefab\"],\"parents\":[\"ui/common\",\"ui/gone\"]}," +
            "{\"hash\":\"h3\",\"name\":\"scenes_level1.unity\",\"bundle_type\":2,\"includes\":[\"Assets/Scenes/level1.unity\"],\"parents\":[\"ui/common\"]}]");
        VersionControl vc = VersionControl.Instance;
        vc.Init();

        Assert.Equal(new[] { "h1" }, vc.STATIC_BUNDLES);
        // The scene's asset is keyed by its bare name, level1, without folder or extension.
        Assert.Equal(new[] { "h1", "h2", "h3" }, new[] { vc.asset2Bundle["Assets/UI/a.png"], vc.asset2Bundle["Assets/UI/panel.prefab"], vc.asset2Bundle["level1"] });
        Assert.Equal(new[] { "h3", "h2", "ui/panel" }, new[] { vc.GetBundleHashName("level1"), vc.GetBundleHashName("ui/panel"), vc.GetBundleName("h2") });
        // A parent that is not in the list keeps its place as null among the dependencies.
        Assert.Equal(new[] { "h1", null }, vc.GetBundleDepends("h2"));
        Assert.Equal(new[] { "h1" }, vc.GetBundleDepends("h3"));
        Assert.Empty(vc.GetBundleDepends("h1"));
    }

    [Theory]
    [InlineData(false, 4, false, "GET /f 206")] // without resume a stale partial file is dropped
    [InlineData(true, 5000, false, "GET /f 416,GET /f 206")] // a failed range drops the partial file: the retry starts over
    [InlineData(false, 0, true, "")] // a file already there is not fetched
    [InlineData(true, 1200, false, null)] // a server that ignores the range sends the whole file, which replaces the partial data
    public void DownLoaderRetriesResumesAndSkips(bool resume, int partial, bool present, string requests)
    {
        byte[] data = Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray();
        Site("f", data);
        // For the case that ignores ranges, the file server is replaced by a listener that answers
        // one request with the whole body and then closes. Because of this, served stays empty.
        if (requests == null)
        {
            server.Stop();
            HttpListener whole = new HttpListener();
            whole.Prefixes.Add("http://127.0.0.1:" + port + "/");
            whole.Start();
            whole.BeginGetContext(r => { HttpListenerResponse rsp = whole.EndGetContext(r).Response; rsp.ContentLength64 = data.Length; rsp.OutputStream.Write(data); rsp.Close(); whole.Close(); }, null);
        }
        string file = Path.Combine(dir, "f");
        // The partial file is filled with zeros, so keeping any of it would make the final content
        // differ.
        if (partial > 0) File.WriteAllBytes(file + ".tmp", new byte[partial]);
        if (present) File.WriteAllBytes(file, data);
        DownLoader loader = new DownLoader("http://127.0.0.1:" + port + "/f", file, 1, resume, 0, null, true);
        // Waits until the loader finishes or fails. Each failure must be accepted by Retry, and
        // waiting then starts again until the loader reaches Finshed or the wait times out.
        while (SpinWait.SpinUntil(() => loader.state >= EDownLoadState.Finshed, 5000) && loader.state == EDownLoadState.Exception)
            Assert.True(loader.Retry());

        Assert.Equal(EDownLoadState.Finshed, loader.state);
        Assert.Equal(data, File.ReadAllBytes(file));
        Assert.False(File.Exists(file + ".tmp"));
        // In the 416 case the partial file already holds all 5000 bytes, so a range starting at
        // its end cannot be served. The retry asks again from the start, and that request is
        // answered with 206.
        Assert.Equal(requests ?? "", string.Join(",", served));
        int calls = 0;
        loader.handler = l => calls++;
        Events.RaiseUpdate();
        Assert.Equal(1, calls); // hooked to the frame once, however often it was retried
    }

    [Fact]
    public void DownloadManagerRunsQueuedWorkOnUpdateInTenSlots()
    {
        DownloadManager manager = new DownloadManager();
        Queue<Action> queue = (Queue<Action>)typeof(DownloadManager).GetField("actionQueue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
        ManualResetEventSlim gate = new ManualResetEventSlim();
        int done = 0;
        // Twelve actions that block on the gate, so slots stay busy until it is set.
        for (int i = 0; i < 12; i++) manager.Request(() => { gate.Wait(); Interlocked.Increment(ref done); });
        Assert.Equal(12, queue.Count);
        manager.Update();
        manager.Update();
        // After two updates ten actions hold the ten slots and two remain queued, because no slot
        // has freed up yet.
        Assert.Equal(2, queue.Count);
        gate.Set();
        Assert.True(SpinWait.SpinUntil(() => { manager.Update(); return done == 12; }, 5000));

        // Work that throws frees its slot: ten throwing actions, then one more still runs.
        for (int i = 0; i < 10; i++) manager.Request(() => throw new IOException("locked"));
        manager.Request(() => Interlocked.Increment(ref done));
        Assert.True(SpinWait.SpinUntil(() => { manager.Update(); return done == 13; }, 5000));
    }

    [Fact]
    public void QueuedUnpackWaitsForTheUpdateEventAndAMissingFileFinishesWithAnError()
    {
        string src = Path.Combine(dir, "h.tmp"), to = Path.Combine(dir, "h");
        File.WriteAllBytes(src, Lzma("bundle"));
        // Ten failing jobs are queued ahead of the unpack, so the task can only go ahead once
        // update events have pumped the queue past them.
        for (int i = 0; i < 10; i++) DecompressManager.Instance.Join(() => throw new IOException("disk full"));
        FDecompressLzmaSingleFileTask task = new FDecompressLzmaSingleFileTask(src, to, true);
        task.Decompress();
        Thread.Sleep(100);
        // Without update events the unpack does not finish, even after 100 milliseconds.
        Assert.False(task.isFinished);
        Assert.True(SpinWait.SpinUntil(() => { Events.RaiseUpdate(); return task.isFinished; }, 5000));
        // The task is named after the output file, and errmsg stays null on success.
        Assert.Equal(new[] { "h", null, "bundle" }, new[] { task.name, task.errmsg, File.ReadAllText(to) });
        // Both the source and the intermediate .7z copy are removed once unpacking succeeds.
        Assert.False(File.Exists(src) || File.Exists(Path.Combine(dir, "h.7z")));

        task = new FDecompressLzmaSingleFileTask(src, to, true);
        // The source was deleted by the first run, so this call finishes at once with the "File
        // not exist" message.
        task.Decompress();
        Assert.Equal("File not exist", task.isFinished ? task.errmsg : null);

        // Packed data cut short: the task finishes with the decoder's error and its copy is released and deleted.
        File.WriteAllBytes(src, Lzma("bundle").Take(16).ToArray());
        task = new FDecompressLzmaSingleFileTask(src, to, false);
        task.Decompress();
        Assert.True(task.isFinished && task.errmsg != null);
        Assert.False(File.Exists(src) || File.Exists(Path.Combine(dir, "h.7z")));
    }
}
