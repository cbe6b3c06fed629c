/*
 * Enemy wave that rides the main bezier path backward. On enable it registers a follower at its
 * own position on the path with inverted rotation. Once the player is in track range, FixedUpdate
 * sets the follower to the wave's negative speed and plays the wave sound once per activation.
 * Flash freeze stops the follower and unfreezing restores its speed. Disabling removes the
 * follower, and Die destroys the object instead of only deactivating it.
 */
using UnityEngine;

public class WailingWaves : MinorEnemy
{
  BezierController.Follower follower;

  bool playSound;

	public WailingWaves () : base ()
	{

	}

  void Awake()
  {
    base.Awake();
    enemyType = EnemyBarrack.EnemyTypes.WailingWaves;
    movingType = MovingTypes.RUN;
    animator = GetComponentInChildren<Animator>();
    // Makes a defeated wave play the base class's destroy animation and die after a delay.
    destroyedWithDelay = true;
  }
  void Start()
  {
    base.Start();
    // Negative, so the follower moves backward along the path.
    speed = -20f;
    viewDistance = 200f;
    deathReason = DeathBlurbs.DeathBy.WailingWaves;
    // Also set again on each enable.
    IsOverWhelming = true;
  }
  void FixedUpdate()
  {
    if(IsFrozen() || !EnvironmentState.UpdateEnvironment)
      return;
    
    if(IsPlayerOnTrackRange(-1))
    {
      if(playSound)
      {
		AudioManager.Instance.Play(AudioClipSettingsBank.Instance.WailingWave, transform, true);
        // Cleared so the sound plays only once until the next enable.
        playSound = false;
      }

      follower.SetSpeed(speed);
    }
  }
  protected override void OnEnable()
  {
    base.OnEnable();

    IsOverWhelming = true;
    playSound = true;

    //Follower for the bezierpath
    spawnDistance = MainBezierController.Instance.path.GetDistanceByPosition(enemyTransform.position);
    follower = new BezierController.Follower(enemyTransform, spawnDistance, speed);
    // Turns the wave to face the way it travels, which is against the path direction.
    follower.invertRotation = true;
    MainBezierController.Instance.AddFollower(follower);
  }
  void OnDisable()
  {
    MainBezierController.Instance.RemoveFollower(follower);
  }
  void Die()
  {
    base.Die();
    // The object is destroyed, not left disabled for later use.
    Destroy(gameObject);
  }

  public override void ToggleFlashfreeze(bool freeze)
  {
    base.ToggleFlashfreeze(freeze);

    if(follower != null)
      follower.SetSpeed(freeze ? 0 : speed);
  }
}
