/*
 * Keeps the statistics of a single run in static fields: collected currencies, destroyed enemies
 * and obstacles, jumps, lane changes, drawn symbols, and the mythometer and power-up cooldown
 * levels. Collection and destruction methods add to a counter and to scoreBeforeDistance, and
 * GetScore adds the distance travelled on top of that running total. The setters of
 * challenge-tracked counters compare each new value with the active challenge's target.
 * ResetRunStats, called from Start, looks up the active challenge and creates the arrays that the
 * symbol code and the report string builders index into, so it has to run before a run uses them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class PlayerRunStats : MonoBehaviour {

    /// <summary>
    /// Score points per unit of each event, added to scoreBeforeDistance; for example, 3 mythions
    /// add 15 points and one story fragment adds 100.
    /// </summary>
    private const int MultiplierMythions = 5;
    private const int MultiplierStoryFragments = 100;
    private const int MultiplierSpiralActivate = 50;
    private const int MultiplierEnemyDestroyed = 25;
    private const int MultiplierObstacleDestroyed = 5;

    /// <summary>
    /// Running score from collectables and kills. GetScore adds the distance part on top, and
    /// removals subtract with the same multipliers so the two stay in step.
    /// </summary>
    private static int scoreBeforeDistance = 0;

    /// <summary>
    /// Saved totals taken at the last ResetRunStats, before anything from this run is added.
    /// </summary>
    public static int startMythions;
    public static int startStoryFragments;

    public static int currentMythions;
    public static int currentStoryFragments;

    /// <summary>
    /// The part of the collected mythions that came from spawned mythions, counted by
    /// MythionCollected when its flag is set.
    /// </summary>
    public static int spawnedMythionsCollected = 0;
    private static int collectedMythions = 0;
    public static int collectedStoryFragments = 0;

    public static int collectedTokens = 0;

    private static int enemiesDestroyed = 0;
	private static int obstaclesDestroyed = 0;

    private static int jumps = 0;
    private static int laneChanges = 0;

    /// <summary>
    /// ResetRunStats sizes this to the number of PowerUpType names, so each type's integer value
    /// indexes its counter.
    /// </summary>
    public static int[] collectedPowerUps;

    private static int activatedSpiralPowers = 0;
    private static int powerUpUseAmount = 0;

	/// <summary>
	/// One int[] row per stretch of the run, indexed by Power value. ProcessSymbol increments the
	/// last row, and ResetRunStats starts the list with a single row.
	/// </summary>
	public static List<int[]> drawnShapes;
	public static int[] activatedSymbolPowers;
	public static List<int> swipeCount;

    public static int rejuvenationTimes = 0;

    public static bool shieldSymbolActive = false;
    public static bool leafSymbolActive = false;
    public static bool spiralSymbolActive = false;

    public bool currenciesSaved;
    public static bool introSequenceRunning;
    public static bool levelCompleted;
    public static bool levelRecentlyUnlocked;
    public static int chapter = -1;
    public static int storyRecentlyCompleted;
    public delegate void CurrencyChangeHandler(int mythions, int storyFragments);
    public delegate void ValueChangeEvent(float newValue);
    public static event ValueChangeEvent mythometerUpdateEvent;
    public static event ValueChangeEvent powerUpCooldownUpdateEvent;
    public static event CurrencyChangeHandler runCurrencyChangeHandler;
    private static float powerUpCooldown;

    public static int mythology;
    public static int level;

    private static float mythometerPowerLevel;

    public static int CollectedMythions 
    {
        get 
        {
            return collectedMythions;
        }
        set 
        {
            collectedMythions = value;
            // Every write runs this check, including the reset to 0. The Pauper challenge fails
            // once the count is strictly above TargetProgress; for example, a target of 10 fails
            // on the 11th mythion.
            if(activeChallengeFailed == false && activeChallenge != null && activeChallenge.ID == (int)Quests.QuestID.Pauper)
            {

                if(collectedMythions > activeChallenge.TargetProgress)
                {
                    ChallengeFailed();
                }
            }
        }
    }
    public static int EnemiesDestroyed { get { return enemiesDestroyed; } }

    public static int Jumps
    {
        get { return jumps; }
        set 
        { 
            jumps = value;

            // The same strictly-greater comparison, here against the TiredFeet challenge target.
            if (activeChallengeFailed == false && activeChallenge != null && activeChallenge.ID == (int)Quests.QuestID.TiredFeet)
            {

                if (jumps > activeChallenge.TargetProgress)
                {
                    ChallengeFailed();
                }
            }
            }
    }
    public static int LaneChanges 
    { 
        get { return laneChanges; }
        set 
        {
            laneChanges = value;
            if (activeChallengeFailed == false && activeChallenge != null && activeChallenge.ID == (int)Quests.QuestID.SingleMinded)
            {

                if (laneChanges > activeChallenge.TargetProgress)
                {
                    ChallengeFailed();
                }
            }
        }
    }
    public static int PowerUpUseAmount 
    {
        get { return powerUpUseAmount; }
        set 
        {
            powerUpUseAmount = value;
            if (activeChallengeFailed == false && activeChallenge != null && activeChallenge.ID == (int)Quests.QuestID.NoBoosters)
            {

                if (powerUpUseAmount > activeChallenge.TargetProgress)
                {
                    ChallengeFailed();
                }
            }
        } 
    }

    public static float PowerUpCooldown
    {
        get
        {
            return powerUpCooldown;
        }
        set
        {
            powerUpCooldown = value;
            // Listeners are notified on every assignment, including the reset to 1 in
            // ResetRunStats.
            if (powerUpCooldownUpdateEvent != null) { powerUpCooldownUpdateEvent(powerUpCooldown); }
        }
    }


    public static float MythometerPowerLevel { get { return mythometerPowerLevel; } 
        set { 
            mythometerPowerLevel = value;
            if (mythometerUpdateEvent != null) { mythometerUpdateEvent(mythometerPowerLevel); }
        } 
    }

    private Tutorial tutorial;
    private static Quest activeChallenge;
    public static bool activeChallengeFailed;

    void Start()
    {
        // The counters are static, so each new PlayerRunStats instance clears the values shared
        // with the rest of the game when it starts.
        ResetRunStats();
        currenciesSaved = false;
        // If the tutorial is still null here, Update fetches it again.
        tutorial = EnvironmentState.Instance.tutorial;
    }

    void Update() 
    {
        if (tutorial == null)
            tutorial = EnvironmentState.Instance.tutorial;

        if ((tutorial.CurrentStep != 0 && PlayerMovement.Instance.Speed > 0) || introSequenceRunning || PlayerMovement.Instance.Speed == 0)
            return;

    }

    public void MythionCollected(int amount = 1, bool spawnedMythion = false) {
        if(spawnedMythion == true) {
            spawnedMythionsCollected += amount;
        }
        // Goes through the property so the Pauper challenge check runs.
        CollectedMythions += amount;
        scoreBeforeDistance += amount * MultiplierMythions;
        // Listeners get this run's totals, not the saved balance.
        runCurrencyChangeHandler(CollectedMythions, collectedStoryFragments);
    }

    public void RemoveCollectedMythions(int amount) 
    {
        // The penalty particles play only when there is something to lose. Stop before Play
        // restarts the effect if it is still running.
        if(CollectedMythions > 0 && PlayerController.Instance != null) 
        {
            ParticleSystem particles = PlayerController.Instance.playerTransform.FindChild("MytheonPenalty").GetComponent<ParticleSystem>();
            particles.Stop();
            particles.Play();
        }
        // Clamping amount keeps the score subtraction in step with what is actually removed: with
        // 3 collected and an amount of 5, 3 are removed and 15 points are subtracted.
        if (CollectedMythions < amount) {
            amount = CollectedMythions;
        }

        CollectedMythions -= amount;
        scoreBeforeDistance -= amount * MultiplierMythions;

        if (CollectedMythions < 0) {
            CollectedMythions = 0;
        }

        runCurrencyChangeHandler(CollectedMythions, collectedStoryFragments);
    }

    public void StoryFragmentCollected(int amount = 1) 
    {
        collectedStoryFragments += amount;
        scoreBeforeDistance += amount * MultiplierStoryFragments;

        runCurrencyChangeHandler(CollectedMythions, collectedStoryFragments);
    }

    public void RemoveCollectedStoryFragments(int amount) 
    {
        // All or nothing: asking for more fragments than were collected removes none and leaves
        // the score unchanged.
        if(amount <= collectedStoryFragments) {
            collectedStoryFragments -= amount;
            scoreBeforeDistance -= amount * MultiplierStoryFragments;
        }
    }

    public static void EnemyDestroyed() 
    {
        enemiesDestroyed++;
        scoreBeforeDistance += MultiplierEnemyDestroyed;

        // PathOfPeace is checked after the counter is increased, so the kill that goes past the
        // target is the one that triggers it.
        if(activeChallengeFailed == false && activeChallenge != null && activeChallenge.ID == (int)Quests.QuestID.PathOfPeace)
        {            
            
            if (enemiesDestroyed > activeChallenge.TargetProgress)
            {
                ChallengeFailed();
            }
        }


        // Both enemy and obstacle kills let the symbol powers react, for example by extending an
        // active shield.
        PlayerController.Instance.SymbolPowers.OnObjectDestroyed();
    }

	public static void ObstacleDestroyed() 
	{
		obstaclesDestroyed++;
		scoreBeforeDistance += MultiplierObstacleDestroyed;
		PlayerController.Instance.SymbolPowers.OnObjectDestroyed();
	}

    public static void SpiralPowersActivated() {
        activatedSpiralPowers++;
        scoreBeforeDistance += MultiplierSpiralActivate;
    }

    public static int GetCurrentMythions() 
    {
        // Saved balance plus this run's mythions; the result is also stored in currentMythions.
        currentMythions = Soldevia.PlayerPrefs.Mythions + CollectedMythions;
        return currentMythions;
    }

    public static int GetCurrentStoryFragments()
    {
        currentStoryFragments = Soldevia.PlayerPrefs.StoryFragments + collectedStoryFragments;
        return currentStoryFragments;
    }

    public static void IncreaseMythometerPowerLevel(float powerUnits) 
    {
        // Rounds the new level to two decimals before clamping it to 1: 0.333 + 0.1 gives 43.3
        // hundredths, which rounds to 43, so 0.43. Each assignment fires mythometerUpdateEvent, so
        // a clamp raises it a second time.
        MythometerPowerLevel = Mathf.RoundToInt((MythometerPowerLevel + powerUnits) * 100) / 100f;
        if (MythometerPowerLevel >= 1f) MythometerPowerLevel = 1f;
    }

    public static void DecreaseMythometerPowerLevel(float powerUnits) 
    {
        // There is no rounding on the way down; values below zero are clamped to 0.
        MythometerPowerLevel -= powerUnits;
        if (MythometerPowerLevel <= 0f) MythometerPowerLevel = 0f;
    }

    public void MythometerPowerLevelToZero() 
    {
        MythometerPowerLevel = 0f;
    }

    public static int GetScore() {
        int score = 0;

        // Without a PlayerController the score is 0, even if points were collected.
        if( PlayerController.Instance != null ) {
            // Distance is counted from the level's offset. Each encounter piece beyond the first
            // adds 200 distance units; for example, 3 pieces add 400.
            float distance = PlayerMovement.Instance.Distance - LevelDecoder.Core.DistanceOffset;
            if(EnvironmentState.CurrentEncounter != null && Encounter.GetPieceCountForCurrent() > 1) {
                distance += (Encounter.GetPieceCountForCurrent() - 1) * 200f;
            }
            // Example: a distance of 1234.7 truncates to 1234, and 1234 / 10 * 10 gives 1230, to
            // which scoreBeforeDistance is then added.
            score = ((int)distance / 10) * 10;    // Round down to a multiple of 10
            score += scoreBeforeDistance;
        }

        return score;
    }

    public static int GetCollectedMythions() {
        return collectedMythions;
    }

    public static int GetCollectedStoryFragments() {
        return collectedStoryFragments;
    }

	public void UpdateSwipeCount(List<int> swipeList) 
	{
		swipeCount = swipeList;
	}

	public static string GetSwipeCountAsString() 
	{
		string text = string.Empty;
		for (int i = 0; i < swipeCount.Count; i++) 
		{
			// Values are joined with ';' and have no trailing separator, for example 3;5;2. An
			// empty list gives an empty string.
			text += swipeCount[i].ToString() + (i != swipeCount.Count - 1 ? ";" : string.Empty);
		}

		return text;
	}
	public static string GetDrawnShapesAsString()
	{
		string text = string.Empty;
		bool firstArray = true;
		// Produces one {Name:count,...} group per row, with groups separated by commas. Each index
		// j is cast back to its Power name, so enum values have to match array positions.
		for (int i = 0; i < drawnShapes.Count; i++)
		{
			text += firstArray ? string.Empty : ",";
			firstArray = false;
			
			text += "{";

			bool first = true;
			for (int j = 1; j < drawnShapes[i].Length; j++) // j = 1 -> skip SymbolPower.NONE
			{
				text += first ? string.Empty : ",";
				first = false;

				text += ((SymbolDetection.Power)j) + ":" + drawnShapes[i][j];
			}
			text += "}";
		}

		return text;
	}

	public static string GetTotalDrawnSymbolsAsString()
	{
		string text = string.Empty;

		// Sums each power across all rows of drawnShapes. Every entry, including the last, ends
		// with ';'.
		foreach (SymbolDetection.Power power in System.Enum.GetValues(typeof(SymbolDetection.Power)))
		{
			if (power == SymbolDetection.Power.NONE)
				continue;

			int count = 0;
			for (int i = 0; i < drawnShapes.Count; i++)
			{
				count += drawnShapes[i][(int)power];
			}

			text += power.ToString() + ":" + count + ";";
		}
		return text;
	}

	public static string GetTotalSpawnedCollectables()
	{
		// Looks up the spawner by the LevelConstructor tag on each call, and treats each counter's
		// index as a Collectable.Type value.
		int[] counters = GameObject.FindGameObjectWithTag("LevelConstructor").GetComponent<CollectableSpawner>().totalSpawnedCollectables;
		string text = string.Empty;

		for (int i = 0; i < counters.Length; i++) 
		{
			text += ((Collectable.Type)i) + ":" + counters[i] + ";";
		}
		return text;
	}

	public static float GetCollectedMythionPercentage() 
	{
		float nr = 0;
		int[] counters = GameObject.FindGameObjectWithTag("LevelConstructor").GetComponent<CollectableSpawner>().totalSpawnedCollectables;

		// Returns a fraction, collected over spawned mythions; for example, 30 of 40 gives 0.75.
		// If none were spawned, float division gives Infinity or NaN rather than throwing.
		nr = CollectedMythions/(counters[(int)Collectable.Type.Mythion] * 1f);

		return nr;
	}

	public static string GetSpawnedEnemiesAsString()
	{
		string text = string.Empty;

		bool firstArray = true;
		// The same {Key:Value,...} grouping as the drawn shapes, with one group per entry of the
		// spawned-enemy list, in dictionary enumeration order.
		for (int i = 0; i < Difficulty.Instance.spawnedEnemies.Count; i++)
		{
			text += firstArray ? string.Empty : ",";
			firstArray = false;

			text += "{";
			
			bool first = true;
			foreach (KeyValuePair<EnemyBarrack.EnemyTypes, int> data in Difficulty.Instance.spawnedEnemies[i])
			{
				text += first ? string.Empty : ",";
				first = false;

				text += data.Key + ":" + data.Value;
			}

			text += "}";
		}

		return text;
	}

	public static string GetSpawnedObstaclesAsString()
	{
		string text = string.Empty;  

		bool firstArray = true;
		// Mirrors the enemy string, using the obstacle counts per entry.
		for (int i = 0; i < Difficulty.Instance.spawnedObstacles.Count; i++)
		{
			text += firstArray ? string.Empty : ",";
			firstArray = false;

			text += "{";

			bool first = true;
			foreach (KeyValuePair<Theme.ObstacleTypes, int> data in Difficulty.Instance.spawnedObstacles[i])
			{
				text += first ? string.Empty : ",";
				first = false;

				text += data.Key + ":" + data.Value;
			}

			text += "}";
		}

		return text;
	}

	public static string GetUsedLevelsAsString()
	{
		string text = string.Empty;
		bool first = true;
		// A flat list of Key:Value pairs separated by commas.
		foreach (KeyValuePair<int, string> data in Difficulty.Instance.UsedLevels)
		{
			text += first ? string.Empty : ",";
			first = false;

			text += data.Key + ":" + data.Value;
		}
		return text;
	}

    private static void ChallengeFailed()
    {
    }

    public static void ResetRunStats() {
        IntroduceElement.Instance.Reset();
        AudioManager.Instance.UnmuteAllSoundFx();
        AudioManager.Instance.SetAudioListenerVolume(1f);
        // mythology, chapter and level are treated as 1-based and shifted to 0-based for the
        // lookup. The challenge and its failed flag are set before the counters below are reset,
        // so their setters check against the new run's challenge.
        PlayerRunStats.activeChallenge = LevelData.GetActiveChallenge(PlayerRunStats.mythology-1, PlayerRunStats.chapter-1, PlayerRunStats.level-1);
        PlayerRunStats.activeChallengeFailed = false;
        levelCompleted = false;

        startMythions = Soldevia.PlayerPrefs.Mythions;
        startStoryFragments = Soldevia.PlayerPrefs.StoryFragments;

        spawnedMythionsCollected = 0;
        CollectedMythions = 0;
        collectedStoryFragments = 0;

        collectedTokens = 0;

        // Arrays are sized from the enum name counts so that a cast enum value indexes them
        // directly.
        collectedPowerUps = new int[System.Enum.GetNames(typeof(PowerUp.PowerUpType)).Length];
        activatedSymbolPowers = new int[System.Enum.GetNames(typeof(SymbolDetection.Power)).Length];

        drawnShapes = new List<int[]>();
        // Starts with one row so that ProcessSymbol has a last row to count into.
        drawnShapes.Add(new int[System.Enum.GetNames(typeof(SymbolDetection.Power)).Length]);
		swipeCount = new List<int>();

        rejuvenationTimes = 0;
        scoreBeforeDistance = 0;
        enemiesDestroyed = 0;
		obstaclesDestroyed = 0;
        activatedSpiralPowers = 0;
        PlayerRunStats.Jumps = 0;
        PlayerRunStats.LaneChanges = 0;
        PlayerRunStats.PowerUpUseAmount = 0;
        levelRecentlyUnlocked = false;
        MythometerPowerLevel = 0f;

        shieldSymbolActive = false;
        leafSymbolActive = false;
        spiralSymbolActive = false;
        // The cooldown level starts at 1, and the setter notifies listeners.
        PowerUpCooldown = 1f;
    }

    enum ScoreMultipliers
    {
        Distance = 10,
        Mythions = 5,
        StoryFragments = 100,
        SpiralActivate = 50,
        EnemyDestroyed = 25,
		ObstacleDestroyed = 5
    }
}
