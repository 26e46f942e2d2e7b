// The host: plays the part of Unity's player (in the editor). It sets the engine's paths and screen, builds the boot scene (the
// update screen and GameManager) and runs frames until the update has finished. `Example [WORK_FOLDER]`; the game
// server named in src/Resources/settings must be running (stubs/Server on example/server).
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    public static int Main(string[] args)
    {
        string work = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "game-example"));
        Application.persistentDataPath = Path.Combine(work, "persistent");
        Application.temporaryCachePath = Path.Combine(work, "temp");
        Application.streamingAssetsPath = Path.Combine(work, "streaming");
        Application.dataPath = Repo("example/Assets"); // the project's Assets folder, where the Lua sources lie
        Resources.root = Repo("src/Resources");
        InstallStreamingAssets();
        Screen.width = 1280;
        Screen.height = 720;

        UI_Update screen = BuildBootScene();
        new GameObject("GameManager").AddComponent<GameManager>();
        GameObject tip = screen.transform.Find("root_tip").gameObject;
        while (screen != null && !Application.isQuitting && !tip.activeSelf)
        {
            Engine.RunFrame(1f / 30f);
            Thread.Sleep(10);
        }
        PlayerPrefs.Save(); // as Unity does on quitting
        // A console has nobody to press the failure window's buttons: its message ends the run.
        if (screen != null) Console.WriteLine("update stopped: " + tip.transform.Find("txt_content").GetComponent<Text>().text);
        else Console.WriteLine("update finished: the game has started");
        return screen == null ? 0 : 1;
    }

    /// <summary>A path in the repository, found upwards from the program's folder.</summary>
    public static string Repo(string relative)
    {
        for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            if (Directory.Exists(Path.Combine(dir.FullName, "src", "Resources"))) return Path.Combine(dir.FullName, relative);
        throw new DirectoryNotFoundException(relative);
    }

    /// <summary>Copies the game's shipped streaming assets into Application.streamingAssetsPath, as installing the app would.</summary>
    public static void InstallStreamingAssets()
    {
        Directory.CreateDirectory(Application.streamingAssetsPath);
        foreach (string file in Directory.GetFiles(Repo("src/StreamingAssets")))
            File.Copy(file, Path.Combine(Application.streamingAssetsPath, Path.GetFileName(file)), true);
    }

    /// <summary>The boot scene's update screen, with its serialized fields set as loading the scene sets them before Awake.</summary>
    public static UI_Update BuildBootScene()
    {
        GameObject root = new GameObject("UI_Update", typeof(RectTransform), typeof(Canvas));
        root.SetActive(false);
        UI_Update screen = root.AddComponent<UI_Update>();
        GameObject tip = Child("root_tip", root);
        GameObject slider = Child("slider", root);
        Set(screen, "root_tip", tip);
        Set(screen, "slider", slider);
        Set(screen, "progress", Child("progress", slider, typeof(Slider)).GetComponent<Slider>());
        Set(screen, "txt_state", Child("txt_state", root, typeof(Text)).GetComponent<Text>());
        Set(screen, "txt_content", Child("txt_content", tip, typeof(Text)).GetComponent<Text>());
        foreach (string name in new[] { "ok", "cancel" })
        {
            GameObject button = Child("btn_" + name, tip, typeof(Image), typeof(Button));
            Set(screen, "btn_" + name, button.GetComponent<Button>());
            Set(screen, "txt_" + name, Child("txt_" + name, button, typeof(Text)).GetComponent<Text>());
        }
        root.SetActive(true);
        return screen;
    }

    static GameObject Child(string name, GameObject parent, params Type[] components)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent.transform, false);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    static void Set(UI_Update screen, string field, object value)
    {
        typeof(UI_Update).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(screen, value);
    }
}
