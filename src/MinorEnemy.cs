/*
 * Base class for small enemies placed on the track. SetEnemySpawn places an enemy from spawn data
 * and stores its track path and theme. Homing then moves it toward the player's shadow along that
 * path, and IsFrozen holds it while the player is in another theme or a power-up freezes it.
 * OnTriggerEnter handles the track collider, which supplies a new path; the player or shield,
 * which kills the player or, with the triangle defence active, kills the enemy; and player
 * projectiles. OnDisable resets the fields so a disabled enemy can be used again.
 */
using UnityEngine;
using Soldevia;
using DG.Tweening;

public abstract class MinorEnemy : Enemy
{
  [HideInInspector]
  public Lane lane;
  [SerializeField]
  public EnemyBarrack.EnemyTypes enemyType;
  [HideInInspector]
  public MovingTypes movingType;
  protected BezierPath.PathPoint[] trackPath;
  protected Vector3 targetPosition;
  protected Theme.ThemeType insideTheme;
  [HideInInspector]
  public Lane[] spawnOffsets;
  /// <summary>
  /// Indices of the two path points around the enemy, filled in by IsBetween in Homing.
  /// </summary>
  int pointIndex;
  int secondPointIndex;
  /// <summary>
  /// Set by subclasses whose defeat plays a "destroy" animation and dies after a delay instead of
  /// at once.
  /// </summary>
  protected bool destroyedWithDelay;
  /// <summary>
  /// Lets a defeated enemy be flung up and away instead of vanishing.
  /// </summary>
  protected bool canFlyToTheSky;
  protected bool flyingToTheSky;
  /// <summary>
  /// Once set, later contacts skip the defence branch; it is cleared on disable.
  /// </summary>
  bool killedByPlayer;

  Transform shadow;

  public bool InUse = false;

	protected MinorEnemy () : base ()
	{

	}

	public bool IsOverWhelming {
		get;
		protected set;
	}

  //Innan Start körs Awake. Det som körs i Awake finns det data om i editorn
  //Det som körs i start behöver inte initieras tidigare
  protected void Awake()
  {
    base.Awake();
    flyingToTheSky = false;
    canFlyToTheSky = false;
    destroyedWithDelay = false;
    killedByPlayer = false;
    
    // The shadow is hidden while the enemy flies off and shown again on disable.
    shadow = enemyTransform.Find("Shadow");
  }
  protected void Start()
  {
    base.Start();
    spawnOffsets = new Lane[]{Lane.RANDOM};
    targetPosition = Vector3.zero;
		IsOverWhelming = false;
  }
  protected virtual void OnTriggerEnter(Collider collider)
  {
    //If collider is the track, get the trackPathPoints

    //If in trigger with shield or player, kill it or
    //kill the player

    //If in trigger with projectile destroy both
    if(collider.gameObject.name.Equals("Path"))
    {
      TrackHandler trackInfo = collider.gameObject.GetComponent<TrackHandler>();
      trackPath = trackInfo.PathPoints;
      inTrackId = trackInfo.TrackNumber;
    }
    else if(collider.tag.Equals("Player") || collider.name.Equals("ShieldCollider"))
    {
      //If player is hit by Lantern ghost, ignore it
      if(GetComponent<LanternGhostFlock>() != null)
        return;

      // The player's Die is asked first. When it returns false the enemy may be defeated by the
      // triangle defence; otherwise the enemy's death reason is recorded.
      if(!killedByPlayer && !PlayerController.Instance.Die(PlayerController.LiveState.Enemy))
      {
        if(PlayerController.Instance.SymbolPowers.IsActive(SymbolDetection.Power.TRIANGLE_DEFENCE))
        {
          if(!destroyedWithDelay)
          {
							// A frozen enemy shatters: the active Flashfreeze power-up explodes
							// and the enemy dies at once.
							if(frozenByPowerup)
							{
								//Explode flashfreeze
								Flashfreeze flashFreeze = PlayerController.Instance.powerUps.activeMajorScript as Flashfreeze;
								flashFreeze.Explode();

        				AudioManager.Instance.Play( AudioClipSettingsBank.Instance.FlashFreezeShatter);
        				Die();
							}
							else if(!flyingToTheSky)
							{
                if(enemyType == EnemyBarrack.EnemyTypes.BloodLeafTree)
                  AudioManager.Instance.Play(AudioClipSettingsBank.Instance.BloodLeafDestroy, null, true);
                else
                  AudioManager.Instance.Play(AudioClipSettingsBank.Instance.EnemyDie, enemyTransform, true);

                PlayerController.Instance.playerTransform.Find("EnemyKillPS").GetComponent<ParticleSystem>().Play();

                if(canFlyToTheSky)
                {
                  // The target is 50 units ahead of and 50 above the player's facing. An enemy at
                  // (0,0,100), with the player facing +z and up +y, heads for (0,50,150).
                  targetPosition = enemyTransform.position + PlayerController.Instance.playerTransform.forward*50 + PlayerController.Instance.playerTransform.up*50;
                  flyingToTheSky = true;
                  //Get rid of shadow
                  if(shadow != null)
                    shadow.gameObject.SetActive(false);
                }
                else
                {
                  //instant kill
                  Die();
                }
							}
          }
          else
          {
            if(animator != null)
              animator.SetTrigger("destroy");

            if(enemyType == EnemyBarrack.EnemyTypes.WailingWaves)
              AudioManager.Instance.Play(AudioClipSettingsBank.Instance.WailingWaveSplash, null, true);

            AudioManager.Instance.StopByTransform(enemyTransform);

            // Invoke looks up Die by name after 1 second, leaving time for the destroy animation.
            Invoke("Die", 1.0f);
          }
          // Set in both branches so the same enemy is not defeated twice.
          killedByPlayer = true;
        }
      }
      else
      {
        PlayerController.Instance.deathBlurbs.SetDeathReason(deathReason);
      }
    }
    else if(collider.name.Equals("PlayerProjectile"))
    {
      PlayerProjectile p = collider.GetComponent<PlayerProjectile>(); 

      // Some projectiles keep flying after a hit; the enemy dies either way.
      if(p.DisableOnEnemyHit)
        collider.GetComponent<PlayerProjectile>().Disable();

      Die();
    }
  }
  protected virtual void FixedUpdate()
  {
    if(!EnvironmentState.UpdateEnvironment)
      return;

    if(flyingToTheSky)
      ShootToTheSky();
  }
  void OnDisable()
  {
    // Clears per-use state, including the path, position and attacksLeft (set back to 1), so the
    // next activation starts fresh.
    trackPath = null;
    targetPosition = Vector3.zero;
    enemyTransform.position = Vector3.zero;
    enemyTransform.rotation = Quaternion.identity;
    attacksLeft = 1;
    InUse = false;
    flyingToTheSky = false;
    killedByPlayer = false;

    if(shadow != null)
      shadow.gameObject.SetActive(true);
  }

  public void SetEnemySpawn(EnemySpawnData spawnData)
  {
    trackPath = spawnData.trackPoints;
    inTrackId = spawnData.trackId;
    insideTheme = spawnData.insideTheme;

    // The offset is applied along the spawn transform's own axes with x negated, so an offset of
    // (5,0,0) puts the enemy 5 units to the spawn's left.
    Vector3 pos = spawnData.spawnTransform.position;
    pos -= spawnData.spawnTransform.right * spawnData.offset.x;
    pos += spawnData.spawnTransform.up * spawnData.offset.y;
    pos += spawnData.spawnTransform.forward * spawnData.offset.z;

    enemyTransform.position = pos;
    enemyTransform.rotation = spawnData.spawnTransform.rotation;
  }
  public void Die()
  {
    // Deactivating the object runs OnDisable's reset.
    gameObject.SetActive(false);
  }

  //Gizmos for viewing and aiming for the player when AI is not working
  void OnDrawGizmosSelected()
  {
    if(PlayerController.Instance != null)
    {
        Vector3 playerCenter = PlayerController.Instance.playerTransform.position;
        Vector3 enemyCenter = enemyTransform.position;

        //Calculates the point towards the lane but directed at the player
        //repositon player snake center by ferbidden zone
        playerCenter.y += 4;

        //reposition ferbidden zone slightly towards player to get a better angle
        //reposition zone up since it repositioned the zone back to where it is supposed to be
        enemyCenter += enemyTransform.forward * 2;
        enemyCenter.y += 5;

        Gizmos.color = Color.blue;
        Gizmos.DrawLine(enemyCenter, playerCenter);

        Gizmos.color = Color.red;
        Gizmos.DrawLine(enemyTransform.position, targetPosition);
      }
  }

  protected bool Homing()
  {
    // Without a path from spawn data or the track trigger the enemy cannot home, so it is removed
    // and Homing returns false.
    if(trackPath == null)
    {
      pointIndex = 0;
      secondPointIndex = 1;
      Die();
      return false;
    }

    // Finds the two path points the enemy lies between.
    Soldevia.MathFunc.IsBetween(trackPath, enemyTransform.position, out pointIndex, out secondPointIndex);
    
        // Builds the target with ProjectPointLine from the next path point, the enemy's position
        // and the player's shadow.
        targetPosition = Soldevia.MathFunc.ProjectPointLine(trackPath[secondPointIndex].p1, enemyTransform.position, PlayerController.Instance.shadowTransform.position);

    float dist = Vector3.Distance(PlayerController.Instance.playerTransform.position, targetPosition);
    // If distanceToPlayer is no more than the player's distance to that target, the enemy aims
    // straight at the shadow; otherwise the target is kept at the path point's height.
    if(distanceToPlayer <= dist)
      targetPosition = PlayerController.Instance.shadowTransform.position;
    else
      targetPosition.y = trackPath[secondPointIndex].p1.y;

    // Moves at most speed units per second without passing the target.
    enemyTransform.position = Vector3.MoveTowards(enemyTransform.position, targetPosition, Time.deltaTime*speed);

    return true;
  }

  protected void ShootToTheSky()
  {
    enemyTransform.position = Vector3.MoveTowards(transform.position, targetPosition, 100*Time.deltaTime);

    // Exact equality works here because MoveTowards lands exactly on the target once it is within
    // reach.
    if(enemyTransform.position == targetPosition)
    {
      flyingToTheSky = false;
      Die();
    }
  }
  protected bool IsFrozen()
  {
    // With no player there is nothing to act on, so the enemy stays frozen.
    if(PlayerController.Instance == null)
      return true;
    
    if(frozenByPowerup)
      return true;

    // Enemies act only while the player is in the theme they were spawned in.
    return PlayerController.Instance.CurrentTheme != insideTheme;
  }

  public override void ToggleFlashfreeze(bool freeze)
	{
		// Flock enemies ignore flash freeze.
		if(movingType == MovingTypes.FLOCK) {
			return;
		}

		base.ToggleFlashfreeze(freeze);
	}

  /// <summary>
  /// RANDOM is 1 so that it never equals CENTER at 0.
  /// </summary>
  public enum Lane{RANDOM = 1, FARLEFT = -10, LEFT = -5, CENTER = 0, RIGHT = 5, FARRIGHT = 10};
  public enum MovingTypes{RUN, STAND, FLYLOW, FLOCK};
}
