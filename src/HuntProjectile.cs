/*
 * A player projectile that sets a flight limit of 8 and disabling on enemy hit at start, then,
 * after base collision handling, also smashes objects tagged Smashable.
 */
using UnityEngine;

public class HuntProjectile : PlayerProjectile {
    public const string Path = "Projectiles/PlayerProjectile";

    private void Start() {
        FlightMaxTime = 8;
        DisableOnEnemyHit = true;
    }

    protected override void OnTriggerEnter(Collider collider) {
        base.OnTriggerEnter(collider);

        if(collider.CompareTag("Smashable")) {
            // The object's own destroy routine is used when one exists in its children; otherwise
            // it is just deactivated, and the projectile disables itself either way.
            ObjectDestroyable smashableObjest = collider.transform.GetComponentInChildren<ObjectDestroyable>();
            if(smashableObjest) {
                smashableObjest.Destroy();
            } else {
                collider.gameObject.SetActive(false);
            }

            Disable();
        }
    }
}
