// The engine's part of a run: what the prefabs that a run instantiates hold, in their plainest
// working form, as the code reads them. "prefabs/Collectables" (CollectableSpawner) holds a
// template tagged "Collectable" for each kind that CollectablePool hands out, and a "PowerUps"
// child with one charm object per power-up item, named after the item and holding its PowerUp
// behaviour (PowerUps.UseMajorPowerUp), and the spiral pickup. A pickup is a trigger box of 3 units
// round its centre, which floats 2.5 (5 for a power-up) above the track
// (CollectableSpawner.CalculateCollectablePosition), so the runner's body reaches it in her lane.
// Each god "Enemies/<GodType>" (EnemyBarrack.GetGod) holds a child with the God behaviour and its
// Animator (Encounter.InitGod finds the God in the children; God.SetOffsets moves its parent);
// Inari's animator sits on its own child with InariAnimFx, which calls the God on its parent. A
// god's projectile is saved inactive (ChallengeEncounter) as a trigger box a lane wide; it is named
// with its lane like the low obstacles (ChallengeEncounter.Shoot), whose tag PlayerController reads
// the lane for, and is tagged as one. Holds no game logic.
using System;
using UnityEngine;

public static class RunPrefabs
{
    /// <summary>The charms of the shop's power-up list: item name, behaviour, power-up type.</summary>
    static readonly Tuple<string, Type, PowerUp.PowerUpType>[] charms =
    {
        Tuple.Create("Mythion Magnet", typeof(MythionMagnet), PowerUp.PowerUpType.MythionMagnet),
        Tuple.Create("Flashfreeze", typeof(Flashfreeze), PowerUp.PowerUpType.Flashfreeze),
        Tuple.Create("Winged Leap", typeof(WingedLeap), PowerUp.PowerUpType.WingedLeap),
        Tuple.Create("Ghostform", typeof(Ghostform), PowerUp.PowerUpType.Ghostform)
    };

    public static void Register()
    {
        Host.RegisterPrefab("prefabs/Collectables", null, BuildCollectables);
        foreach (EnemyBarrack.GodTypes type in Enum.GetValues(typeof(EnemyBarrack.GodTypes)))
        {
            if (type == EnemyBarrack.GodTypes.None) continue;
            Host.RegisterPrefab("Enemies/" + type, null, go => BuildGod(go, type));
        }
        // A god's projectile is kept inactive: ChallengeEncounter pools copies and shoots the inactive ones.
        foreach (string projectile in new[] { "AmaterasuProjectile", "TsukuyomiProjectile", "BakuProjectile" })
            Host.RegisterPrefab("Projectiles/" + projectile, null, go =>
            {
                go.tag = "LowObstacle";
                GameScenes.Box(go, new Vector3(4, 4, 4), 0, true);
                go.SetActive(false);
            });
    }

    /// <summary>A template of each kind the pool copies (CollectablePool finds them by their tag); the charm objects wait inactive until PowerUps.UseMajorPowerUp turns one on.</summary>
    static void BuildCollectables(GameObject go)
    {
        foreach (Collectable.Type type in Enum.GetValues(typeof(Collectable.Type)))
        {
            if (type == Collectable.Type.PowerUp) continue;
            GameObject pickup = Host.CreateSceneChild(go.transform, type.ToString());
            pickup.tag = "Collectable";
            ((Collectable)Host.AddPrefabComponent(pickup, typeof(Collectable))).type = type;
            GameScenes.Box(pickup, new Vector3(3, 3, 3), 0, true);
        }
        Transform powerUps = Host.CreateSceneChild(go.transform, "PowerUps").transform;
        foreach (Tuple<string, Type, PowerUp.PowerUpType> charm in charms)
        {
            GameObject item = Host.CreateSceneChild(powerUps, charm.Item1);
            item.SetActive(false);
            ((PowerUp)Host.AddPrefabComponent(item, charm.Item2)).powerUpType = charm.Item3;
        }
        // The spiral power-up that random power-up groups spawn (CollectableSpawner.Group); the
        // pool keeps the Minor variants tagged "Collectable".
        GameObject spiral = Host.CreateSceneChild(powerUps, "SpiralPower", typeof(SpiralPower));
        spiral.tag = "Collectable";
        SpiralPower power = spiral.GetComponent<SpiralPower>();
        power.type = Collectable.Type.PowerUp;
        power.powerUpType = PowerUp.PowerUpType.Spiral;
        power.variant = PowerUp.Variant.Minor;
        GameScenes.Box(spiral, new Vector3(3, 3, 3), 0, true);
    }

    static void BuildGod(GameObject go, EnemyBarrack.GodTypes type)
    {
        GameObject body = Host.CreateSceneChild(go.transform, type.ToString(), typeof(God));
        God god = body.GetComponent<God>();
        god.godType = type;
        GameObject animated = type == EnemyBarrack.GodTypes.Inari ? Host.CreateSceneChild(body.transform, "Inari", typeof(InariAnimFx)) : body;
        god.animator = (Animator)Host.AddPrefabComponent(animated, typeof(Animator));
    }
}
