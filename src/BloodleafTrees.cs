using UnityEngine;

public class BloodleafTrees : MinorEnemy
{

    void Awake()
    {
        base.Awake();
        enemyType = EnemyBarrack.EnemyTypes.BloodLeafTree;
        deathReason = DeathBlurbs.DeathBy.BloodLeafTree;
        canFlyToTheSky = false;
    }

    // Use this for initialization
    void Start()
    {
        base.Start();
        projectilePath = "Projectiles/TreeProjectile";
        attacksLeft = 1;
    }

    /// <summary>
    /// Pre-spawns the root projectile as a child of the tree model. The early return skips it when
    /// one already exists, and in that case base.OnEnable still runs first.
    /// </summary>
    protected override void OnEnable()
    {
        spawnOffsets = new Lane[] { Lane.CENTER, Lane.LEFT, Lane.RIGHT };
        if (projectilePath == null)
            projectilePath = "Projectiles/TreeProjectile";

        if (enemyTransform.FindChild("BloodLeafTree").FindChild("TreeProjectile(Clone)") != null)
        {
            base.OnEnable();
            return;
        }

        GameObject prefab = ResourceManager.Instance.GetResource<GameObject>(projectilePath);
        GameObject projectileGameObject = Instantiate(prefab);
        Physics.IgnoreCollision(projectileGameObject.GetComponent<Collider>(), GetComponent<Collider>());
        projectileGameObject.transform.parent = enemyTransform.FindChild("BloodLeafTree");
        projectileGameObject.transform.localPosition = Vector3.zero;
        projectileGameObject.transform.rotation = enemyTransform.FindChild("BloodLeafTree").rotation;

        projectileGameObject.GetComponent<TargetProjectile>().source = this;
        base.OnEnable();
    }
}
