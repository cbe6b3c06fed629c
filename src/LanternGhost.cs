/*
 * Sets up a low-flying ghost that can fly to the sky. On each enable it starts its idle clip at a
 * random normalized time, so that ghosts spawned together do not animate in lockstep. Start
 * subscribes to the stall and flashfreeze events, and OnDestroy removes both subscriptions.
 */
using UnityEngine;

public class LanternGhost : MinorEnemy
{

    void Awake()
    {
        base.Awake();
        movingType = MovingTypes.FLYLOW;
        canFlyToTheSky = true;
    }

    // Use this for initialization
    void Start()
    {
        singleRenderer = true;
        deathReason = DeathBlurbs.DeathBy.LanternGhost;
        EnvironmentState.stallEvent += Stall;
        Flashfreeze.flashFreezeEvent += ToggleFlashfreeze;
    }

    void OnEnable()
    {
        // Fetches the animator here because OnEnable can run before Start has set it.
        if (animator == null)
            animator = GetComponentInChildren<Animator>();

        // 播放起始随机化.

        float startRandom = (float) Soldevia.MathFunc.RandomDouble(-1);

        // The random offset only applies when enemyType is LanternGhost; the animator is still
        // needed for base.OnEnable's flashfreeze handling.
        if (enemyType == EnemyBarrack.EnemyTypes.LanternGhost)
            animator.Play("LanternGhost_idle", -1, startRandom);

        base.OnEnable();
    }

    private void Stall(bool stall)
    {
        animator.enabled = !stall;
    }

    void OnDestroy()
    {
        EnvironmentState.stallEvent -= Stall;
        Flashfreeze.flashFreezeEvent -= ToggleFlashfreeze;
    }
}
