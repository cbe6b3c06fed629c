using UnityEngine;
using DG.Tweening;

/// <summary>
/// Melee chaser that turns toward the player, runs along the track until its attack is spent, and
/// can be launched into the sky when killed under the triangle defence.
/// </summary>
public class Tenglins : MinorEnemy
{
  private const float RotationSpeed = 7;
	private bool playerSeen;

	public Tenglins () : base ()
	{

	}

  void Awake()
  {
    base.Awake();
    movingType = MovingTypes.RUN;
    canFlyToTheSky = true;
  }
  void Start()
  {
    base.Start();
    speed = 20f;
    attackDistance = 20f;
    viewDistance = 80f;
    deathReason = DeathBlurbs.DeathBy.Tenglin;
    flyingToTheSky = false;
		playerSeen = false;
  }
  protected override void FixedUpdate()
  {
    // While frozen, out of its theme, or while the player is on a platform or slope, the enemy
    // stands still and skips the base update, so a sky launch in progress also pauses.
    if(IsFrozen() ||
			PlayerMovement.Instance.OnPlatform != null ||
			PlayerMovement.Instance.OnSlope != null ||
			!EnvironmentState.UpdateEnvironment)
		{
			animator.SetBool("run", false);
			return;
		}

    base.FixedUpdate();

    //Enemy has special routine while on the air
    if(flyingToTheSky)
      return;

		LookAround();

		//If the enemy has seen the player
		if(playerOnSight)
    {
			// The sighting sound plays once per activation; the flag is cleared again in OnEnable
			// so a pooled enemy reacts anew.
			if(!playerSeen)
			{
				playerSeen = true;

				// Stops the idle loop attached to this transform before the sighting sound starts
				// on it.
				AudioManager.Instance.StopByTransform(enemyTransform);

				if(enemyType == EnemyBarrack.EnemyTypes.Tengling)
				{
					AudioManager.Instance.Play(AudioClipSettingsBank.Instance.TenglinPlayerOnSight, enemyTransform, true);
				}
				else if(enemyType == EnemyBarrack.EnemyTypes.BakuMelee)
				{
					AudioManager.Instance.Play(AudioClipSettingsBank.Instance.BakuMeleePlayerOnSight, enemyTransform, true);
				}
			}
			//Enemy rotates towards the player or the player's track position
			//while rotating the track vertical rotation is striped of.

			//First the players position is updated to be on the same height as the enemy.
			Vector3 targetPosition = PlayerController.Instance.shadowTransform.position;
			// Flattening the target to the enemy's own height keeps the turn to yaw only, so the
			// enemy never tilts toward a player above or below it.
			targetPosition.y = enemyTransform.position.y;

			//Then the rotation is set to get that position
			Quaternion targetRotation = Quaternion.LookRotation(targetPosition - enemyTransform.position);

			//Then it will apply this rotation towards the current rotation
			enemyTransform.rotation = Quaternion.Lerp(enemyTransform.rotation, targetRotation, Time.fixedDeltaTime * RotationSpeed);

			//Enemy homing if the enemy have not attacked yet
			if(attacksLeft > 0 && Homing())
			{
				animator.SetBool("run", true); //RUN
			}
			else
			{
				animator.SetBool("run", false);
			}

			if(CanAttack(true))
			{
				if(enemyType == EnemyBarrack.EnemyTypes.Tengling)
				{
					// This attack sound is played without a transform, unlike the melee variant's.
					AudioManager.Instance.Play(AudioClipSettingsBank.Instance.TenglinAttack, null, true);
				}
				else if(enemyType == EnemyBarrack.EnemyTypes.BakuMelee)
				{
					AudioManager.Instance.Play(AudioClipSettingsBank.Instance.BakuMeleeAttack, enemyTransform, true);
				}
			}
    }
		else if(gameObject.activeInHierarchy)
		{
			animator.SetBool("run", false);
		}
  }

	void OnEnable()
	{
		playerSeen = false;

		// The flag is reset before the base OnEnable so nothing that runs there sees the previous
		// life's state.
		base.OnEnable();

		//Not in a track
		if(inTrackId == 0)
			return;

		if(enemyType == EnemyBarrack.EnemyTypes.Tengling)
		{
			AudioManager.Instance.Play(AudioClipSettingsBank.Instance.TenglinIdle, enemyTransform, true);
		}
		else if(enemyType == EnemyBarrack.EnemyTypes.BakuMelee)
		{
			AudioManager.Instance.Play(AudioClipSettingsBank.Instance.BakuMeleeIdle, enemyTransform, true);
		}
	}
}
