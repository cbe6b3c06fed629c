/*
 * Moves a projectile along the main Bezier path through a Follower. It starts at height 10 in
 * startLane and at half speed. Each fixed step it moves the height toward targetHeight at 20 units
 * per second and slides sideways in proportion to that height progress. Once both lane and height
 * match the target, it switches to full speed. The projectile destroys itself after travelling 200
 * path units or on hitting the player.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PathProjectile : MonoBehaviour
{
    private const float maxDistance = 200;
    private const float yChangeSpeed = 20;

    public Enemy source { get; set; }

    private BezierController.Follower follower;
    private float startDistance;
    private float startHeight;
    [HideInInspector]
    public float targetHeight;
    [HideInInspector]
    public float speed;
    [HideInInspector]
    public int startLane;
    [HideInInspector]
    public int targetLane;

    private Vector2 offset; //x = lane; y = height;


    private void Start()
    {
        // startDistance is also the reference for the 200-unit travel limit at 924.
        startDistance = MainBezierController.Instance.path.GetDistanceByPosition(transform.position);
        startHeight = 10;
        offset = new Vector2(startLane * 5, startHeight);
        follower = new BezierController.Follower(transform, startDistance, speed / 2, offset);

        follower.invertRotation = true;
        MainBezierController.Instance.AddFollower(follower);
    }

    private void FixedUpdate()
    {
        if (SceneManager.GetActiveScene().buildIndex != GameSettings.Scenes.Level)
            return;

        // Destroy takes effect at the end of the frame, so the rest of this step still runs.
        if (Mathf.Abs(startDistance - follower.distance) >= maxDistance)
            Destroy(gameObject);

        offset = follower.positionOffset;

        // Exact float equality holds here because the height is clamped to targetHeight exactly,
        // which makes change 1 and x a whole multiple of 5.
        if (offset.x == targetLane * 5 && offset.y == targetHeight)
        {
            follower.SetSpeed(speed);
        }
        else
        {
            float change = 0;

            if (offset.y > targetHeight)
            {
                offset.y -= Time.fixedDeltaTime * yChangeSpeed;
                if (offset.y < targetHeight)
                    offset.y = targetHeight;
            }
            else if (offset.y < targetHeight)
            {
                offset.y += Time.fixedDeltaTime * yChangeSpeed;
                if (offset.y > targetHeight)
                    offset.y = targetHeight;
            }

            // Lateral progress follows vertical progress. From height 10 to 3, reaching 6.5 gives
            // change 0.5, halfway across the lanes. When startHeight equals targetHeight the
            // target lane is reached at once.
            change = targetHeight == startHeight ? 1 : (offset.y - startHeight) / (targetHeight - startHeight);
            if (change > 1)
                change -= 1;

            offset.x = startLane * 5 + (change * (targetLane - startLane) * 5);

            follower.positionOffset = offset;
        }
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (collider.CompareTag("Player"))
        {
            PlayerController.LiveState deathType = PlayerController.LiveState.Projectile;

            // source must still exist when the hit happens, since its tag and deathReason are read
            // here.
            if (source.CompareTag("NightGlider"))
            {
                deathType = PlayerController.LiveState.NightGliderFireball;
            }

            if (PlayerController.Instance.Die(deathType))
                PlayerController.Instance.deathBlurbs.SetDeathReason(source.deathReason);

            Destroy(gameObject);
        }
    }

    void OnDisable()
    {
        // Removing the follower on disable stops the path controller from moving a transform that
        // is disabled or destroyed.
        MainBezierController.Instance.RemoveFollower(follower);
    }
}
