/*
 * A persistent singleton that pools obstacle objects per theme and per obstacle type. Init creates
 * one parent object per theme and an empty per-type slot array. InitializeThemeObstacles then
 * fills the slots from a Theme's prefab sets, reusing each template as the first pooled object and
 * adding clones. GetFreeObstacle returns the first inactive object of a slot, cloning the template
 * at index 0 when all are busy, and activates the result before returning it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ObstaclePool : MonoBehaviour
{

    public static ObstaclePool Instance { get; private set; }

    public bool Initialized { get; private set; }

    /// <summary>
    /// For each theme, an array indexed by (int)ObstacleTypes. A slot stays null until the theme
    /// supplies that type, and index 0 of each list is the template.
    /// </summary>
    private Dictionary<Theme.ThemeType, List<Transform>[]> generatedObstacles;

    /// <summary>
    /// The starting pool size per type, including the template. InitializeThemeObstacles reads this
    /// for every type it finds a template for, so those types need an entry here.
    /// </summary>
    private Dictionary<Theme.ObstacleTypes, int> initialAmounts = new Dictionary<Theme.ObstacleTypes, int>()
    {
        {Theme.ObstacleTypes.DoubleHigh, 3 },
        {Theme.ObstacleTypes.Platform, 5 },
        {Theme.ObstacleTypes.SingleHigh, 5 },
        {Theme.ObstacleTypes.SingleLow, 5 },
        {Theme.ObstacleTypes.Smashable, 1 },
        {Theme.ObstacleTypes.HousePlatform, 1 },
    };

    private Transform[] themePoolParents;


    /// <summary>
    /// Besides claiming the singleton, this also starts theme setup through TrackInitializer if
    /// that has not run yet.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else 
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(this);

        Init();

        if(TrackInitializer.Instance != null && !TrackInitializer.Instance.Initialized)
        {
            TrackInitializer.Instance.InitializeThemes();
        }
    }

    public void Init()
    {
        Initialized = true;

        generatedObstacles = new Dictionary<Theme.ThemeType, List<Transform>[]>();
        // Indexed by (int)ThemeType. The loop casts each index back to ThemeType, so this relies
        // on theme values running from zero without gaps.
        themePoolParents = new Transform[Enum.GetValues(typeof(Theme.ThemeType)).Length];


        int amountOfObstacleTypes = Enum.GetValues(typeof(Theme.ObstacleTypes)).Length;

        for (int i = 0; i < themePoolParents.Length; i++)
        {
            Theme.ThemeType type = (Theme.ThemeType)i;

            if (type == Theme.ThemeType.None)
            {
                continue;
            }

            generatedObstacles[type] = new List<Transform>[amountOfObstacleTypes];

            // Creates one parent per theme, named after the theme plus "Obstacles", under this
            // pool. The None theme gets no parent and no slot array.
            themePoolParents[i] = new GameObject().transform;
            themePoolParents[i].name = type.ToString() + "Obstacles";
            themePoolParents[i].parent = transform;           

        }

    }

    public Transform GetFreeObstacle(Theme.ThemeType themeType, Theme.ObstacleTypes obstacleType)
    {
        if (themeType == Theme.ThemeType.None || obstacleType == Theme.ObstacleTypes.None)
        {
            return null;
        }

        Transform retObstacle = null;

        try
        {
            // A slot the theme never filled is null, which throws here and is reported through the
            // catch below.
            foreach (Transform obstacle in generatedObstacles[themeType][(int)obstacleType])
            {
                if (!obstacle.gameObject.activeInHierarchy)
                {
                    retObstacle = obstacle;
                    break;
                }
            }
        }
        catch(NullReferenceException)
        {
            Debug.LogWarningFormat("Failed getting obstacle of type {0} for theme {1}", obstacleType.ToString(), themeType.ToString());
            return null;
        }

        // All pooled copies are active, so the pool grows by one clone.
        if (retObstacle == null)
        {           
            retObstacle = GenerateNewObstacle(themeType, obstacleType);
        }

        if (retObstacle != null)
        {
            // The caller receives the obstacle already active.
            retObstacle.gameObject.SetActive(true);
        }

        return retObstacle;
    }


    /// <summary>
    /// Reports true only if the theme's slot for this type exists and holds at least one object.
    /// </summary>
    public bool ThemeHasObstacle(Theme.ThemeType theme, Theme.ObstacleTypes obstacle)
    {
        if(generatedObstacles[theme][(int)obstacle] != null && generatedObstacles[theme][(int)obstacle].Count > 0)
        {
            return true;
        }
        return false;
    }


    public void InitializeThemeObstacles(Theme theme)
    {
        if(!Initialized)
        {
            Debug.LogWarning("Call Init before trying to initialize themes");
        }

        GameObject[] themeObstacles = theme.Obstacles;
        GameObject[] themePlatforms = theme.Platforms;

        // A theme without a parent (None) is skipped entirely.
        Transform themeParent = themePoolParents[(int)theme.Type];

        if(themeParent == null)
        {
            return;
        }

        for (int i = 0; i < Enum.GetValues(typeof(Theme.ObstacleTypes)).Length; i++)
        {
            Theme.ObstacleTypes type = (Theme.ObstacleTypes)i;

            if (type == Theme.ObstacleTypes.None)    
            {
                continue;
            }

            GameObject obstacleToSpawn = null;

            // Types whose names contain "Platform" (Platform and HousePlatform) come from the
            // platform set, matched by object name.
            if (type.ToString().Contains("Platform"))
            {
                obstacleToSpawn = GetObstacleFromSet(themePlatforms, type);
                if(type == Theme.ObstacleTypes.Platform && obstacleToSpawn != null)
                {
                    foreach(Transform child in obstacleToSpawn.transform)
                    {
                        // Child offsets are zeroed on the template before any clones are made, so
                        // every copy inherits the change.
                        child.localPosition = new Vector3(0, 0, 0);
                    }
                }
            }
            else if(type == Theme.ObstacleTypes.Smashable)
            {
                if (theme.Smashables.Length > 0)
                {
                    obstacleToSpawn = theme.Smashables[0];
                }
            }
            else
            {
                obstacleToSpawn = GetObstacleFromSet(themeObstacles, type);
            }

            if (obstacleToSpawn == null)
            {
                continue;
            }

            // The template object itself is moved under the theme parent and becomes the first
            // pooled entry.
            obstacleToSpawn.transform.parent = themeParent;
            obstacleToSpawn.gameObject.SetActive(false);

            generatedObstacles[theme.Type][(int)type] = new List<Transform>();

            generatedObstacles[theme.Type][(int)type].Add(obstacleToSpawn.transform);

            // The loop starts at 1 because the template is already in the list. For example,
            // Platform with 5 gives the template plus 4 clones.
            for (int j = 1; j < initialAmounts[type]; j++)
            {
                Transform newObstacle = Instantiate(obstacleToSpawn).transform;
                newObstacle.parent = themeParent;
                newObstacle.name = type.ToString();
                newObstacle.gameObject.SetActive(false);
                generatedObstacles[theme.Type][(int)type].Add(newObstacle);
            }
        }


        themeParent.gameObject.SetActive(true);
    }


    /// <summary>
    /// Matches an object whose name equals the enum name exactly; returns null when none does.
    /// </summary>
    private GameObject GetObstacleFromSet(GameObject[] set, Theme.ObstacleTypes type)
    {
        foreach (GameObject obj in set)
        {
            if (obj.name == type.ToString())
            {
                return obj;
            }
        }

        return null;
    }

    private Transform GenerateNewObstacle(Theme.ThemeType themeType, Theme.ObstacleTypes obstacleType)
    {
        // Clones the first entry of the slot; the new copy is parented under the theme and added
        // to the pool.
        Transform templateObstacle = generatedObstacles[themeType][(int)obstacleType][0];

        if(templateObstacle == null)
        {
            return null;
        }

        Transform newObstacle = Instantiate(templateObstacle.gameObject).transform;
        newObstacle.parent = themePoolParents[(int)themeType];
        newObstacle.name = obstacleType.ToString();
        generatedObstacles[themeType][(int)obstacleType].Add(newObstacle);

        return newObstacle;

    }

}
