/*
 * Projectile that clears the path: it keeps flying through enemies and, on contact, deactivates
 * obstacles or breaks smashable objects.
 */
using Soldevia;
using UnityEngine;

public class ClearPathProjectile : PlayerProjectile
{
    public const string Path = "Projectiles/ClearPathProjectile";

    public ClearPathProjectile()
    {
    }

    private void Start()
    {
        // Flight time is 3.5, or 4.375 when body customization item 11 is active.
        FlightMaxTime = 3.5f;
        if (Soldevia.PlayerPrefs.GetActiveCustomizationItemForSlot(Customization.Slot.Body) == 11)
        {
            FlightMaxTime *= 1.25f;
        }
        DisableOnEnemyHit = false;
    }

    protected override void OnTriggerEnter(Collider collider)
    {
        base.OnTriggerEnter(collider);
        if (collider.CompareTag("HighObstacle") || collider.CompareTag("LowObstacle"))
        {
            collider.gameObject.SetActive(false);
        }
        else if (collider.CompareTag("Smashable"))
        {
            // A smashable with no ObjectDestroyable in its children is simply deactivated.
            ObjectDestroyable destroyable = collider.transform.GetComponentInChildren<ObjectDestroyable>();
            if (destroyable)
            {
                destroyable.Destroy();
            }
            else
            {
                collider.gameObject.SetActive(false);
            }
        }
    }
}
