using System;
using System.IO;
using System.Reflection;
using UnityEngine;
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
}
