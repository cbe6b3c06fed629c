using static Soldevia.Menu;
using UnityEngine;

/// <summary>
/// Helper on the level intro menu's "ChallengeComplete" child, run once a completed challenge's
/// story fragments have been shown.
/// </summary>
public class ChallengeCompleteFuncs : MonoBehaviour
{
    /// <summary>
    /// Plays the unlock of a level the finished run unlocked; its UnlockComplete event then
    /// re-enables the level-intro navigation. With no new level, the navigation is re-enabled here.
    /// </summary>
    public void UnlockNextLevel()
    {
        LevelIntroMenu levelIntroMenu = (LevelIntroMenu)MenuManager.Instance.GetMenu(Type.LevelIntro);
        if (PlayerRunStats.levelRecentlyUnlocked)
        {
            levelIntroMenu.UnlockNextLevel();
            return;
        }

        levelIntroMenu.EnableBackButton(true);
        levelIntroMenu.CheckReplayButton();
        levelIntroMenu.CheckNextChapterButton();
        levelIntroMenu.EnableNextLevelButton(true);
    }
}
