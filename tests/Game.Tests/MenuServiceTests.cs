/*
 * Drives the game's menus through their own buttons, toggles and serialized fields, then checks
 * what the services behind them leave in the preferences, the popup stack and the URLs opened. The
 * cases are a free charm with no ad loaded, a cancelled sign-in, invites and shares while signed
 * out, the rate prompt, settings kept across a restart, the guide flow, the intro's swipe step and
 * an element's first introduction. Menus are fetched by type from the menu manager, and private
 * fields are read by reflection. Opened URLs are caught by redirecting console output, where each
 * one is printed after a fixed mark.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Prefs = Soldevia.PlayerPrefs;
using Type = Soldevia.Menu.Type;

/// <summary>Ads, Facebook, sharing, the rate prompt, settings, tutorials and guides.</summary>
public class MenuServiceTests : GameTest
{
    /// <summary>
    /// Looks the menu up by its type and casts it; if T does not match the menu's class, the cast
    /// throws instead of returning null.
    /// </summary>
    static T Menu<T>(Type type) where T : Soldevia.Menu
    {
        return (T)MenuManager.Instance.GetMenu(type);
    }

    /// <summary>A serialized reference of a menu that the scene would have wired to its button or toggle.</summary>
    static T Wired<T>(object menu, string field)
    {
        // Reads a non-public instance field by name; GetField returns null for a misspelt name, so
        // GetValue then throws and the test fails at the lookup.
        return (T)menu.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(menu);
    }

    /// <summary>The URLs the action opens (the stand-in prints each one).</summary>
    static string[] OpenedUrls(Action action)
    {
        // Kept so the original writer can be restored, whatever the action does.
        TextWriter console = Console.Out;
        StringWriter written = new StringWriter();
        Console.SetOut(written);
        // The finally puts the console back even if the action throws, so later output is not
        // swallowed into this buffer.
        try { action(); }
        finally { Console.SetOut(console); }
        const string mark = "[engine] OpenURL: ";
        // Splits on newlines, keeps only lines starting with the mark, then strips the mark and
        // any trailing carriage return. For example, the mark followed by a URL and \r yields just
        // the URL. Other log lines are dropped, and an action that opens nothing gives an empty
        // array.
        return written.ToString().Split('\n').Where(l => l.StartsWith(mark)).Select(l => l.Substring(mark.Length).TrimEnd('\r')).ToArray();
    }

    static int[] GuidesShown()
    {
        // The shown guides are stored as an int array under one preference key; the tests compare
        // it, in order, with guide enum values.
        return PlayerPrefsX.GetIntArray("UIGuidesShown");
    }

    /// <summary>First launch: the tap on the start screen runs the intro level.</summary>
    void StartIntroRun()
    {
        // On a fresh launch, a touch with no swipe offset on the start screen leaves the menu; the
        // level scene gets up to 2000 frames to load.
        StartGame();
        TouchScreen(0);
        RunUntilScene("Level", 2000);
    }

    [Fact]
    public void FreeCharmsWithNoAdLoadedGiveNothing()
    {
        if (Relaunch()) return;
        StartGame();
        // Two frames let the shop build its lists before its rows are read.
        MenuManager.Instance.EnableMenu(Type.Items);
        Host.RunFrames(2);
        ScrollRectList charms = Menu<ItemsMenu>(Type.Items).transform.Find("tabContent0").GetComponent<ScrollRectList>();
        // The first row of the charms tab is the free charm, priced FREE.
        Transform free = charms.ScrollItems[0].container;
        Assert.Equal("FREE", free.Find("ItemBuyButton/ItemButtonContent/ItemPrice").GetComponent<Text>().text);

        // With no ad loaded, pressing it returns nothing that could grant a reward.
        free.Find("ItemBuyButton").GetComponent<Button>().onClick.Invoke();
        Host.RunFrames(2);

        // The ad that never loaded is never shown nor closed: no charm, no currency, no countdown.
        foreach (Item.ID id in new[] { Item.ID.MYTHION_MAGNET, Item.ID.FLASHFREEZE, Item.ID.GHOSTFORM, Item.ID.WINGEDLEAP })
            Assert.Equal(0, UnityEngine.PlayerPrefs.GetInt("PowerUp_" + (int)id + "Count"));
        Assert.Equal(0, Prefs.Mythions);
        Assert.Equal(0, Prefs.StoryFragments);
        Assert.Equal("FREE", free.Find("ItemBuyButton/ItemButtonContent/ItemPrice").GetComponent<Text>().text);
        AssertNoExceptions();
    }

    [Fact]
    public void FacebookSignInIsCancelledAndTheGameStaysSignedOut()
    {
        if (Relaunch()) return;
        StartGame();
        SettingsMenu settings = Menu<SettingsMenu>(Type.Settings);
        // ToggleMenu opens the settings, whose connect button still shows its signed-out text.
        settings.ToggleMenu();
        Host.RunFrames(2);
        Transform connect = settings.transform.Find("Settings/ConnectFacebookButton");
        Assert.Equal("Connect to Facebook", connect.Find("Text").GetComponent<Text>().text);

        // The press raises the login flag at once; the cancelled answer arrives during the frames
        // after it.
        connect.GetComponent<Button>().onClick.Invoke();
        Assert.True(Soldevia.Social.Instance.loginPressed);
        Host.RunFrames(2);

        Assert.False(Soldevia.Social.Instance.loginPressed);
        Assert.Equal("Connect to Facebook", connect.Find("Text").GetComponent<Text>().text);
        // The restore button stays non-interactive while the game is signed out.
        Assert.False(settings.transform.Find("Settings/RestoreButton").GetComponent<Button>().interactable);
        AssertNoExceptions();
    }

    [Fact]
    public void InviteAndSharesGiveNothingWhileSignedOutAndTheTweetOpensItsIntent()
    {
        if (Relaunch()) return;
        StartGame();
        RankingMenu ranking = Menu<RankingMenu>(Type.Ranking);
        ranking.ToggleMenu();
        Host.RunFrames(2);
        // Transform.Find also finds inactive children, so the hidden invite can still be pressed.
        Transform invite = ranking.transform.Find("InviteFacebookFriends");

        // Signed out, the invite is hidden; a press would send it on the next GUI pass, which the SDK answers cancelled.
        Assert.False(invite.gameObject.activeSelf);
        invite.Find("InviteButton").GetComponent<Button>().onClick.Invoke();
        Host.RunFrames(2);
        Assert.Equal(0, Prefs.StoryFragments);
        // Even cancelled, the invite is recorded as first sent, while the fragment balance stays
        // at 0.
        Assert.True(Prefs.FriendInviteFirstSent);

        // Sharing and recommending while signed out only ask for a login, which is cancelled.
        Soldevia.Social.Instance.PostOnFacebookFeed(new Uri("http://example.com/score"), "Score", "My score");
        Assert.True(Soldevia.Social.Instance.loginPressed);
        // With the settings open and two frames run, the pending login has been answered and the
        // flag is clear again.
        Menu<SettingsMenu>(Type.Settings).ToggleMenu();
        Host.RunFrames(2);
        Assert.False(Soldevia.Social.Instance.loginPressed);
        // Recommending while signed out leaves no login pending and opens no popup.
        Soldevia.Social.Instance.RecommendGameToFriends();
        Host.RunFrames(2);
        Assert.False(Soldevia.Social.Instance.loginPressed);
        Assert.Equal(0, Popup.PopupCount);
        Assert.Equal(0, Prefs.StoryFragments);

        // Only the tweet button opens a URL here. The capture must hold exactly one tweet intent,
        // with the hash sign encoded as %23 and spaces as +.
        string[] urls = OpenedUrls(() => ranking.transform.Find("TweetButton").GetComponent<Button>().onClick.Invoke());
        Assert.Equal(new[] { "http://twitter.com/intent/tweet?text=Check+out+%23Spiralways&lang=en" }, urls);
        AssertNoExceptions();
    }

    /// <summary>The seventh level start (the intro run), then back to the main menu through the pause menu.</summary>
    void StartSeventhLevelAndReturn()
    {
        StartGame();
        // Six levels started before (set after the first launch, which starts from fresh preferences).
        Prefs.LevelsStarted = 6;
        // This tap runs the intro level, which becomes the seventh counted start.
        TouchScreen(0);
        RunUntilScene("Level", 2000);
        Host.RunFrames(30);
        // Thirty frames into the level, the start has been counted: 6 + 1 = 7.
        Assert.Equal(7, Prefs.LevelsStarted);
        InGameGUI.Instance.Pause();
        // Leaving from the pause menu asks for confirmation in a popup, which is accepted before
        // the main menu loads.
        InGameGUI.Instance.GoToMainMenu();
        PressPopup("AcceptMessageButton");
        RunUntilScene("MainMenu", 2000);
        // Five frames give the main menu time to put up the rate prompt.
        Host.RunFrames(5);
    }

    [Fact]
    public void RatePromptAfterSevenLevelStartsOpensTheStoreAndMarksTheGameRated()
    {
        if (Relaunch()) return;
        StartSeventhLevelAndReturn();
        Assert.Equal("Like the game?", PopupTitle());
        // By the time the prompt is shown, the start counter has dropped from 7 back to 0.
        Assert.Equal(0, Prefs.LevelsStarted);

        // Accepting opens the store page, and that is the only URL captured.
        string[] urls = OpenedUrls(() => PressPopup("AcceptMessageButton"));

        Assert.Equal(new[] { "https://play.google.com/store/apps/details?id=com.namidagames.spiralways" }, urls);
        // Accepting also stores GameRated as 1 and empties the popup stack.
        Assert.Equal(1, Prefs.GameRated);
        Assert.Equal(0, Popup.PopupCount);
        AssertNoExceptions();
    }

    [Fact]
    public void RatePromptPutOffLaterLeavesTheGameUnrated()
    {
        if (Relaunch()) return;
        StartSeventhLevelAndReturn();

        // The third option puts the rating off: no URL opens, GameRated stays 0 and the popup
        // closes.
        string[] urls = OpenedUrls(() => PressPopup("ThirdOptionMessageButton"));

        Assert.Empty(urls);
        Assert.Equal(0, Prefs.GameRated);
        Assert.Equal(0, Popup.PopupCount);
        AssertNoExceptions();
    }

    [Fact]
    public async Task SettingsAreSavedAndReadBackAfterARestart()
    {
        if (Relaunch()) return;
        // A player past the intro (the first launch starts from fresh preferences).
        UnityEngine.PlayerPrefs.SetInt("FirstRun", 1);
        StartGame();
        SettingsMenu settings = Menu<SettingsMenu>(Type.Settings);
        settings.ToggleMenu();
        Host.RunFrames(2);
        // Music and sound effects start out enabled.
        Assert.True(Wired<Toggle>(settings, "enableMusicToggle").isOn);
        Assert.True(Wired<Toggle>(settings, "enableSoundFxToggle").isOn);

        // Assigning isOn raises the toggles' change events, as a tap on them would.
        Wired<Toggle>(settings, "enableMusicToggle").isOn = false;
        Wired<Toggle>(settings, "enableSoundFxToggle").isOn = false;
        Wired<Toggle>(settings, "enablePushNotifications").isOn = false;
        // After the push toggle is switched off, its handler is called directly; its result shows
        // in the cloud PushData object checked below.
        settings.EnablePushNotifications();
        // A slider value of 0.5 leaves the listener at 0.25, so the listener volume is not the
        // slider value itself (here 0.5 × 0.5).
        settings.ChangeVolume(0.5f);
        Host.RunFrames(5);

        Assert.Equal(0.25f, AudioListener.volume);
        // Single throws unless exactly one PushData object exists in the cloud.
        Parse.ParseObject push = (await Parse.ParseObject.GetQuery("PushData").FindAsync()).Single();
        Assert.False(push.Get<bool>("PushEnabled"));
        // Credits and help open as in-game menus, while terms of service open a URL.
        Wired<Button>(settings, "creditsButton").onClick.Invoke();
        Assert.True(MenuManager.Instance.IsMenuEnabled(Type.Credits));
        Wired<Button>(settings, "helpButton").onClick.Invoke();
        Assert.True(MenuManager.Instance.IsMenuEnabled(Type.Help));
        Assert.Equal(new[] { "http://support.gamestudio.example/tos/" }, OpenedUrls(() => Wired<Button>(settings, "tosButton").onClick.Invoke()));
        AssertNoExceptions();

        // Quit and start again on the same data folder.
        Application.Quit();
        GameScenes.Setup(DataFolder);
        StartGame();
        settings = Menu<SettingsMenu>(Type.Settings);
        settings.ToggleMenu();
        Host.RunFrames(2);

        // All three toggles come back switched off.
        Assert.False(Wired<Toggle>(settings, "enableMusicToggle").isOn);
        Assert.False(Wired<Toggle>(settings, "enableSoundFxToggle").isOn);
        Assert.False(Wired<Toggle>(settings, "enablePushNotifications").isOn);
        // The theme music source is searched among inactive children too, and it is muted because
        // music was turned off.
        Assert.True(AudioManager.Instance.GetComponentsInChildren<AudioSource>(true).Single(s => s.name == "SpiralwaysTheme").mute);
        AssertNoExceptions();
    }

    [Fact]
    public void UIGuideFlowMarksEachGuideShownAsItIsClosed()
    {
        if (Relaunch()) return;
        // A player back from the intro run.
        UnityEngine.PlayerPrefs.SetInt("FirstRun", 1);
        StartGame();
        // A returning player gets up to 900 frames for the first guide to appear; at that point
        // nothing is recorded as shown.
        Assert.True(Host.RunUntil(() => UIGuideHandler.Instance.uiGuideRunning, 900), "no guide shown");
        Assert.Empty(GuidesShown());

        // Each tap closes the guide on screen; the third shows the finger to swipe to the next gate.
        Host.RunFrames(60);
        // Each tap comes 60 frames after the last, so the guide on screen is fully up before it is
        // tapped.
        TouchScreen(0);
        Host.RunFrames(60);
        TouchScreen(0);
        Host.RunFrames(60);
        // After two taps, exactly the welcome and story-fragment guides are recorded, in that
        // order, and the flow is still running on the gate guide.
        Assert.Equal(new[] { (int)UIGuideHandler.GuideTexts.WelcomeEve, (int)UIGuideHandler.GuideTexts.StoryFragments }, GuidesShown());
        Assert.True(UIGuideHandler.Instance.uiGuideRunning);

        // A swipe, not a tap, closes the gate guide, and that guide is then recorded as well.
        TouchScreen(-700);
        Host.RunFrames(60);
        Assert.Contains((int)UIGuideHandler.GuideTexts.FirstGate, GuidesShown());
        AssertNoExceptions();
    }

    [Fact]
    public void GuidesAlreadyShownAreSkipped()
    {
        if (Relaunch()) return;
        UnityEngine.PlayerPrefs.SetInt("FirstRun", 1);
        StartGame();
        // The guide is marked shown before a flow made of only that guide starts.
        Prefs.SetUIGuideTextShown((int)UIGuideHandler.GuideTexts.DareFriend, true);

        UIGuideHandler.Instance.StartGuideFlow(new[] { (int)UIGuideHandler.GuideTexts.DareFriend });
        Host.RunFrames(2);

        // The flow had nothing left to show: it ended at once and gave input back.
        Assert.False(UIGuide.UIGuideActive);
        Assert.False(UIGuideHandler.Instance.uiGuideRunning);
        AssertNoExceptions();
    }

    [Fact]
    public void IntroRunTeachesASwipeAndStopsTheRunnerUntilItIsDone()
    {
        if (Relaunch()) return;
        StartIntroRun();
        // Waits up to 900 frames for the tutorial to reach its left-swipe step with the runner at
        // speed zero.
        Assert.True(Host.RunUntil(() => Tutorial.Instance.CurrentStep == Tutorial.Step.SwipeLeft && PlayerMovement.Instance.Speed == 0, 900), "no swipe step");
        Transform guide = InGameGUI.Instance.transform.Find("AliveGUI/Tutorial/SwipeLeft");
        Assert.True(guide.gameObject.activeSelf);
        Assert.Equal("SWIPE LEFT", InGameGUI.Instance.GetCustomText());
        // The distance at the stop is kept so that the runner moving on can be proved afterwards.
        float stoppedAt = PlayerMovement.Instance.Distance;

        // A negative offset answers the left-swipe step.
        TouchScreen(-600);
        Host.RunFrames(30);

        // The step is done: its guide is hidden and the runner goes on.
        Assert.Equal(Tutorial.Step.Wait, Tutorial.Instance.CurrentStep);
        Assert.False(guide.gameObject.activeSelf);
        Assert.True(PlayerMovement.Instance.Distance > stoppedAt);
        AssertNoExceptions();
    }

    [Fact]
    public void FirstSightingOfAnElementPausesShowsItsCardAndMarksItIntroduced()
    {
        if (Relaunch()) return;
        StartIntroRun();
        Host.RunFrames(10);
        Transform player = PlayerController.Instance.playerTransform;
        // A bare object named and tagged Tenglin is placed 120 units ahead along the runner's
        // forward axis; the card later shows this name.
        GameObject tenglin = new GameObject("Tenglin");
        tenglin.tag = "Tenglin";
        tenglin.transform.position = player.position + player.forward * 120;
        // It is not yet introduced, so starting the introduction will show its card.
        Assert.False(IntroduceElement.Instance.IsElementIntroduced(tenglin));

        // What an enemy does once the runner comes within sight of it.
        IntroduceElement.Instance.StartIntroduction(tenglin.transform);
        // The distance when the introduction starts; it must not change while the card is up.
        float pausedAt = PlayerMovement.Instance.Distance;
        Assert.True(Host.RunUntil(() => InGameGUISwitcher.enabledHUDs[(int)InGameGUISwitcher.HUD.Introduction], 300), "no card");

        // While the card shows, the environment stops updating and the runner stays at the same
        // distance.
        Assert.False(EnvironmentState.UpdateEnvironment);
        Assert.Equal(pausedAt, PlayerMovement.Instance.Distance);
        GameObject card = InGameGUISwitcher.Instance.GetHUD(InGameGUISwitcher.HUD.Introduction);
        Assert.Equal("Tenglin", card.transform.Find("Name/Name").GetComponent<Text>().text);
        // Showing the card does not yet mark the element introduced; only closing it does.
        Assert.False(IntroduceElement.Instance.IsElementIntroduced(tenglin));

        // The card's button closes it.
        IntroduceElement.Instance.StopIntroduction();
        // 120 frames let the card close and the run resume.
        Host.RunFrames(120);

        Assert.True(IntroduceElement.Instance.IsElementIntroduced(tenglin));
        Assert.False(IntroduceElement.Instance.IntroductionInProgress);
        Assert.True(EnvironmentState.UpdateEnvironment);
        Assert.True(PlayerMovement.Instance.Distance > pausedAt);
        AssertNoExceptions();
    }
}
