using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LevelDecoder;
using Parse;
using SimpleJSON;
using Soldevia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

/// <summary>Jobs 24-27 and 31-33: dares, messages, highscores, progress, push data and telemetry in the cloud.</summary>
public class CloudTests : GameTest
{
    readonly ITestOutputHelper output;
    public CloudTests(ITestOutputHelper output) { this.output = output; }

    [Fact]
    public void DareToFriendAndDailyDareSubmitAreSavedWithTheRunsLevel()
    {
        int score = PlayInfinityUntilDead();
        Transform deadMenu = MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Dead).transform;

        // The friend list that ShowFacebookFriends opens after the Facebook sign-in, and a friend's Dare button.
        MenuManager.Instance.EnableMenu(Soldevia.Menu.Type.DareFriends, false);
        deadMenu.Find("Score/DareButton").GetComponent<PlayerDareButton>().DareFriend("friend-1", "Friend One");
        Host.RunFrames(3);
        Assert.Equal(Cloud.DareSendingStatus.Idle, Cloud.Instance.dareSentStatus);
        Assert.Equal("Dare sent!", PopupTitle());

        ParseObject dare = Rows(LevelChallenge.name).Single();
        Assert.Equal("friend-1", dare.Get<string>(LevelChallenge.ChallengeToId));
        Assert.Equal("Friend One", dare.Get<string>(LevelChallenge.ChallengeToName));
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, dare.Get<string>(LevelChallenge.ChallengeFromId));
        Assert.Equal(score, dare.Get<int>(LevelChallenge.Score));
        Assert.Equal(3, dare.Get<int>(LevelChallenge.Version));
        JSONNode level = JSON.Parse(new WWW(dare.Get<ParseFile>(LevelChallenge.LevelData).Url.AbsoluteUri).text);
        Assert.Equal("Challenge", level["Meta"]["Type"].Value);
        Assert.Equal(score, level["Meta"]["Score"].AsInt);

        // The daily dare submit, as DailyDareButton.Update calls it once signed in.
        Saver.SaveLevelData(string.Empty, string.Empty, true);
        Host.RunFrames(3);
        Assert.Equal("Dare sent!", PopupTitle());
        ParseObject submit = Rows(DailyDareSubmit.ClassName).Single();
        Assert.False(submit.Get<bool>(DailyDareSubmit.Used));
        Assert.Equal(score, submit.Get<int>(LevelChallenge.Score));
        Assert.True(submit.ContainsKey(LevelChallenge.LevelData));
        AssertNoExceptions();
    }

    [Fact]
    public void SubmittedRunScoreShowsWithItsRankInTheLeaderboard()
    {
        // Two other players' highscores, as CheckHighScore saves them.
        SaveRow(Highscore.name, Highscore.PlayerId, "rival", Highscore.PlayerName, "Rival", Highscore.Locale, "fi_FI", Highscore.Country, "fi", Highscore.Score, 100000);
        SaveRow(Highscore.name, Highscore.PlayerId, "beaten", Highscore.PlayerName, "Beaten", Highscore.Locale, null, Highscore.Country, null, Highscore.Score, 1);
        int score = PlayInfinityUntilDead();

        RankingMenu ranking = (RankingMenu)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Ranking);
        ranking.ShowMenu();
        Host.RunFrames(3);

        Transform own = ranking.transform.Find("PlayerRankingItem");
        Assert.Equal(score.ToString(), own.Find("PlayerScore").GetComponent<Text>().text);
        Assert.Equal("2", own.Find("PlayerPosition").GetComponent<Text>().text);
        Transform board = ranking.transform.Find("tabContent0").GetComponent<ScrollRectList>().Panel;
        Assert.Equal(new[] { "100000", score.ToString(), "1" },
            Enumerable.Range(0, board.childCount).Select(i => board.GetChild(i).Find("PlayerScore").GetComponent<Text>().text));
        AssertNoExceptions();
    }

    /// <summary>A returning player runs the Endless World briefly, dies and declines to continue; answers the run's score.</summary>
    int PlayInfinityUntilDead()
    {
        Soldevia.PlayerPrefs.FirstRun = 1;
        Soldevia.PlayerPrefs.SetLastGate(0);
        Soldevia.PlayerPrefs.UnlockLevel(1, 1, 1);
        foreach (UIGuideHandler.GuideTexts guide in new[] { UIGuideHandler.GuideTexts.WelcomeEve, UIGuideHandler.GuideTexts.EnterGate,
            UIGuideHandler.GuideTexts.StartRun, UIGuideHandler.GuideTexts.Mythions, UIGuideHandler.GuideTexts.BuyAndEquipPowerUp })
            Soldevia.PlayerPrefs.SetUIGuideTextShown((int)guide);
        Soldevia.PlayerPrefs.PlayerEnteredFirstGate = true;
        Soldevia.PlayerPrefs.PlayerStartedFirstRun = true;
        StartGame();

        Camera.main.GetComponent<MainMenu>().HandleSingleTap();
        Host.RunFrames(3);
        Assert.True(MenuManager.Instance.IsMenuEnabled(Soldevia.Menu.Type.Items));
        ((ItemsMenu)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Items)).LoadLevel();
        RunUntilScene("Level");
        Host.RunFrames(30);

        PlayerController.Instance.Die(PlayerController.LiveState.Hit);
        Assert.True(Host.RunUntil(() => MenuManager.Instance.IsMenuEnabled(Soldevia.Menu.Type.Rejuvenate), 200));
        int score = PlayerRunStats.GetScore();
        Assert.True(score > 0);
        ((RejuvenateMenu)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Rejuvenate)).Rejuvenate((int)RejuvenateMenu.RejuvenateType.No);
        Assert.True(Host.RunUntil(() => MenuManager.Instance.IsMenuEnabled(Soldevia.Menu.Type.Dead), 10));
        return score;
    }

    static List<ParseObject> Rows(string className)
    {
        return ParseObject.GetQuery(className).FindAsync().Result.ToList();
    }

    static ParseObject SaveRow(string className, params object[] keysAndValues)
    {
        ParseObject row = new ParseObject(className);
        for (int i = 0; i < keysAndValues.Length; i += 2) row[(string)keysAndValues[i]] = keysAndValues[i + 1];
        row.SaveAsync().Wait();
        return row;
    }

    static string PopupTitle()
    {
        return Popup.PopupStack.Last().transform.Find("MessageTitle").GetComponent<Text>().text;
    }
}
