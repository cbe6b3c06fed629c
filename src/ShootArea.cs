/*
 * A trigger on a MinorEnemy's child: when the player enters and the parent still has attacks left,
 * it plays the attack sound and fires with Vector3.forward, which TargetProjectile treats as "move
 * straight ahead".
 */
using UnityEngine;

public class ShootArea : MonoBehaviour
{

    private void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.tag.Equals("Player"))
        {
            MinorEnemy parent = transform.parent.GetComponent<MinorEnemy>();
            if (parent.attacksLeft > 0)
            {
                AudioManager.Instance.Play(AudioClipSettingsBank.Instance.BloodLeafAttack, transform, true);
                parent.ShootToPoint(Vector3.forward);
            }

        }
    }
}
