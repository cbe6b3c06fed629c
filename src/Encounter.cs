/*
 * Base behaviour for a god encounter on the track. A subclass calls the protected InitGod to
 * register the encounter, place the god and store its GodInfo. Begin then switches the UI, camera
 * and lighting to the god's look, and End restores them and removes the component. Each frame,
 * Update freezes or thaws with the player's life state and passes the time spent in the current
 * state to the subclass's StateHandler. Each physics step, the current track is moved ahead of the
 * player by the god's hover distance, and static data keeps one piece count per encounter until
 * ResetEncounterData clears it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System;

public abstract class Encounter : MonoBehaviour, ISeedable {

	/// <summary>
	/// Freeze saves the state held before Frozen in lastState, and Unfreeze puts it back.
	/// </summary>
	public enum States {
		Waiting,
		Active,
		Transition,
		Frozen,
		Finished,
		Ended
	}
	[HideInInspector]
	public States state = States.Waiting;
	private States lastState;

	/// <summary>
	/// InitGod adds one entry per encounter, in order, pairing its track type with the number of
	/// pieces counted for it. The last entry belongs to the current encounter.
	/// </summary>
	private static List<KeyValuePair<LevelDecoder.TrackType, int>> heldEncounters = new List<KeyValuePair<LevelDecoder.TrackType, int>>();
	public static int HeldEncountersCount { get { return heldEncounters.Count; } }
	/// <summary>
	/// Adds the counts of all held entries; entries with 4 and 6 pieces give 10.
	/// </summary>
	public static int TotalPiecesSpawned { 
		get {
			int sum = 0;
			foreach (KeyValuePair<LevelDecoder.TrackType, int> holdTypes in heldEncounters) {
				sum += holdTypes.Value;
			}
			return sum;
		}
	}
	[HideInInspector]
	public LevelDecoder.TrackType encounterType;
	public TrackHandler FirstTrack { get; protected set; }
	public TrackHandler CurrentTrack { get; protected set; }
	[HideInInspector]
	public int piecesLeft;
    /// <summary>
    /// Static and shared by all encounters: Begin sets it, and End and ResetEncounterData clear it.
    /// </summary>
    public static bool inProgress = false;
    [HideInInspector]
    public SymbolDetection.Power symbolDrawn;
    protected Dictionary<Theme.ThemeType, GodInfo> godInfos;
    protected float lastActionStateChangeTime;
	protected float beginTime;
    protected CameraFollow cameraFollow;
    protected GodInfo godInfo;
    protected Transform godTransform;
    protected God godScript;
	/// <summary>
	/// Static, so each call to SetSeed replaces the sequence used by every encounter.
	/// </summary>
	public static System.Random EncounterRandom { get; private set; }

    public static void AddPieceCountForCurrent() {
		// KeyValuePair is immutable, so the last entry is replaced by a copy whose count is one
		// higher. At least one entry must exist; with an empty list the index is -1 and the access
		// throws.
		var keyValuePair = heldEncounters[heldEncounters.Count - 1];
		heldEncounters[heldEncounters.Count - 1] = new KeyValuePair<LevelDecoder.TrackType, int>(keyValuePair.Key, keyValuePair.Value + 1);
	}

	public static int GetPieceCountForCurrent() {
		// Has the same precondition: InitGod must have added an entry since the last reset.
		return heldEncounters[heldEncounters.Count - 1].Value;
	}

	/// <summary>
	/// Ends any current encounter without the delayed destructor, so its god is hidden and its
	/// component destroyed before the new counts start.
	/// </summary>
	public static void ResetEncounterData() {
		heldEncounters = new List<KeyValuePair<LevelDecoder.TrackType, int>>();
		inProgress = false;
		if (EnvironmentState.CurrentEncounter != null) {
			EnvironmentState.CurrentEncounter.End(false);
			EnvironmentState.CurrentEncounter = null;
		}
	}

    /// <summary>
    /// Requires InitGod to have run, because it uses godTransform, godInfo and CurrentTrack.
    /// </summary>
    public virtual void Begin()
    {
		// CHASE encounters keep their current state instead of entering Transition.
		if (this.encounterType != LevelDecoder.TrackType.CHASE)
        	state = States.Transition;
        inProgress = true;
        InGameGUI.Instance.ToggleSymbolsAndPowerUpLockedInUI(true);
        InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.Encounter, true);
        cameraFollow.SetLookTarget(godTransform);
        Camera.main.nearClipPlane = 2f;

        // Skybox and fog come from the godInfos entry for the current track's theme, with a
        // Ghostform fallback. The lights come from the stored godInfo, and all four blend over one
        // second.
        EffectManager.CustomSkybox skybox = GetGodSkybox();
        EffectManager.CustomFog fog = GetGodFog();
        
        EffectManager.Instance.ChangeSkybox(skybox, 1f);
        EffectManager.Instance.ChangeFog(fog, 1f);
		EffectManager.Instance.ChangeAmbientLight(godInfo.ambientLightSettings, 1f);
		EffectManager.Instance.ChangeOutdoorLight(godInfo.outdoorLightSettings, 1f);
    }

	public void SetSeed(int seed) {
		Encounter.EncounterRandom = new System.Random(seed);
	}

    protected virtual void StartFlow()
    {
        state = States.Active;
        // Restarts the state timer, so StateHandler counts the Active state from zero.
        lastActionStateChangeTime = GameTime.time;
    }

    public abstract GameObject InitGod(TrackHandler trackToSpawnOn);

    protected void Awake() {
        cameraFollow = Camera.main.GetComponent<CameraFollow>();
        godInfos = new Dictionary<Theme.ThemeType, GodInfo>();
        EnvironmentState.stallEvent += new EnvironmentState.StallHandler(Stall);
    }

    protected virtual void Update()
    {
        // Skips all work outside the level scene and while UpdateEnvironment is false, which
        // EnvironmentState.Stall sets during a stall.
        if (SceneManager.GetActiveScene().buildIndex != GameSettings.Scenes.Level || !EnvironmentState.UpdateEnvironment)
            return;

        // Freezes once the player is dead and thaws when the player is alive. Both checks run on
        // every frame.
        if (PlayerController.IsAlive != PlayerController.LiveState.Alive && state != States.Frozen)
            Freeze();
        else if (state == States.Frozen && PlayerController.IsAlive == PlayerController.LiveState.Alive)
            Unfreeze();

		if (state != States.Frozen) {
			// The argument is the time spent in the current state, not a frame delta. With
			// lastActionStateChangeTime at 7 and GameTime.time at 10, StateHandler receives 3.
			StateHandler(GameTime.time - lastActionStateChangeTime);
			// Because && binds tighter than ||, the god moves in Active and Finished for every
			// type, but in Transition only for non-CHASE encounters.
			if (state == States.Active || state == States.Finished || state == States.Transition && encounterType != LevelDecoder.TrackType.CHASE) {
				godScript.UpdatePosition();
			}
		}
    }

    protected void ResetTimeInState() {
        lastActionStateChangeTime = GameTime.time;
    }

	/// <summary>
	/// Back-dates the start of the state so the elapsed time reads as the given value. At time 10,
	/// SetTimeInState(3) makes StateHandler see 3, which then keeps rising.
	/// </summary>
	protected void SetTimeInState(float time) {
		lastActionStateChangeTime = GameTime.time - time;
	}

    protected abstract void StateHandler(float deltaTime);

    protected virtual void FixedUpdate() {
        CheckForTrackChange();
    }

    private void CheckForTrackChange() {
        // A hoverDistance of zero turns track advancing off.
        if (CurrentTrack != null && godInfo.hoverDistance != 0f) {
            // God is an invisible barrier to the player that saves peoples lives
            // without him, the player would get ahead of themselves with an encounter and
            // die off-screen
            if (PlayerMovement.Instance.Distance + godInfo.hoverDistance > CurrentTrack.endDistance) {
                if (CurrentTrack.NextPiece != null)
                    OnTrackChange(CurrentTrack.NextPiece);
            }
        }
    }

    private void OnTrackChange(TrackHandler newTrack) {
        if (newTrack == null)
            return;

        // Ends the encounter when a following piece exists that is not an encounter piece, but
        // only after more than 3 pieces were counted. CurrentTrack still advances afterwards.
        if (newTrack.NextPiece != null &&
            !newTrack.NextPiece.IsEncounter() &&
            GetPieceCountForCurrent() > 3) {
            End(true);
        } 
        
        CurrentTrack = newTrack;
    }

	/// <summary>
	/// Adds a held entry starting at one piece and records the type, track and GodInfo. It then
	/// takes the god from EnemyBarrack, activates it and places it at the track's position and
	/// rotation before applying the offsets.
	/// </summary>
	protected GameObject InitGod(LevelDecoder.TrackType encType, TrackHandler track, GodInfo godInfo) {
		heldEncounters.Add(new KeyValuePair<LevelDecoder.TrackType, int>(encType, 1));
		encounterType = encType;
		CurrentTrack = track;
        this.godInfo = godInfo;
		godTransform = EnemyBarrack.Instance.GetGod(godInfo.godType).transform;
		godTransform.gameObject.SetActive(true);
		godScript = godTransform.GetComponentInChildren<God>();
		godScript.godType = godInfo.godType;
		godScript.EncounterScript = this;
		godTransform.rotation = CurrentTrack.transform.rotation;
		godTransform.position = CurrentTrack.transform.position;
        godScript.SetOffsets(godInfo.spawnOffset, godInfo.hoverOffset, godInfo.hoverDistance);
        
		godScript.Front = true;

		// This god type also brings a second god object, which is parented to the first at a fixed
		// local offset and scaled to 0.3 of its current size.
		if (godScript.godType == EnemyBarrack.GodTypes.Kashima)
        {
			var namazu = EnemyBarrack.Instance.GetGod(EnemyBarrack.GodTypes.Namazu);
			namazu.SetActive(true);
			namazu.transform.parent = godTransform;
			namazu.transform.localPosition = new Vector3(-12f, -4f, 0f);
			namazu.name = "Namazu";
            namazu.transform.localScale *= 0.3f;
		}

		return godTransform.gameObject;
	}

	/// <summary>
	/// Undoes Begin and the communal settings made in InitEncounter, putting the track target back
	/// to 6 and the deactivation distance back to 100.
	/// </summary>
	public virtual void End(bool delayDestructor = true) {
		inProgress = false;
        InGameGUI.Instance.ToggleSymbolsAndPowerUpLockedInUI(false);
        InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.Encounter, false);
        InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.GodBubble, false);
        InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.Draw, false);
		piecesLeft = 0;
        cameraFollow.ResetCameraSettings();
		EnvironmentState.Instance.trackPiecesInUseTarget = 6;
		TrackHandler.SetDeactivationDistance(100f);

        state = States.Ended;
		// With the delay, the god stays active for 2.5 seconds before EncounterDestructor runs.
		// Invoke finds that method by its string name.
		if (delayDestructor) {
			Invoke("EncounterDestructor", 2.5f);
		} else {
			EncounterDestructor();
		}

        // Restores the music for the player's theme and returns skybox, fog and lights to the
        // normal effects, blending over half a second.
        AudioManager.Instance.AddBackgroundMusicToPlay(PlayerController.Instance.CurrentTheme.ToString(), true);
        EffectManager.Instance.customSkyboxInUse = false;
        EffectManager.Instance.customFogInUse = false;
		EffectManager.Instance.customAmbientLightInUse = false;
		EffectManager.Instance.customOutdoorLightInUse = false;
        EffectManager.Instance.ResetSkybox(0.5f);
        EffectManager.Instance.ResetFog(0.5f);
		EffectManager.Instance.ResetAmbientLight(0.5f);
		EffectManager.Instance.ResetOutdoorLight(0.5f);
	}

	/// <summary>
	/// Subscribed to EnvironmentState.stallEvent in Awake. A stall stops all god animators, and
	/// releasing it restarts them.
	/// </summary>
	public void Stall(bool stall) {
		godScript.ToggleAllAnimators(!stall);
	}

	protected virtual void Freeze() {
		lastState = state;
		state = States.Frozen;
		// Freezing disables only the main animator.
		godScript.animator.enabled = false;
	}

	protected virtual void Unfreeze() {
		// Restarts the state timer, so neither the time before the freeze nor the time spent
		// frozen counts toward the restored state.
		lastActionStateChangeTime = GameTime.time;
		state = lastState;
		godScript.animator.enabled = true;
	}

	protected void EncounterDestructor() {
		if (godTransform != null)
			godTransform.gameObject.SetActive(false);
		// A new delegate for the same instance method compares equal, so this removes the handler
		// added in Awake.
		EnvironmentState.stallEvent -= new EnvironmentState.StallHandler(Stall);
		// Destroys only this component; the god object is deactivated, not destroyed.
		Destroy(this);
	}

    public abstract void SetDifficulty(Difficulty diff);

    /// <summary>
    /// Themes missing from godInfos fall back to Ghostform; GetGodFog does the same.
    /// </summary>
    public EffectManager.CustomSkybox GetGodSkybox() {
        if (!godInfos.ContainsKey(CurrentTrack.TrackTheme))
            return EffectManager.CustomSkybox.Ghostform;
        return godInfos[CurrentTrack.TrackTheme].skybox;
    }

    public EffectManager.CustomFog GetGodFog() {
        if (!godInfos.ContainsKey(CurrentTrack.TrackTheme))
            return EffectManager.CustomFog.Ghostform;
        return godInfos[CurrentTrack.TrackTheme].fog;
    }

    /// <summary>
    /// spawnOffset, hoverOffset and hoverDistance go to God.SetOffsets. The two light settings are
    /// applied by Begin.
    /// </summary>
    protected struct GodInfo {
        public EnemyBarrack.GodTypes godType;
		public Vector3 spawnOffset;
        public Vector2 hoverOffset;
        public Vector3 camPositionOffset;
        public Vector3 camLookOffset;
        public float hoverDistance;
        public EffectManager.CustomSkybox skybox;
        public EffectManager.CustomFog fog;
		public EffectManager.LightSettings ambientLightSettings;
		public EffectManager.LightSettings outdoorLightSettings;
        public string obstaclePrefabPath;
    }

    public abstract class Difficulty {
        public int length = 5;
    }

    /// <summary>
    /// On any scene load, the encounter ends without delay and both its god object and this
    /// component are destroyed.
    /// </summary>
    private void OnLevelWasLoaded() {
        End(false);
		Destroy(godScript.gameObject);
        Destroy(this);
    }

    public abstract void CollidedWithPlayer();
}
