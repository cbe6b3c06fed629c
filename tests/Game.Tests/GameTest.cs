using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The game keeps its state in statics and singletons, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: each test is a launch of its own (a fresh copy of the game's assemblies, so
/// no static state carries over), with the scenes of the start registered and a data folder of its
/// own; helpers to run the game as the start does and to drive it where a touch would.
/// </summary>
public abstract class GameTest : IDisposable
{
    /// <summary>True inside a test's own launch; the outer instance only hands the test over.</summary>
    static readonly bool Launched = AssemblyLoadContext.GetLoadContext(typeof(GameTest).Assembly) != AssemblyLoadContext.Default;

    protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        if (Launched) GameScenes.Setup(DataFolder);
    }

    /// <summary>
    /// Every test starts with <c>if (Relaunch()) return;</c>: outside its own launch this runs the
    /// calling test in one and returns true.
    /// </summary>
    protected bool Relaunch([CallerMemberName] string test = "")
    {
        if (Launched) return false;
        Launch launch = new Launch(Path.GetDirectoryName(GetType().Assembly.Location));
        try
        {
            Type type = launch.LoadFromAssemblyName(GetType().Assembly.GetName()).GetType(GetType().FullName, true);
            IDisposable instance = (IDisposable)Activator.CreateInstance(type);
            try
            {
                Task run = type.GetMethod(test).Invoke(instance, null) as Task;
                if (run != null) run.GetAwaiter().GetResult();
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            finally
            {
                instance.Dispose();
            }
        }
        finally
        {
            launch.Unload();
        }
        return true;
    }

    /// <summary>A launch: the game, the stand-ins, the start and these tests loaded afresh.</summary>
    sealed class Launch : AssemblyLoadContext
    {
        static readonly string[] own = { "Game", "Stubs", "Example", "Game.Tests" };
        readonly string folder;

        public Launch(string folder) : base(true) { this.folder = folder; }

        protected override Assembly Load(AssemblyName name)
        {
            return Array.IndexOf(own, name.Name) >= 0 ? LoadFromAssemblyPath(Path.Combine(folder, name.Name + ".dll")) : null;
        }
    }

    public virtual void Dispose()
    {
        if (!Launched) return;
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

    /// <summary>A player back after the intro who has seen every guide of the menus.</summary>
    protected static void ReturningPlayer()
    {
        Soldevia.PlayerPrefs.FirstRun = 1;
        foreach (int guide in Enum.GetValues(typeof(UIGuideHandler.GuideTexts))) Soldevia.PlayerPrefs.SetUIGuideTextShown(guide);
        Soldevia.PlayerPrefs.PlayerEnteredFirstGate = Soldevia.PlayerPrefs.PlayerStartedFirstRun = Soldevia.PlayerPrefs.PlayerSelectedNextLevel = true;
    }

    /// <summary>
    /// A returning player with the level open starts the game, then the level as the menus do:
    /// MainMenu.OpenLevelSelect sets the run stats, LevelIntroMenu.ShowLevelInfo parses the level,
    /// LevelIntroMenu.LoadLevel loads it.
    /// </summary>
    protected void PlayStoryLevel(int chapter, int level)
    {
        ReturningPlayer();
        Soldevia.PlayerPrefs.UnlockLevel(1, chapter, level);
        StartGame();
        PlayerRunStats.mythology = 1;
        PlayerRunStats.chapter = chapter;
        PlayerRunStats.level = level;
        Soldevia.Cloud.Instance.levelName = LevelData.levels[chapter][level - 1];
        LevelDecoder.Core.Clear();
        LevelDecoder.Core.ParseLevelData("Levels/" + Soldevia.Cloud.Instance.levelName);
        Difficulty.Instance.Reset();
        PlayerRunStats.ResetRunStats();
        LoadingScreen.enterToLoadingScreen("Level", Soldevia.Cloud.Instance.levelName);
        RunUntilScene("Level");
    }

    /// <summary>Presses a button of the popup on top, as a person would.</summary>
    protected static void PressPopup(string button)
    {
        Popup.PopupStack[Popup.PopupStack.Count - 1].transform.Find("ButtonGroup/" + button).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
    }

    /// <summary>Presses Collect on the popup of the story fragments that ends the level's reward.</summary>
    protected static void CollectRewardFragments()
    {
        Transform popup = null;
        Assert.True(Host.RunUntil(() => (popup = InGameGUI.Instance.transform.Cast<Transform>().FirstOrDefault(t => t.name == "PopupCollectRewardFragment(Clone)")) != null, 600), "no collect popup");
        popup.Find("ButtonGroup/Collect").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
    }

    protected static string PopupTitle()
    {
        return Popup.PopupStack[Popup.PopupStack.Count - 1].transform.Find("MessageTitle").GetComponent<UnityEngine.UI.Text>().text;
    }

    protected static void AssertNoExceptions()
    {
        Assert.True(Host.Exceptions.Count == 0, Host.Exceptions.Count == 0 ? "" : Host.Exceptions[0].ToString());
    }

    /// <summary>A finger put down mid-screen and lifted dx pixels to the side and dy up (0, 0: a tap), through the engine's touch input.</summary>
    protected static void TouchScreen(float dx, float dy = 0)
    {
        Vector2 start = new Vector2(Screen.width / 2, Screen.height / 2);
        Input.SetTouches(new Touch { phase = TouchPhase.Began, position = start });
        Host.Frame();
        Input.SetTouches(new Touch { phase = TouchPhase.Ended, position = start + new Vector2(dx, dy) });
        Host.Frame();
        Input.SetTouches();
    }

    /// <summary>A tap on the screen, read by Gestures; later than a double-tap window after the last one.</summary>
    protected static void Tap()
    {
        TouchScreen(0);
        Host.RunFrames(20);
    }

    /// <summary>Two taps in quick succession, which Gestures reads as a double tap.</summary>
    protected static void DoubleTap()
    {
        TouchScreen(0);
        Host.RunFrames(3);
        TouchScreen(0);
    }

    /// <summary>Runs until the condition holds; a tap closes an element's introduction card when it shows, as the player would.</summary>
    protected static bool RunClosingCards(Func<bool> condition, int maxFrames)
    {
        return Host.RunUntil(() =>
        {
            if (IntroduceElement.Instance.IntroductionInProgress && InGameGUISwitcher.Instance.GetHUD(InGameGUISwitcher.HUD.Introduction).activeSelf) Tap();
            return condition();
        }, maxFrames);
    }

    /// <summary>The shield's triangle on the 1080×1920 screen (y up), a touch sample every 25 px.</summary>
    protected static readonly List<Vector2> Triangle = Polyline(new Vector2(240, 1300), new Vector2(840, 1300), new Vector2(540, 700), new Vector2(240, 1300));

    /// <summary>The corners joined by touch samples 25 px apart at most.</summary>
    protected static List<Vector2> Polyline(params Vector2[] corners)
    {
        List<Vector2> points = new List<Vector2> { corners[0] };
        for (int c = 1; c < corners.Length; c++)
        {
            int steps = Mathf.CeilToInt(Vector2.Distance(corners[c - 1], corners[c]) / 25f);
            for (int i = 1; i <= steps; i++) points.Add(Vector2.Lerp(corners[c - 1], corners[c], (float)i / steps));
        }
        return points;
    }

    /// <summary>Puts a stroke's touches on the screen frame by frame, then lifts the finger.</summary>
    protected static void Draw(List<Vector2> stroke)
    {
        for (int i = 0; i < stroke.Count; i++)
        {
            Input.SetTouches(new Touch { position = stroke[i], phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved });
            Host.Frame();
        }
        Input.SetTouches(new Touch { position = stroke[stroke.Count - 1], phase = TouchPhase.Ended });
        Host.Frame();
        Input.SetTouches();
        Host.Frame();
    }
}
