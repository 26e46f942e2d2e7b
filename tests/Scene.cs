using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on an empty scene with its own data folder, as a fresh start of the game would.
/// </summary>
public abstract class Scene : IDisposable
{
    protected readonly string dir;

    protected Scene()
    {
        Engine.Reset();
        dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Application.persistentDataPath = Path.Combine(dir, "persistent");
        Application.temporaryCachePath = Path.Combine(dir, "cache");
        Application.streamingAssetsPath = Path.Combine(dir, "streaming");
        Application.dataPath = Path.Combine(dir, "data");
        Screen.width = 1280;
        Screen.height = 720;
    }

    public virtual void Dispose()
    {
        Engine.Reset();
        try { Directory.Delete(dir, true); } catch (IOException) { }
    }

    /// <summary>Paths and VersionControl keep their first set-up for the whole process: start them afresh,
    /// as a new run of the game does.</summary>
    protected static void NewRun()
    {
        typeof(Paths).GetField("bInited", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        typeof(Paths).GetProperty("rootPath").SetValue(null, null);
        typeof(Singleton<VersionControl>).GetField("m_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    protected static void Frames(int count, float deltaTime = 1f / 30f)
    {
        for (int i = 0; i < count; i++) Engine.RunFrame(deltaTime);
    }

    /// <summary>Runs frames until <paramref name="until"/> holds or <paramref name="maxFrames"/> have run; tells whether it
    /// held. Long runs sleep a little each frame, so that downloads and unpacking on other threads go on.</summary>
    protected static bool RunUntil(Func<bool> until, int maxFrames, float deltaTime = 1f / 30f)
    {
        for (int i = 0; i < maxFrames && !until(); i++)
        {
            Engine.RunFrame(deltaTime);
            if (maxFrames > 100) Thread.Sleep(1);
        }
        return until();
    }

    /// <summary>Points Resources at a copy of the game's shipped src/Resources in this test's folder.</summary>
    protected void ShippedResources()
    {
        Resources.root = Path.Combine(dir, "res");
        Directory.CreateDirectory(Resources.root);
        foreach (string file in Directory.GetFiles(Host.Repo("src/Resources")))
            File.Copy(file, Path.Combine(Resources.root, Path.GetFileName(file)));
    }

    /// <summary>A UI object (a RectTransform) under <paramref name="parent"/>, with the given components.</summary>
    protected static GameObject Ui(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    /// <summary>A UI object of size w x h placed at (x, y) from its anchors, then given the components.</summary>
    protected static GameObject Ui(string name, Transform parent, float x, float y, float w, float h, params Type[] components)
    {
        GameObject go = Ui(name, parent);
        RectTransform rt = (RectTransform)go.transform;
        rt.anchoredPosition = new Vector2(x, y);
        rt.sizeDelta = new Vector2(w, h);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    protected static GameObject Inactive(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    /// <summary>Sets a serialized field, as loading the scene or prefab would.</summary>
    protected static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>Sends an event to the raycast's hit, or to its nearest parent that handles it, as the input module does.</summary>
    protected static void Send<T>(GameObject hit, BaseEventData data, ExecuteEvents.EventFunction<T> f) where T : IEventSystemHandler
    {
        for (Transform t = hit != null ? hit.transform : null; t != null && !ExecuteEvents.Execute(t.gameObject, data, f); t = t.parent) { }
    }

    /// <summary>Runs <paramref name="action"/> and gives the console lines written meanwhile: Debug writes each message
    /// as one, an error's after "[Error] ".</summary>
    protected static string[] Logged(Action action)
    {
        TextWriter stdout = Console.Out;
        Lines lines = new Lines();
        Console.SetOut(lines);
        try { action(); }
        finally { Console.SetOut(stdout); }
        return lines.ToArray();
    }

    sealed class Lines : TextWriter
    {
        readonly List<string> lines = new List<string>();
        public override Encoding Encoding { get { return Encoding.UTF8; } }
        public override void WriteLine(string value) { lock (lines) lines.Add(value); }
        public string[] ToArray() { lock (lines) return lines.ToArray(); }
    }
}
