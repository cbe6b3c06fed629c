using System;

/// <summary>
/// The cheat menu's actions, done on the player's saved progress.
/// </summary>
public static class Cheats
{
    private const int MythionAmount = 10000;
    private const int StoryFragmentAmount = 100;
    private const int PowerUpAmount = 10;

    /// <summary>
    /// Wipes all progress and sets up the state of a new player.
    /// </summary>
    public static void ResetPlayerPrefs()
    {
        Soldevia.PlayerPrefs.InitializePlayerPrefs();
    }

    /// <summary>
    /// Lets the element introductions play again.
    /// </summary>
    public static void ResetIntroductions()
    {
        Soldevia.PlayerPrefs.ResetIntroductions();
    }

    /// <summary>
    /// Unlocks every theme with all its track pieces and its smashable, as finished levels do.
    /// </summary>
    public static void UnlockAllInfinityUnlocks()
    {
        foreach (Theme.ThemeType theme in Enum.GetValues(typeof(Theme.ThemeType)))
        {
            if (theme != Theme.ThemeType.None)
            {
                Soldevia.PlayerPrefs.UnlockAllInTheme(theme);
            }
        }
    }

    /// <summary>
    /// Unlocks every symbol power.
    /// </summary>
    public static void UnlockSymbols()
    {
        foreach (SymbolDetection.Power symbol in Enum.GetValues(typeof(SymbolDetection.Power)))
        {
            Soldevia.PlayerPrefs.UnlockSymbol(symbol);
        }
    }

    /// <summary>
    /// Adds mythions.
    /// </summary>
    public static void MythionCheat()
    {
        Soldevia.PlayerPrefs.AddMythions(MythionAmount);
    }

    /// <summary>
    /// Adds story fragments.
    /// </summary>
    public static void StoryFragmentCheat()
    {
        Soldevia.PlayerPrefs.AddStoryFragments(StoryFragmentAmount);
    }

    /// <summary>
    /// Adds some of each power-up charm.
    /// </summary>
    public static void PowerUpCheat()
    {
        Soldevia.PlayerPrefs.AddItemCount(Item.Type.PowerUp, (int)Item.ID.MYTHION_MAGNET, PowerUpAmount);
        Soldevia.PlayerPrefs.AddItemCount(Item.Type.PowerUp, (int)Item.ID.FLASHFREEZE, PowerUpAmount);
        Soldevia.PlayerPrefs.AddItemCount(Item.Type.PowerUp, (int)Item.ID.GHOSTFORM, PowerUpAmount);
        Soldevia.PlayerPrefs.AddItemCount(Item.Type.PowerUp, (int)Item.ID.WINGEDLEAP, PowerUpAmount);
    }

    /// <summary>
    /// Unlocks the story piece of every chapter; pieces already read stay read.
    /// </summary>
    public static void UnlockStoryPieces()
    {
        for (int chapter = 1; chapter < LevelData.levels.Length; chapter++)
        {
            if (Soldevia.PlayerPrefs.GetStoryPieceStatus(1, chapter) == Soldevia.PlayerPrefs.StoryPieceStatus.Locked)
            {
                Soldevia.PlayerPrefs.SetStoryPieceStatus(1, chapter, Soldevia.PlayerPrefs.StoryPieceStatus.Unlocked);
            }
        }
    }

    /// <summary>
    /// Unlocks every level of every story chapter.
    /// </summary>
    public static void UnlockAllLevels()
    {
        for (int chapter = 1; chapter < LevelData.levels.Length; chapter++)
        {
            Soldevia.PlayerPrefs.UnlockLevel(1, chapter, LevelData.levels[chapter].Length);
        }
    }
}
