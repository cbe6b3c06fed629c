/*
 * Builds and hands out pooled track pieces for every theme, kept alive across scene loads as one
 * instance. At start-up each theme prefab is instantiated, and its pieces are copied into a
 * per-theme container under this object, with extra copies of common shapes and demigod guardians
 * placed. The source instance is then destroyed. allTracks maps each theme to all its piece
 * handlers, UpdateUnlockedTracks derives a filtered map from the player's unlocks, and
 * SetTrackListToUse picks which map GetTrackPiece draws from. A piece counts as free while its
 * root object is inactive; GetTrackPiece clones a new one when none is free.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Linq;

public class TrackInitializer : MonoBehaviour
{
    /// <summary>
    /// The one surviving instance; Awake destroys any later copy.
    /// </summary>
    public static TrackInitializer Instance;

    /// <summary>
    /// Running count used to space new pieces apart in DuplicateTrackPieces. It is reset to 1 only
    /// in InitializeThemes, so it keeps growing across all themes.
    /// </summary>
    private int trackPieceOffset;

    /// <summary>
    /// Filled with the rebuilt Theme components, one per theme type except None, in enum order.
    /// </summary>
    [HideInInspector]
    public List<Theme> themeList = new List<Theme>();

    /// <summary>
    /// Instances of theme prefabs; each is destroyed right after its pieces are copied.
    /// </summary>
    private List<GameObject> themeObjects;
    /// <summary>
    /// Every piece handler per theme, including clones made later on demand.
    /// </summary>
    private Dictionary<Theme.ThemeType, List<TrackHandler>> allTracks;
    /// <summary>
    /// Holds handlers from allTracks for unlocked themes only; built by UpdateUnlockedTracks and
    /// kept between calls.
    /// </summary>
    private Dictionary<Theme.ThemeType, List<TrackHandler>> unlockedTracks;

    public bool Initialized { get; private set; }
    public List<Theme.ThemeType> UnlockedThemeTypes { get; private set; }
    /// <summary>
    /// Points at allTracks or unlockedTracks itself, so pieces added through it land in that map.
    /// </summary>
    public Dictionary<Theme.ThemeType, List<TrackHandler>> UsedTrackList { get; private set; }

    /// <summary>
    /// Copies made per prefab at start-up on top of the first one: each straight prefab yields 3
    /// pieces, each turn or hill prefab 2.
    /// </summary>
    private Dictionary<LevelDecoder.TrackType, int> extraDuplicates = new Dictionary<LevelDecoder.TrackType, int>
    {
        {LevelDecoder.TrackType.STRAIGHT, 2},
        {LevelDecoder.TrackType.TURNLEFT, 1},
        {LevelDecoder.TrackType.TURNRIGHT, 1},
        {LevelDecoder.TrackType.HILLUP, 1},
        {LevelDecoder.TrackType.HILLDOWN, 1},
    };

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);

            themeObjects = new List<GameObject>();
            allTracks = new Dictionary<Theme.ThemeType, List<TrackHandler>>();

            // Without an obstacle pool, no themes are built and Initialized stays false.
            if (ObstaclePool.Instance != null)
            {
                if (!ObstaclePool.Instance.Initialized)
                {
                    ObstaclePool.Instance.Init();
                }

                // In the level editor, themes wait until the resource manager reports its asset
                // bundles loaded.
                if (SceneManager.GetActiveScene().name != "LevelEditor")
                {
                    InitializeThemes();
                }
                else
                { 
                    ResourceManager.assetBundlesLoaded += AssetBundlesLoaded;
                }
            }
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void AssetBundlesLoaded()
    {
        InitializeThemes();
    }

    public void InitializeThemes()
    {
        Initialized = true;

        trackPieceOffset = 1;

        // This local list shadows the themeList field, which is reached through this.themeList
        // below.
        var themeList = new List<Theme.ThemeType>((Theme.ThemeType[])System.Enum.GetValues(typeof(Theme.ThemeType)));
        if (themeList.Contains(Theme.ThemeType.None))
        {
            themeList.Remove(Theme.ThemeType.None);
        }
        for (int i = 0; i < themeList.Count; ++i)
        {
            Theme.ThemeType themeType = themeList[i];
            // The list must exist before InitializeTheme runs, because DuplicateTrackPieces adds
            // to it.
            allTracks[themeType] = new List<TrackHandler>();
            Theme theme = InitializeTheme(themeType);
            this.themeList.Add(theme);
        }

        // Requires an object tagged LevelConstructor in the scene; the end piece and the altar are
        // parked under it inactive.
        Transform transLevelConstructor = GameObject.FindGameObjectWithTag("LevelConstructor").transform;

        GameObject levelEndPiece = Instantiate<GameObject>(ResourceManager.Instance.GetResource<GameObject>("levelmodels/LevelEndPiece"));
        levelEndPiece.transform.SetParent(transLevelConstructor);
        // Unity names clones with a "(Clone)" suffix, so cutting at the first "(" leaves the
        // prefab name; a name with no "(" would make Substring throw.
        levelEndPiece.name = levelEndPiece.name.Substring(0, levelEndPiece.name.IndexOf("("));
        levelEndPiece.SetActive(false);

        GameObject symbolAltar = Instantiate<GameObject>(ResourceManager.Instance.GetResource<GameObject>("levelmodels/SymbolAltar"));
        symbolAltar.transform.SetParent(transLevelConstructor);
        symbolAltar.name = symbolAltar.name.Substring(0, symbolAltar.name.IndexOf("("));
        symbolAltar.SetActive(false);
    }

    Theme InitializeTheme(Theme.ThemeType themeType)
    {
        // For example, JapanDream loads the resource levelmodels/JapanDreamTheme.
        string themeResName = System.Enum.GetName(typeof(Theme.ThemeType), themeType) + "Theme";
        return InitializeTheme(themeResName);
    }
    Theme InitializeTheme(string themeResName)
    {
        GameObject originalTheme = Instantiate<GameObject>(ResourceManager.Instance.GetResource<GameObject>("levelmodels/" + themeResName));
        themeObjects.Add(originalTheme);
        // The last element of themeObjects is the instance just added.
        Theme newTheme = DuplicateTrackPieces(themeObjects[themeObjects.Count - 1]);

        // Only this theme carries entrance and exit pieces; each copy is moved to the origin
        // and tracked like a normal piece.
        if (newTheme.Type == Theme.ThemeType.JapanDream)
        {
            Transform entrance = originalTheme.transform.FindChild("Entrance");
            entrance = (Instantiate<GameObject>(entrance.gameObject)).transform;
            entrance.position = Vector3.zero;
            entrance.parent = newTheme.transform;
            allTracks[newTheme.Type].Add(entrance.FindChild("Path").GetComponent<TrackHandler>());

            Transform exit = originalTheme.transform.FindChild("Exit");
            exit = (Instantiate<GameObject>(exit.gameObject)).transform;
            exit.position = Vector3.zero;
            exit.parent = newTheme.transform;
            allTracks[newTheme.Type].Add(exit.FindChild("Path").GetComponent<TrackHandler>());
        }

        // Walks every theme container under this object, earlier themes included, and leaves each
        // piece inactive at the origin after DuplicateTrackPieces spread them out active; inactive
        // roots are what GetTrackPiece treats as free.
        for (int i = 0; i < transform.childCount; ++i)
        {
            foreach (Transform trackPieceTransform in transform.GetChild(i))
            {
                trackPieceTransform.gameObject.SetActive(false);
                trackPieceTransform.position = Vector3.zero;
            }
        }

        if (ObstaclePool.Instance != null && ObstaclePool.Instance.Initialized)
        {
            // The obstacle pool reads the source theme before it is destroyed below.
            ObstaclePool.Instance.InitializeThemeObstacles(originalTheme.GetComponent<Theme>());
        }

        originalTheme.SetActive(false);
        Destroy(originalTheme);

        return newTheme;
    }

    /// <summary>
    /// Recomputes unlocks from saved player data. A locked theme is dropped from the map. For an
    /// unlocked theme, handlers whose piece type the player has unlocked are added once each.
    /// Handlers already added are never removed one by one, only together with their whole theme.
    /// </summary>
    public void UpdateUnlockedTracks()
    {
        if(unlockedTracks == null)
        {
            unlockedTracks = new Dictionary<Theme.ThemeType, List<TrackHandler>>();
        }

        UnlockedThemeTypes = new List<Theme.ThemeType>();

        bool forestTheme = false;
        foreach (var pair in allTracks)
        {
            var themeType = pair.Key;

            if (!Soldevia.PlayerPrefs.IsThemeUnlocked(themeType) && !forestTheme)
            {
                if(UnlockedThemeTypes.Contains(themeType))
                {
                    UnlockedThemeTypes.Remove(themeType);
                }
                if(unlockedTracks.ContainsKey(themeType))
                {
                    unlockedTracks.Remove(themeType);
                }
            }
            else
            {
                if (!UnlockedThemeTypes.Contains(themeType))
                {
                    UnlockedThemeTypes.Add(themeType);
                }

                LevelDecoder.TrackType[] allUnlockedPieces = Soldevia.PlayerPrefs.GetAllUnlockedPieces(themeType);

                if (!unlockedTracks.ContainsKey(themeType))
                {
                    unlockedTracks[themeType] = new List<TrackHandler>();
                }

                foreach (TrackHandler trackHandler in pair.Value)
                {
                    if(!unlockedTracks[themeType].Contains(trackHandler))
                    {
                        if (allUnlockedPieces.Contains(trackHandler.trackPieceType) ||
                            (forestTheme && trackHandler.IsRegularPiece()))
                        {
                            unlockedTracks[themeType].Add(trackHandler);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// When passing true, call UpdateUnlockedTracks first; otherwise UsedTrackList becomes null.
    /// </summary>
    public void SetTrackListToUse(bool onlyUnlocked)
    {
        if (onlyUnlocked)
        {
            UsedTrackList = unlockedTracks;
        }
        else
        {
            UsedTrackList = allTracks;
        }
    }
    public bool IsThemeInUse(Theme.ThemeType themeType)
    {
        if (UsedTrackList == null)
        {
            return false;
        }
        return UsedTrackList.ContainsKey(themeType);
    }
    public bool IsThemeUnlocked(Theme.ThemeType themeType)
    {
        if (UnlockedThemeTypes == null)
        {
            return false;
        }
        return UnlockedThemeTypes.Contains(themeType);
    }

    /// <summary>
    /// The theme must be a key of UsedTrackList, or the dictionary indexer throws; with the
    /// unlocked map, that rules out locked themes. When props is given, it is passed to
    /// SetActiveProps on the returned piece.
    /// </summary>
    public TrackHandler GetTrackPiece(Theme.ThemeType themeType, LevelDecoder.TrackType trackType, string props = null)
    {
        TrackHandler trackHandler = null;

        // Intro pieces are not pooled: each call instantiates a new one under this object.
        if (trackType == LevelDecoder.TrackType.INTRO)
        {
            return GetIntroPiece();
        }

        // If no list has been chosen yet, all tracks are used.
        if(UsedTrackList == null)
        {
            SetTrackListToUse(false);
        }

        // The last matching handler whose piece root is inactive wins. The piece is not activated
        // here, so the same one comes back until its root is activated elsewhere.
        for (int i = 0; i < UsedTrackList[themeType].Count; ++i)
        {
            TrackHandler thisTrackHandler = UsedTrackList[themeType][i];
            if(thisTrackHandler.trackPieceType == trackType &&
                !thisTrackHandler.transform.parent.gameObject.activeInHierarchy)
            {
                trackHandler = thisTrackHandler;
            }
        }

        if (trackHandler == null)
        {
            // May return null when the theme has no piece of this type; the null is then returned
            // without being added to the list.
            trackHandler = GenerateTrackPiece(themeType, trackType);
            // GenerateTrackPiece has already added the clone to allTracks. The Contains check
            // stops a second add when UsedTrackList is allTracks, and otherwise adds the clone to
            // the unlocked map.
            if (trackHandler != null && !UsedTrackList[themeType].Contains(trackHandler))
            {
                UsedTrackList[themeType].Add(trackHandler);
            }
        }

        if(props != null && trackHandler != null)
        {
            trackHandler.SetActiveProps(props);
        }

        return trackHandler;
    }

    TrackHandler GetIntroPiece()
    {
        Transform introPiece = Instantiate<GameObject>(ResourceManager.Instance.GetResource<GameObject>("levelmodels/IntroPiece")).transform;
        introPiece.SetParent(transform);
        return introPiece.FindChild("Path").GetComponent<TrackHandler>();
    }

    /// <summary>
    /// Clones the root of the first allTracks handler of the requested type, whether or not that
    /// piece is in use; unlock status is not checked.
    /// </summary>
    public TrackHandler GenerateTrackPiece(Theme.ThemeType themeType, LevelDecoder.TrackType trackType)
    {
        for (int i = 0; i < allTracks[themeType].Count; ++i)
        {
            TrackHandler thisTrackHandler = allTracks[themeType][i];
            if(thisTrackHandler.trackPieceType == trackType)
            {
                return GenerateTrackPiece(themeType, thisTrackHandler.transform.parent.gameObject);
            }
        }

        return null;
    }
    /// <summary>
    /// The clone shares the source's parent, so it sits in the same theme container, and its track
    /// data is reset before it is added to allTracks.
    /// </summary>
    TrackHandler GenerateTrackPiece(Theme.ThemeType themeType, GameObject trackPiece)
    {
        GameObject trackPieceGameObject = Instantiate<GameObject>(trackPiece);

        TrackHandler trackHandler = trackPieceGameObject.transform.FindChild("Path").GetComponent<TrackHandler>();
        trackPieceGameObject.transform.parent = trackPiece.transform.parent;
        trackHandler.ResetTrackData();
        allTracks[themeType].Add(trackHandler);
        return trackHandler;
    }

    /// <summary>
    /// Builds a new theme object under this one, copies the source Theme onto it, and instantiates
    /// every prefab in its TrackPieces, registering each Path handler in allTracks. Extra copies of
    /// a piece are cloned after any demigods are placed, so they carry those demigods too.
    /// </summary>
    Theme DuplicateTrackPieces(GameObject theme)
    {
        Theme originalTheme = theme.GetComponent<Theme>();

        int i = 0;

        GameObject newTheme = new GameObject(theme.name);
        newTheme.transform.parent = transform;
        newTheme.tag = theme.tag;
        var newThemeComponent = newTheme.AddComponent<Theme>();
        newThemeComponent.Copy(originalTheme);

        while (i < originalTheme.TrackPieces.Count)
        {
            GameObject trackPiece = Instantiate<GameObject>(originalTheme.TrackPieces[i]);
            Transform trackPieceTransform = trackPiece.transform;

            TrackHandler trackHandler = trackPiece.transform.FindChild("Path").GetComponent<TrackHandler>();
            LevelDecoder.TrackType trackPieceType = trackHandler.trackPieceType;

            trackPieceTransform.parent = newTheme.transform;
            // Each piece gets its own diagonal slot: offset 1 sits at (300, 0, 300) and offset 2
            // at (600, 0, 600), with the count running on across themes.
            trackPieceTransform.transform.position = new Vector3(trackPieceOffset * 300, 0, trackPieceOffset * 300);
            trackPiece.name = trackPiece.name.Substring(0, trackPiece.name.IndexOf("("));

            trackPiece.SetActive(true);
            trackPieceOffset++;

            if (trackPiece.CompareTag("Demigod"))
            {
                Transform demiGodGroup = trackPiece.transform.FindChild("DemiGodGroup");
                Demigod demigod = originalTheme.Demigod;
                // Without a demigod, the piece gets no extra copies and is not added to allTracks.
                if (demigod == null)
                {
                    i++;
                    continue;
                }
                // Every position except the last gets a fresh copy of the demigod. The last one
                // receives the theme's own demigod object, moved there by PositionDemigod after
                // the loop.
                demiGodGroup.GetComponent<DemigodGroup>().Track = trackHandler;Transform notHidePosition = null; 

                for (int j = 0; j < demiGodGroup.childCount; ++j)
                {
                    // Kappa guardians use a second level of positions; each one loses its
                    // MeshRenderer so only the guardian placed there is drawn.
                    if (demigod.type == Demigod.Type.Kappa)
                    {
                        for (int k = 0; k < demiGodGroup.GetChild(j).childCount; ++k)
                        {
                            Transform demiGodHidePosition = demiGodGroup.GetChild(j).GetChild(k);
                            Destroy(demiGodHidePosition.gameObject.GetComponent<MeshRenderer>());

                            // For Kappa, the last position is the final child of the final group.
                            if (j == demiGodGroup.childCount - 1 && k == demiGodGroup.GetChild(j).childCount - 1)
                            {
                                notHidePosition = demiGodHidePosition;
                                continue;
                            }

                            GameObject demiGodInstance = Instantiate<GameObject>(demigod.gameObject);

                            PositionDemigod(demiGodInstance.transform, demiGodHidePosition);
                        }
                        continue;
                    }

                    Transform demigodPostion = demiGodGroup.GetChild(j);
                    if (j == demiGodGroup.childCount - 1)
                    {
                        notHidePosition = demigodPostion;
                        continue;
                    }

                    GameObject demigodObject = Instantiate<GameObject>(demigod.gameObject);

                    PositionDemigod(demigodObject.transform, demigodPostion);
                }

                PositionDemigod(demigod.transform, notHidePosition);

                trackPiece.SetActive(false);
            }

            if(extraDuplicates.ContainsKey(trackPieceType))
            {
                for(int j = 0; j < extraDuplicates[trackPieceType]; ++j)
                {
                    // These clones are registered before the original handler below, so the
                    // original ends up last in the list.
                    GenerateTrackPiece(originalTheme.Type, trackPiece);
                }
            }

            allTracks[originalTheme.Type].Add(trackHandler);

            i++;
        }

        return newThemeComponent;
    }

    /// <summary>
    /// Parents the demigod to the position, copies its world position and rotation, and resets its
    /// local scale to 1.
    /// </summary>
    private void PositionDemigod(Transform demigod, Transform positionTransform)
    {
        demigod.parent = positionTransform;
        demigod.position = positionTransform.position;
        demigod.rotation = positionTransform.rotation;
        demigod.localScale = Vector3.one;
    }
}
