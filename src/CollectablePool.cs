/*
 * Keeps a pool of collectable objects built from tagged scene objects and hands them out on
 * request. Init must run first, because it fills the shared list that every later lookup scans.
 * GetAvailableCollectable looks for a free entry with the right type and doubled flag. Failing
 * that, it tries the plain or spiral twin of that type, and as a last resort it clones any
 * matching entry. The result is marked unavailable, and switching between twins also changes the
 * object's layer. RotateMythions turns the in-use entries each frame around one shared angle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Soldevia;

public class CollectablePool
{

    /// <summary>
    /// Degrees added per unit of GameTime.deltaTime to the shared angle.
    /// </summary>
    private const float RotationSpeed = 180f;
    /// <summary>
    /// Modulus applied to each entry's spawnDistance so that nearby entries start at different
    /// angles.
    /// </summary>
    private const float RotationVariance = 80f;

    /// <summary>
    /// This list is static, so every instance shares it, and each Init call replaces it.
    /// </summary>
    private static List<Collectable> collectables;
    /// <summary>
    /// The shared angle that all in-use entries are offset from.
    /// </summary>
    private float collectableBaseRotation = 0f;

    public bool Initialized { get; private set; }

    public void Init()
    {
        collectables = new List<Collectable>();
        DuplicateCollectables();
        Initialized = true;
    }

    public void RotateMythions()
    {
        collectableBaseRotation += GameTime.deltaTime * RotationSpeed;
        // Only 360 is subtracted, once per call, so the angle stays below 360 as long as a single
        // step adds less than 360.
        if(collectableBaseRotation >= 360f)
        {
            collectableBaseRotation -= 360f;
        }
        for(int i = 0; i < collectables.Count; i++)
        {
            Collectable col = collectables[i];
            // Only entries that have been handed out (available is false) and have a target
            // transform are turned.
            if (col.transformToRotate != null && !col.available)
            {
                // The offset is (spawnDistance % 80) * 4.5 degrees. For example, a spawnDistance
                // of 100 gives 100 % 80 = 20, and 20 * 90 / 20 = 90 degrees added to the shared
                // angle.
                col.transformToRotate.rotation = Quaternion.Euler(0, collectableBaseRotation + (col.spawnDistance % RotationVariance) * 90f / 20f, 0);
            }
        }
    }

    public Collectable GetAvailableCollectable(CollectableSpawner.Spawn spawn)
    {
        return GetAvailableCollectable(spawn.type, spawn.powerupType);
    }


    public Collectable GetAvailableCollectable(Collectable.Type type, PowerUp.PowerUpType powerupType = PowerUp.PowerUpType.None)
    {
        Collectable col = null;

        bool doubled = false;

        // Certain CustomRegalia values plus a random roll request the doubled variant. Every later
        // lookup, including the twin fallbacks, filters on this same flag.
        if(type == Collectable.Type.Mythion)
        {
            if((PlayerController.Instance.Customization.CustomRegalia == 3 && MathFunc.RandomInt(0, 10) == 0) ||
                (PlayerController.Instance.Customization.CustomRegalia == 15 && MathFunc.RandomInt(0, 50) < 3))
            {
                doubled = true;
            }
        }
        else if(type == Collectable.Type.StoryFragment)
        {
            if ((PlayerController.Instance.Customization.CustomRegalia == 12 && MathFunc.RandomInt(0, 10) == 0) ||
                (PlayerController.Instance.Customization.CustomRegalia == 24 && MathFunc.RandomInt(0, 25) < 2))
            {
                doubled = true;
            }
        }

        bool swapInSpiralMythion = false;
        bool swapInMythion = false;

        bool swapInSpiralMythionBundle = false;
        bool swapInMythionBundle = false;

        List<Collectable> availableCollectables = GetAvailableCollectables(type, doubled);

        // Nothing free of the requested type, so the plain or spiral twin is tried. The matching
        // swap flag records that the borrowed object must be converted back to the requested type.
        if(availableCollectables.Count == 0)
        {
            if(type == Collectable.Type.Mythion)
            {
                availableCollectables = GetAvailableCollectables(Collectable.Type.SpiralMythion, doubled);
                if(availableCollectables.Count > 0)
                {
                    swapInMythion = true;
                }
            }
            else if(type == Collectable.Type.SpiralMythion)
            {
                availableCollectables = GetAvailableCollectables(Collectable.Type.Mythion, doubled);
                if (availableCollectables.Count > 0)
                {
                    swapInSpiralMythion = true;
                }
            }
            else if(type == Collectable.Type.MythionBundle)
            {
                availableCollectables = GetAvailableCollectables(Collectable.Type.SpiralMythionBundle, doubled);
                if (availableCollectables.Count > 0)
                {
                    swapInMythionBundle = true;
                }
            }
            else if(type == Collectable.Type.SpiralMythionBundle)
            {
                availableCollectables = GetAvailableCollectables(Collectable.Type.MythionBundle, doubled);
                if (availableCollectables.Count > 0)
                {
                    swapInSpiralMythionBundle = true;
                }
            }
        }

        Collectable anyCollectable = null;

        // Still nothing free, so any entry of the type or its twin is taken, even one in use, as a
        // template to clone. A twin template sets the swap flag so that the clone gets converted.
        if (availableCollectables.Count == 0)
        {
            anyCollectable = GetAnyCollectable(type, doubled);
            if(anyCollectable == null)
            {
                if(type == Collectable.Type.Mythion)
                {
                    anyCollectable = GetAnyCollectable(Collectable.Type.SpiralMythion, doubled);
                    if (anyCollectable != null)
                    {
                        swapInMythion = true;
                    }
                }
                else if(type == Collectable.Type.SpiralMythion)
                {
                    anyCollectable = GetAnyCollectable(Collectable.Type.Mythion, doubled);
                    if (anyCollectable != null)
                    {
                        swapInSpiralMythion = true;
                    }
                }
                else if(type == Collectable.Type.MythionBundle)
                {
                    anyCollectable = GetAnyCollectable(Collectable.Type.SpiralMythionBundle, doubled);
                    if (anyCollectable != null)
                    {
                        swapInMythionBundle = true;
                    }
                }
                else if(type == Collectable.Type.SpiralMythionBundle)
                {
                    anyCollectable = GetAnyCollectable(Collectable.Type.MythionBundle, doubled);
                    if (anyCollectable != null)
                    {
                        swapInSpiralMythionBundle = true;
                    }
                }
            }
        }


        // Non-power-up types take the first free entry or a fresh clone of the template.
        if(type != Collectable.Type.PowerUp)
        {
            if(availableCollectables.Count > 0)
            {
                col = availableCollectables[0];
            }
            else if(anyCollectable != null)
            {
                col = InstantiateNewCollectable(anyCollectable.gameObject);
            }

        }
        else
        {
            // Power-ups are never cloned. With PowerUpType.None a random free one is chosen;
            // otherwise the first free one of that power-up type is chosen, and col stays null if
            // none matches.
            if(availableCollectables.Count > 0)
            {
                if(powerupType == PowerUp.PowerUpType.None)
                {
                    col = availableCollectables[UnityEngine.Random.Range(0, availableCollectables.Count)];
                }
                else
                {
                    foreach (PowerUp powerUp in availableCollectables)
                    {
                        if (powerUp.powerUpType == powerupType)
                        {
                            col = powerUp;
                            break;
                        }
                    }
                }
            }
        }

        if(col != null)
        {
            // Marking the entry unavailable makes later lookups skip it until something sets
            // available again.
            col.Reset();
            col.available = false;

            // At most one swap flag is set, and the conversion turns the twin into the requested
            // type with that type's layer.
            if(swapInSpiralMythion)
            {
                ConvertCollectableTypeAndLayer(col, Collectable.Type.SpiralMythion);
            }
            else if(swapInMythion)
            {
                ConvertCollectableTypeAndLayer(col, Collectable.Type.Mythion);
            }
            else if (swapInSpiralMythionBundle)
            {
                ConvertCollectableTypeAndLayer(col, Collectable.Type.SpiralMythionBundle);
            }
            else if (swapInMythionBundle)
            {
                ConvertCollectableTypeAndLayer(col, Collectable.Type.MythionBundle);
            }

        }
        else
        {
            Debug.LogWarningFormat("Failed to find {0} {1} doubled:{2}", type.ToString(), type == Collectable.Type.PowerUp ? powerupType.ToString() : string.Empty, doubled.ToString());
        }

        return col;
    }

    /// <summary>
    /// Builds a new list on each call. Null entries are skipped, which in Unity also covers
    /// destroyed objects.
    /// </summary>
    private List<Collectable> GetAvailableCollectables(Collectable.Type type, bool doubled)
    {
        List<Collectable> cols = new List<Collectable>();

        for(int i = 0; i < collectables.Count; i++)
        {
            if(collectables[i] == null)
            {
                continue;
            }

            if (collectables[i].type == type && collectables[i].doubled == doubled && collectables[i].available)
            {
                cols.Add(collectables[i]);
            }
        }

        return cols;
    }

    /// <summary>
    /// Returns the first entry with the matching type and doubled flag, whether available or not.
    /// The result is only used as a template for cloning.
    /// </summary>
    private Collectable GetAnyCollectable(Collectable.Type type, bool doubled)
    {
        Collectable collectable = null;

        for (int i = 0; i < collectables.Count; i++)
        {
            if (collectables[i] == null)
            {
                continue;
            }

            if (collectables[i].type == type && collectables[i].doubled == doubled)
            {
                collectable = collectables[i];
                break;
            }
        }

        return collectable;
    }


    /// <summary>
    /// Only deactivates the objects; their available flags are left as they are.
    /// </summary>
    public void DeactivateAllCollectables()
    {
        foreach(Collectable col in collectables)
        {
            if (col.gameObject.activeInHierarchy)
            {
                col.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Turns every spiral entry back into its plain type and resets it.
    /// </summary>
    public void ResetAllSpiralCollectables()
    {
        foreach (Collectable col in collectables)
        {
            if (col.type == Collectable.Type.SpiralMythion)
            {
                col.Reset();
                ConvertCollectableTypeAndLayer(col, Collectable.Type.Mythion);
            }
            else if (col.type == Collectable.Type.SpiralMythionBundle)
            {
                col.Reset();
                ConvertCollectableTypeAndLayer(col, Collectable.Type.MythionBundle);
            }
        }
    }


    /// <summary>
    /// Spiral types go on the "Player" layer and all others on "Collectables". Nothing is changed
    /// if the type already matches.
    /// </summary>
    private void ConvertCollectableTypeAndLayer(Collectable collectable, Collectable.Type newCollectableType)
    {
        if (collectable.type == newCollectableType)
        {
            return;
        }

        collectable.type = newCollectableType;

        int layer = LayerMask.NameToLayer("Collectables");

        if(newCollectableType.Equals(Collectable.Type.SpiralMythion) || newCollectableType.Equals(Collectable.Type.SpiralMythionBundle))
        {
            layer = LayerMask.NameToLayer("Player");
        }

        SetLayerToGameObjectRecursively(collectable.gameObject, layer);
    }

    /// <summary>
    /// Recurses through every child so the whole hierarchy shares the layer.
    /// </summary>
    private void SetLayerToGameObjectRecursively(GameObject obj, int newLayer)
    {
        obj.layer = newLayer;

        for(int i = 0; i < obj.transform.childCount; i++)
        {
            SetLayerToGameObjectRecursively(obj.transform.GetChild(i).gameObject, newLayer);
        }
    }



    private void DuplicateCollectables()
    {
        // FindGameObjectsWithTag returns only active objects, so the originals must still be
        // active when Init runs.
        GameObject[] cols = GameObject.FindGameObjectsWithTag("Collectable");

        foreach (GameObject obj in cols)
        {
            Collectable colComponent = obj.GetComponent<Collectable>();

            if (colComponent.type == Collectable.Type.PowerUp)
            {
                obj.SetActive(false);

                // Only Minor power-ups join the pool. Other variants are just hidden.
                if (obj.GetComponent<PowerUp>().variant == PowerUp.Variant.Minor)
                {
                    collectables.Add(colComponent);
                }

                continue;
            }
            if(colComponent.type == Collectable.Type.StoryFragment || colComponent.type == Collectable.Type.Token)
            {
                obj.SetActive(false);

                collectables.Add(colComponent);
                
                continue;

            }

            // For ordinary collectables the clone joins the pool, while the original is hidden and
            // kept out of the list, so it is never handed out.
            InstantiateNewCollectable(obj);
            obj.SetActive(false);
        }

    }
    private Collectable InstantiateNewCollectable(GameObject originalCollectable)
    {
        if (originalCollectable == null)
        {
            return null;
        }

        // The clone keeps the original's parent and starts inactive. Unity appends "(Clone)" to
        // its name, and the next lines cut the name at the first "(".
        GameObject obj = MonoBehaviour.Instantiate(originalCollectable);
        obj.transform.parent = originalCollectable.transform.parent;
        obj.SetActive(false);
        obj.name = obj.name.Substring(0, obj.name.IndexOf("("));

        Collectable col = obj.GetComponent<Collectable>();

        collectables.Add(col);

        return col;
    }

}
