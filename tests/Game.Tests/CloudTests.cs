/*
 * Exercises the game's cloud features end to end against Parse rows. Each test seeds rows with
 * SaveRow, starts the game as a returning player, drives menus and runs frame by frame through
 * Host, then reads rows back with Rows and checks UI text and PlayerPrefs. PlayInfinityUntilDead
 * and DieAndDecline share the path from the main menu into an Endless run and out to the Dead
 * menu. SendDareToThisPlayer, FetchedDare and DailyDareInTheSocialMenu put a dare into the cloud
 * and bring it into the social menu. Rows and SaveRow block on their Parse tasks, so every seeded
 * row exists before the next frame runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using LevelDecoder;
using Parse;
using SimpleJSON;
using Soldevia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Dares, messages, highscores, progress, push data and telemetry in the cloud.</summary>
public class CloudTests : GameTest
{
    [Fact]
    public void DareToFriendAndDailyDareSubmitAreSavedWithTheRunsLevel()
    {
        // Outside its own launch, Relaunch runs this test in a fresh copy of the assemblies and
        // returns true, so this outer call stops here. Inside the launch it returns false and the
        // body runs.
        if (Relaunch()) return;
        // The score is read just before declining to continue, so it is the same number the dare
        // must carry.
        int score = PlayInfinityUntilDead();
        Transform deadMenu = MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Dead).transform;

        // The friend list that ShowFacebookFriends opens after the Facebook sign-in, and a friend's Dare button.
        MenuManager.Instance.EnableMenu(Soldevia.Menu.Type.DareFriends, false);
        deadMenu.Find("Score/DareButton").GetComponent<PlayerDareButton>().DareFriend("friend-1", "Friend One");
        // Three frames let the dare's save finish and its popup show.
        Host.RunFrames(3);
        // A status back at Idle means the sending has finished rather than still being pending.
        Assert.Equal(Cloud.DareSendingStatus.Idle, Cloud.Instance.dareSentStatus);
        Assert.Equal("Dare sent!", PopupTitle());

        // Single fails if the dare saved no row or more than one.
        ParseObject dare = Rows(LevelChallenge.name).Single();
        Assert.Equal("friend-1", dare.Get<string>(LevelChallenge.ChallengeToId));
        // An endless run draws a seed of its own: the dare lays the same new track again.
        Assert.NotEqual(0, dare.Get<int>(LevelChallenge.LevelSeed));
        Assert.Equal("Friend One", dare.Get<string>(LevelChallenge.ChallengeToName));
        // The sender is this device's unique identifier, the same id SendDareToThisPlayer writes
        // as the receiver.
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, dare.Get<string>(LevelChallenge.ChallengeFromId));
        Assert.Equal(score, dare.Get<int>(LevelChallenge.Score));
        // Version 3 matches what SendDareToThisPlayer writes; OutdatedDareIsDeletedInsteadOfPlayed
        // shows that a version 1 dare is refused.
        Assert.Equal(3, dare.Get<int>(LevelChallenge.Version));
        // The level file is downloaded through WWW from the ParseFile's Url and parsed as JSON;
        // its Meta block repeats the run's type and score.
        JSONNode level = JSON.Parse(new WWW(dare.Get<ParseFile>(LevelChallenge.LevelData).Url.AbsoluteUri).text);
        Assert.Equal("Challenge", level["Meta"]["Type"].Value);
        Assert.Equal(score, level["Meta"]["Score"].AsInt);

        // The daily dare submit, as DailyDareButton.Update calls it once signed in.
        Saver.SaveLevelData(string.Empty, string.Empty, true);
        Host.RunFrames(3);
        Assert.Equal("Dare sent!", PopupTitle());
        // A new submit is saved with Used false. DailyDareInTheSocialMenu sets Used to true on its
        // row instead.
        ParseObject submit = Rows(DailyDareSubmit.ClassName).Single();
        Assert.False(submit.Get<bool>(DailyDareSubmit.Used));
        // The submit row reuses LevelChallenge's Score and LevelData keys.
        Assert.Equal(score, submit.Get<int>(LevelChallenge.Score));
        Assert.True(submit.ContainsKey(LevelChallenge.LevelData));
        AssertNoExceptions();
    }

    [Fact]
    public void SubmittedRunScoreShowsWithItsRankInTheLeaderboard()
    {
        if (Relaunch()) return;
        // Two other players' highscores, as CheckHighScore saves them.
        SaveRow(Highscore.name, Highscore.PlayerId, "rival", Highscore.PlayerName, "Rival", Highscore.Locale, "fi_FI", Highscore.Country, "fi", Highscore.Score, 100000);
        // A row with null locale and country must still be listed, since the board expects three
        // entries.
        SaveRow(Highscore.name, Highscore.PlayerId, "beaten", Highscore.PlayerName, "Beaten", Highscore.Locale, null, Highscore.Country, null, Highscore.Score, 1);
        // The ranking depends on 1 < score < 100000. With the scores sorted highest first (100000,
        // score, 1), the player sits at position 2.
        int score = PlayInfinityUntilDead();

        RankingMenu ranking = (RankingMenu)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Ranking);
        ranking.ShowMenu();
        Host.RunFrames(3);

        Transform own = ranking.transform.Find("PlayerRankingItem");
        Assert.Equal(score.ToString(), own.Find("PlayerScore").GetComponent<Text>().text);
        // PlayerPosition is 1-based.
        Assert.Equal("2", own.Find("PlayerPosition").GetComponent<Text>().text);
        Transform board = ranking.transform.Find("tabContent0").GetComponent<ScrollRectList>().Panel;
        // The board lists every row, including the player's own submitted score, highest first.
        Assert.Equal(new[] { "100000", score.ToString(), "1" },
            Enumerable.Range(0, board.childCount).Select(i => board.GetChild(i).Find("PlayerScore").GetComponent<Text>().text));
        AssertNoExceptions();
    }

    [Fact]
    public void AcceptedDareLoadsItsLevelFromTheCloudWithItsSeedAndScoreToBeat()
    {
        if (Relaunch()) return;
        // The seed is 12345 and the score to beat is 1500; both are checked again once the level
        // is running.
        ParseObject sent = SendDareToThisPlayer(12345, 1500);
        ReturningPlayer();
        StartGame();

        // The dares of a signed-in player, as MainMenu.CheckMessagesAndDares fetches them.
        Transform item = FetchedDare(sent);
        Assert.Equal("You have been dared!\nScore to beat is 1500", item.Find("ItemDescription").GetComponent<Text>().text);

        // Accepting the dare opens the Items menu and sets DareCase to DARE_RUNNING, both checked
        // below.
        item.Find("ItemBuyButton").GetComponent<Button>().onClick.Invoke();
        Host.RunFrames(2);
        Assert.True(MenuManager.Instance.IsMenuEnabled(Soldevia.Menu.Type.Items));
        Assert.Equal(GameSettings.DARE_RUNNING, Soldevia.PlayerPrefs.DareCase);

        ((ItemsMenu)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Items)).LoadLevel();
        RunUntilScene("Level");
        // Ten frames give the level scene time to take its seed and dare handler from the loaded
        // data.
        Host.RunFrames(10);
        // The level file was read from its Url: its meta is the level's.
        Assert.Equal(LevelType.Challenge, Loader.levelToLoad.meta.type);
        Assert.Equal("Friend One", Loader.levelToLoad.meta.playerName);
        // The dare's seed reaches both the loader and EnvironmentState, so the track matches the
        // sender's.
        Assert.Equal(12345, Loader.levelToLoad.Seed);
        Assert.Equal(12345, EnvironmentState.Instance.LevelSeed);
        Assert.Equal(1500, EnvironmentState.Instance.dareHandler.ScoreToBeat);
        // The handler holds the same cloud row, compared by ObjectId.
        Assert.Equal(sent.ObjectId, EnvironmentState.Instance.dareHandler.ChallengeObject.ObjectId);

        // Started dares are not offered again.
        Assert.Equal(1, Rows(LevelChallenge.name).Single().Get<int>("PlayCount"));
        AssertNoExceptions();
    }

    [Fact]
    public async Task ChosenDailyDareLoadsItsSeedAndIsMarkedPlayedForToday()
    {
        if (Relaunch()) return;
        // DailyDareInTheSocialMenu saves the dare with seed 777, checked below along with the 2500
        // score.
        SocialMenu social = await DailyDareInTheSocialMenu(2500);
        // The daily dare is shown in the dares panel's item named NoDare.
        Transform item = social.transform.Find("FbLoggedIn/DaresScrollRectBackground/DaresScrollRectPanel/NoDare");
        Assert.Equal("Friend One\nScore to beat: 2500", item.Find("ItemDescription").GetComponent<Text>().text);

        item.Find("ItemBuyButton").GetComponent<Button>().onClick.Invoke();
        Host.RunFrames(2);
        ((ItemsMenu)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Items)).LoadLevel();
        RunUntilScene("Level");
        Host.RunFrames(10);
        Assert.True(Cloud.Instance.dailyDare);
        Assert.Equal(777, EnvironmentState.Instance.LevelSeed);
        Assert.Equal(2500, EnvironmentState.Instance.dareHandler.ScoreToBeat);
        // The played date is already stored while the level runs, before the run ends.
        Assert.Equal(DateTime.Today, Soldevia.PlayerPrefs.GetDailyDarePlayed().Date);

        // The run ends short of the score to beat.
        Host.RunFrames(20);
        // The summary popup follows the declined continue.
        DieAndDecline();
        Assert.Equal("Summary", PopupTitle());
        Assert.Equal("You couldn't beat the daily dare created by Friend One.",
            Popup.PopupStack.Last().transform.Find("MessageDescription").GetComponent<Text>().text);

        // Back in the main menu the daily dare waits for the next day.
        PressPopup("AcceptMessageButton");
        InGameGUI.Instance.GoToMainMenu();
        RunUntilScene("MainMenu");
        social.ShowMenu();
        // RunUntil polls for up to 900 frames until the item switches to its countdown text.
        Assert.True(Host.RunUntil(() => item.Find("ItemDescription").GetComponent<Text>().text.StartsWith("New Daily Dare available in: "), 900));
        // While the countdown shows, the item's button is hidden.
        Assert.False(item.Find("ItemBuyButton").gameObject.activeSelf);
        AssertNoExceptions();
    }

    [Fact]
    public async Task BeatenDailyDareQuitFromThePauseMenuGivesItsRewardInTheMainMenu()
    {
        if (Relaunch()) return;
        // A score to beat of 10 lets a short run pass it.
        SocialMenu social = await DailyDareInTheSocialMenu(10);
        // Balances are taken before the run, so the reward is checked as an exact difference.
        int mythions = Soldevia.PlayerPrefs.Mythions;
        int fragments = Soldevia.PlayerPrefs.StoryFragments;
        social.transform.Find("FbLoggedIn/DaresScrollRectBackground/DaresScrollRectPanel/NoDare/ItemBuyButton").GetComponent<Button>().onClick.Invoke();
        Host.RunFrames(2);
        ((ItemsMenu)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Items)).LoadLevel();
        RunUntilScene("Level");
        // RunClosingCards taps away introduction cards until the score passes 10, for up to 600
        // frames.
        Assert.True(RunClosingCards(() => PlayerRunStats.GetScore() > 10, 600), "the score to beat was not passed");

        // She pauses, quits to the main menu and closes the summary there.
        InGameGUI.Instance.Pause();
        InGameGUI.Instance.GoToMainMenu();
        // This answers the popup on top after GoToMainMenu is called from the pause.
        PressPopup("AcceptMessageButton");
        RunUntilScene("MainMenu");
        Host.RunFrames(2);
        // The summary appears only after the MainMenu scene is reached.
        Assert.Equal("Summary", PopupTitle());
        PressPopup("AcceptMessageButton");
        Host.RunFrames(2);
        // Closing the summary adds exactly DAILY_DARE_MYTHION_REWARD and
        // DAILY_DARE_STORYFRAGMENT_REWARD to the balances taken before the run.
        Assert.Equal(mythions + GameSettings.DAILY_DARE_MYTHION_REWARD, Soldevia.PlayerPrefs.Mythions);
        Assert.Equal(fragments + GameSettings.DAILY_DARE_STORYFRAGMENT_REWARD, Soldevia.PlayerPrefs.StoryFragments);
        AssertNoExceptions();
    }

    [Fact]
    public void CollectedMessageGivesItsRewardsAndIsNotFetchedAgain()
    {
        if (Relaunch()) return;
        // RewardType and RewardAmount are parallel lists: Mythion pairs with 300 and FlashFreeze
        // pairs with 2.
        ParseObject sent = SaveRow(Messages.name, Messages.Title, "Gift", Messages.Message, "Thanks for playing", Messages.MessageToId, SystemInfo.deviceUniqueIdentifier,
            Messages.RewardType, new List<object> { "Mythion", "FlashFreeze" }, Messages.RewardAmount, new List<object> { 300, 2 });
        // A message addressed to another id must be left out of this player's fetch, so
        // Assert.Single below sees only the first.
        SaveRow(Messages.name, Messages.Message, "Not yours", Messages.MessageToId, "someone-else");
        ReturningPlayer();
        StartGame();
        // The balance is read after the start, so only the collect accounts for the 300 added.
        int mythions = Soldevia.PlayerPrefs.Mythions;

        // The messages of a signed-in player, as MainMenu.CheckMessagesAndDares fetches them.
        Cloud.Instance.GetMessages();
        Host.RunFrames(2);
        SocialMenu social = (SocialMenu)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Social);
        Assert.Single(social.messageObjects);
        Transform item = ItemWithId(social.transform.Find("FbLoggedIn/MessagesScrollRectBackground/MessagesScrollRectPanel"), sent.ObjectId);
        Assert.Equal("Gift", item.Find("ItemName").GetComponent<Text>().text);
        // A message with rewards shows Collect as its button label.
        Assert.Equal("Collect", item.Find("ItemBuyButton/ItemButtonContent/ItemPrice").GetComponent<Text>().text);

        item.Find("ItemBuyButton").GetComponent<Button>().onClick.Invoke();
        Host.RunFrames(2);
        Assert.Equal(mythions + 300, Soldevia.PlayerPrefs.Mythions);
        // The second reward pair shows up as 2 in the FLASHFREEZE power-up count.
        Assert.Equal(2, Soldevia.PlayerPrefs.GetItemCount(Item.Type.PowerUp, (int)Item.ID.FLASHFREEZE));

        // The collected message is left out of a second fetch, so the list ends empty.
        Cloud.Instance.GetMessages();
        Host.RunFrames(2);
        Assert.Empty(social.messageObjects);
        AssertNoExceptions();
    }

    [Fact]
    public void ProgressSavedToTheCloudIsRestoredOnAFreshDevice()
    {
        if (Relaunch()) return;
        ReturningPlayer();
        // This unlocks up to level 3 of chapter 2; GetUnlockedLevels(1, 2) reads 3 back after the
        // restore.
        Soldevia.PlayerPrefs.UnlockLevel(1, 2, 3);
        Soldevia.PlayerPrefs.UnlockSymbol(SymbolDetection.Power.TRIANGLE_DEFENCE);
        Soldevia.PlayerPrefs.UnlockTheme(Theme.ThemeType.JapanWater);
        StartGame();
        // A signed-in player's row is looked up at the Facebook start, then progress is saved.
        Cloud.Instance.GetExistingNonConsumableParseObject();
        Cloud.Instance.UpdateNonConsumablesToCloud();
        Host.RunFrames(2);
        // Exactly one NonConsumables row exists after the first save.
        Assert.Single(Rows(PlayerSaveData.NonConsumables));

        // A fresh install: no prefs, the intro played, then the same player signs in and restores.
        UnityEngine.PlayerPrefs.DeleteAll();
        UnityEngine.PlayerPrefs.Save();
        // The scenes are set up again for the same DataFolder after the prefs are wiped.
        GameScenes.Setup(DataFolder);
        ReturningPlayer();
        StartGame();
        // A value of 0 confirms the wipe took effect before the restore.
        Assert.Equal(0, Soldevia.PlayerPrefs.GetUnlockedLevels(1, 2));
        // The row is looked up again on the fresh install before Restore, in the same order as at
        // the first start.
        Cloud.Instance.GetExistingNonConsumableParseObject();
        SettingsMenu settings = (SettingsMenu)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Settings);
        settings.ToggleMenu();
        Host.RunFrames(2);
        settings.transform.Find("Settings/RestoreButton").GetComponent<Button>().onClick.Invoke();
        // Waiting for LoadingScreen first is needed because the game is already in MainMenu, where
        // a MainMenu wait alone would pass at once.
        RunUntilScene("LoadingScreen");
        RunUntilScene("MainMenu");

        Assert.Equal(3, Soldevia.PlayerPrefs.GetUnlockedLevels(1, 2));
        Assert.True(Soldevia.PlayerPrefs.IsSymbolUnlocked(SymbolDetection.Power.TRIANGLE_DEFENCE));
        Assert.True(Soldevia.PlayerPrefs.IsThemeUnlocked(Theme.ThemeType.JapanWater));
        // There is still one row: the restore found the existing row instead of adding another.
        Assert.Single(Rows(PlayerSaveData.NonConsumables));
        AssertNoExceptions();
    }

    [Fact]
    public void PushSettingAndDailyRewardSaveThisDevicesPushRow()
    {
        if (Relaunch()) return;
        StartGame();
        // The first launch counted the daily reward as collected and sent the push data.
        ParseObject push = Rows(PushData.name).Single();
        Assert.Equal(Pushwoosh.Instance.HWID, push.Get<string>(PushData.HWID));
        Assert.Equal(Pushwoosh.Instance.PushToken, push.Get<string>(PushData.PushToken));
        Assert.True(push.Get<bool>(PushData.PushEnabled));
        // The push row keeps the date at which the daily reward was collected.
        Assert.Equal(Soldevia.PlayerPrefs.GetDailyRewardCollected(), push.Get<DateTime>(PushData.DailyRewardCollected));

        // The settings' push toggle turned off, with the handler it is bound to.
        SettingsMenu settings = (SettingsMenu)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Settings);
        settings.ToggleMenu();
        Host.RunFrames(1);
        // The toggle is a private field, so it is read by reflection.
        Toggle toggle = (Toggle)typeof(SettingsMenu).GetField("enablePushNotifications", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(settings);
        toggle.isOn = false;
        settings.EnablePushNotifications();
        Host.RunFrames(2);

        // Single again: turning push off rewrote this device's row rather than adding a second
        // one.
        push = Rows(PushData.name).Single();
        Assert.False(push.Get<bool>(PushData.PushEnabled));
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, push.Get<string>(PushData.HWID));
        AssertNoExceptions();
    }

    [Fact]
    public void RunTelemetryAndDrawnShapeAreUploaded()
    {
        if (Relaunch()) return;
        Soldevia.PlayerPrefs.UnlockSymbol(SymbolDetection.Power.TRIANGLE_DEFENCE);
        int score = PlayInfinityUntilDead(() =>
        {
            // A stroke drawn in bullet time.
            TouchScreen(0, -300);
            Assert.True(PlayerController.Instance.bulletTime.IsActive);
            Vector2[] stroke = { new Vector2(300, 1300), new Vector2(500, 1000), new Vector2(700, 700), new Vector2(800, 600) };
            for (int i = 0; i < stroke.Length; i++)
            {
                // The first of the four points is Began, the last is Ended and the rest are Moved,
                // with one frame each.
                Input.SetTouches(new Touch { position = stroke[i], phase = i == 0 ? TouchPhase.Began : i == stroke.Length - 1 ? TouchPhase.Ended : TouchPhase.Moved });
                Host.Frame();
            }
            Input.SetTouches();
        });

        // The run's record: a line of the local debug file and a row for the cloud.
        JSONNode line = JSON.Parse(File.ReadAllLines(Path.Combine(DataFolder, "DebugData.txt")).Last());
        Assert.Equal(score, line["score"].AsInt);
        Assert.Equal(1, line["runNumber"].AsInt);
        // The run was recorded as number 1, and the counter now holds 2.
        Assert.Equal(2, Soldevia.PlayerPrefs.GetDebugRunNumber());

        // The save thread uploads the queued records.
        Assert.True(SpinWait.SpinUntil(() => Rows(ShapeData.name).Count > 0 && Rows("DebugData").Count > 0, 5000));
        ParseObject shape = Rows(ShapeData.name).Single();
        Assert.Equal("EMPTY", shape.Get<string>("NCO"));
        // The shape file's text is split into lines and each line is trimmed, so the header
        // markers compare exactly.
        List<string> strokes = new WWW(shape.Get<ParseFile>(ShapeData.file).Url.AbsoluteUri).text.Split('\n').Select(l => l.Trim()).ToList();
        // This counts the lines between the headers. For example, with #originalData at index 0
        // and #simplifyedData at index 4, 4 − 0 − 1 = 3 lines lie between them.
        Assert.Equal(3, strokes.IndexOf("#simplifyedData") - strokes.IndexOf("#originalData") - 1);
        // Contains is used because the check asks only that this run's score is among the
        // DebugData rows.
        Assert.Contains(score, Rows("DebugData").Select(r => r.Get<int>("score")));
        AssertNoExceptions();

        // Quitting ends the save thread.
        Thread saveThread = (Thread)typeof(PlayerController).GetField("saveDataThread", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(PlayerController.Instance);
        Application.Quit();
        // Join returns true only if the thread ends within 2000 ms.
        Assert.True(saveThread.Join(2000));
    }

    [Fact]
    public async Task OutdatedDareIsDeletedInsteadOfPlayed()
    {
        if (Relaunch()) return;
        ParseObject sent = SendDareToThisPlayer(12345, 1500);
        // The version is lowered to 1 and saved again after the normal version 3 save.
        sent[LevelChallenge.Version] = 1;
        await sent.SaveAsync();
        ReturningPlayer();
        StartGame();

        FetchedDare(sent).Find("ItemBuyButton").GetComponent<Button>().onClick.Invoke();
        Host.RunFrames(2);

        Assert.Equal("Outdated dare", PopupTitle());
        // The refused dare's row is deleted from the cloud, and Cloud's challengeData is cleared.
        Assert.Empty(Rows(LevelChallenge.name));
        Assert.Null(Cloud.Instance.challengeData);
        Assert.False(MenuManager.Instance.IsMenuEnabled(Soldevia.Menu.Type.Items));
        AssertNoExceptions();
    }

    [Fact]
    public void DareWithoutItsLevelFileReturnsToTheMainMenu()
    {
        if (Relaunch()) return;
        // This row has every dare field except LevelData, so there is no level file to read.
        ParseObject sent = SaveRow(LevelChallenge.name, LevelChallenge.Version, 3, LevelChallenge.ChallengeFromId, "friend-1",
            LevelChallenge.ChallengeFromName, "Friend One", LevelChallenge.Score, 1500, LevelChallenge.ChallengeToId, SystemInfo.deviceUniqueIdentifier,
            LevelChallenge.LevelSeed, 12345);
        ReturningPlayer();
        StartGame();
        FetchedDare(sent).Find("ItemBuyButton").GetComponent<Button>().onClick.Invoke();
        Host.RunFrames(2);

        ((ItemsMenu)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Items)).LoadLevel();
        // Loading goes through LoadingScreen and falls back to MainMenu, where the popup below is
        // shown.
        RunUntilScene("LoadingScreen");
        RunUntilScene("MainMenu");
        Host.RunFrames(2);
        Assert.Equal("No internet connection", PopupTitle());
        PressPopup("AcceptMessageButton");

        // A dare whose level file is gone from the cloud.
        ParseObject lost = SendDareToThisPlayer(12345, 1500);
        // Only the file behind the Url's local path is removed; the dare row stays.
        File.Delete(lost.Get<ParseFile>(LevelChallenge.LevelData).Url.LocalPath);
        FetchedDare(lost).Find("ItemBuyButton").GetComponent<Button>().onClick.Invoke();
        Host.RunFrames(2);
        ((ItemsMenu)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Items)).LoadLevel();
        RunUntilScene("LoadingScreen");
        RunUntilScene("MainMenu");
        Host.RunFrames(2);
        Assert.Equal("No internet connection", PopupTitle());
        AssertNoExceptions();
    }

    [Fact]
    public void LowerRunScoreKeepsThePlayersCloudHighscore()
    {
        if (Relaunch()) return;
        StartGame();
        // Scores 5000 and then 10 leave 5000 stored, and 6000 then replaces it. Single shows that
        // the same row is updated each time.
        Cloud.Instance.CheckHighScore(5000);
        Host.RunFrames(2);
        Cloud.Instance.CheckHighScore(10);
        Host.RunFrames(2);
        Assert.Equal(5000, Rows(Highscore.name).Single().Get<int>(Highscore.Score));
        Cloud.Instance.CheckHighScore(6000);
        Host.RunFrames(2);
        Assert.Equal(6000, Rows(Highscore.name).Single().Get<int>(Highscore.Score));
        AssertNoExceptions();
    }

    /// <summary>A returning player runs the Endless World briefly, dies and declines to continue; answers the run's score.</summary>
    int PlayInfinityUntilDead(Action duringRun = null)
    {
        ReturningPlayer();
        StartGame();

        // A tap in the main menu opens the Items menu, checked next.
        TouchScreen(0);
        Host.RunFrames(3);
        Assert.True(MenuManager.Instance.IsMenuEnabled(Soldevia.Menu.Type.Items));
        ((ItemsMenu)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Items)).LoadLevel();
        RunUntilScene("Level");
        // The run lasts until the player has covered more than 15 units of distance, for up to 300
        // frames.
        Assert.True(RunClosingCards(() => PlayerMovement.Instance.Distance > 15, 300));
        // The hook runs mid-run, before the player is stopped.
        if (duringRun != null) duringRun();
        return DieAndDecline();
    }

    /// <summary>The player runs on in her lane until something there stops her, and declines to continue; answers the run's score.</summary>
    static int DieAndDecline()
    {
        // This waits up to 3000 frames for the player to leave the Alive state.
        Assert.True(RunClosingCards(() => PlayerController.IsAlive != PlayerController.LiveState.Alive, 3000), "nothing in her lane");
        Assert.True(Host.RunUntil(() => MenuManager.Instance.IsMenuEnabled(Soldevia.Menu.Type.Rejuvenate), 200));
        // The score is read before declining, while the Rejuvenate menu is still up.
        int score = PlayerRunStats.GetScore();
        Assert.True(score > 0);
        ((RejuvenateMenu)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Rejuvenate)).Rejuvenate((int)RejuvenateMenu.RejuvenateType.No);
        Assert.True(Host.RunUntil(() => MenuManager.Instance.IsMenuEnabled(Soldevia.Menu.Type.Dead), 10));
        return score;
    }

    /// <summary>Today's daily dare, which MainMenu fetches for a returning player; the social menu opens on its Dares tab.</summary>
    async Task<SocialMenu> DailyDareInTheSocialMenu(int scoreToBeat)
    {
        ParseObject daily = SendDareToThisPlayer(777, scoreToBeat, DailyDareSubmit.ClassName);
        // Used is set to true and saved before the game starts, unlike a fresh submit, which is
        // saved with Used false.
        daily[DailyDareSubmit.Used] = true;
        await daily.SaveAsync();
        ReturningPlayer();
        StartGame();
        SocialMenu social = (SocialMenu)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Social);
        social.ShowMenu();
        Host.RunFrames(2);
        return social;
    }

    /// <summary>A dare from a friend to this player, saved as SendDareToCloud saves it.</summary>
    static ParseObject SendDareToThisPlayer(int seed, int score, string className = LevelChallenge.name)
    {
        // The Meta values are strings. With seed 12345 and score 1500, the text holds
        // "Score":"1500" and "Seed":"12345", matching the row's int fields.
        string level = "{\"Meta\":{\"Time\":\"1.1.2020\",\"Version\":\"3\",\"Length\":\"0\",\"Creator\":\"Friend One\",\"Score\":\"" + score
            + "\",\"Type\":\"Challenge\",\"Seed\":\"" + seed + "\"}}";
        // The receiver id is this device's unique identifier, so the dare is addressed to this
        // player.
        return SaveRow(className, LevelChallenge.LevelData, new ParseFile("level.txt", System.Text.Encoding.UTF8.GetBytes(level)),
            LevelChallenge.Version, 3, LevelChallenge.ChallengeFromId, "friend-1", LevelChallenge.ChallengeFromName, "Friend One",
            LevelChallenge.Score, score, LevelChallenge.ChallengeToId, SystemInfo.deviceUniqueIdentifier, LevelChallenge.ChallengeToName, "Me",
            LevelChallenge.LevelSeed, seed);
    }

    /// <summary>The dare's row in the open social menu, once the dares of a signed-in player are fetched as MainMenu.CheckMessagesAndDares fetches them.</summary>
    static Transform FetchedDare(ParseObject sent)
    {
        SocialMenu social = (SocialMenu)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Social);
        // The menu is opened before the fetch, so the fetched items fill its dares panel.
        social.ShowMenu();
        Cloud.Instance.GetAvailableChallenges();
        Transform panel = social.transform.Find("FbLoggedIn/DaresScrollRectBackground/DaresScrollRectPanel");
        // RunUntil polls for up to 900 frames until an item's ItemID equals the row's ObjectId.
        Assert.True(Host.RunUntil(() => Enumerable.Range(0, panel.childCount).Any(i => panel.GetChild(i).Find("ItemID").GetComponent<Text>().text == sent.ObjectId), 900), "no dare fetched");
        return ItemWithId(panel, sent.ObjectId);
    }

    static Transform ItemWithId(Transform panel, string id)
    {
        // Single throws if no item, or more than one, carries the id.
        return Enumerable.Range(0, panel.childCount).Select(i => panel.GetChild(i)).Single(c => c.Find("ItemID").GetComponent<Text>().text == id);
    }

    static List<ParseObject> Rows(string className)
    {
        // Result blocks until the query finishes, so the list holds the rows as they are now.
        return ParseObject.GetQuery(className).FindAsync().Result.ToList();
    }

    static ParseObject SaveRow(string className, params object[] keysAndValues)
    {
        ParseObject row = new ParseObject(className);
        // Keys sit at even indexes and their values at the next index; for example, (Title,
        // "Gift", Message, "Hi") sets two fields.
        for (int i = 0; i < keysAndValues.Length; i += 2) row[(string)keysAndValues[i]] = keysAndValues[i + 1];
        // Wait blocks until the save finishes, so the returned row has its ObjectId.
        row.SaveAsync().Wait();
        return row;
    }

}
