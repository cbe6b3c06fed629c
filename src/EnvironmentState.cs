/*
 * Runs the level scene. Awake fixes the level seed, derives the other seeds from it and rebuilds
 * the track expander and spawner components. Start loads the track events and builds the first two
 * pieces. After that, FixedUpdate keeps requesting track until the count of active pieces reaches
 * a target, pieces report back through TrackPieceDisabled, and Update raises difficulty with
 * distance travelled. Encounters for challenge and communal pieces are created here and held in a
 * static slot, and OnLevelWasLoaded repeats Awake and Start when the level scene loads again.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

/*
State of the game map, with all the track generation/reset happening here.
*/

public class EnvironmentState : MonoBehaviour {
    public delegate void StallHandler(bool stall);
    /// <summary>
    /// Raised by Stall before UpdateEnvironment changes; each Encounter subscribes in its Awake.
    /// </summary>
    public static event StallHandler stallEvent;
    public static EnvironmentState Instance { get; private set; }
	public static bool Stopped { get; private set; }
	/// <summary>
	/// Holds one encounter at a time. InitEncounter fills it only when it is empty, and
	/// Encounter.ResetEncounterData ends it and sets it back to null.
	/// </summary>
	public static Encounter CurrentEncounter { get; set; }
    public static bool UpdateEnvironment { get; set; }
    /// <summary>
    /// While this is true, FixedUpdate starts no new track expansion.
    /// </summary>
    public static bool activatingInCoroutine = false;

	public TrackExpander TrackExpander { get; private set; }
	public CollectableSpawner CollectableSpawner { get; private set; }
	public EnemySpawner EnemySpawner { get; private set; }
	public ObstacleSpawner ObstacleSpawner { get; private set; }
	public float LevelLength { get; private set; }
    public float EffectiveLevelLength {
        get {
            // The level length minus the decoder's distance offset.
            return LevelLength - LevelDecoder.Core.DistanceOffset;
        }
    }
    public Theme CurrentTheme {
        get {
            return TrackExpander.themeSwitcher.CurrentThemeToBuild;
        }
    }
    /// <summary>
    /// The 'seed' for the track generation. This is not cryptographically
    /// secure. The seed is decided in awake().
    /// </summary>
    public int LevelSeed {
        get {
            return levelSeed;
        }
    }
    [SerializeField]
    private int levelSeed;
    [HideInInspector]
	public Tutorial tutorial;
	[HideInInspector]
	public DareHandler dareHandler;
    
	[HideInInspector]
    public int trackPiecesInUseTarget;
    /// <summary>
    /// Pieces requested through ExpandTrack, minus those reported through TrackPieceDisabled.
    /// </summary>
    private int trackPiecesInUse;
    [SerializeField]
    public int startingTrack = 0;
    private float lastDiffChangeDist = 0f;
    private TrackEventHandler eventHandler;
    private System.Random mainSeedGenerator;
    public const int DefaultActiveTrackpieceCount = 6;
    /// <summary>
    /// The distance the player must cover past the last increase before the difficulty level rises
    /// again.
    /// </summary>
    private const float DifficultyChangeInterval = 5000f;


    private void Start()
    {
        if (SceneManager.GetActiveScene().buildIndex != GameSettings.Scenes.Level)
            return;

        // The event handler receives its own list copied from the level's events.
        var eventList = new List<TrackEventData>(LevelDecoder.Loader.levelToLoad.events);
        eventHandler = new TrackEventHandler(eventList);

        LevelDecoder.Core.Reset();
        lastDiffChangeDist = 0f;
        // The white fade lasts 2 seconds while the intro sequence runs and 1 second otherwise.
        var time = PlayerRunStats.introSequenceRunning 
            ? 2f
            : 1f;
        EffectManager.Instance.FadeWhiteOut(time, false);

        // A dare handler survives only in challenge levels.
        if (dareHandler != null && LevelDecoder.Loader.levelToLoad.meta.type != LevelDecoder.LevelType.Challenge)
            Destroy(dareHandler);

        // Only chapter 7, level 6 adds an extra enemy loaded from resources.
        if (PlayerRunStats.chapter == 7 && PlayerRunStats.level == 6) {
            Instantiate(ResourceManager.Instance.GetResource<GameObject> ("Enemies/Adam"));
        }

        if (LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Story)
            Difficulty.Instance.SetLevelByChapter(PlayerRunStats.chapter);

        // The count starts at zero, the two ExpandTrack calls below raise it to 2, and FixedUpdate
        // adds the rest up to the target of 6.
        trackPiecesInUse = 0;
        trackPiecesInUseTarget = DefaultActiveTrackpieceCount;
        // A seeded level that is not driven by file pieces opens with a straight piece.
        if (LevelSeed > 0 && !TrackExpander.PiecesFromFileLeft) {
            ExpandTrack(LevelDecoder.TrackType.STRAIGHT);
        } else {
            ExpandTrack();
        }

		ExpandTrack (); //expand a second piece
    }

	/// <summary>
	/// If SetLevelSeed has not run, the generator is created unseeded, so the seeds drawn from it
	/// differ from run to run.
	/// </summary>
	private int GenerateSeed() {
		if (mainSeedGenerator == null)
			mainSeedGenerator = new System.Random ();
		return mainSeedGenerator.Next ();
	}

	/// <summary>
	/// Every later GenerateSeed call follows from this seed, so the order of calls decides which
	/// seed each one gets: difficulty first, then the three spawners, then each encounter.
	/// Reordering them changes the level produced by the same seed.
	/// </summary>
	private void SetLevelSeed(int seed) {
		levelSeed = seed;
		mainSeedGenerator = new System.Random (seed);
		// The seed is also written into the level being saved.
		LevelDecoder.Saver.levelToSave.Seed = LevelSeed;
	}

    public void InitDare()
    {
        // Any existing dare handler is replaced by a new one built from the loaded level's score
        // to beat, its seed and the cloud challenge data.
        if (dareHandler != null)
            Destroy(dareHandler);

        dareHandler = gameObject.AddComponent<DareHandler>();
		dareHandler.Init(LevelDecoder.Loader.levelToLoad.meta.scoreToBeat, LevelDecoder.Loader.levelToLoad.Seed, Soldevia.Cloud.Instance.challengeData);
    }

    private void Awake() {
        // Only the first instance becomes Instance and subscribes to onTrackGenerated, so running
        // Awake again on a reload adds no second handler.
        if (Instance == null) {
            Instance = this;
            TrackExpander.onTrackGenerated += OnNewTrackGenerated;
        }

		if (SceneManager.GetActiveScene().buildIndex == GameSettings.Scenes.Level) {
			// A seed stored in the level takes priority. Otherwise only story and infinite levels
			// get a seed here, and other level types keep whatever levelSeed holds.
			if (LevelDecoder.Loader.levelToLoad.IsSeeded ()) {
				SetLevelSeed (LevelDecoder.Loader.levelToLoad.Seed);
			} else if (LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Story || LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Infinite) {
				// A story or endless level can use a seed set in the inspector. A value of 0 means a
				// new seed is drawn.
				if (levelSeed != 0) {
					SetLevelSeed (levelSeed);
				} else {
					SetLevelSeed (GenerateSeed ());
				}
			}

			// Seeding has to come first, because the difficulty and spawner seeds below are drawn
			// from the generator SetLevelSeed just built.
			Encounter.ResetEncounterData ();
			Difficulty.Instance.SetSeed (GenerateSeed ());
			tutorial = gameObject.GetComponent<Tutorial> ();
			Stopped = false;
			LevelLength = 0f;
			activatingInCoroutine = false;
			UpdateEnvironment = true;
			GameSettings.UnlockAll = true;

			// TrackExpander.Init needs LevelSeed, and UpdateEnvironmentVariables reads the
			// TrackExpander created here.
			InitializeSpawners ();
			UpdateEnvironmentVariables ();
			PieceRules.Instance.lastEncounterTrackNumber = 0;
		}
    }

    private void SeedSpawners()
    {
        CollectableSpawner.SetSeed(GenerateSeed());
        EnemySpawner.SetSeed(GenerateSeed());
        ObstacleSpawner.SetSeed(GenerateSeed());
    }

    private void InitializeSpawners()
    {
        // Each component is destroyed and added again, so a reload starts with fresh spawners.
        if (TrackExpander != null)
            Destroy(TrackExpander);
        TrackExpander = gameObject.AddComponent<TrackExpander>();
		TrackExpander.Init(LevelDecoder.Loader.levelToLoad.meta.type, LevelSeed);

        if (CollectableSpawner != null)
            Destroy(CollectableSpawner);
        CollectableSpawner = gameObject.AddComponent<CollectableSpawner>();
        CollectableSpawner.SetLevelType(LevelDecoder.Loader.levelToLoad.meta.type);

		if (EnemySpawner != null)
			Destroy (EnemySpawner);
		EnemySpawner = gameObject.AddComponent<EnemySpawner> ();

		if (ObstacleSpawner != null)
			Destroy (ObstacleSpawner);
		ObstacleSpawner = gameObject.AddComponent<ObstacleSpawner> ();

        SeedSpawners();
    }

	private void OnLevelWasLoaded(int scene) {
        // Returning to the level scene reinitialises the decoder and repeats Awake and Start. Any
        // other scene stops the level without clearing the seed.
        if (scene == GameSettings.Scenes.Level)
        {
            LevelDecoder.Core.Init(false);
            Awake();
            Start();
        }
        else
        {
            Stop(false);
            Destroy(CollectableSpawner);
        }
	}

	private void Update () {
        if (SceneManager.GetActiveScene().buildIndex != GameSettings.Scenes.Level)
            return;

        // Checked every 30th frame. Example: with lastDiffChangeDist at 0, passing 5000 (say at
        // 5010) raises the level by one, and the next rise needs more than 10010.
        if (Time.frameCount % 30 == 0 && PlayerMovement.Instance.Distance > lastDiffChangeDist + DifficultyChangeInterval)
        {
            Difficulty.Instance.Level++;
            lastDiffChangeDist = PlayerMovement.Instance.Distance;
        }
	}

    private void FixedUpdate()
    {
        if (SceneManager.GetActiveScene().buildIndex != GameSettings.Scenes.Level)
            return;

        // Requests at most one delayed piece per physics step and waits while a coroutine
        // activation is running.
        if (trackPiecesInUse < trackPiecesInUseTarget && !activatingInCoroutine)
        {
            ExpandTrack(LevelDecoder.TrackType.NONE, true);
        }

        eventHandler.Update();
    }

    /// <summary>
    /// Called when a piece is switched off, which lets FixedUpdate build a replacement.
    /// </summary>
    public void TrackPieceDisabled()
    {
        trackPiecesInUse--;
    }

    public static void Stall(bool stall) {
        if (stallEvent != null)
            stallEvent(stall);
        // Encounter.Update skips its work while this is false.
        UpdateEnvironment = !stall;
    }

    /// <summary>
    /// Attempts to generate a new piece of track with random values or to generate from a leveldecoder.level.
    /// </summary>
    /// <param name="forcedNextPiece">If this is something other than a NONE of LevelDecoder.TrackType, this is spawned NEXT. it doesn't end an encounter</param>
    public void ExpandTrack(LevelDecoder.TrackType forcedNextPiece = LevelDecoder.TrackType.NONE,bool delay = false, bool endPiece = false)
    {
        // The piece is counted before the coroutine finishes, so FixedUpdate does not request
        // extra pieces while one is still being built.
        trackPiecesInUse++;
        StartCoroutine (TrackExpander.ExpandTrackCoroutine (forcedNextPiece,delay,endPiece));
    }

    /// <summary>
    /// Completely stops the level. This is final and cannot be undone unless
    /// the level is reloaded
    /// </summary>
	public void Stop(bool resetSeed = true) {
		Stopped = true;
        if (resetSeed)
            levelSeed = 0;
	}

	public void InitEncounter(TrackHandler track) {
		// Only challenge and communal pieces create an encounter here. Communal pieces also cut
		// the active track to 3 pieces and the deactivation distance to 90, which Encounter.End
		// restores to 6 and 100.
		if (CurrentEncounter == null) {
            if (track.trackPieceType == LevelDecoder.TrackType.CHALLENGE)
                CurrentEncounter = gameObject.AddComponent<ChallengeEncounter>();
            else if (track.trackPieceType == LevelDecoder.TrackType.COMMUNAL) {
                CurrentEncounter = gameObject.AddComponent<CommunalEncounter>();
                trackPiecesInUseTarget = 3;
                TrackHandler.SetDeactivationDistance(90f);
            }

            CurrentEncounter.SetSeed(GenerateSeed());

            Encounter.Difficulty encDiff;
            // Random generation takes the difficulty from the global Difficulty by piece type,
            // while file-driven levels look it up by track number. A null result skips
            // SetDifficulty.
            if (!TrackExpander.PiecesFromFileLeft)
                encDiff = Difficulty.Instance.GetEncounterDifficulty(track.trackPieceType);
            else
                encDiff = LevelDecoder.Loader.levelToLoad.GetEncounterDifficulty(track.TrackNumber);
            if (encDiff != null)
                CurrentEncounter.SetDifficulty(encDiff);

			// InitGod runs only after the seed and difficulty are set.
			CurrentEncounter.InitGod(track);
		}
	}

	private void OnNewTrackGenerated(TrackHandler track) {
		// Each new piece adds its path length; Awake resets the total to 0.
		LevelLength += track.GetPathLength();
	}


	public void UpdateEnvironmentVariables()
	{
        // For the first piece, the theme is applied at once with all custom effect flags cleared.
        // Later calls blend to the theme of the piece two ahead of the player's current track.
        if (TrackExpander.FirstPiece) {
            EffectManager.Instance.customFogInUse = false;
            EffectManager.Instance.customSkyboxInUse = false;
			EffectManager.Instance.customAmbientLightInUse = false;
			EffectManager.Instance.customOutdoorLightInUse = false;

            EffectManager.Instance.ChangeSkybox(CurrentTheme.Skybox, 0f);
            EffectManager.Instance.ChangeFog(CurrentTheme.FogSettings, 0f);
			EffectManager.Instance.ChangeAmbientLight(CurrentTheme.AmbientLightSettings, 0f);
			EffectManager.Instance.ChangeOutdoorLight(CurrentTheme.OutdoorLightSettings, 0f);
        } else {
            var theme = GetNextPieceTheme();
            if (theme != null) {
                EffectManager.Instance.ChangeSkybox(theme.Skybox, 1f);
                EffectManager.Instance.ChangeFog(theme.FogSettings, .5f);
				EffectManager.Instance.ChangeAmbientLight(theme.AmbientLightSettings, .5f);

				EffectManager.Instance.ChangeOutdoorLight(theme.OutdoorLightSettings, .5f);
            }
        }
	}

    private Theme GetNextPieceTheme() {
        // Any missing link in the chain throws and is caught, returning null, so
        // UpdateEnvironmentVariables leaves the effects unchanged.
        try {
            var nextPiece = PlayerController.Instance.CurrentTrack.NextPiece.NextPiece;
            return TrackExpander.themeSwitcher.ThemeFromThemeType(nextPiece.TrackTheme);
        } catch {
            return null;
        }
    }


	/// <summary>
	/// Returns true once file pieces run out or a dare is active. It returns false only for a
	/// file-driven level that still has pieces and no dare.
	/// </summary>
	public bool GeneratingAtRandom() {

		if (!TrackExpander.PiecesFromFileLeft)
			return true;
		
		if (dareHandler != null)
			return true;
		
		return false;
	}

	public void LevelCompleted(bool finished) {
		new LevelEndHandler ().Execute (finished);
	}

	private void OnApplicationQuit() {
		// On quit, the current chapter is saved as the last gate in player prefs.
		Soldevia.PlayerPrefs.SetLastGate (PlayerRunStats.chapter);
	}

}
