/*
 * A singleton that survives scene loads and pools enemy objects under its "MinorEnemy" child and
 * god objects under its "Gods" child. A request reuses an inactive pooled child of the matching
 * type. If there is none, it instantiates the prefab that ResourceManager returns for "Enemies/"
 * plus the enum name, parents it under the right group and leaves it inactive for the caller to
 * place and activate. Minor enemies carry an InUse flag that GetMinorEnemy sets and
 * GetClosestEnemyToPlayer reads. Gods have no such flag, so any inactive god counts as free.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyBarrack : MonoBehaviour {

    public static EnemyBarrack Instance;

    public enum EnemyTypes
    {
        None,
        Tengling,
        BloodLeafTree,
        LanternGhost,
        WailingWaves,
        NigthGliders,
        BakuMelee,
        BakuFlying

    }

    public enum GodTypes
    {
        None,
        Kashima,
        Namazu,
        Tsukuyomi,
        Inari,
        Amaterasu,
        BakuGod
    }

    /// <summary>
    /// Types missing from this map use their enum name as the tag.
    /// </summary>
    private Dictionary<EnemyTypes, string> enemyTags = new Dictionary<EnemyTypes, string>()
    {
        {EnemyTypes.Tengling, "Tenglin" },
        {EnemyTypes.NigthGliders, "NightGlider" },
    };

    /// <summary>
    /// The first instance to run Start becomes Instance; any later copy destroys its own
    /// GameObject.
    /// </summary>
    private void Start()
    {
        if(Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            GameObject.Destroy(gameObject);
        }
    }

    public GameObject GetMinorEnemy(EnemyTypes enemyType)
    {
        GameObject enemy = null;

        Transform parent = transform.FindChild("MinorEnemy");

        if(parent == null)
        {
            return null;
        }

        foreach (Transform child in parent)
        {
            // A child must be both inactive and not InUse, so a deactivated enemy whose flag is
            // still set stays reserved.
            if (!child.gameObject.activeInHierarchy && !child.GetComponent<MinorEnemy>().InUse)
            {
                MinorEnemy minorEnemy = child.GetComponent<MinorEnemy>();

                if (minorEnemy.enemyType != enemyType)
                {
                    continue;
                }

                enemy = child.gameObject;
                break;
            }
        }

        if (enemy == null)
        {
            // For example, Tengling loads "Enemies/Tengling". The new object is placed at the
            // origin and parented so that later requests can reuse it.
            enemy = Instantiate(ResourceManager.Instance.GetResource<GameObject>("Enemies/" + enemyType.ToString()), new Vector3(0, 0 , 0), Quaternion.identity);

            enemy.transform.parent = parent;

            enemy.gameObject.SetActive(false);
        }

        // The flag is set on reused and new enemies alike, so the same enemy is not handed out
        // twice.
        enemy.GetComponent<MinorEnemy>().InUse = true;

        return enemy;
    }

    public GameObject GetGod(GodTypes godType)
    {
        GameObject god = null;

        Transform parent = transform.FindChild("Gods");

        if (parent == null)
        {
            return null;
        }

        foreach (Transform child in parent)
        {
            if (!child.gameObject.activeInHierarchy)
            {
                // The search includes inactive descendants, and the first God component found
                // decides the type.
                God[] godScript = child.GetComponentsInChildren<God>(true);
                if (godScript.Length == 0)
                {
                    continue;
                }

                if (godScript[0].godType != godType)
                {
                    continue;
                }

                god = child.gameObject;
                break;
            }
        }

        if (god == null)
        {
            god = Instantiate(ResourceManager.Instance.GetResource<GameObject>("Enemies/" + godType.ToString()), new Vector3(0, 0, 0), Quaternion.identity);

            god.transform.parent = parent;

            god.gameObject.SetActive(false);
        }

        return god;
    }

    public GameObject GetClosestEnemyToPlayer()
    {
        GameObject closestEnemy = null;

        // Enemies 10000 units or more from the player are never returned.
        float closestDistance = 10000f;

        Transform parent = transform.FindChild("MinorEnemy");

        if (parent == null)
        {
            return null;
        }

        foreach (Transform child in parent)
        {
            // Only active enemies that are flagged InUse count.
            if (child.gameObject.activeInHierarchy && child.GetComponent<MinorEnemy>().InUse)
            {
                float distance = Vector3.Distance(PlayerController.Instance.playerTransform.position, child.position);
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    closestEnemy = child.gameObject;
                }
            }
        }

        return closestEnemy;
    }

    /// <summary>
    /// Converts an enemy type to its tag, using the map where it has an entry.
    /// </summary>
    public string EnemyTypeToTag(EnemyTypes enemyType)
    {
        if(!enemyTags.ContainsKey(enemyType))
        {
            return enemyType.ToString();
        }
        return enemyTags[enemyType];
    }

}
