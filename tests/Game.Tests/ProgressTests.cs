/*
 * Checks data the game loads and saves. Every real theme must have piece files at every difficulty
 * level, and each level's theme weights must sum to 1. An unlocked story piece must read in the
 * library and become Read. Preferences must survive a quit and round-trip through their JSON
 * snapshot. The editor's saver must write level and piece files that the loader and piece storage
 * read back. The editor case first copies all resources into the test's own data folder and points
 * the game there, so its writes stay in that copy.
 */
using System;
using System.IO;
using System.Linq;
using LevelDecoder;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Prefs = Soldevia.PlayerPrefs;

/// <summary>
/// Piece sets and difficulty data, reading a story piece, saving and loading progress and the
/// editor's level and piece files.
/// </summary>
public class ProgressTests : GameTest
{
    [Fact]
    public void StartFindsAPieceSetForEveryThemeAndDifficulty()
    {
        if (Relaunch()) return;
        StartGame();

        Assert.True(ResourceManager.Instance.resourcesLoaded);
        // The keys of the piece files are their categories; sorted alphabetically, there are
        // exactly these three.
        Assert.Equal(new[] { "hills", "lanes", "turns" }, PieceDataStorage.Instance.pieceFiles.Keys.OrderBy(k => k));
        Assert.Equal(6, Difficulty.Instance.difficultyLevels.Count);
        foreach (Theme.ThemeType theme in Enum.GetValues(typeof(Theme.ThemeType)))
        {
            // None is skipped because it is not a playable theme.
            if (theme == Theme.ThemeType.None) continue;
            foreach (int level in Difficulty.Instance.difficultyLevels.Keys)
            {
                Assert.NotEmpty(PieceDataStorage.Instance.GetPieceFiles(theme, level));
                // The weight sum depends only on the level, so it is checked again for each theme;
                // it must equal 1 to three decimal places.
                Assert.Equal(1f, Difficulty.Instance.difficultyLevels[level].themes.Values.Sum(), 3);
            }
        }
        AssertNoExceptions();
    }

    [Fact]
    public void UnlockedStoryPieceIsReadInTheLibrary()
    {
        if (Relaunch()) return;
        StartGame();
        // Unlocking chapter 1's first piece makes exactly one piece unread.
        Prefs.SetStoryPieceStatus(1, 1, Prefs.StoryPieceStatus.Unlocked);
        Assert.Equal(1, Prefs.UnreadStoryPieces());

        MenuManager.Instance.EnableMenu(Soldevia.Menu.Type.Library);
        Transform rows = MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Library).transform.Find("StoryScrollRectBackground/StoryScrollRectPanel");
        // Row 0 is chapter 1, which has the unlocked piece; row 1 is a chapter still locked.
        Button read = rows.GetChild(0).Find("ItemBuyButton").GetComponent<Button>();
        Button locked = rows.GetChild(1).Find("ItemBuyButton").GetComponent<Button>();
        // A row per chapter: the first shows its chapter's picture and READ, the others LOCKED; no symbol's texts.
        Assert.Equal("Chapter1", rows.GetChild(0).Find("ItemImage").GetComponent<Image>().sprite.name);
        Assert.Equal("READ", rows.GetChild(0).Find("ItemBuyButton/Text").GetComponent<Text>().text);
        // Rows 1 to 6 all read LOCKED, so the list has at least seven chapter rows.
        Assert.Equal(Enumerable.Repeat("LOCKED", 6), Enumerable.Range(1, 6).Select(j => rows.GetChild(j).Find("ItemBuyButton/Text").GetComponent<Text>().text));
        // No text in the rows, inactive ones included, equals a symbol's name or description.
        Assert.DoesNotContain(rows.GetComponentsInChildren<Text>(true), t => Lists.Instance.symbolsList.Exists(s => t.text == s.Name || t.text == s.Description));
        Assert.False(locked.interactable);

        read.onClick.Invoke();
        // A single frame is enough for the piece's text to appear.
        Host.Frame();
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<Text>(), t => t.text == "Story piece of chapter 1.");
        // Reading marks only that piece Read; chapter 1's next piece stays Locked and nothing is
        // left unread.
        Assert.Equal(Prefs.StoryPieceStatus.Read, Prefs.GetStoryPieceStatus(1, 1));
        Assert.Equal(Prefs.StoryPieceStatus.Locked, Prefs.GetStoryPieceStatus(1, 2));
        Assert.Equal(0, Prefs.UnreadStoryPieces());
        AssertNoExceptions();
    }

    [Fact]
    public void ProgressSurvivesAQuitAndComesBackFromItsSnapshot()
    {
        if (Relaunch()) return;
        StartGame();
        Prefs.FirstRun = 1;
        Prefs.AddMythions(250);
        Prefs.UnlockSymbol(SymbolDetection.Power.TRIANGLE_DEFENCE);
        // The mythions and the symbol set above must survive this quit.
        Application.Quit();

        // A new launch on the same device: the preferences come from the saved file.
        GameScenes.Setup(DataFolder);
        StartGame();
        Assert.Equal(250, Prefs.Mythions);
        Assert.True(Prefs.IsSymbolUnlocked(SymbolDetection.Power.TRIANGLE_DEFENCE));
        // The SPIRAL symbol and the JapanNature theme report unlocked even though only the
        // triangle defence was unlocked here.
        Assert.True(Prefs.IsSymbolUnlocked(SymbolDetection.Power.SPIRAL));
        Assert.True(Prefs.IsThemeUnlocked(Theme.ThemeType.JapanNature));

        // InitializePlayerPrefs resets everything, so mythions drop to 0; loading the snapshot
        // brings back 250 and FirstRun 1.
        string snapshot = Prefs.ConvertPlayerPrefsToJSON();
        Prefs.InitializePlayerPrefs();
        Assert.Equal(0, Prefs.Mythions);
        Prefs.LoadPlayerPrefsFromJSON(snapshot);
        Assert.Equal(250, Prefs.Mythions);
        Assert.Equal(1, Prefs.FirstRun);
        // A quest list with nothing completed reads back empty.
        Assert.Empty(Prefs.GetCompletedQuests("LevelQuests_M1G1L1_"));
        // Serializing again yields identical text, so the snapshot round-trips unchanged.
        Assert.Equal(snapshot, Prefs.ConvertPlayerPrefsToJSON());
        AssertNoExceptions();
    }

    [Fact]
    public void EditorSavesLevelAndPieceFilesThatReadBack()
    {
        if (Relaunch()) return;
        // The editor writes into the Resources that the game reads: here a copy in the test's folder.
        string assets = Path.Combine(DataFolder, "Assets");
        foreach (string file in Directory.GetFiles(Resources.Folder, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(assets, "Resources", Path.GetRelativePath(Resources.Folder, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        // The data path and the resources folder are both redirected to the copy, so the saver
        // writes and the game reads in the same place.
        Application.dataPath = assets;
        Resources.Folder = Path.Combine(assets, "Resources");
        CreateCloud();
        Saver.Init(true);
        Saver.levelToSave.SetLevelType(LevelType.Story);
        Saver.levelToSave.AddTheme(Theme.ThemeType.JapanNature);
        Saver.levelToSave.AddTrackPiece(TrackType.STRAIGHT, Theme.ThemeType.JapanNature);
        Saver.levelToSave.AddTrackPiece(TrackType.TURNLEFT, Theme.ThemeType.JapanNature);
        Saver.levelToSave.AddCollectables(new CollectableSpawn(1, 150, 0, Collectable.Type.Mythion));
        // Saving the new level returns 1.
        Assert.Equal(1, Saver.SaveLevelDataLocal("editorLevel", false));

        // The level is read back from the level folder under its name plus .txt and decoded by the
        // loader.
        Loader.LoadLevelData(JSON.Parse(File.ReadAllText(GameSettings.LevelFilePath + "editorLevel.txt")));
        Assert.Equal(LevelType.Story, Loader.levelToLoad.meta.type);
        Assert.Equal(new[] { TrackType.STRAIGHT, TrackType.TURNLEFT }, Loader.levelToLoad.trackPieces.Select(p => p.Type));
        Assert.Single(Loader.levelToLoad.collectableSpawns[Collectable.Type.Mythion]);

        // The category becomes the key under which piece storage files the piece.
        Saver.pieceToSave.Category = "editorPieces";
        Saver.pieceToSave.SetDifficultyLimits(1, 3);
        Saver.pieceToSave.AddTheme(Theme.ThemeType.JapanWater);
        Saver.pieceToSave.AddTrackPiece(TrackType.HILLUP, Theme.ThemeType.JapanWater);
        string path;
        // Saving a new piece returns 1. Saving the same name again without overwrite returns 2,
        // and with overwrite returns 1. A name with a NUL character cannot be written and returns
        // 0.
        Assert.Equal(1, Saver.SavePieceDataLocal("editorPiece", false, out path));
        Assert.Equal(2, Saver.SavePieceDataLocal("editorPiece", false, out path));
        Assert.Equal(1, Saver.SavePieceDataLocal("editorPiece", true, out path));
        Assert.Equal(0, Saver.SavePieceDataLocal("bad\0name", true, out path));

        // Reading the folder again shows the category with exactly one piece despite the repeated
        // saves.
        PieceDataStorage.Instance.ReadAllPieceFiles(true);
        PieceFile piece = PieceDataStorage.Instance.pieceFiles["editorPieces"].Single();
        Assert.Equal("editorPiece", piece.Name);
        // The difficulty limits 1 and 3, the single theme and the single hill piece all come back
        // as saved.
        Assert.Equal(1, piece.MinDifficulty);
        Assert.Equal(3, piece.MaxDifficulty);
        Assert.Equal(new[] { Theme.ThemeType.JapanWater }, piece.themesToUse);
        Assert.Equal(TrackType.HILLUP, piece.trackPieces.Single().Type);
        AssertNoExceptions();
    }
}
