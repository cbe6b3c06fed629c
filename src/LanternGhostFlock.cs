/*
 * Drives a flock of child enemies along the main Bezier path as one body. OnEnable registers a
 * Follower at the enemy's current path distance, with speed -10 and offset (0, 12), and OnDisable
 * removes it again. ResetFlockMembers reactivates and lays out every child, then hides up to two
 * of them at random. Flashfreeze stops the follower and thawing restores the base speed.
 */
using UnityEngine;

public class LanternGhostFlock : MinorEnemy
{
    private const int FLOCK_MAX_REMOVAL = 2;
    private const int Z_MAX_DELTA = 15;

    private BezierController.Follower follower;

    private float spawnLocalPos = 6.5f;

    void Awake()
    {
        base.Awake();
        speed = -10;
        movingType = MovingTypes.FLOCK;
    }

    // Use this for initialization
    void Start()
    {
        base.Start();
        speed = -10;
    }

    public void ResetFlockMembers()
    {
        // Next(0, 3) returns 0, 1 or 2 members to hide. Without EnemyRandom this is 0, so the loop
        // at 717 never reaches its unchecked use of EnemyRandom.
        int remove = ( EnemySpawner.EnemyRandom != null ? EnemySpawner.EnemyRandom.Next(0, FLOCK_MAX_REMOVAL+1) : 0 );

        foreach (Transform child in enemyTransform)
        {
            child.gameObject.SetActive(true);

            // -Z_MAX_DELTA / 2 is integer division and gives -7, so deltaZ falls in [-7, 8) rather
            // than a symmetric range.
            float deltaZ = ( EnemySpawner.EnemyRandom != null ? -Z_MAX_DELTA / 2 + (float) EnemySpawner.EnemyRandom.NextDouble() * Z_MAX_DELTA : 0 );
            Vector3 childPosition = new Vector3(spawnLocalPos, 0, deltaZ);
            child.localPosition = childPosition;
            child.localRotation = Quaternion.identity;
            // Children are lined up on x at 6.5, 3.25, 0, -3.25 and onward. The value is restored
            // at 715 so the next call starts from 6.5 again.
            spawnLocalPos -= 3.25f;
        }
        spawnLocalPos = 6.5f;

        for (; remove > 0; remove--)
        {
            // Random picks can land on the same child twice, so fewer members than remove may end
            // up hidden.
            GameObject child = enemyTransform.GetChild(EnemySpawner.EnemyRandom.Next(0, enemyTransform.childCount)).gameObject;
            if (child.activeSelf)
                child.SetActive(false);
        }

        if (enemyType == EnemyBarrack.EnemyTypes.LanternGhost)
            AudioManager.Instance.Play(AudioClipSettingsBank.Instance.LanternGhost, enemyTransform, true);
        else if (enemyType == EnemyBarrack.EnemyTypes.BakuFlying)
            AudioManager.Instance.Play(AudioClipSettingsBank.Instance.BakuFlying, enemyTransform, true);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        spawnDistance = MainBezierController.Instance.path.GetDistanceByPosition(enemyTransform.position);
        follower = new BezierController.Follower(enemyTransform, spawnDistance, speed, new Vector2(0, 12));
        follower.invertRotation = true;
        MainBezierController.Instance.AddFollower(follower);
    }

    void OnDisable()
    {
        MainBezierController.Instance.RemoveFollower(follower);
    }

    /// <summary>
    /// Unfreezing restores the base speed, which replaces any speed set through SetSpeed.
    /// </summary>
    public override void ToggleFlashfreeze(bool freeze)
    {
        base.ToggleFlashfreeze(freeze);
        if (follower != null)
            follower.SetSpeed(freeze ? 0 : speed);
    }

    public void SetSpeed(float newSpeed)
    {
        follower.SetSpeed(newSpeed);
    }

    public void ResetSpeed()
    {
        follower.SetSpeed(speed);
    }
}
