/*
 * Makes an obstacle smashable by a symbol power and, in the level scene, keeps asking
 * IntroduceElement to introduce it until its tag is recorded as introduced. CheckDestroy casts a
 * ray ahead of the player and smashes this object when the ray hits a Smashable and the active
 * power matches; Destroy plays the effects and hides the object half a second later.
 */
using Soldevia;
using UnityEngine.SceneManagement;
using UnityEngine;

public class ObjectDestroyable : MonoBehaviour
{
    [SerializeField]
    [Tooltip("What power destroys an object")]
    private SymbolDetection.Power destroyPower;

    private bool needsToBeIntroduced;

    // in seconds and distance
    private float destroyDistance = 15;
    private float destroyTime = .5f;

    private void Update()
    {
        if (SceneManager.GetActiveScene().name.Equals("LevelEditor"))
            return;
        if (needsToBeIntroduced)
        {
            CheckForIntroduction();
            // Re-read every frame, so the requests stop once StopIntroduction records the tag;
            // calls rejected by StartIntroduction's facing or range checks are retried on the next
            // frame.
            needsToBeIntroduced = !IntroduceElement.Instance.IsElementIntroduced(gameObject);
        }
    }

    private void Start()
    {
        if (SceneManager.GetActiveScene().buildIndex == GameSettings.Scenes.Level && !PlayerRunStats.introSequenceRunning)
        {
            needsToBeIntroduced = !IntroduceElement.Instance.IsElementIntroduced(gameObject);
        }
    }

    private void OnEnable()
    {
        // Re-enabled here because Destroy turns the collider off and the object may be enabled
        // again later.
        GetComponent<BoxCollider>().enabled = true;
    }

    private void DisableObject()
    {
        // When the object sits under a parent tagged Smashable, the whole parent is hidden.
        if (transform.parent.CompareTag("Smashable"))
        {
            transform.parent.gameObject.SetActive(false);
        }
        else
        {
            transform.gameObject.SetActive(false);
        }
    }

    public void CheckDestroy(SymbolPowers symbolPower)
    {
        RaycastHit[] hits;
        // The ray starts one unit above the player along its up axis, reaches 15 units forward and
        // hits only the obstacle mask.
        hits = Physics.RaycastAll(PlayerController.Instance.playerTransform.position + PlayerController.Instance.playerTransform.up,
            PlayerController.Instance.playerTransform.forward, destroyDistance, (int)Danger.ObstacleMask);

        foreach (RaycastHit hit in hits)
        {
            if (!hit.transform.tag.Equals("Smashable"))
                continue;
            // Any Smashable hit counts, not only this object, and the SPIRAL power smashes
            // regardless of destroyPower.
            if (symbolPower.ActivePower.Equals(destroyPower) || symbolPower.ActivePower.ToString().Equals("SPIRAL"))
            {
                Destroy();
                break;
            }
        }
    }

    public void Destroy()
    {
        PlayerRunStats.ObstacleDestroyed();
        AudioManager.Instance.Play(AudioClipSettingsBank.Instance.SmashableObstacle);
        // The collider is turned off at once so rays and collisions ignore the object during the
        // 0.5-second delay before it is hidden.
        GetComponent<BoxCollider>().enabled = false;
        Transform fx = transform.FindChild("ParticleEffect");
        EffectManager.Instance.ShakeCamera(0.45f, 0.7f);
        fx.GetComponent<ParticleSystem>().Play();
        Invoke("DisableObject", destroyTime);
    }

    private void CheckForIntroduction()
    {
        if (Vector3.Distance(transform.position, PlayerController.Instance.playerTransform.position) < IntroduceElement.IntroductionDistance && !IntroduceElement.Instance.IntroductionInProgress)
        {
            IntroduceElement.Instance.StartIntroduction(transform);
        }
    }
}
