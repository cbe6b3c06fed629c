using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for track enemies. It tracks sight of the runner, a limited attack count, first-time
/// introduction, and the flash-freeze and stall power-up states.
/// </summary>
public class Enemy : MonoBehaviour
{
    //stores the "root" component inside of the Enemy gameobject
    //Used to quickly reference animator needed for attacking and other stuff (set to NULL if enemy does not have animations)
    [HideInInspector]
    protected Animator animator;
    
    //stores the "root" component inside of the Enemy gameobject
    //Used to quickly access enemy's Transform
    [HideInInspector]
    protected Transform enemyTransform;

    public int inTrackId { get; set; }

    //movement speed of the enemy in general (-value for just starting enemies that will grow in magnitude over time)
    protected float speed;
    //an absolute distance for enemy to check for player in AGGRESSIVE mode to attack
    protected float attackDistance;
    //an absolute distance for enemy to check for player in PASSIVE mode to release homing missiles
    protected float viewDistance;
    protected bool playerOnSight;
    protected bool alive;
    //a distance between enemy and player, calculated by LookAround()
    protected float distanceToPlayer;
    //[GameObject] reference to CurrentTrack of the enemy (because enemy can be inside of another track, so that the currentTrack will be null)
    [HideInInspector]public TrackHandler track;
    public DeathBlurbs.DeathBy deathReason { get; set; }
    //# of attack that ranged enemies will have before "leaving the scene"; reset each time the enemy gets activated ("Awake" event)
    public int attacksLeft { get; protected set; }
    //true, if the enemy needs to be introduced in a level
    protected bool needsToBeIntroduced = false;
    //a paths to respective projectiles that the enemy uses
    protected string projectilePath = string.Empty;

    /// <summary>
    /// -1 marks "not yet spawned on the path"; OnDisable restores it so a pooled enemy starts
    /// fresh.
    /// </summary>
    protected float spawnDistance = -1;

    private Material[] ogMaterials;
    private List<Renderer> enemyRenderers;
    protected bool singleRenderer = false;

    private static LayerMask linecastMask;
    protected bool frozenByPowerup = false;

    /// <summary>
    /// Clears the freeze flag on every activation so a reused enemy does not keep a stale frozen
    /// state.
    /// </summary>
    protected void Awake()
    {
        frozenByPowerup = false;
        enemyTransform = transform;
    }

    // Use this for initialization
    protected void Start()
    {
        //DEFAULT FIELDS
        speed = 0;
        attackDistance = 0;
        viewDistance = 0;
        attacksLeft = 1;
        projectilePath = string.Empty;
        alive = true;

        //if the animator object is set
        if (enemyTransform.childCount > 0)
            animator = GetComponentInChildren<Animator>();

        needsToBeIntroduced = false;

        if (IntroduceElement.Instance != null)
        {
            // Only enemies not yet introduced keep polling in Update.
            needsToBeIntroduced = !IntroduceElement.Instance.IsElementIntroduced(gameObject);
        }

        // Both handlers are added on every Start. A subclass that also subscribes, as LanternGhost
        // does, receives each event more than once.
        Flashfreeze.flashFreezeEvent += ToggleFlashfreeze;
        EnvironmentState.stallEvent += ToggleStall;
    }

    protected void Update()
    {
        // Outside the level scene the introduction singletons and the player are not used.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex != GameSettings.Scenes.Level)
            return;

        if (needsToBeIntroduced)
        {
            CheckForIntroduction();
            // Re-read after each check so polling stops once the introduction has been recorded.
            needsToBeIntroduced = !IntroduceElement.Instance.IsElementIntroduced(gameObject);
        }
    }

    private void CheckForIntroduction()
    {
        // An introduction starts only within 200 units of the runner, and only when no other
        // introduction is running.
        if (Vector3.Distance(PlayerController.Instance.playerTransform.position, enemyTransform.position) < IntroduceElement.IntroductionDistance && !IntroduceElement.Instance.IntroductionInProgress)
        {
            IntroduceElement.Instance.StartIntroduction(enemyTransform);
        }
    }

    protected void OnDestroy()
    {
        Flashfreeze.flashFreezeEvent -= ToggleFlashfreeze;
        EnvironmentState.stallEvent -= ToggleStall;
    }

    /// <summary>
    /// Resets pooled state so the next activation gets one attack and a fresh spawn distance.
    /// </summary>
    private void OnDisable()
    {
        spawnDistance = -1;
        attacksLeft = 1;
    }

    protected virtual void OnEnable()
    {
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == GameSettings.Scenes.Level)
        {
            alive = true;

            // An enemy enabled while Flashfreeze is active starts frozen. Otherwise any leftover
            // freeze is undone.
            if (PlayerController.Instance.powerUps != null && PlayerController.Instance.powerUps.activeMajor == PowerUp.PowerUpType.Flashfreeze)
            {
                ToggleFlashfreeze(true);
            }
            else
            {
                ToggleFlashfreeze(false);
            }
        }
    }

    /// <summary>
    /// <para>x - lane</para>
    /// <para>    0 - center</para>
    /// <para>    -1 - right</para>
    /// <para>    +1 - left</para>
    /// <para>y - height (is generated by BLEnemyAnimation at the point of shoot using PathProjectile path)</para>
    /// <para>z - distance</para>
    /// </summary>
    public void ShootToPoint(Vector3 shootPoint, Vector3 shootFrom = new Vector3())
    {
        // Bloodleaf trees use up their attack here, because ShootArea calls this directly instead
        // of going through CanAttack.
        if (GetType() == typeof(BloodleafTrees))
            attacksLeft--;

        // Enemies with no projectile path still spend the Bloodleaf attack above but never fire.
        if (projectilePath.Equals(string.Empty))
            return;

        if (animator != null)
            animator.SetTrigger("attack");

        // A projectile already parented under the enemy, such as the one BloodleafTrees
        // pre-spawns, is reused. Only when none exists is a new one instantiated at the enemy.
        TargetProjectile projectile = enemyTransform.GetComponentInChildren<TargetProjectile>();
        GameObject projectileGameObject;
        if (projectile == null)
        {
            GameObject prefab = ResourceManager.Instance.GetResource<GameObject>(projectilePath);
            projectileGameObject = Instantiate(prefab);
            Physics.IgnoreCollision(projectileGameObject.GetComponent<Collider>(), GetComponent<Collider>());
            projectileGameObject.transform.position = enemyTransform.position;
            projectileGameObject.transform.rotation = enemyTransform.rotation;
            projectile = projectileGameObject.GetComponent<TargetProjectile>();
        }
        else
        {
            projectileGameObject = projectile.gameObject;
        }
        if (projectile.source == null)
            projectile.source = this;

        // A zero shootFrom means "fire from the projectile's current position"; the real origin
        // can never be exactly zero.
        if (shootFrom != new Vector3())
            projectileGameObject.transform.position = shootFrom;
        projectile.shootTime = GameTime.time;
        projectile.target = shootPoint;
    }

    public void ShootAlongPath(int startLane, int targetLane, float speed, float height)
    {
        PathProjectile projectile;
        GameObject projectileGameObject;
        GameObject prefab = ResourceManager.Instance.GetResource<GameObject>(projectilePath);
        projectileGameObject = Instantiate(prefab);
        // The fireball prefab carries a TargetProjectile. A PathProjectile is added for lane
        // movement and the TargetProjectile is removed at the end, so only one behaviour drives
        // the object.
        projectileGameObject.AddComponent<PathProjectile>();
        Physics.IgnoreCollision(projectileGameObject.GetComponent<Collider>(), GetComponent<Collider>());
        projectileGameObject.transform.position = enemyTransform.position;
        projectileGameObject.transform.rotation = enemyTransform.rotation;


        projectile = projectileGameObject.GetComponent<PathProjectile>();
        projectile.startLane = startLane;
        projectile.targetLane = targetLane;
        projectile.speed = speed;
        projectile.targetHeight = height;
        projectile.source = this;

        Destroy(projectileGameObject.GetComponent<TargetProjectile>());
    }
    /// <summary>
    /// Checks if the enemy is in its attack distance and if it has any attacks left<para/> 
    /// If so -> attacksLeft is decreased by one and animation for attack is triggered if an animator exists (!= null)<para/>
    /// </summary>
    protected bool CanAttack(bool checkDistance = true)
    {
        if (checkDistance == false || distanceToPlayer <= attackDistance)
        {
            if (attacksLeft > 0 && frozenByPowerup == false)
            {
                if (animator != null)
                    animator.SetTrigger("attack");

                attacksLeft--;
                return true;
            }
        }
        return false;
    }

    protected Vector3 GetPlayerPositionPrediction(float predictionDistance = -1)
    {
        // -1 means "predict one speed's worth ahead". With Speed 30 at Distance 100, the point is
        // sampled at path distance 130.
        if (predictionDistance == -1)
            predictionDistance = PlayerMovement.Instance.Speed;

        Vector3 prediction =
                MainBezierController.Instance.path.GetPositionByDistance(PlayerMovement.Instance.Distance + predictionDistance);
        // Raised 1.5 to body height and shifted 5 units per lane; lane -1 sits 5 units along
        // -right.
        prediction.y += 1.5f;
        prediction += PlayerController.Instance.playerTransform.right * PlayerMovement.Instance.currentRunningLane * 5;

        return prediction;
    }

    /// <summary>
    /// Fills in the distanceToPlayer and playerOnSight using respective methods <para/>
    /// Should have the information refreshed in each "Update()" event
    /// </summary>
    protected void LookAround()
    {
        // Must run before PlayerOnSight, which reads distanceToPlayer.
        distanceToPlayer = Vector3.Distance(PlayerController.Instance.playerTransform.position, enemyTransform.position);
        playerOnSight = PlayerOnSight();
    }
    /// <summary>
    /// Vector raycast calculations that check line of sight between enemy and player<para/> 
    /// It is calculated by raycasting a "line" between player and enemy, and then checking if an obstacle exists that could stop it (with a set mask [Danger.ObstacleMask])<para/> 
    /// If nothing found -> RETURN TRUE<para/>
    /// If something found -> RETURN FALSE
    /// </summary>
    protected bool PlayerOnSight()
    {
        Vector3 playerPosition = PlayerController.Instance.playerTransform.position;
        Vector3 raycastFrom = enemyTransform.position;

        // Both ends are lifted, and the start is pushed 2 units forward, so low ground clutter and
        // the enemy's own collider do not block the line.
        playerPosition.y += 4;
        raycastFrom += enemyTransform.forward * 2;
        raycastFrom.y += 5;

        if (distanceToPlayer < viewDistance)
        {
            RaycastHit hit;
            if (!Physics.Linecast(raycastFrom, playerPosition, out hit, (int)Danger.ObstacleMask))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// <para>IsPlayerOnTrackRange</para>
    /// <para>0 = same track</para>
    /// <para>+ = player to the outside of the track (forward)</para>
    /// <para>- = player to the inside of the track (back)</para>
    /// </summary>
    /// <param name="trackOffsetFromEnemy">Offset from parent track. Example input: 0 = same track, +1 = next track, -1 = previous track.</param>
    protected bool IsPlayerOnTrackRange(int trackOffsetFromEnemy)
    {
        TrackHandler currentTrack = PlayerController.Instance.CurrentTrack;

        if (currentTrack == null)
            return false;

        if (trackOffsetFromEnemy < 0)
        {
            if (currentTrack.TrackNumber < inTrackId + trackOffsetFromEnemy)
                return false;
            if (currentTrack.TrackNumber > inTrackId)
                return false;
        }
        else if (trackOffsetFromEnemy > 0)
        {
            if (currentTrack.TrackNumber > inTrackId + trackOffsetFromEnemy)
                return false;
            if (currentTrack.TrackNumber < inTrackId)
                return false;
        }
        else if (currentTrack.TrackNumber != inTrackId)
            return false;

        return true;
    }

    public virtual void ToggleFlashfreeze(bool freeze)
    {
        // Renderers and original materials are cached on first use, so the materials captured are
        // the ones on screen before any freeze is applied.
        if (enemyRenderers == null)
            enemyRenderers = GetRenderers();
        if (ogMaterials == null)
            ogMaterials = GetMaterials(enemyRenderers);
        if (animator == null)
        {
            try
            {
                animator = GetComponentInChildren<Animator>();
            }
            catch
            {
                animator = null;
            }
        }

        if (freeze)
        {
            if (enemyRenderers != null)
            {
                for (int i = 0; i < enemyRenderers.Count; i++)
                {
                    if (enemyRenderers[i] != null)
                        enemyRenderers[i].material = Flashfreeze.FreezeMaterial;
                }
            }
            if (animator != null)
            {
                animator.speed = 0;
            }
        }
        else
        {
            // Unfreezing an enemy that was never frozen does nothing, so ogMaterials is never
            // written over a live material.
            if (!frozenByPowerup)
                return;

            if (enemyRenderers != null)
            {
                for (int i = 0; i < enemyRenderers.Count; i++)
                {
                    if (enemyRenderers[i] != null)
                        enemyRenderers[i].material = ogMaterials[i];
                }
            }
            if (animator != null)
            {
                animator.speed = 1;
            }
        }
        // Recorded last so the guard above reflects the previous state.
        frozenByPowerup = freeze;
    }

    public virtual void ToggleStall(bool stall)
    {
        if (animator != null)
            animator.enabled = !stall;
    }

    protected virtual List<Renderer> GetRenderers()
    {
        List<Renderer> renderers;
        try
        {
            if (singleRenderer)
            {
                renderers = new List<Renderer>();
                renderers.Add(GetComponentInChildren<Renderer>());
            }
            else
            {
                renderers = new List<Renderer>(GetComponentsInChildren<Renderer>());
            }
        }
        catch
        {
            renderers = null;
        }

        // Renderers named "Shadow" are dropped so shadows keep their material while frozen.
        for (int i = renderers.Count - 1; i >= 0; i--)
        {
            if (renderers[i].gameObject.name.Equals("Shadow"))
                renderers.RemoveAt(i);
        }
        return renderers;
    }

    /// <summary>
    /// Returns one material per renderer in the same order, which ToggleFlashfreeze relies on when
    /// restoring by index.
    /// </summary>
    protected Material[] GetMaterials(List<Renderer> renderers)
    {
        if (renderers == null)
            return null;

        Material[] toReturn = new Material[renderers.Count];
        for (int i = 0; i < toReturn.Length; i++)
        {
            toReturn[i] = renderers[i].material;
        }

        return toReturn;
    }
}
