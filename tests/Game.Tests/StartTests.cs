/*
 * Drives the game from launch through the main menu's gate ring, gate repairs, the loading screen,
 * the first-launch intro and story levels, checking scenes, prefs, menus and popups on the way.
 * The constructor subscribes scenes.Add to Host.SceneLoaded and Dispose removes it, so during one
 * test scenes records each scene loaded, in order; tests clear it before a stretch whose loads
 * they compare. The helpers walk the ring by left swipes, wait for a tutorial step before swiping,
 * read a gate's tap text and press popup buttons; the waiting helpers fail the test when their
 * frame limit runs out.
 */
using System.Collections.Generic;
using System.Linq;
using LevelDecoder;
using Soldevia;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Prefs = Soldevia.PlayerPrefs;

/// <summary>The start, the loading screen, the intro, the gate ring, gate repair, a story level.</summary>
public class StartTests : GameTest
{
    /// <summary>
    /// Looked up on each use, so after a scene change it reads the component of whichever camera is
    /// then the main one.
    /// </summary>
    static MainMenu Menu { get { return Camera.main.GetComponent<MainMenu>(); } }

    /// <summary>The scenes loaded during the test, in order.</summary>
    readonly List<string> scenes = new List<string>();

    public StartTests()
    {
        // Adds each loaded scene's name to the list for the rest of this test.
        Host.SceneLoaded += scenes.Add;
    }

    public override void Dispose()
    {
        // Unsubscribed before the base cleanup, so a later test's scene loads are not added to
        // this instance's list.
        Host.SceneLoaded -= scenes.Add;
        base.Dispose();
    }

    [Fact]
    public void StartReachesMainMenuWithGatesAndFirstRunIntroScreen()
    {
        if (Relaunch()) return;
        StartGame();
        // Launch passes through exactly these three scenes, in this order.
        Assert.Equal(new[] { "SplashScreen", "LoadingScreen", "MainMenu" }, scenes);

        Gates gates = GameObject.FindGameObjectWithTag("Gates").GetComponent<Gates>();
        Assert.Same(gates, Menu.gates);
        Assert.Equal(0, gates.CurrentGate.GateId);
        // The ring wraps: the gate before gate 0 is the Gates transform's child at index 7.
        Assert.Same(gates.transform.GetChild(7).GetComponent<Gate>(), gates.CurrentGate.PrevGate);
        // A first launch starts with FirstRun 0, the spiral symbol and the endless gate open, one
        // level of chapter 1 and no fragments.
        Assert.Equal(0, Prefs.FirstRun);
        Assert.True(Prefs.IsSymbolUnlocked(SymbolDetection.Power.SPIRAL));
        Assert.True(Prefs.IsInfinityUnlocked());
        Assert.Equal(1, Prefs.GetUnlockedLevels(1, 1));
        Assert.Equal(0, Prefs.StoryFragments);
        // A first run shows the StartJourney screen and has the intro sequence running.
        Assert.True(InGameGUI.Instance.transform.FindChild("StartJourney").gameObject.activeSelf);
        Assert.True(PlayerRunStats.introSequenceRunning);
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), source => source.name == "SpiralwaysTheme" && source.isPlaying);
        AssertNoExceptions();
    }

    [Fact]
    public void LoadingScreenCarriesLevelDataToLevelAndBackToMainMenu()
    {
        if (Relaunch()) return;
        StartGame();
        // Cleared so only the loads from here on are compared.
        scenes.Clear();
        // The cost is raised once before the trip, and inside the Level scene it reads 1.
        Prefs.IncreaseRejuvenateCost();

        // The loading screen is given both the target scene and the level to carry into it.
        LoadingScreen.enterToLoadingScreen("Level", "Story/1-1");
        RunUntilScene("Level");
        Assert.Equal(new[] { "LoadingScreen", "Level" }, scenes);
        Assert.Equal(GameSettings.Scenes.MainMenu, LoadingScreen.previousScene);
        // The level file's text reaches the Level scene through Cloud.
        Assert.Equal(Resources.Load<TextAsset>("Levels/Story/1-1").text, Cloud.Instance.levelData);
        Assert.Equal("Story/1-1", Cloud.Instance.levelName);
        Assert.False(InGameGUI.Instance.transform.FindChild("StartJourney").gameObject.activeSelf);
        Assert.Equal(0, Prefs.ShowStartScreen);
        Assert.Equal(1, Prefs.RejuvenateCost);
        Host.RunFrames(60);

        LoadingScreen.enterToLoadingScreen("MainMenu");
        RunUntilScene("MainMenu");
        Host.RunFrames(30);
        // Each trip passes through the loading screen: two trips give four loads.
        Assert.Equal(new[] { "LoadingScreen", "Level", "LoadingScreen", "MainMenu" }, scenes);
        Assert.Equal(GameSettings.Scenes.Level, LoadingScreen.previousScene);
        Assert.NotNull(Menu.gates.CurrentGate);
        AssertNoExceptions();
    }

    [Fact]
    public void FirstLaunchIntroTeachesSwipesAndJumpsThenReturnsToMainMenuWithFirstRunSet()
    {
        if (Relaunch()) return;
        StartGame();
        // A tap on the first-run screen starts the intro level.
        TouchScreen(0);
        RunUntilScene("Level");
        Assert.Equal("endlessIntroNewInfinity", Cloud.Instance.levelName);
        Assert.True(PlayerRunStats.introSequenceRunning);

        SwipeWhenRunnerWaits(Tutorial.Step.SwipeLeft, -300, 0);
        SwipeWhenRunnerWaits(Tutorial.Step.SwipeRight, 300, 0);
        // The intro asks for two jumps, so the Jump step is waited for twice.
        SwipeWhenRunnerWaits(Tutorial.Step.Jump, 0, 300);
        SwipeWhenRunnerWaits(Tutorial.Step.Jump, 0, 300);
        Assert.Equal(2, PlayerRunStats.LaneChanges);
        Assert.Equal(2, PlayerRunStats.Jumps);
        // Once she has landed the altar shows the shield; a tap takes it, and she draws it when the runner waits.
        Assert.True(Host.RunUntil(() => InGameGUI.Instance.transform.Cast<Transform>().Any(t => t.name == "PopUpCollectSymbol(Clone)"), 300), "no shield shown");
        // The tap takes the shield from the altar.
        TouchScreen(0);
        // The cave shakes: the camera rolls from side to side.
        Assert.True(Host.RunUntil(() => Camera.main.transform.localEulerAngles.z > 0.5f && Camera.main.transform.localEulerAngles.z < 359.5f, 30), "no shake");
        // A downward swipe at the DrawTriangle step, before the triangle is drawn.
        SwipeWhenRunnerWaits(Tutorial.Step.DrawTriangle, 0, -300);
        Assert.True(Prefs.IsSymbolUnlocked(SymbolDetection.Power.TRIANGLE_DEFENCE));
        Draw(Triangle);
        Assert.True(PlayerController.Instance.SymbolPowers.IsActive(SymbolDetection.Power.TRIANGLE_DEFENCE));
        // FirstRun turns to 1 when the intro's end is reached, up to 1800 frames.
        Assert.True(RunClosingCards(() => Prefs.FirstRun == 1, 1800), "EndIntro not reached");
        Assert.True(Prefs.IntroSequenceCompleted);
        Assert.False(PlayerRunStats.introSequenceRunning);

        // Past the intro's own pieces a hit is no longer forgiven (before, she gets up again): once something
        // stops her the continue offer shows and, left unanswered, times out into one trip back to the main menu.
        Assert.True(RunClosingCards(() => PlayerController.IsAlive != PlayerController.LiveState.Alive
            && PlayerMovement.Instance.Distance > EnvironmentState.Instance.TrackExpander.PiecesFromFileEndedAt, 3000), "nothing in her lane");
        Assert.True(Host.RunUntil(() => MenuManager.Instance.IsMenuEnabled(Soldevia.Menu.Type.Rejuvenate), 120));
        // Cleared so only the loads caused by the timed-out offer are compared.
        scenes.Clear();
        // No answer is given to the offer, so the return to the main menu comes from its timeout
        // alone.
        RunUntilScene("MainMenu");
        Host.RunFrames(30);
        // One trip only: a single loading screen, then the main menu.
        Assert.Equal(new[] { "LoadingScreen", "MainMenu" }, scenes);
        Assert.Equal(1, Prefs.FirstRun);
        Assert.False(InGameGUI.Instance.transform.FindChild("StartJourney").gameObject.activeSelf);
        // A card left up when the run ended took its tap with it: a tap in the main menu reaches no card.
        TouchScreen(0);
        // Ten frames let a late reaction to the tap surface as an exception below.
        Host.RunFrames(10);
        AssertNoExceptions();
    }

    [Fact]
    public void SwipesWalkAroundTheGateRingAndBackKeyQuits()
    {
        if (Relaunch()) return;
        ReturningPlayer();
        StartGame();
        Gates gates = Menu.gates;
        Assert.Equal(0, gates.CurrentGate.GateId);
        // A returning player's input is not blocked at launch.
        Assert.False(Gestures.Instance.InputBlocked());
        Assert.False(InGameGUI.Instance.transform.FindChild("StartJourney").gameObject.activeSelf);

        // A left swipe moves the current gate from 0 to 1.
        TouchScreen(-300);
        Assert.Equal(1, gates.CurrentGate.GateId);
        TouchScreen(-300);                          // still walking to gate 1: refused
        Assert.Equal(1, gates.CurrentGate.GateId);
        WalkToGate();
        // After the walk ends a right swipe goes back to gate 0.
        TouchScreen(300);
        WalkToGate();
        TouchScreen(300);                           // the ring wraps from the infinity gate to chapter 7
        Assert.Equal(7, gates.CurrentGate.GateId);
        // The chapter follows the gate she stands at.
        Assert.Equal(7, PlayerRunStats.chapter);

        // The back key opens one quit popup; accepting it requests the quit.
        Input.PressKey("escape");
        Host.Frame();
        Assert.Equal(1, Popup.PopupCount);
        Press(Popup.PopupStack[0], "AcceptMessageButton");
        Assert.True(Application.QuitRequested);
        // The gate she stood at is saved as her last gate.
        Assert.Equal(7, Prefs.GetLastGate());
        Assert.Equal(1, Prefs.ShowStartScreen);
        AssertNoExceptions();
    }

    [Fact]
    public void FixingSecondGateSpendsFragmentsAndUnlocksChapter()
    {
        if (Relaunch()) return;
        ReturningPlayer();
        // Exactly gate 2's fix cost, so a paid fix leaves 0.
        Prefs.StoryFragments = Gates.GateFixCosts[2];
        StartGame();
        Gate gate = GoToGate(2);
        Assert.Equal("TAP TO FIX", TapText(gate));

        // A tap on a broken gate opens a confirmation popup before anything is spent.
        TouchScreen(0);
        Assert.Equal(1, Popup.PopupCount);
        Press(Popup.PopupStack[0], "AcceptMessageButton");
        Assert.Equal(0, Prefs.StoryFragments);
        Assert.Equal(1, Prefs.GetUnlockedLevels(1, 2));
        Assert.Equal("Story/2-1", gate.SelectedLevel);
        Assert.Equal("TAP TO ENTER", TapText(gate));
        // Fixing one gate leaves the next still broken.
        Assert.Equal("TAP TO FIX", TapText(gate.NextGate));
        AssertNoExceptions();
    }

    [Fact]
    public void GateFixShortOfFragmentsOffersBundleAndUnpaidPurchaseUnlocksNothing()
    {
        if (Relaunch()) return;
        ReturningPlayer();
        // Chapter 2 is open, so gate 3 is the next one to fix.
        Prefs.UnlockLevel(1, 2, 1);
        Prefs.StoryFragments = 6;
        StartGame();
        GoToGate(3);

        TouchScreen(0);
        Assert.Equal(1, Popup.PopupCount);
        // The 14 is gate 3's fix cost less the 6 banked.
        Assert.Equal("You are missing 14 Story Fragments.\nBuy storyfragments_50 for ?",
            Popup.PopupStack[0].transform.FindChild("MessageDescription").GetComponent<UnityEngine.UI.Text>().text);
        Press(Popup.PopupStack[0], "AcceptMessageButton");
        // Accepting the purchase without a payment leaves the bank at 6 and chapter 3 locked.
        Assert.Equal(6, Prefs.StoryFragments);
        Assert.Equal(0, Prefs.GetUnlockedLevels(1, 3));

        TouchScreen(-300);                          // chapter 4 while chapter 3 is broken: no offer
        WalkToGate();
        TouchScreen(0);
        // A tap on gate 4 with chapter 3 still broken opens no popup at all.
        Assert.Equal(0, Popup.PopupCount);
        Assert.Equal(0, Prefs.GetUnlockedLevels(1, 4));
        AssertNoExceptions();
    }

    [Fact]
    public void LevelSelectOnFirstGateStartsStoryLevelOneWhoseGuidesAreTappedAwayOnTheWayHome()
    {
        if (Relaunch()) return;
        ReturningPlayer();
        UIGuideHandler.GuideTexts[] levelGuides = { UIGuideHandler.GuideTexts.CompletedLevel, UIGuideHandler.GuideTexts.NewChallenge, UIGuideHandler.GuideTexts.NextLevel };
        // The three level guides are marked unshown, so they show again after the level.
        foreach (UIGuideHandler.GuideTexts guide in levelGuides) Prefs.SetUIGuideTextShown((int)guide, false);
        StartGame();
        GoToGate(1);

        // A tap on the fixed first gate opens the level select for chapter 1.
        TouchScreen(0);
        LevelIntroMenu intro = (LevelIntroMenu)MenuManager.enabledMenu;
        Assert.Equal(Soldevia.Menu.Type.LevelIntro, intro.type);
        Assert.Equal(1, PlayerRunStats.chapter);
        Assert.Equal(0, intro.LoadedLevelIndex);
        Assert.Equal("Story/1-1", Cloud.Instance.levelName);
        Assert.Equal("Level 1-1", intro.transform.Find("LevelDescriptionBg/LevelDescriptionText").GetComponent<UnityEngine.UI.Text>().text);

        // With only chapter 1 open, Forward goes straight to the level with no items menu.
        intro.transform.Find("ControlButtons/ForwardButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        RunUntilScene("Level");
        Host.RunFrames(30);
        Assert.Equal(Resources.Load<TextAsset>("Levels/Story/1-1").text, Cloud.Instance.levelData);
        Assert.Equal(LevelType.Story, Loader.levelToLoad.meta.type);
        Assert.Equal(1, PlayerRunStats.level);
        Assert.True(Prefs.PlayerStartedFirstRun);
        Assert.True(PlayerMovement.Instance.Distance > 0);

        // The level select's pick is no longer selected once the screen is touched: the guides
        // after the level close on taps, and back home the ring turns.
        Assert.True(RunClosingCards(() => PlayerRunStats.levelCompleted, 4000), "level 1-1 not completed");
        // The reward popup is closed before the guides are awaited.
        CollectRewardFragments();
        Assert.True(Host.RunUntil(() => UIGuide.UIGuideActive, 600), "no guide after the level");
        // One tap per guide, each after 60 frames.
        for (int i = 0; i < levelGuides.Length; i++)
        {
            Host.RunFrames(60);
            Tap();
        }
        Assert.False(UIGuideHandler.Instance.uiGuideRunning);
        Assert.All(levelGuides, guide => Assert.True(Prefs.UIGuideTextShown((int)guide)));
        // The intro menu kept from before the level is used to go back home.
        intro.transform.Find("ControlButtons/BackButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        RunUntilScene("MainMenu");
        Host.RunFrames(30);
        TouchScreen(-300);
        // A left swipe from gate 1 reaches gate 2, so the ring turns again after the level.
        Assert.Equal(2, Menu.gates.CurrentGate.GateId);
        AssertNoExceptions();
    }

    [Fact]
    public void PlayOnceChapterTwoIsOpenGoesThroughCharmPick()
    {
        if (Relaunch()) return;
        ReturningPlayer();
        // With chapter 2 open, Forward passes through the items menu before the level.
        Prefs.UnlockLevel(1, 2, 1);
        StartGame();
        GoToGate(1);
        TouchScreen(0);

        MenuManager.enabledMenu.transform.Find("ControlButtons/ForwardButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        ItemsMenu items = (ItemsMenu)MenuManager.enabledMenu;
        Assert.Equal(Soldevia.Menu.Type.Items, items.type);
        // The items menu opens while still in the MainMenu scene; only LoadLevel leaves it.
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        items.LoadLevel();
        RunUntilScene("Level");
        Assert.Equal("Story/1-1", Cloud.Instance.levelName);
        AssertNoExceptions();
    }

    [Fact]
    public void LevelSelectOpensOnTheNewestLevelWhichRunsToItsEndAndItsGathererChallengeCountsHerMythions()
    {
        if (Relaunch()) return;
        ReturningPlayer();
        // Chapter 2 has two levels open, so 2-2 is her newest.
        Prefs.UnlockLevel(1, 2, 2);
        // Her last challenge of 2-2 is the master gatherer's.
        Prefs.SetCompletedQuests("LevelQuests_M1G2L2_", new[] { (int)Quests.QuestID.CompleteLevel, (int)Quests.QuestID.TheShield, (int)Quests.QuestID.WingedLeap });
        StartGame();
        GoToGate(2);
        TouchScreen(0);
        LevelIntroMenu intro = (LevelIntroMenu)MenuManager.enabledMenu;
        // The level select opens on her newest level, which came without a file.
        Assert.Equal("Story/2-2", Cloud.Instance.levelName);
        intro.transform.Find("ControlButtons/ForwardButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        ((ItemsMenu)MenuManager.enabledMenu).LoadLevel();
        RunUntilScene("Level");

        Assert.True(RunClosingCards(() => PlayerRunStats.levelCompleted, 4000), "level 2-2 not completed");
        // She ends on the level's end piece, so the run went to its end.
        Assert.True(PlayerController.Instance.CurrentTrack.IsEndPiece);
        Assert.True(LevelData.levelQuests[0][1][1].IsQuestCompleted((int)Quests.QuestID.MasterGatherer));
        // Completing 2-2 opens a third level of chapter 2.
        Assert.Equal(3, Prefs.GetUnlockedLevels(1, 2));
        AssertNoExceptions();
    }

    /// <summary>Runs until the tutorial shows the step and the runner has stopped for it, then swipes dx to the side and dy up.</summary>
    static void SwipeWhenRunnerWaits(Tutorial.Step step, float dx, float dy)
    {
        // Both must hold at once: the step is shown and she has stopped for it.
        Assert.True(Host.RunUntil(() => Tutorial.Instance.CurrentStep == step && PlayerMovement.Instance.Speed == 0, 900), "runner not waiting for " + step);
        TouchScreen(dx, dy);
    }

    /// <summary>Runs until the player has walked to the current gate's walk point.</summary>
    static void WalkToGate()
    {
        // Within 1 unit of the walk point counts as arrived.
        Assert.True(Host.RunUntil(() => Vector3.Distance(PlayerController.Instance.playerTransform.position, PlayerMovement.Instance.mainMenuPosition.position) < 1f, 600));
    }

    /// <summary>Walks leftwards round the ring to the gate with this id.</summary>
    static Gate GoToGate(int id)
    {
        // Left swipes only, one gate per walk: from gate 0, GoToGate(2) takes two swipes, 0 to 1
        // to 2.
        while (Menu.gates.CurrentGate.GateId != id)
        {
            TouchScreen(-300);
            WalkToGate();
        }
        return Menu.gates.CurrentGate;
    }

    static string TapText(Gate gate)
    {
        // The gate's prompt is read from its TitleCanvas's TapText.
        return gate.transform.FindChild("TitleCanvas").FindChild("TapText").GetComponent<UnityEngine.UI.Text>().text;
    }

    /// <summary>Presses a popup's button as a person would.</summary>
    static void Press(GameObject popup, string button)
    {
        popup.transform.FindChild("ButtonGroup").FindChild(button).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        // One frame lets the click's effects take hold before the caller checks them.
        Host.Frame();
    }
}

