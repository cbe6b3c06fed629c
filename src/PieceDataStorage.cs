/*
 * A lazily created singleton that reads every track piece file from the loaded resources, groups
 * the pieces by category, and returns those that fit a difficulty and a theme. Files are read on
 * the first GetPieceFiles call if ReadAllPieceFiles has not run yet. Reading also records every
 * category seen and the largest track piece count of any piece.
 */
using System.Collections.Generic;
using UnityEngine;

public class PieceDataStorage
{
    public static readonly string TrackPieceDirectory = GameSettings.LevelFilePath + "Pieces/";

    /// <summary>
    /// Maps each category to its pieces; stays null until the first read.
    /// </summary>
    public Dictionary<string, List<LevelDecoder.PieceFile>> pieceFiles;

    private static PieceDataStorage instance;
    public static PieceDataStorage Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PieceDataStorage();
            }
            return instance;
        }
    }

    /// <summary>
    /// Categories are added here with the value false as they are first seen.
    /// </summary>
    public Dictionary<string, bool> ExistingCategories { get; private set; }
    public int LongestPieceLength { get; private set; }

    private PieceDataStorage()
    {
        ExistingCategories = new Dictionary<string, bool>();
    }

    /// <summary>
    /// Difficulty bounds are inclusive: with difficultyLevel 3, a piece with range 2 to 4 is kept
    /// and one with 4 to 6 is not. ThemeType.None accepts every piece, and a piece with no themes
    /// fits any theme. The _ignore category is skipped, and within each category pieces are added
    /// from last to first.
    /// </summary>
    public List<LevelDecoder.PieceFile> GetPieceFiles(Theme.ThemeType themeType, int difficultyLevel, params string[] unwantedCategories)
    {
        if (pieceFiles == null)
        {
            ReadAllPieceFiles();
        }
        List<LevelDecoder.PieceFile> filesToLoad = new List<LevelDecoder.PieceFile>();

        foreach (KeyValuePair<string, List<LevelDecoder.PieceFile>> entry in pieceFiles)
        {
            if (entry.Key.Equals("_ignore"))
            {
                continue;
            }

            List<LevelDecoder.PieceFile> actualFiles = entry.Value;
            for (int i = actualFiles.Count - 1; i >= 0; i--)
            {
                if (actualFiles[i].MinDifficulty > difficultyLevel || actualFiles[i].MaxDifficulty < difficultyLevel)
                {
                    continue;
                }
                if (themeType != Theme.ThemeType.None)
                {
                    if (actualFiles[i].themesToUse.Count > 0 && !actualFiles[i].themesToUse.Contains(themeType))
                    {
                        continue;
                    }
                }
                filesToLoad.Add(actualFiles[i]);
            }
        }

        return filesToLoad;
    }

    /// <summary>
    /// Replaces the category map on every call, while ExistingCategories and LongestPieceLength are
    /// only added to or raised, never reset. With reloadResources, ResourceManager reloads the
    /// piece files before they are read.
    /// </summary>
    public void ReadAllPieceFiles(bool reloadResources = false)
    {
        pieceFiles = new Dictionary<string, List<LevelDecoder.PieceFile>>();

        if (reloadResources)
        {
            ResourceManager.Instance.LoadPieceFiles();
        }
        List<TextAsset> files = ResourceManager.Instance.GetResources<TextAsset>("Levels/Pieces");
        foreach (TextAsset file in files)
        {
            ReadPieceFile(file);
        }
    }

    private LevelDecoder.PieceFile ReadPieceFile(TextAsset file)
    {
        if (file == null) return null;
        LevelDecoder.PieceFile trackPiece = new LevelDecoder.PieceFile(file);
        trackPiece.Name = file.name;
        if (!pieceFiles.ContainsKey(trackPiece.Category))
        {
            pieceFiles[trackPiece.Category] = new List<LevelDecoder.PieceFile>();
        }
        if (!ExistingCategories.ContainsKey(trackPiece.Category))
        {
            ExistingCategories[trackPiece.Category] = false;
        }
        pieceFiles[trackPiece.Category].Add(trackPiece);
        if (trackPiece.trackPieces.Count > LongestPieceLength)
        {
            LongestPieceLength = trackPiece.trackPieces.Count;
        }
        return trackPiece;
    }
}
