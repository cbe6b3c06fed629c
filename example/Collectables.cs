// The engine's part of the start: what the collectables prefab in Resources holds, in its plainest
// working form, as the code reads it (CollectableSpawner.Init instantiates "prefabs/Collectables";
// CollectablePool pools the objects tagged "Collectable", power-ups of the Minor variant; PowerUps
// finds the charms under its "PowerUps" child): the spiral power-up that random power-up groups
// spawn (CollectableSpawner.Group). Holds no game logic.
using UnityEngine;

public static class Collectables
{
    public static void Register()
    {
        Host.RegisterPrefab("prefabs/Collectables", null, go =>
        {
            Transform powerUps = Host.CreateSceneChild(go.transform, "PowerUps").transform;
            GameObject spiral = Host.CreateSceneChild(powerUps, "SpiralPower", typeof(SpiralPower));
            spiral.tag = "Collectable";
            SpiralPower power = spiral.GetComponent<SpiralPower>();
            power.type = Collectable.Type.PowerUp;
            power.powerUpType = PowerUp.PowerUpType.Spiral;
            power.variant = PowerUp.Variant.Minor;
        });
    }
}
