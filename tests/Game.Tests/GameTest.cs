using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The game keeps its state in statics and singletons, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: a fresh stand-in engine with the scenes of the start registered and a data
/// folder of its own; helpers to run the game as the start does and to drive it where a touch would.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        GameScenes.Setup(DataFolder);
    }

    public virtual void Dispose()
    {
        Application.Quit();
        Host.Reset();
        try { Directory.Delete(DataFolder, true); } catch (IOException) { }
    }

    /// <summary>The start: the first scene up to a running main menu.</summary>
    protected void StartGame()
    {
        Host.LoadFirstScene("SplashScreen");
        RunUntilScene("MainMenu");
        Host.RunFrames(30);
    }

    protected void RunUntilScene(string scene, int maxFrames = 600)
    {
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == scene, maxFrames), "scene " + scene + " not reached");
    }

    /// <summary>The loaded cloud service object, as the splash screen makes it.</summary>
    protected static Soldevia.Cloud CreateCloud()
    {
        UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/SoldeviaCloud"));
        return Soldevia.Cloud.Instance;
    }

    protected static void AssertNoExceptions()
    {
        Assert.True(Host.Exceptions.Count == 0, Host.Exceptions.Count == 0 ? "" : Host.Exceptions[0].ToString());
    }
}
