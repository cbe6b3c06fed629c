using UnityEngine;

/// <summary>
/// Global tuning values, scene build indices and debug switches.
/// </summary>
public static class GameSettings
{
    /// <summary>
    /// Build indices of the scenes, compared with SceneManager.GetActiveScene().buildIndex and
    /// passed to SceneManager.LoadScene. The start registers the scenes under the same indices.
    /// </summary>
    public static class Scenes
    {
        public const int SplashScreen = 0;
        public const int LoadingScreen = 1;
        public const int MainMenu = 2;
        public const int Level = 3;
    }

    /// <summary>
    /// Values of Soldevia.PlayerPrefs.DareCase; 0 disables the dare section.
    /// </summary>
    public const int DARE_DISABLED = 0;
    public const int DARE_CREATABLE = 1;
    public const int DARE_RUNNING = 2;

    /// <summary>
    /// A run must score above these to create a dare or submit a daily dare.
    /// </summary>
    public const int DARE_SCORE_LIMIT = 1000;
    public const int DAILY_DARE_SCORE_LIMIT = 2000;

    /// <summary>
    /// Rewards for beating a dare or the daily dare.
    /// </summary>
    public const int DARE_MYTHION_REWARD = 250;
    public const int DAILY_DARE_MYTHION_REWARD = 500;
    public const int DAILY_DARE_STORYFRAGMENT_REWARD = 5;

    /// <summary>
    /// The daily login reward.
    /// </summary>
    public const int DAILY_REWARD_MYTHIONS = 100;
    public const int DAILY_REWARD_STORYFRAGMENTS = 1;

    /// <summary>
    /// Currency given for watching a free video in the shop's currency tab.
    /// </summary>
    public const int FREE_MYTHION_VIDEO_AMOUNT = 100;
    public const int FREE_STORYFRAGMENT_VIDEO_AMOUNT = 2;

    /// <summary>
    /// Minutes between free power-up videos.
    /// </summary>
    public const int FREE_POWERUP_VIDEO_INTERVAL = 30;

    /// <summary>
    /// Hours between free currency videos; under a day, as the shop's countdown shows no days.
    /// </summary>
    public const int FREE_CURRENCY_VIDEO_INTERVAL = 4;

    /// <summary>
    /// Mythions added to the run when the triangle defence destroys an enemy.
    /// </summary>
    public const int ENEMY_DESTROY_MYTHION_REWARD = 10;

    /// <summary>
    /// Id of the shop's first power-up entry, the free charms video, which is never bought with
    /// mythions.
    /// </summary>
    public const int JUMP_POWERUP_ID = (int)Item.ID.FREE_POWERUP;

    /// <summary>
    /// The player's running speed along the path, in units per second.
    /// </summary>
    public const float PLAYER_BASE_SPEED = 30f;

    /// <summary>
    /// Added to the vertical speed on every physics step (0.02 s) while airborne.
    /// </summary>
    public const float PLAYER_GRAVITY = -0.08f;

    /// <summary>
    /// Vertical speed per physics step at the start of a jump: with PLAYER_GRAVITY the jump peaks
    /// at about 6 units and lands after about 0.5 s.
    /// </summary>
    public const float PLAYER_JUMP_FORCE = 1f;

    /// <summary>
    /// Highest resting height of the player, above the high levitation height of 15.5.
    /// </summary>
    public const float MAX_LEVITATION_HEIGHT = 20f;

    /// <summary>
    /// Seconds of draw mode, and the longer draw mode of the tutorial's draw steps.
    /// </summary>
    public const float BULLETTIME_DURATION = 5f;
    public const float BULLETTIME_DURATION_EXTENDED = 10f;

    /// <summary>
    /// Run distance a symbol power lasts per symbol level.
    /// </summary>
    public const float POWER_DURATION_STEP = 150f;

    /// <summary>
    /// Full volume of an audio clip.
    /// </summary>
    public const float VOLUME = 1f;

    /// <summary>
    /// Folder the level editor writes level files to, the Resources' "Levels/" that the game reads;
    /// piece files go to its "Pieces/" folder.
    /// </summary>
    public static string LevelFilePath
    {
        get { return Application.dataPath + "/Resources/Levels/"; }
    }

    /// <summary>
    /// While true, every theme, track piece and smashable reads as unlocked.
    /// </summary>
    public static bool UnlockAll = false;

    /// <summary>
    /// While true, no encounter pieces are generated.
    /// </summary>
    public static bool DisableEncounters = false;

    /// <summary>
    /// Test modes; any mode but Off makes each communal encounter word count as drawn.
    /// </summary>
    public enum TEST_MODE
    {
        Off,
        On
    }

    public static TEST_MODE TestMode = TEST_MODE.Off;

    /// <summary>
    /// The record of a run that InGameGUI.SaveDebugData saves.
    /// </summary>
    public class DebugData
    {
        public int score;
        public int mythions;
        public int storyFragments;
        public int[] collectedPowerUps;
        public int runNumber;
        public int rejuvenationTimes;
        public string drawnShapes;
        public string totalSymbolsUsed;
        public PlayerController.LiveState deathReason;
        public DeathBlurbs.DeathBy deathBy;
        public string laneChanges;
        public string spawnedObstacles;
        public string spawnedEnemies;
        public int destroyedEnemies;
        public int jumps;
        public string usedLevels;
        public string activePowerUp;
        public int powerUpUseAmount;
        public int secondsPlayed;
        public string totalSpawnedCollectables;
        public float mythionPercentage;
        public int chapter;
        public int level;
    }
}
