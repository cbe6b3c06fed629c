using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Lazily created singleton that hands out the game's assets by their Resources path. Single
/// assets are loaded through Resources on request; a folder of text assets (the piece files) is
/// loaded as a whole and kept until it is loaded again. The game ships no asset bundles, so the
/// bundle start-up has nothing left to load once it has run.
/// </summary>
public class ResourceManager
{
    /// <summary>
    /// The Resources folder that holds the track piece files.
    /// </summary>
    private const string PieceFolder = "Levels/Pieces";

    private static ResourceManager instance;

    /// <summary>
    /// Raised when InitializeAssetBundleManager has finished.
    /// </summary>
    public static event Action assetBundlesLoaded;

    /// <summary>
    /// True once LoadResources has run.
    /// </summary>
    public bool resourcesLoaded;

    /// <summary>
    /// Assets still loading in the background. Nothing loads in the background, so this is 0.
    /// </summary>
    public int assetsLeftToLoad;

    private readonly HashSet<string> loadedPaths = new HashSet<string>();
    private readonly Dictionary<string, UnityEngine.Object[]> folders = new Dictionary<string, UnityEngine.Object[]>();

    public static ResourceManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ResourceManager();
            }
            return instance;
        }
    }

    /// <summary>
    /// The paths of the assets loaded so far.
    /// </summary>
    public ICollection<string> ResourceKeys
    {
        get { return loadedPaths; }
    }

    /// <summary>
    /// The asset of type T at path, or null when there is none. The engine keeps one asset per
    /// path, so repeated calls give the same asset.
    /// </summary>
    public T GetResource<T>(string path) where T : UnityEngine.Object
    {
        T resource = Resources.Load<T>(path);
        if (resource != null)
        {
            loadedPaths.Add(path);
        }
        return resource;
    }

    /// <summary>
    /// Every asset of type T in folder, loaded on first request.
    /// </summary>
    public List<T> GetResources<T>(string folder) where T : UnityEngine.Object
    {
        UnityEngine.Object[] assets;
        if (!folders.TryGetValue(folder, out assets))
        {
            assets = Resources.LoadAll<T>(folder);
            folders[folder] = assets;
        }
        return assets.OfType<T>().ToList();
    }

    /// <summary>
    /// Loads what the game needs before the main menu: the piece files and, under "audio/" and
    /// their file names, the clips that AudioClipSettingsBank names (AudioBank.CreateAudio).
    /// </summary>
    public void LoadResources()
    {
        LoadPieceFiles();
        foreach (System.Reflection.PropertyInfo property in typeof(AudioClipSettingsBank).GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
        {
            if (property.PropertyType == typeof(Soldevia.AudioClipSettings))
            {
                Soldevia.AudioClipSettings clip = (Soldevia.AudioClipSettings)property.GetValue(AudioClipSettingsBank.Instance, null);
                GetResource<AudioClip>("audio/" + clip.fileName);
            }
        }
        resourcesLoaded = true;
    }

    /// <summary>
    /// Reads the piece files again, so files written since the last load are included.
    /// </summary>
    public void LoadPieceFiles()
    {
        folders[PieceFolder] = Resources.LoadAll<TextAsset>(PieceFolder);
    }

    /// <summary>
    /// Run as a coroutine at start-up. With no bundles to fetch it only reports that all assets
    /// are in place.
    /// </summary>
    public IEnumerator InitializeAssetBundleManager()
    {
        assetsLeftToLoad = 0;
        if (assetBundlesLoaded != null)
        {
            assetBundlesLoaded();
        }
        yield break;
    }
}
