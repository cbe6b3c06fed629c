/*
 * Runs the end-of-level sequence when a run stops, whether finished or not. Only finished runs
 * bank the collected currency and story fragments and send analytics. Every run then updates
 * settings and swipe stats and drops the player's gesture listeners. Story levels stay in the
 * scene and open the level intro menu; finished story levels also unlock the next level, the
 * level's themes and pieces, the chapter's story piece, quests and end-of-level rewards. Any other
 * level type loads the main menu.
 */
using System;
using Soldevia;
using Facebook.Unity;
using LevelDecoder;

public class LevelEndHandler
{
    public LevelEndHandler()
    { 
    }

    public void Execute(bool finished)
    {

        InGameGUI.Instance.HideDistanceMeter();
        if (finished)
        {
            if (Soldevia.PlayerPrefs.FirstRun == 0)
            {
                Soldevia.PlayerPrefs.FirstRun = 1;
            }

            EffectManager.Instance.FadeWhiteOut(0, false, null);
            InGameGUI.realTimeCurrencyUpdate = false;
         
            PlayerPrefs.AddMythions(PlayerRunStats.CollectedMythions);
            PlayerPrefs.AddStoryFragments(PlayerRunStats.collectedStoryFragments);

            // Chapter 2, level 3 produces the label C2L3.
            string chapter = "C" + PlayerRunStats.chapter.ToString() + "L" + PlayerRunStats.level.ToString();
            AnalyticsManager.Instance.SendAnalytic("MythionPerStoryLevel", "Level", "Mythions", chapter, PlayerRunStats.GetCollectedMythions());
            AnalyticsManager.Instance.SendAnalytic("StoryLevelFinished", "Level", chapter);
        }

        SettingsMenu settingsMenu = (SettingsMenu)MenuManager.Instance.GetMenu(Menu.Type.Settings);
        settingsMenu.ToggleRestoreButton(FB.IsLoggedIn);

        UnityEngine.Camera.main.GetComponent<PlayerRunStats>().UpdateSwipeCount(Gestures.Instance.swipe.GetSwipeCount());
        InGameGUI.Instance.SaveDebugData();

        Gestures.Instance.RemovePlayerListeners();

        // For story levels, the player is stopped and the alive HUD hidden before the intro menu
        // opens.
        if (Loader.levelToLoad.meta.type == LevelType.Story)
        {
            PlayerRunStats.levelCompleted = finished;

            InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.Alive, false);
            PlayerMovement.Instance.SetSpeedMultiplier(0);

            if (finished)
            {
                CheckForUnlockedLevel();
                CheckForInfinityUnlocks();
            }

            MenuManager.Instance.EnableMenu(Menu.Type.LevelIntro, true);
            LevelIntroMenu levelIntroMenu = (LevelIntroMenu)MenuManager.Instance.GetMenu(Menu.Type.LevelIntro);
            levelIntroMenu.SetStoryText(!finished);

            if (finished) // Disable control buttons at LevelComplete screen
            {
                levelIntroMenu.DisableControlButtons();
                CheckForNewStoryPiece();
                CheckChallenge();
                RewardSystem.GetInstance().GiveEndOfLevelRewards();
            }

            AudioManager.Instance.AddBackgroundMusicToPlay("SpiralwaysTheme", true);

            Cloud.Instance.UpdateNonConsumablesToCloud();
        }
        else // playing any other level type will take you to main menu
        {
            LoadingScreen.enterToLoadingScreen("MainMenu", null);
        }
    }

    private void CheckChallenge()
    {
        // Level 0 has no quest entry; the quest table is 0-based, so mythology, chapter and level
        // are each reduced by one.
        if (PlayerRunStats.level > 0)
        {
            LevelQuests challenges = LevelData.levelQuests[PlayerRunStats.mythology - 1][PlayerRunStats.chapter - 1][PlayerRunStats.level - 1];
            challenges.CheckCompletedQuests();
        }
    }

    private void CheckForUnlockedLevel()
    {
        // Unlocks level+1 only if it exists and is not already unlocked. For example, finishing
        // level 3 of a five-level chapter with 3 levels unlocked unlocks and flags level 4, while
        // finishing level 5 unlocks nothing.
        if (PlayerRunStats.level < LevelData.levels[PlayerRunStats.chapter].Length && PlayerPrefs.GetUnlockedLevels(1, PlayerRunStats.chapter) < PlayerRunStats.level + 1)
        {
            PlayerPrefs.UnlockLevel(1, PlayerRunStats.chapter, PlayerRunStats.level + 1);
            PlayerRunStats.levelRecentlyUnlocked = true;
        }
    }

    private void CheckForNewStoryPiece()
    {
        // True only on a chapter's last level, so finishing that level unlocks the chapter's story
        // piece and grants it as a reward.
        if (LevelData.levels[PlayerRunStats.chapter].Length <= PlayerRunStats.level)
        {
            PlayerPrefs.SetStoryPieceStatus(PlayerRunStats.mythology, PlayerRunStats.chapter, PlayerPrefs.StoryPieceStatus.Unlocked);
            RewardSystem.GetInstance().GiveReward(RewardSystem.RewardType.StoryPiece, PlayerRunStats.chapter);
            AnalyticsManager.Instance.SendAnalytic("StoryPieceUnlocked", "StoryPiece", "StoryPiece_" + PlayerRunStats.chapter);
        }
    }

    /// <summary>
    /// Each track piece in the finished level unlocks its theme, its piece type within that theme,
    /// and the theme's smashable when the piece contains one; the Is checks skip entries that are
    /// already unlocked.
    /// </summary>
    private void CheckForInfinityUnlocks()
    {
        GameSettings.UnlockAll = false;
        for (int i = 0; i < Loader.levelToLoad.trackPieces.Count; i++)
        {
            LevelDecoder.PieceData piece = Loader.levelToLoad.trackPieces[i];
            if (!PlayerPrefs.IsThemeUnlocked(piece.ThemeType))
                PlayerPrefs.UnlockTheme(piece.ThemeType);
            if (!PlayerPrefs.IsTrackPieceUnlocked(piece.Type, piece.ThemeType))
                PlayerPrefs.UnlockTrackPiece(piece.Type, piece.ThemeType);
            if (!PlayerPrefs.IsSmashableUnlocked(piece.ThemeType) && CheckForSmashable(i))
                PlayerPrefs.UnlockSmashable(piece.ThemeType);
        }
    }

    /// <summary>
    /// Scans each obstacle group of the piece and returns at the first Smashable.
    /// </summary>
    private bool CheckForSmashable(int trackIndex)
    {
        System.Collections.Generic.List<Theme.ObstacleTypes[]> obstacles = Loader.levelToLoad.trackPieces[trackIndex].GetObstacles();
        for (int i = 0; i < obstacles.Count; i++)
        {
            for (int j = 0; j < obstacles[i].Length; j++)
            {
                Theme.ObstacleTypes obstacle = obstacles[i][j];
                if (obstacle == Theme.ObstacleTypes.Smashable)
                    return true;
            }
        }
        return false;
    }
}
