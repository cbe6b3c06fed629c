/*
 * A low-flying fire-shooting enemy. Each FixedUpdate it measures distance and line of sight to the
 * player, unless it is frozen, the environment is paused or it is flying to the sky. With the
 * player in sight and an attack left, it plays sounds and fires a PathProjectile fireball from its
 * own lane toward the player's current lane. Entering a Path trigger records that track's points
 * and number. Touching the player kills the player, or the glider dies instead when the player's
 * shield powers are up while it is flashfrozen.
 */
using System;
using UnityEngine;

public class NightGliders : MinorEnemy
{
    protected float maxAttackAngle;
    protected float minAttackDistance;


    const float shootSpeed = -40;

    void Awake()
    {
        base.Awake();
        enemyType = EnemyBarrack.EnemyTypes.NigthGliders;
        movingType = MovingTypes.FLYLOW;
        canFlyToTheSky = true;
    }

    // Use this for initialization
    void Start()
    {
        base.Start();
        speed = 0;
        // Attack and view distance are both 130. PlayerOnSight only succeeds below 130, so the
        // distance check in CanAttack always passes once the player is seen.
        attackDistance = 130;
        viewDistance = 130;
        maxAttackAngle = 25;
        minAttackDistance = 30;
        deathReason = DeathBlurbs.DeathBy.NightGlider;
        projectilePath = "Projectiles/Fireball";
        // One attack means each activation fires at most one fireball; Enemy.OnDisable resets this
        // to 1.
        attacksLeft = 1;
    }

    void FixedUpdate()
    {
        base.FixedUpdate();

        if (IsFrozen() || EnvironmentState.UpdateEnvironment == false || flyingToTheSky)
            return;

        LookAround();
        if (playerOnSight)
        {
            if (CanAttack(true))
            {
                AudioManager.Instance.Play(AudioClipSettingsBank.Instance.NightGlider, enemyTransform, true);
                AudioManager.Instance.Play(AudioClipSettingsBank.Instance.Fireball, enemyTransform, true);
                // Dividing lane by 5 matches the 5-unit lane spacing that PathProjectile
                // multiplies back in. The projectile runs at -40 and settles at height 3.
                ShootAlongPath((int)lane / 5, PlayerMovement.Instance.currentRunningLane, shootSpeed, 3);
            }
        }
    }

    protected override void OnTriggerEnter(Collider collider)
    {
        base.OnTriggerEnter(collider);

        if (collider.gameObject.name.Equals("Path"))
        {
            TrackHandler track = collider.gameObject.GetComponent<TrackHandler>();
            trackPath = track.PathPoints;
            inTrackId = track.TrackNumber;

        }
        else if (collider.gameObject.name.Equals("Player"))
        {
            if (PlayerController.Instance.Die(PlayerController.LiveState.Enemy))
                PlayerController.Instance.deathBlurbs.SetDeathReason(deathReason);
            else if (PlayerController.Instance.SymbolPowers.IsActive(SymbolDetection.Power.SPIRAL) || PlayerController.Instance.SymbolPowers.IsActive(SymbolDetection.Power.TRIANGLE_DEFENCE))
            {
                // The glider is only destroyed when it is frozen. A shielded player hitting an
                // unfrozen glider leaves both unchanged.
                if (frozenByPowerup)
                {
                    Flashfreeze freeze = PlayerController.Instance.powerUps.activeMajorScript as Flashfreeze;
                    freeze.Explode();
                    Die();
                }
            }
        }
    }

    void OnEnable()
    {
        base.OnEnable();
    }
}
