using System;
using System.Linq;
using LevelDecoder;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 7, 8 and 35: a story level run to its end, the endless track, the story finale.</summary>
public class RunTests : GameTest
{
    /// <summary>A player past the intro and every menu guide, so the main menu opens plainly on the last gate.</summary>
    static void ReturningPlayer()
    {
        Soldevia.PlayerPrefs.FirstRun = 1;
        foreach (UIGuideHandler.GuideTexts guide in Enum.GetValues(typeof(UIGuideHandler.GuideTexts)))
            Soldevia.PlayerPrefs.SetUIGuideTextShown((int)guide);
        Soldevia.PlayerPrefs.PlayerEnteredFirstGate = true;
        Soldevia.PlayerPrefs.PlayerStartedFirstRun = true;
        Soldevia.PlayerPrefs.PlayerSelectedNextLevel = true;
    }

    /// <summary>Runs until the player is on the track, closing introduction cards.</summary>
    static bool RunUntilTrack(int track, int maxFrames)
    {
        return RunClosingCards(() => CurrentTrackNumber() >= track, maxFrames);
    }

    static void TapGate()
    {
        Camera.main.GetComponent<MainMenu>().HandleSingleTap();
        Host.RunFrames(5);
    }

    static int CurrentTrackNumber()
    {
        return PlayerController.Instance.CurrentTrack == null ? 0 : PlayerController.Instance.CurrentTrack.TrackNumber;
    }

    [Fact]
    public void StoryLevelRunsToItsEndAndUnlocksTheNextLevel()
    {
        if (Relaunch()) return;
        ReturningPlayer();
        Soldevia.PlayerPrefs.UnlockLevel(1, 1, 1);
        StartGame();
        PlayStoryLevel(1, 1);

        Assert.True(Host.RunUntil(() => PlayerRunStats.levelCompleted, 2000), "level 1-1 not completed");
        Assert.Equal(6, CurrentTrackNumber());
        Assert.True(PlayerController.Instance.CurrentTrack.IsEndPiece);
        Assert.Equal(0, PlayerMovement.Instance.Speed);
        Assert.Equal(2, Soldevia.PlayerPrefs.GetUnlockedLevels(1, 1));
        Assert.True(MenuManager.Instance.IsMenuEnabled(Soldevia.Menu.Type.LevelIntro));
        AssertNoExceptions();
    }

    [Fact]
    public void SymbolAltarHoldsThePlayerUntilATapThenUnlocksTheShield()
    {
        if (Relaunch()) return;
        ReturningPlayer();
        Soldevia.PlayerPrefs.UnlockLevel(1, 1, 2);
        StartGame();
        PlayStoryLevel(1, 2);

        Assert.True(Host.RunUntil(() => LevelEndPiece.FlowInProgress, 2000), "altar not reached");
        Host.RunFrames(120);
        Assert.Equal(0, PlayerMovement.Instance.Speed);
        Assert.True(Soldevia.PlayerPrefs.IsSymbolUnlocked(SymbolDetection.Power.TRIANGLE_DEFENCE));
        Assert.False(PlayerRunStats.levelCompleted);

        Tap();
        Host.RunFrames(60);
        Assert.True(PlayerRunStats.levelCompleted);
        Assert.Equal(3, Soldevia.PlayerPrefs.GetUnlockedLevels(1, 1));
        AssertNoExceptions();
    }

    [Fact]
    public void EndlessTrackKeepsBuildingPieceSetsAheadAndTheScoreGrows()
    {
        if (Relaunch()) return;
        ReturningPlayer();
        Soldevia.PlayerPrefs.UnlockInfinity();
        Soldevia.PlayerPrefs.SetLastGate(0);
        StartGame();
        TapGate();
        Assert.True(MenuManager.Instance.IsMenuEnabled(Soldevia.Menu.Type.Items));
        ((ItemsMenu)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Items)).LoadLevel();
        RunUntilScene("Level");
        Assert.Equal(LevelType.Infinite, Loader.levelToLoad.meta.type);

        Assert.True(RunUntilTrack(4, 2000));
        int score = PlayerRunStats.GetScore();
        Assert.True(RunUntilTrack(9, 3000));

        Assert.True(PlayerRunStats.GetScore() > score);
        Assert.True(PlayerMovement.Instance.Distance > 800);
        Assert.True(EnvironmentState.Instance.LevelLength > PlayerMovement.Instance.Distance + 200, "no pieces ahead");
        string[] categories = EnvironmentState.Instance.TrackExpander.PieceSetsUsed.Select(set => set.Category).ToArray();
        Assert.True(categories.Length >= 3);
        Assert.Subset(new[] { "hills", "lanes", "turns" }.ToHashSet(), categories.ToHashSet());
        // A set's category is not used again while it is one of the last two (PieceRules.IsPieceSetTooRecent).
        for (int i = 1; i < categories.Length; i++)
            Assert.True(categories[i] != categories[i - 1] && (i < 2 || categories[i] != categories[i - 2]), string.Join(",", categories));
        // The hills set places its Tengling on its straight piece.
        Assert.NotNull(EnemyBarrack.Instance.GetComponentInChildren<Tenglins>(true));
        AssertNoExceptions();
    }

    [Fact]
    public void StoryFinaleCatchesAdamAndMarksTheStoryCompleted()
    {
        if (Relaunch()) return;
        ReturningPlayer();
        for (int chapter = 1; chapter <= 7; chapter++)
            Soldevia.PlayerPrefs.UnlockLevel(1, chapter, LevelData.levels[chapter].Length);
        StartGame();
        PlayStoryLevel(7, 6);
        Assert.NotNull(AdamController.Instance);

        // The catch stops the runner short of the level's end piece.
        Assert.True(Host.RunUntil(() => PlayerMovement.Instance.Speed == 0, 4000), "Adam not caught");
        Assert.False(PlayerController.Instance.CurrentTrack.IsEndPiece);
        // The end of Adam's stop animation, an animation event in the engine.
        Host.Send(AdamController.Instance, "KissCamTransitionIn");
        Assert.True(Host.RunUntil(() => OutroConversation.OutroInProgress, 300));
        for (int i = 0; i < 5; i++) Tap();
        Assert.False(Soldevia.PlayerPrefs.IsStoryCompleted(1));
        RunUntilScene("MainMenu", 1200);

        Assert.True(Soldevia.PlayerPrefs.IsStoryCompleted(1));
        Assert.Equal(1, PlayerRunStats.storyRecentlyCompleted);
        Host.RunFrames(10);
        int fragments = Soldevia.PlayerPrefs.StoryFragments;
        Assert.Equal(1, Popup.PopupCount);
        Popup.PopupStack[0].transform.Find("ButtonGroup/AcceptMessageButton").GetComponent<Button>().onClick.Invoke();
        Assert.Equal(fragments + LevelQuests.StoryCompleteReward, Soldevia.PlayerPrefs.StoryFragments);
        Host.RunFrames(10);
        InGameGUI.Instance.transform.Find("PopupCollectRewardFragment(Clone)/ButtonGroup/Collect").GetComponent<Button>().onClick.Invoke();
        Host.RunFrames(10);
        Assert.Equal(0, PlayerRunStats.storyRecentlyCompleted);
        AssertNoExceptions();
    }
}
