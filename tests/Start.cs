using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A new start of the program for each test: a clean engine, its own PlayerPrefs folder, the player's scene set-ups.</summary>
public abstract class StartTest : IDisposable
{
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "drone-tests", Guid.NewGuid().ToString("N"));

    protected StartTest()
    {
        Engine.Reset();
        Application.persistentDataPath = dataPath;
        Debug.Lines.Clear();
        Scenes.Register();
    }

    /// <summary>Starts the program as the player does: the first scene, then frames.</summary>
    protected static void Launch() => SceneManager.LoadNow(Scenes.First);

    /// <summary>Ends this run and starts the program again on the same PlayerPrefs file.</summary>
    protected void Restart()
    {
        Engine.Reset();
        PlayerPrefs.Reload();
        Launch();
    }

    protected static string Scene => SceneManager.GetActiveScene().name;

    protected static void RunUntilScene(string name, int maxFrames = 2000) =>
        Assert.True(Engine.RunUntil(() => Scene == name, maxFrames), "scene " + name + " not reached; now " + Scene);

    public virtual void Dispose()
    {
        Engine.Reset();
        if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
    }
}
