/*
 * Builds level and track-piece data as JSON and either uploads it or writes it to disk. Level
 * saves go into the shared savedLevel node, which Init loads from a template in Resources; the
 * level save methods then overwrite its metadata, theme, story, collectable, track, encounter and
 * event sections from levelToSave. Piece saves build a separate JSON object from pieceToSave.
 * Callers set up levelToSave or pieceToSave and make sure Init has run before saving, because
 * level saves index savedLevel directly. Local writes report their outcome as an integer code from
 * SaveDataLocal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Facebook.Unity;
using Parse;
using SimpleJSON;
using UnityEngine;
using Soldevia;

namespace LevelDecoder
{
    public class Saver
    {
        /// <summary>
        /// Callers fill these in before saving; Init replaces them with new objects when they are
        /// null or a reset is forced.
        /// </summary>
        public static LevelFile levelToSave = new LevelFile();
        public static PieceFile pieceToSave = new PieceFile();
        /// <summary>
        /// Each level save writes its sections into this same node, so any key that is not
        /// rewritten keeps its value from the template or from an earlier save.
        /// </summary>
        private static JSONNode savedLevel;

        /// <summary>
        /// With forceInit false, only null members are created, so repeated calls keep data already
        /// set; with true, all three are reset, and the JSON goes back to the empty template.
        /// </summary>
        public static void Init(bool forceInit)
        {
            if (savedLevel == null || forceInit)
            {
                TextAsset file = Resources.Load("Levels/empty") as TextAsset;
                savedLevel = JSON.Parse(file.ToString());
            }
            if (levelToSave == null || forceInit)
            {
                levelToSave = new LevelFile();
            }
            if (pieceToSave == null || forceInit)
            {
                pieceToSave = new PieceFile();
            }
        }

        /// <summary>
        /// Builds the level JSON with online metadata (player name, run score, active power-up) and
        /// passes it to the cloud upload together with the level seed and the challenge target.
        /// </summary>
        public static void SaveLevelData(string challengeToId, string challengeToName, bool dailyDareSubmit)
        {
            // Tutorial levels are never uploaded.
            if (JSON.Parse(Cloud.Instance.levelData)["Meta"]["Type"].Value.Equals("Tutorial")) return;

            GenerateJSONLevelData();

            // Only the serialized text is sent; savedLevel stays in memory and is the starting
            // point for the next save.
            Cloud.Instance.SendDareToCloud(savedLevel.ToString(), levelToSave.Seed, challengeToId, challengeToName, dailyDareSubmit);
        }

        /// <summary>
        /// Builds the level with editor metadata instead of player data and writes it as a .txt
        /// file under the level folder, returning SaveDataLocal's code.
        /// </summary>
        public static int SaveLevelDataLocal(string filename, bool overwrite)
        {
            GenerateJSONLevelData(true);

            string path = GameSettings.LevelFilePath + filename + ".txt";
            return SaveDataLocal(path, savedLevel.ToString(), overwrite);
        }

        /// <summary>
        /// The piece JSON is built in a new object rather than in savedLevel, so saving a piece
        /// leaves the level template alone. Themes are recorded, but track pieces are written
        /// without their theme. savePath is set even when the write is refused or fails.
        /// </summary>
        public static int SavePieceDataLocal(string filename, bool overwrite, out string savePath)
        {
            JSONClass saveData = new JSONClass();
            Debug.Log(pieceToSave.Category);
            saveData["Meta"] = GeneratePieceMetaData(pieceToSave);
            GenerateUsedThemes(pieceToSave, saveData);
            GenerateTrackData(saveData, pieceToSave, false);

            savePath = PieceDataStorage.TrackPieceDirectory + filename + ".txt";
            return SaveDataLocal(savePath, saveData.ToString(), overwrite);
        }

        /// <summary>
        /// Returns 1 when written, 2 when the file exists and overwrite is false (nothing is
        /// touched), and 0 when any step throws, after logging the message and stack trace.
        /// </summary>
        private static int SaveDataLocal(string path, string data, bool overwrite)
        {
            try
            {
                FileInfo file = new FileInfo(path);

                if (file.Exists && !overwrite)
                {
                    return 2;
                }
                // Creates any missing parent folders, so a first save into a new directory
                // succeeds.
                file.Directory.Create();
                File.WriteAllText(file.FullName, data);
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message + e.StackTrace);
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Serializes track pieces in list order. The Level key is set only when there is at least
        /// one piece, so an empty list leaves any existing Level value in nodeToAppend unchanged.
        /// </summary>
        private static void GenerateTrackData(JSONNode nodeToAppend, FileData saveFile, bool includeTheme)
        {
            JSONArray jsonTrackPieces = new JSONArray();
            for (int i = 0; i < saveFile.trackPieces.Count; i++)
            {
                jsonTrackPieces[i] = saveFile.trackPieces[i].ToJSON(includeTheme);
            }
            if (jsonTrackPieces.Count > 0)
            {
                nodeToAppend["Level"] = jsonTrackPieces;
            }
        }

        /// <summary>
        /// Metadata shared by levels and pieces: the local time of the save, the fixed format
        /// version 3, and the length taken from the file's meta.
        /// </summary>
        private static JSONClass GenerateBaseMetaData(FileData saveFile)
        {
            JSONClass jsonMeta = new JSONClass();
            jsonMeta["Time"] = DateTime.Now.ToString();
            jsonMeta["Version"] = 3.ToString();
            jsonMeta["Length"] = saveFile.meta.length.ToString();

            return jsonMeta;
        }

        /// <summary>
        /// Category is written only when it is non-empty. The difficulty range is written only when
        /// both bounds are non-negative, so a single negative bound drops both keys. The values are
        /// read from pieceToSave.
        /// </summary>
        private static JSONClass GeneratePieceMetaData(PieceFile pieceFile)
        {
            JSONClass jsonMeta = GenerateBaseMetaData(pieceFile);

            if (pieceToSave.Category != null && pieceToSave.Category.Length > 0)
            {
                jsonMeta["Category"] = pieceToSave.Category;
            }
            if (pieceToSave.MinDifficulty >= 0 && pieceToSave.MaxDifficulty >= 0)
            {
                jsonMeta["DifficultyMin"] = pieceToSave.MinDifficulty.ToString();
                jsonMeta["DifficultyMax"] = pieceToSave.MaxDifficulty.ToString();
            }

            return jsonMeta;
        }

        /// <summary>
        /// Online saves record the player's user name, the current run score and type Challenge;
        /// local saves record UnityEditor as creator and use the level's own type. Seed is added in
        /// both cases when the level is seeded.
        /// </summary>
        private static JSONClass GenerateLevelMetaData(LevelFile levelFile, bool localFile = false)
        {
            JSONClass jsonMeta = GenerateBaseMetaData(levelFile);

            if (!localFile)
            {
                jsonMeta["Creator"] = FB.UserName;
                jsonMeta["Score"] = PlayerRunStats.GetScore().ToString();
                jsonMeta["Type"] = "Challenge";

                // Besides the returned metadata, this writes the active power-up's item count into
                // savedLevel under the Eve section, keyed by the power-up id; id 0 is skipped.
                Item powerup = Soldevia.PlayerPrefs.GetActivePowerUp();
                if (powerup != null)
                {
                    int powerupId = Soldevia.PlayerPrefs.GetActivePowerUp().id;
                    if (powerupId != 0)
                    {
                        savedLevel["Eve"]["PowerUp"][powerupId.ToString()] = Soldevia.PlayerPrefs.GetItemCount(powerup).ToString();
                    }
                }
            }
            else
            {
                jsonMeta["Creator"] = "UnityEditor";
                jsonMeta["Type"] = levelToSave.meta.type.ToString();
            }
            if (levelToSave.IsSeeded())
            {
                jsonMeta["Seed"] = levelToSave.Seed.ToString();
            }

            return jsonMeta;
        }

        /// <summary>
        /// Themes are stored as their ToString names in list order; no Themes key is written when
        /// the list is empty.
        /// </summary>
        private static void GenerateUsedThemes(FileData saveFile, JSONNode nodeToAppend)
        {
            JSONArray jsonThemes = new JSONArray();
            for (int i = 0; i < saveFile.themesToUse.Count; i++)
            {
                jsonThemes[i] = saveFile.themesToUse[i].ToString();
            }
            if (jsonThemes.Count > 0)
            {
                nodeToAppend["Themes"] = jsonThemes;
            }
        }

        /// <summary>
        /// Fills only the first two story slots, each one only when its text is non-null; slots
        /// left unwritten keep whatever savedLevel already held.
        /// </summary>
        private static void GenerateStoryData(LevelFile levelFile)
        {
            if (levelFile.storyData != null)
            {
                if (levelFile.storyData[0].text != null)
                {
                    savedLevel["StoryTexts"][0] = levelFile.storyData[0].text;
                    savedLevel["StorySpeakers"][0] = levelFile.storyData[0].speaker.ToString();
                }
                if (levelFile.storyData[1].text != null)
                {
                    savedLevel["StoryTexts"][1] = levelFile.storyData[1].text;
                    savedLevel["StorySpeakers"][1] = levelFile.storyData[1].speaker.ToString();
                }
            }
        }

        /// <summary>
        /// Writes settings for one track piece only when it is an encounter type with a stored
        /// difficulty. Length is always written; the other keys depend on whether the difficulty is
        /// the communal or the challenge subtype. The target is the entry that GenerateTrackData
        /// placed at the same index under Level.
        /// </summary>
        private static void GenerateEncounterDifficultyData(LevelFile levelFile, int trackPieceId)
        {
            if (levelFile == null || !TrackHandler.IsEncounter(levelFile.trackPieces[trackPieceId].Type) || !levelFile.encounterDifficulties.ContainsKey(trackPieceId)) return;

            Encounter.Difficulty difficulty = levelFile.encounterDifficulties[trackPieceId];

            try
            {
                savedLevel["Level"][trackPieceId]["EncounterSettings"]["Length"] = difficulty.length.ToString();
                if (difficulty is CommunalEncounter.CommunalDifficulty)
                {
                    CommunalEncounter.CommunalDifficulty communalDifficulty = difficulty as CommunalEncounter.CommunalDifficulty;
                    savedLevel["Level"][trackPieceId]["EncounterSettings"]["SymbolCount"] = communalDifficulty.symbolCount.ToString();
                    savedLevel["Level"][trackPieceId]["EncounterSettings"]["IdleDuration"] = communalDifficulty.idleDuration.ToString();
                    savedLevel["Level"][trackPieceId]["EncounterSettings"]["ListenDuration"] = communalDifficulty.listenDuration.ToString();
                    savedLevel["Level"][trackPieceId]["EncounterSettings"]["TalkDuration"] = communalDifficulty.talkDuration.ToString();
                }
                else if (difficulty is ChallengeEncounter.ChallengeDifficulty)
                {
                    ChallengeEncounter.ChallengeDifficulty challengeDifficulty = difficulty as ChallengeEncounter.ChallengeDifficulty;
                    savedLevel["Level"][trackPieceId]["EncounterSettings"]["MinProjectiles"] = challengeDifficulty.minProjectiles.ToString();
                    savedLevel["Level"][trackPieceId]["EncounterSettings"]["MaxProjectiles"] = challengeDifficulty.maxProjectiles.ToString();
                    savedLevel["Level"][trackPieceId]["EncounterSettings"]["MinIdleDuration"] = challengeDifficulty.minIdleDuration.ToString();
                    savedLevel["Level"][trackPieceId]["EncounterSettings"]["MaxIdleDuration"] = challengeDifficulty.maxIdleDuration.ToString();
                    savedLevel["Level"][trackPieceId]["EncounterSettings"]["AnimationSpeed"] = challengeDifficulty.animationSpeed.ToString();
                    savedLevel["Level"][trackPieceId]["EncounterSettings"]["ProjectileSpeed"] = challengeDifficulty.projectileSpeed.ToString();
                }
            }
            catch
            {
                // Any failure while writing is logged together with the encounter length and then
                // swallowed, so the rest of the save continues.
                Debug.LogError("Error occurred when saving encounter difficulties");
                Debug.LogError(difficulty.length);
            }
        }

        /// <summary>
        /// Output is keyed by the collectable type's integer value, and each key holds an array of
        /// spawn objects.
        /// </summary>
        private static void GenerateCollectableData(LevelFile levelFile)
        {
            if (levelFile == null) return;

            // A new object replaces the whole section, so no spawns from an earlier save remain.
            savedLevel["Collectables"] = new JSONClass();

            foreach (KeyValuePair<Collectable.Type, List<CollectableSpawn>> entry in levelFile.collectableSpawns)
            {
                for (int i = 0; i < entry.Value.Count; i++)
                {
                    string collectableType = ((int)entry.Key).ToString();
                    // The array is created for a type's first spawn before any filtering, so a
                    // type whose spawns are all skipped still ends up with an empty array.
                    if (savedLevel["Collectables"][collectableType] == null)
                    {
                        savedLevel["Collectables"][collectableType] = new JSONArray();
                    }
                    // Skips spawns with amount 0, and spawns beyond the level length when the
                    // length is positive. Written spawns are appended at the next free index.
                    if (entry.Value[i].amount == 0 || (levelFile.meta.length > 0 && entry.Value[i].distance > levelFile.meta.length))
                    {
                        continue;
                    }
                    // Example: with a meta length of 100 and spawns at distances 50, 120 and 80,
                    // all with non-zero amounts, 50 goes to index 0, 120 is skipped, and 80 goes
                    // to index 1.
                    int index = savedLevel["Collectables"][collectableType].Count;

                    savedLevel["Collectables"][collectableType][index]["Amount"] = entry.Value[i].amount.ToString();
                    // The spawn distance is stored under the key Time.
                    savedLevel["Collectables"][collectableType][index]["Time"] = entry.Value[i].distance.ToString();
                    savedLevel["Collectables"][collectableType][index]["Lane"] = entry.Value[i].lane.ToString();
                    savedLevel["Collectables"][collectableType][index]["Type"] = ((int)entry.Value[i].powerupType).ToString();
                    // Floating is written only when true, so a missing key means not floating.
                    if (entry.Value[i].floating)
                    {
                        savedLevel["Collectables"][collectableType][index]["Floating"].AsBool = true;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds Events as a new array in list order. Each entry gets a name and a distance,
        /// plus one argument taken from the first non-null of string, float and bool in that order;
        /// an event with none of these gets no ArgType or Argument.
        /// </summary>
        private static void GenerateEventData(LevelFile levelFile)
        {
            if (levelFile == null) return;

            savedLevel["Events"] = new JSONArray();

            for (int i = 0; i < levelFile.events.Count; i++)
            {
                TrackEventData trackEvent = levelFile.events[i];
                savedLevel["Events"][i]["Name"] = trackEvent.eventName;
                savedLevel["Events"][i]["Distance"] = trackEvent.distance.ToString();
                if (trackEvent.stringArg != null)
                {
                    savedLevel["Events"][i]["ArgType"] = "string";
                    savedLevel["Events"][i]["Argument"] = trackEvent.stringArg;
                }
                else if (trackEvent.floatArg != null)
                {
                    savedLevel["Events"][i]["ArgType"] = "float";
                    savedLevel["Events"][i]["Argument"] = trackEvent.floatArg.ToString();
                }
                else if (trackEvent.boolArg != null)
                {
                    savedLevel["Events"][i]["ArgType"] = "bool";
                    savedLevel["Events"][i]["Argument"] = trackEvent.boolArg.ToString();
                }
            }
        }

        /// <summary>
        /// Metadata comes first, and track data must be written before encounter difficulties,
        /// because those are placed inside the Level entries that GenerateTrackData has just set.
        /// </summary>
        private static void GenerateJSONLevelData(bool localFile = false)
        {
            savedLevel["Meta"] = GenerateLevelMetaData(levelToSave, localFile);
            GenerateUsedThemes(levelToSave, savedLevel);
            GenerateStoryData(levelToSave);
            GenerateCollectableData(levelToSave);
            GenerateTrackData(savedLevel, levelToSave, true);
            // One call is made per track piece index; non-encounter pieces return without writing
            // anything.
            for (int i = 0; i < levelToSave.trackPieces.Count; i++)
            {
                GenerateEncounterDifficultyData(levelToSave, i);
            }
            GenerateEventData(levelToSave);
        }
    }
}
