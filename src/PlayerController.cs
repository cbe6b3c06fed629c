using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Soldevia;

/// <summary>
/// Player controller of main game.
/// </summary>
public class PlayerController : MonoBehaviour
{

    /// <summary>
    /// Instantiated instance for singleton access from anywhere.
    /// </summary>
    public static PlayerController Instance;

    #pragma warning disable 0649

    private Animator animator;
    /// <summary>
    /// Animator of player.
    /// </summary>
    public Animator Animator
    {
        get
        {
            if (animator == null)
            {
                animator = GetComponent<Animator>();
            }

            return animator;
        }
    }

    /// <summary>
    /// Animator of player wings.
    /// </summary>
    public Animator WingsAnimator;

    /// <summary>
    /// Transform of player.
    /// </summary>
    [HideInInspector]
    public Transform playerTransform;
    /// <summary>
    /// Transform of player's shadow.
    /// </summary>
    [SerializeField]
    public Transform shadowTransform;

    [SerializeField]
    private CameraFollow eveGameCamera;

    /// <summary>
    /// Camera that follows the player around.
    /// </summary>
    public CameraFollow EveGameCamera
    {
        get
        {
            if (eveGameCamera == null)
            {
                eveGameCamera = Camera.main.GetComponent<CameraFollow>();
            }

            return eveGameCamera;
        }
    }

    #pragma warning restore 0649

    /// <summary>
    /// DeathBlurbs that display on death animation and how to engage.
    /// </summary>
    public DeathBlurbs deathBlurbs;

    /// <summary>
    /// Is player immortal.
    /// </summary>
    public bool Immortality
    {
        get
        {
            return immortality;
        }
    }
    private PlayerProjectile projectile;
    private bool immortality;

    /// <summary>
    /// BulletTime instance of player.
    /// </summary>
    public BulletTime bulletTime;

    /// <summary>
    /// PlayerSymbolPowers instance of player.
    /// </summary>
    public PlayerSymbolPowers SymbolPowers { get; private set; }

    /// <summary>
    /// Data handler.
    /// </summary>
    public DataHandler dataHandler;
    /// <summary>
    /// Save data thread instance.
    /// </summary>
    private Thread saveDataThread;

    /// <summary>
    /// Different live states for player.
    /// </summary>
    public enum LiveState
    {
        /// <summary>
        /// Alive.
        /// </summary>
        Alive,
        /// <summary>
        /// Dead - Falling.
        /// </summary>
        Falling,
        /// <summary>
        /// Dead - Drowning.
        /// </summary>
        Drowning,
        /// <summary>
        /// Dead - Hit by hurdle.
        /// </summary>
        Hit,
        /// <summary>
        /// Dead - Hit by enemy.
        /// </summary>
        Enemy,
        /// <summary>
        /// Dead - Hit by projectile.
        /// </summary>
        Projectile,
        /// <summary>
        /// Dead - Hit by Blood Leaf.
        /// </summary>
        BloodLeafRoots,
        /// <summary>
        /// Dead - Hit by Night Glider fireball.
        /// </summary>
        NightGliderFireball,
        /// <summary>
        /// Dead - Hit by Komainu fireball.
        /// </summary>
        KomainuFireball
    }

    /// <summary>
    /// Live state instance of player.
    /// </summary>
    public static LiveState IsAlive { get; private set; }

    /// <summary>
    /// PowerUps of player.
    /// </summary>
    public PowerUps powerUps;

    /// <summary>
    /// TrackHandler instance that the player is currently on.
    /// </summary>
    public TrackHandler CurrentTrack { get; set; }
    /// <summary>
    /// Theme type of current track.
    /// </summary>
    public Theme.ThemeType CurrentTheme
    {
        get
        {
            if (CurrentTrack == null)
            {
                return Theme.ThemeType.JapanNature;
            }
            return CurrentTrack.TrackTheme;
        }
    }

    private Customization customization;
    /// <summary>
    /// Current customization of player.
    /// </summary>
    public Customization Customization
    {
        get
        {
            if (customization == null)
            {
                customization = GetComponent<Customization>();
            }
            return customization;
        }
    }

    private SkinnedMeshRenderer[] playerRenderers;
    private Material[] ogMaterials;
    private Material ghostMaterial;

    /// <summary>
    /// Collider of player.
    /// </summary>
    public BoxCollider playerCollider;

    /// <summary>
    /// Run statistics of the current run.
    /// </summary>
    public PlayerRunStats playerRunStats;

    /// <summary>
    /// Whole meters of distance already counted for the quests.
    /// </summary>
    private int metersRun;

    /// <summary>
    /// PlayerController delegate for modifying quest progress.
    /// </summary>
    public delegate void AddQuestProgress(int questID, int amount);

    /// <summary>
    /// PlayerController instance event for adding to quest progress.
    /// </summary>
    public static event AddQuestProgress QuestProgress;

    /// <summary>
    /// Raises QuestProgress where the counted thing happens, here or in the player's other classes.
    /// </summary>
    /// <param name="questID"> The global quest the progress counts for. </param>
    /// <param name="amount"> How much progress was made. </param>
    public static void OnQuestProgress(Quests.QuestID questID, int amount)
    {
        if (QuestProgress != null)
        {
            QuestProgress((int)questID, amount);
        }
    }

    void Awake ()
    {
        // Only the first instance becomes the singleton and subscribes to stall events; later
        // instances never subscribe.
        if (Instance == null)
        {
            Instance = this;
            playerTransform = transform;
            pausedParticleSystems = new List<ParticleSystem>();
            EnvironmentState.stallEvent += Stall;
        }
    }

    void Start()
    {
        PlayerMovement.Instance.InitializeFollower();

        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex != GameSettings.Scenes.Level)
        {
            return;
        }

        Animator.SetBool("sleep", false);
        // The global quests listen to the run's progress even when the quests page was not opened
        // in this session.
        GlobalQuests.Activate();

        WingsAnimator = transform.Find("Eve/EveWings").GetComponent<Animator>();
        WingsAnimator.gameObject.SetActive(false);

        SymbolPowers = new PlayerSymbolPowers(2);

        playerRunStats = EveGameCamera.GetComponent<PlayerRunStats>();
        bulletTime = new BulletTime(GetComponent<SymbolDetection>());

        if (PlayerRunStats.introSequenceRunning)
        {
            bulletTime.SetDuration(GameSettings.BULLETTIME_DURATION_EXTENDED);
        }
        else
        {
            bulletTime.SetDuration(GameSettings.BULLETTIME_DURATION);
        }
        deathBlurbs = MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Dead).GetComponent<DeathBlurbs>();
        InGameGUI.Instance.UpdatePowerUpCountUI();
        ghostMaterial = ResourceManager.Instance.GetResource<Material>("Materials/Ghost");

        playerCollider = GetComponent<BoxCollider>();

        pausedParticleSystems.Clear();

        if (dataHandler == null)
        {
            dataHandler = new DataHandler();
        }

        if (saveDataThread == null)
        {
            Cloud.Instance.networkManager.runThreads = true;
            // The save loop runs on its own thread with Cloud's runThreads flag set first; the
            // null check keeps Start, which level loads call again, from launching a second
            // thread.
            saveDataThread = new Thread(delegate () { dataHandler.SaveData(Cloud.Instance); });
            saveDataThread.Start();
        }
    }

    void OnLevelWasLoaded(int level)
    {
        // Immortality, symbol powers and pending invokes are cleared on every scene load,
        // including scenes that are not the level.
        ResetImmortality();
        if (SymbolPowers != null)
        {
            SymbolPowers.DisableAll();
        }
        CancelInvoke();

        if (level != GameSettings.Scenes.Level)
        {
            return;
        }

        Gestures.Instance.AddPlayerListeners();

        // Start is called again by hand so a reloaded level rebuilds its per-run state; Start
        // returns early for any scene other than the level.
        Start();
    }

    /// <summary>
    /// Called when the app is minimised or fully closed.
    /// </summary>
    /// <param name="pause"> Is the app being minimized/closed? </param>
    void OnApplicationPause(bool pause)
    {
        // On resume a save thread is started only in the level scene and only if none exists yet.
        if (!pause)
        {
            if (SceneManager.GetActiveScene().buildIndex == GameSettings.Scenes.Level)
            {
                if (saveDataThread == null)
                {
                    Cloud.Instance.networkManager.runThreads = true;
                    saveDataThread = new Thread(delegate () { dataHandler.SaveData(Cloud.Instance); });
                    saveDataThread.Start();
                }
            }
        }          
    }

    void Update()
    {
        UpdateShadowPosition();

        if (SceneManager.GetActiveScene().buildIndex == GameSettings.Scenes.MainMenu)
        {
            PlayerMovement.Instance.UpdateMainMenu();
        }

        // Symbol input is processed only while alive and in the level scene.
        if (IsAlive != LiveState.Alive || SceneManager.GetActiveScene().buildIndex != GameSettings.Scenes.Level)
        {
            return;
        }

        bool duelHasSymbol = false;
        // A communal encounter that is listening accepts symbols even without bullet time.
        if (Encounter.inProgress && EnvironmentState.CurrentEncounter.encounterType == LevelDecoder.TrackType.COMMUNAL)
        {
            CommunalEncounter encounter = (EnvironmentState.CurrentEncounter as CommunalEncounter);
            duelHasSymbol = encounter.IsListening();
        }

        if (bulletTime.IsActive || duelHasSymbol)
        {
            SymbolPowers.ProcessSymbol(bulletTime.CreateTrail());
        }
    }

    void FixedUpdate()
    {
        if (SceneManager.GetActiveScene().buildIndex != GameSettings.Scenes.Level)
        {
            return;
        }

        bulletTime.Update();
        SymbolPowers.Update();

        // Bullet time and symbol powers keep updating while the environment is frozen, but
        // movement, track changes and power-ups do not.
        if (!EnvironmentState.UpdateEnvironment)
        {
            return;
        }

        // Each whole meter run counts once; a distance set back for a new run is only taken over.
        int meters = (int)PlayerMovement.Instance.Distance;
        if (meters > metersRun)
        {
            OnQuestProgress(Quests.QuestID.RunMeters, meters - metersRun);
        }
        metersRun = meters;

        // Clears a leftover death flag after a revival so the run animation is not held on death.
        if (Animator.GetBool("death2") && IsAlive == LiveState.Alive)
        {
            Animator.SetBool("death2", false);
        }

        PlayerMovement.Instance.UpdatePositionOnSlope();
        // The track change is checked before lanes are clamped, so the new piece's active lanes
        // apply on the same step.
        CheckForTrackChange();
        PlayerMovement.Instance.ForcePlayerToClosestActiveLane();
        PlayerMovement.Instance.UpdatePlayerPosition();
        powerUps.Update();
        PlayerMovement.Instance.ApplyGravity();
    }

    /// <summary>
    /// Called when player triggers with a collider
    /// Handles Collectables, Dangers and Obstacles
    /// </summary>
    /// <param name="collider"> The collider the player collider with. </param>
    void OnTriggerEnter(Collider collider)
    {
        // Nothing is collected or hit while dead, and colliders without a parent are ignored.
        if (IsAlive != LiveState.Alive || collider.transform.parent == null)
        {
            return;
        }

        if (collider.CompareTag("Collectable"))
        {
            Collectable collectable = collider.gameObject.GetComponent<Collectable>();

            // The collected flag stops one collectable from counting twice when several trigger
            // events fire for it.
            if (collectable.collected)
            {
                return;
            }

            if (collectable.type == Collectable.Type.Mythion || collectable.type == Collectable.Type.SpiralMythion)
            {
                playerTransform.FindChild("MythionCollect").GetComponent<ParticleSystem>().Play();
                AudioManager.Instance.Play(collectable.doubled ? AudioClipSettingsBank.Instance.MythionCollectDouble : AudioClipSettingsBank.Instance.MythionCollect);
                playerRunStats.MythionCollected(collectable.doubled ? 2 : 1, true);
                OnQuestProgress(Quests.QuestID.CollectMythions, collectable.doubled ? 2 : 1);
            }
            else if (collectable.type == Collectable.Type.MythionBundle || collectable.type == Collectable.Type.SpiralMythionBundle)
            {
                AudioManager.Instance.Play(AudioClipSettingsBank.Instance.MythionBundleCollect);
                playerRunStats.MythionCollected(Collectable.MythionBundleAmount);
                OnQuestProgress(Quests.QuestID.CollectMythions, Collectable.MythionBundleAmount);
            }
            else if (collectable.type == Collectable.Type.StoryFragment)
            {
                AudioManager.Instance.Play(collectable.doubled ? AudioClipSettingsBank.Instance.StoryFragmentCollectDouble : AudioClipSettingsBank.Instance.StoryFragmentCollect);
                playerRunStats.StoryFragmentCollected(collectable.doubled ? 2 : 1);
            }
            else if (collectable.type == Collectable.Type.PowerUp)
            {
                // Indexes the count array by the power-up type's integer value, so the array must
                // cover every type.
                PlayerRunStats.collectedPowerUps[(int)((PowerUp)collectable).powerUpType]++;
                OnQuestProgress(Quests.QuestID.MinorPowerUp, 1);
                AudioManager.Instance.Play(AudioClipSettingsBank.Instance.SpiralCollect);
            }
            else if (collectable.type == Collectable.Type.Token)
            {
                PlayerRunStats.collectedTokens++;
                AudioManager.Instance.Play(AudioClipSettingsBank.Instance.ArtifactCollect);
            }
            collectable.collected = true;
            return;
        }

        foreach (Danger danger in Lists.Instance.dangersList)
        {
            if (!collider.tag.Equals(danger.tag))
            {
                continue;
            }

            // A danger with a death state kills at once; one with the Alive state is an obstacle
            // that only makes the player stumble.
            if (danger.liveState != LiveState.Alive)
            {
                if (Die(danger.liveState))
                {
                    deathBlurbs.SetDeathReason(danger.deathReason);
                    if (danger.audioClip != null)
                    {
                        AudioManager.Instance.Play(danger.audioClip);
                    }
                }
                // Returns after the first matching fatal danger so a single collider never applies
                // two deaths.
                return;
            }

            if (this.SymbolPowers.IsActive(SymbolDetection.Power.TRIANGLE_DEFENCE))
            {
                GoThroughObstacle(collider);
            }
            else if (!PlayerIsInvulnerable())
            {
                // Player is vulnerable, is the obstacle in the same lane? - it has to be for collide to have been triggered
                int trackPosition = int.Parse(System.Text.RegularExpressions.Regex.Match(collider.name, @"-?\d+").Value);

                if (PlayerMovement.Instance.currentRunningLane != trackPosition)
                {
                    return;
                }

                PlayerMovement.Instance.Stumble();

                if (danger.audioClip != null)
                {
                    AudioManager.Instance.Play(danger.audioClip);
                }
            }
        }
    }

    /// <summary>
    /// Ends bullettime - like you would draw a gesture but without actually drawing it.
    /// </summary>
    public void EndBullettime()
    {
        AnalyticsManager.Instance.SendAnalytic("SymbolDrawModeExited");

        // The analytic is sent even when nothing ends; bullet time is not ended during an
        // encounter.
        if (bulletTime == null || (bulletTime != null && !bulletTime.IsActive) || Encounter.inProgress)
        {
            return;
        }

        bulletTime.End();
    }

    /// <summary>
    /// Handles player double tap on screen.
    /// </summary>
    public void HandleDoubleTap()
    {
        powerUps.UseMajorPowerUp();
    }

    /// <summary>
    /// Handles a swipe event on the screen.
    /// </summary>
    /// <param name="swipeDirection"> The direction of the swipe made. </param>
    public void HandleSwipe(Swipe.Direction swipeDirection)
    {
        if (swipeDirection == Swipe.Direction.DOWN)
        {
            // Down swipe opens symbol drawing only if a symbol is unlocked or the tutorial is on a
            // draw step.
            if (!Soldevia.PlayerPrefs.IsAnySymbolUnlocked() && !Tutorial.Instance.CurrentStep.ToString().Contains("Draw"))
            {
                return;
            }

            // Symbol drawing is turned off for chapter 7, level 6.
            if (PlayerRunStats.chapter == 7 && PlayerRunStats.level == 6)
            {
                return;
            }

            if (powerUps.PowerUpInActiveList(PowerUp.PowerUpType.Spiral))
            {
                return;
            }

            if (PlayerMovement.Instance.Jumping)
            {
                return;
            }

            if (!SymbolPowers.OneSymbolPowerSlotFree())
            {
                return;
            }

            if (!SymbolPowers.AnySymbolPowerUsable())
            {
                return;
            }

            if (bulletTime.IsActive)
            {
                return;
            }

            if (Encounter.inProgress)
            {
                return;
            }

            if (IntroduceElement.Instance.IntroductionInProgress)
            {
                return;
            }
            
            SymbolDetection.Power symbolPower = SymbolDetection.Power.NONE;

            // Tutorial draw steps fix the expected symbol; otherwise none is fixed.
            if (Tutorial.Instance.CurrentStep == Tutorial.Step.DrawTriangle)
            {
                symbolPower = SymbolDetection.Power.TRIANGLE_DEFENCE;
            }
            else if (Tutorial.Instance.CurrentStep == Tutorial.Step.DrawLeaf)
            {
                symbolPower = SymbolDetection.Power.LOLLIPOP;
            }

            if (PlayerMovement.Instance.Stumbling)
            {
                return;
            }

            bulletTime.Activate(symbolPower);
        }

        // The down swipe still reaches movement after the symbol checks; challenge encounters
        // allow all directions and chase encounters only up.
        if (Encounter.inProgress)
        {
            if (EnvironmentState.CurrentEncounter.encounterType == LevelDecoder.TrackType.CHALLENGE)
            {
                PlayerMovement.Instance.MovePlayer(swipeDirection);
            }
            else if (EnvironmentState.CurrentEncounter.encounterType == LevelDecoder.TrackType.CHASE && swipeDirection == Swipe.Direction.UP)
            {
                PlayerMovement.Instance.MovePlayer(swipeDirection);
            }
        }
        else
        {
            PlayerMovement.Instance.MovePlayer(swipeDirection);
        }
    }

    /// <summary>
    /// Handles the destruction of an obstacle that the player has gone through.
    /// </summary>
    /// <param name="collider"> Collider of the obstacle that the player has gone through. </param>
    public void GoThroughObstacle(Collider collider)
    {
        // Parses the lane from the collider name the same way as OnTriggerEnter, so the name
        // carries the same number rule.
        int trackPosition = int.Parse(System.Text.RegularExpressions.Regex.Match(collider.name, @"-?\d+").Value);
        // Offset of the obstacle's lane from the player's lane, e.g. obstacle lane 1 with player
        // lane 0 gives 1, and obstacle lane -1 with player lane 1 gives -2.
        int difference = trackPosition + (PlayerMovement.Instance.currentRunningLane * -1);

        CurrentTrack.RemoveObstacleFromTrack(collider.transform);
        PlayerRunStats.ObstacleDestroyed();

        AudioManager.Instance.Play(AudioClipSettingsBank.Instance.LowObstacleDestroy);

        // Explosion children are indexed from the leftmost relative lane, so an offset of -1 picks
        // child 0, 0 picks child 1 and 1 picks child 2; offsets outside the child range play no
        // explosion.
        int explosionExists = 1 + difference;

        if (explosionExists < playerTransform.FindChild("BlockerExplosionsPS").childCount && explosionExists >= 0)
        {
            ParticleSystem blockerExplosionPS = playerTransform.FindChild("BlockerExplosionsPS").GetChild(explosionExists).GetComponent<ParticleSystem>();
            // Stop before Play restarts an explosion that is still running, so back-to-back hits
            // in one lane each show a full burst.
            blockerExplosionPS.Stop();
            blockerExplosionPS.Play();
        }
    }

    /// <summary>
    /// Makes the player die if applicable.
    /// </summary>
    /// <param name="newState"> The live state the player shall have, e.g. Falling, Drowning, Hit. </param>
    public bool Die(LiveState newState)
    {
        // Returns true for a player already dead so callers still treat the hit as fatal, but
        // state, animation and audio are applied only once.
        if (IsAlive != LiveState.Alive)
        {
            return true;
        }

        if (PlayerIsInvulnerable())
        {
            return false;
        }

        if (PlayerRunStats.levelCompleted)
        {
            return false;
        }

        // The triangle defence turns enemy and Blood Leaf deaths into a kill with a currency
        // reward; other death states still fall through and kill the player.
        if (SymbolPowers.IsActive(SymbolDetection.Power.TRIANGLE_DEFENCE))
        {
            if (newState == LiveState.Enemy || newState == LiveState.BloodLeafRoots)
            {
                PlayerRunStats.EnemyDestroyed();
                OnQuestProgress(Quests.QuestID.KnockoutEnemies, 1);
                playerRunStats.MythionCollected(GameSettings.ENEMY_DESTROY_MYTHION_REWARD, false);
                return false;
            }
        }

        // Bullet time is ended before the state changes so slow motion never carries over into the
        // death sequence.
        if (bulletTime.IsActive)
        {
            bulletTime.End();
        }

        IsAlive = newState;
        OnQuestProgress(Quests.QuestID.Die, 1);
        Animator.SetBool("death2", true);
        // DeathAnimationFinished runs after one second; CancelInvoke on a level load drops it if
        // the scene changes first.
        Invoke("DeathAnimationFinished", 1f);
        PlayerMovement.Instance.SetSpeedMultiplier(0f);

        if (newState == LiveState.Falling || newState == LiveState.Drowning)
        {
            AudioManager.Instance.Play(AudioClipSettingsBank.Instance.Falling);
        }
        else
        {
            AudioManager.Instance.Play(AudioClipSettingsBank.Instance.PlayerDie);
        }

        // Swipe count is stored before the player listeners are removed below.
        playerRunStats.UpdateSwipeCount(Gestures.Instance.swipe.GetSwipeCount());

        if (newState != LiveState.Falling && newState != LiveState.Drowning)
        {
            EffectManager.Instance.ShakeCamera(0.2f, 1.5f);
        }

        powerUps.DisableActivePowerUp();

        Gestures.Instance.RemovePlayerListeners();
        InGameGUISwitcher.Instance.EnablePauseButton(false);

        return true;
    }

    /// <summary>
    /// Starts the player's rejuvenation process.
    /// </summary>
    public void StartRejuvenation()
    {
        PlayerMovement.Instance.AllowMovement = false;
        AudioManager.Instance.Play(AudioClipSettingsBank.Instance.Rejuvenate);
        playerTransform.FindChild("RejuvenatePS").GetComponent<ParticleSystem>().Play();
        // This counter is raised both when revival starts and when it finishes, so one revival
        // adds 2.
        PlayerRunStats.rejuvenationTimes++;
        SetImmortality(true);
    }

    /// <summary>
    /// Finishes the player's rejuvenation process.
    /// </summary>
    public void FinishRejuvenating()
    {
        PlayerRunStats.rejuvenationTimes++;
        // Immortality lasts 2.5 seconds past the revival before the ghost material is removed.
        ResetImmortality(2.5f);
        IsAlive = LiveState.Alive;
        PlayerMovement.Instance.AllowMovement = true;
        PlayerMovement.Instance.SetSpeedMultiplier(1f);
        // Ground height is clamped to 0 so a player revived from a fall or drowning lands on the
        // track.
        if (PlayerMovement.Instance.GroundY < 0)
        {
            PlayerMovement.Instance.GroundY = 0;
        }
    }

    /// <summary>
    /// Makes the player immortal once - if possible.
    /// </summary>
    /// <param name="changeMaterial"> Should the player material be changed. </param>
    public void SetImmortality(bool changeMaterial = false)
    {
        if (changeMaterial)
        {
            SwitchPlayerMaterial(ghostMaterial);
        }
        immortality = true;
    }

    /// <summary>
    /// Resets the immortality of the player.
    /// </summary>
    /// <param name="delay"> Delay before resetting. </param>
    public void ResetImmortality(float delay = 0f)
    {
        // Each call starts its own coroutine, so an earlier shorter one can end immortality before
        // a later longer one.
        StartCoroutine(ResetImmortalityCoroutine(delay));
    }

    private IEnumerator ResetImmortalityCoroutine(float delay)
    {
        // Counts down in frame time, so the delay stretches or shrinks with Time.timeScale.
        while (delay > 0f)
        {
            delay -= Time.deltaTime;
            yield return null;
        }

        // Switches back to the saved original materials before immortality is cleared.
        SwitchPlayerMaterial(null);

        immortality = false;
    }

    /// <summary>
    /// Resets all settings on player for when new game spawns.
    /// </summary>
    public void ResetPlayer()
    {
        playerTransform.localPosition = Vector3.zero;
        playerTransform.localRotation = Quaternion.identity;

        if (SceneManager.GetActiveScene().buildIndex != GameSettings.Scenes.MainMenu)
        {
            transform.parent.localRotation = Quaternion.identity;
        }
        IsAlive = LiveState.Alive;
        PlayerMovement.Instance.Reset();

        if (eveGameCamera == null)
        {
            eveGameCamera = Camera.main.GetComponent<CameraFollow>();
        }

        if (playerRenderers == null)
        {
            playerRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
        }
        // The originals are saved on every reset so the ghost material can be undone; this must
        // run before SwitchPlayerMaterial is given null.
        ogMaterials = new Material[playerRenderers.Length];
        for (int i = 0; i < playerRenderers.Length; i++)
        {
            ogMaterials[i] = playerRenderers[i].material;
        }

        // Starting beyond the first track gives a 2 second grace period without the ghost look.
        if (EnvironmentState.Instance.startingTrack > 0)
        {
            SetImmortality();
            ResetImmortality(2f);
        }
        else
        {
            ResetImmortality();
        }

        Animator.SetBool("run", true);

        powerUps = new PowerUps();

        PlayerMovement.Instance.SetSpeedMultiplier(1f);
        Animator.enabled = true;

        Animator.SetBool("death2", false);
        Gestures.Instance.swipe.ResetSwipeCounts();

        if (deathBlurbs == null)
        {
            deathBlurbs = MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Dead).GetComponent<DeathBlurbs>();
        }

        deathBlurbs.SetDeathReason(DeathBlurbs.DeathBy.NONE);
    }

    /// <summary>
    /// Shoots a projectile from the middle of the player's head.
    /// </summary>
    /// <param name="startAtPlayer"> Should the projectile start at the player's z-position. </param>
    public void ShootProjectile<T>(bool startAtPlayer) where T : PlayerProjectile
    {
        // A projectile type can name its prefab through a static Path field; without one the
        // default prefab path is used.
        System.Reflection.FieldInfo PathField = typeof(T).GetField("Path");
        string projectilePath = PathField != null ? (string)PathField.GetValue(null) : "Projectiles/PlayerProjectile";

        projectile = InstantiateProjectile(projectilePath);

        Vector3 shootFromPosition = playerTransform.position;

        if (!startAtPlayer)
        {
            // Subtracts the player's local offset along its own axes to shoot from the track's
            // lane origin rather than the player's lane.
            shootFromPosition -= (playerTransform.right * playerTransform.localPosition.x)
            + (playerTransform.up * playerTransform.localPosition.y) + (playerTransform.forward * playerTransform.localPosition.z);
        }

        // Raised 8 units so the shot leaves from head height.
        shootFromPosition.y += 8f;

        projectile.Activate(shootFromPosition, playerTransform.rotation);
    }

    private PlayerProjectile InstantiateProjectile(string path)
    {
        GameObject projectileResource = ResourceManager.Instance.GetResource<GameObject>(path);
        GameObject projectileObject = Instantiate(projectileResource);
        projectileObject.name = "PlayerProjectile";

        return projectileObject.GetComponent<PlayerProjectile>();
    }

    /// <summary>
    /// Switches the player's material and all its renderers. Call with null to reset player's material.
    /// </summary>
    /// <param name="material"> What material to change the player to? </param>
    public void SwitchPlayerMaterial(Material material)
    {
        if (playerRenderers == null)
        {
            return;
        }

        for (int i = 0; i < playerRenderers.Length; i++)
        {
            // Null restores each renderer's saved original material, so ogMaterials must match
            // playerRenderers in length.
            if (material == null)
            {
                playerRenderers[i].material = ogMaterials[i];
            }
            else
            {
                playerRenderers[i].material = material;
            }
        }
    }

    // Private functions ---------------------------------------

    /// <summary>
    /// Update the shadow position according to the ground's position.
    /// </summary>
    void UpdateShadowPosition()
    {
        Vector3 position = playerTransform.localPosition;
        // Shadow stays just above the ground, 0.05 units, to keep it from flickering into the
        // ground surface.
        position.y = PlayerMovement.Instance.GroundY + 0.05f;
        shadowTransform.localPosition = position;
    }

    /// <summary>
    /// Called when player finishes their death animation.
    /// </summary>
    void DeathAnimationFinished()
    {
        if (SceneManager.GetActiveScene().buildIndex == GameSettings.Scenes.Level)
        {
            InGameGUI.Instance.PlayerDied();
        }
    }

    /// <summary>
    /// Is player invulnerable?
    /// </summary>
    private bool PlayerIsInvulnerable()
    {
        if (Immortality || Soldevia.PlayerPrefs.ImmortalityCheat)
        {
            return true;
        }

        if (powerUps.activeMajor == PowerUp.PowerUpType.Ghostform || powerUps.activeMajor == PowerUp.PowerUpType.WingedLeap)
        {
            return true;
        }

        if (powerUps.PowerUpInActiveList(PowerUp.PowerUpType.Spiral))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Handles environment stall events.
    /// </summary>
    /// <param name="stall"> Stall. </param>
    private void Stall(bool stall)
    {
        if (stall)
        {
            // The animator is frozen only while alive so a death animation still plays out during
            // a stall.
            if (IsAlive == LiveState.Alive)
            {
                Animator.enabled = false;
            }
            PlayerMovement.Instance.AllowMovement = false;
            PauseParticleSystems();
        }
        else
        {
            Animator.enabled = true;
            PlayerMovement.Instance.AllowMovement = true;
            // Particles resume only while alive; a dead player's paused list is kept for a later
            // resume.
            if (IsAlive == LiveState.Alive)
            {
                ResumeParticleSystems();
            }
        }
    }

    List<ParticleSystem> pausedParticleSystems;

    /// <summary>
    /// Pauses all currently playing particle systems on the player.
    /// </summary>
    public void PauseParticleSystems ()
    {
        ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem system in particleSystems)
        {
            // Only systems playing at pause time are recorded, so resume never starts systems that
            // were idle.
            if (system.isPlaying)
            {
                pausedParticleSystems.Add(system);
                system.Pause();
            }
        }
    }

    /// <summary>
    /// Resumes all currently paused particle systems on the player.
    /// </summary>
    public void ResumeParticleSystems ()
    {
        if (pausedParticleSystems != null)
        {
            foreach (ParticleSystem system in pausedParticleSystems)
            {
                system.Play();
            }
            pausedParticleSystems.Clear();
        }
    }

    void CheckForTrackChange()
    {
        if (CurrentTrack == null)
        {
            return;
        }

        if (PlayerMovement.Instance.Distance > CurrentTrack.endDistance)
        {
            // OnTrackChange is called before CurrentTrack moves, since it compares the old piece
            // with the new one.
            OnTrackChange(CurrentTrack.NextPiece);
            CurrentTrack = CurrentTrack.NextPiece;
        }
    }

    void OnTrackChange(TrackHandler newTrack)
    {
        if (newTrack == null)
        {
            return;
        }

        if (newTrack.IsEncounter())
        {
            InGameGUI.Instance.HideDistanceMeter();
        }
        else if (CurrentTrack.IsEncounter() && !newTrack.IsEncounter())
        {
            InGameGUI.Instance.ShowDistanceMeter();
        }

        PlayerMovement.Instance.ActiveLanes = newTrack.activeLanes;

        // An encounter begins only when the new piece matches its type and none is running; powers
        // are cleared first so none carry in.
        if (EnvironmentState.CurrentEncounter != null && newTrack.trackPieceType == EnvironmentState.CurrentEncounter.encounterType
            && !Encounter.inProgress)
        {
            this.SymbolPowers.DisableAll();
            powerUps.DisableActivePowerUp();
            powerUps.DisableSpiralPower();
            EnvironmentState.CurrentEncounter.Begin();
        }


        if (newTrack.IsEndPiece && newTrack.EndPiece.type == LevelEndPiece.Type.Portal)
        {
            // A visual end piece fades to white and only then reports the level as completed.
            newTrack.EndPiece.FadeToWhite(() => { EnvironmentState.Instance.LevelCompleted(true); });
        }

        EveGameCamera.TriggerHandler.CheckTrigger(newTrack.TrackTheme, newTrack.trackPieceType);
    }
}
