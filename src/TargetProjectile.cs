/*
 * Flies a projectile either straight forward or toward a world point, and destroys it after 2
 * seconds in the air or when it hits the player. A shootTime of -1 means the projectile has not
 * been fired, so no lifetime applies; ShootToPoint sets it to the current game time. While the
 * environment is paused or flashfreeze is active, the projectile does not move. On a hit it
 * chooses the death type from the source's tag, and if the player survives a root hit it plays a
 * blocker explosion effect.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TargetProjectile : MonoBehaviour
{

    private const float maxTimeInAir = 2;

    public Enemy source { get; set; }

    public Vector3 target { get; set; }

    [HideInInspector]
    public float speed;
    public float shootTime;

    // Use this for initialization
    void Start()
    {
        shootTime = -1;
    }

    void FixedUpdate()
    {
        if (SceneManager.GetActiveScene().buildIndex != GameSettings.Scenes.Level)
            return;

        if (EnvironmentState.UpdateEnvironment == false || (EnvironmentState.UpdateEnvironment == true && PlayerController.Instance.powerUps.activeMajor == PowerUp.PowerUpType.Flashfreeze))
        {
            // Each frozen step pushes shootTime forward, so the 2-second limit at 1043 is measured
            // from a later start.
            if (shootTime >= 0)
                shootTime += GameTime.fixedDeltaTime;
            return;
        }

        if (shootTime >= 0)
        {
            if (GameTime.time - shootTime >= maxTimeInAir)
                Destroy(gameObject);
        }

        // Vector3.forward is a special value meaning "move 1 unit along local forward per fixed
        // step", with no homing.
        if (target == Vector3.forward)
        {
            transform.Translate(Vector3.forward);
        }
        else
        {
            // A zero target means no target has been set, so the projectile stays put.
            if (target == Vector3.zero) return;

            transform.LookAt(target);
            // The step uses speed times GameTime.deltaTime even inside FixedUpdate. Speed is never
            // set here, so it keeps whatever value the instance already has.
            transform.position = Vector3.MoveTowards(transform.position, target, GameTime.deltaTime * speed);
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        if (collider.CompareTag("Player"))
        {
            PlayerController.LiveState deathType = PlayerController.LiveState.Projectile;

            if (source.CompareTag("BloodLeafTree"))
            {
                deathType = PlayerController.LiveState.BloodLeafRoots;
            }
            else if (source.CompareTag("Komainu"))
            {
                deathType = PlayerController.LiveState.KomainuFireball;
            }

            if (PlayerController.Instance.Die(deathType))
                PlayerController.Instance.deathBlurbs.SetDeathReason(source.deathReason);
            else if (deathType == PlayerController.LiveState.BloodLeafRoots)
            {
                // Reached only when the player survives a root hit: plays the destroy sound and
                // restarts the second child particle system under BlockerExplosionsPS.
                AudioManager.Instance.Play(AudioClipSettingsBank.Instance.BloodLeafRootsDestroy, null, false);
                var explosion = PlayerController.Instance.playerTransform.FindChild("BlockerExplosionsPS").GetChild(1)
                        .GetComponent<ParticleSystem>();
                explosion.Stop();
                explosion.Play();
            }
            Destroy(gameObject);
        }
    }
}
