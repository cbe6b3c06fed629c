/*
 * Turns parsed SimpleJSON level and piece files into LevelFile and PieceFile objects, building
 * them in two static instances, levelToLoad and pieceToLoad, that every step writes into and that
 * callers read afterwards. A level load resets levelToLoad, then reads metadata, themes, each
 * track piece followed by its encounter settings, collectables, story texts and events, in that
 * order. A piece load replaces pieceToLoad and returns its pieces as a list, which PieceFile
 * copies along with the difficulty range, category and themes. Missing metadata falls back to
 * defaults, but a name absent from its enum in a story speaker, track type or enemy entry throws
 * out of the load.
 */
using System.Collections.Generic;
using static Theme;
using UnityEngine;
using SimpleJSON;

namespace LevelDecoder
{
    public class Loader
    {
        public static LevelFile levelToLoad = new LevelFile();
        public static PieceFile pieceToLoad = new PieceFile();

        /// <summary>
        /// forceInit discards any previous result; without it only a null instance is replaced.
        /// </summary>
        public static void Init(bool forceInit)
        {
            if (levelToLoad == null || forceInit) levelToLoad = new LevelFile();
            if (pieceToLoad == null || forceInit) pieceToLoad = new PieceFile();
        }

        public static void LoadLevelData(JSONNode levelData)
        {
            // Must run first: the later steps append into levelToLoad's lists and dictionaries,
            // and the Dictionary.Add calls in LoadCollectables and LoadEncounterDifficulty would
            // throw on keys left from a previous level.
            Init(true);
            LoadLevelMetaData(levelData);
            LoadThemesToUse(levelData, levelToLoad);

            for (int trackId = 0; trackId < levelData["Level"].Count; trackId++)
            {
                LoadTrack(trackId, levelData, levelToLoad);

                // Runs after LoadTrack because it reads the piece just added to decide which kind
                // of settings to build.
                LoadEncounterDifficulty(trackId, levelData);
            }
            LoadCollectables(levelData);
            LoadStoryData(levelData);
            LoadEvents(levelData);
        }

        public static List<PieceData> LoadPieceData(JSONNode pieceFile)
        {
            // Each call starts a new pieceToLoad, so its fields describe only the most recent
            // piece file; a null input returns an empty list and leaves that fresh instance at its
            // defaults.
            pieceToLoad = new PieceFile();
            List<PieceData> pieces = new List<PieceData>();
            if (pieceFile == null) return pieces;
            LoadPieceMetaData(pieceFile);
            LoadThemesToUse(pieceFile, pieceToLoad);
            if (pieceFile != null && pieceFile["Level"] != null)
            {
                for (int trackId = 0; trackId < pieceFile["Level"].Count; trackId++)
                {
                    // Each piece goes both into pieceToLoad.trackPieces and into the returned
                    // list.
                    pieces.Add(LoadTrack(trackId, pieceFile, pieceToLoad));
                }
            }
            return pieces;
        }

        static void LoadPieceMetaData(JSONNode pieceData)
        {
            if (pieceData == null) return;
            JSONNode metaData = pieceData["Meta"];

            // If reading either value throws, both fall back to 0.
            try
            {
                pieceToLoad.meta.version = metaData["Version"].AsInt;
                pieceToLoad.meta.length = metaData["Length"].AsInt;
            }
            catch
            {
                pieceToLoad.meta.version = 0;
                pieceToLoad.meta.length = 0;
            }
            if (pieceData["Meta"]["DifficultyMin"] != null)
                pieceToLoad.MinDifficulty = metaData["DifficultyMin"].AsInt;
            else
                pieceToLoad.MinDifficulty = 0;
            // Without an explicit maximum the piece allows up to the highest index of the
            // difficulty levels; e.g. with four levels the maximum is 3.
            if (pieceData["Meta"]["DifficultyMax"] != null)
                pieceToLoad.MaxDifficulty = metaData["DifficultyMax"].AsInt;
            else
                pieceToLoad.MaxDifficulty = Difficulty.Instance.difficultyLevels.Count - 1;

            if (metaData["Category"] != null)
                pieceToLoad.Category = (string)metaData["Category"];
            else
                pieceToLoad.Category = string.Empty;
        }

        /// <summary>
        /// Copies version, creator, score and length, the challenger's id when cloud challenge data
        /// exists, the level type and the seed, then sets the dare state from the type.
        /// </summary>
        public static void LoadLevelMetaData(JSONNode levelData)
        {
            // Fields read before a failing one keep their values; the rest stay at defaults and
            // only a warning is logged.
            try
            {
                levelToLoad.meta.version = levelData["Meta"]["Version"].AsInt;
                levelToLoad.meta.playerName = (string)levelData["Meta"]["Creator"];
                levelToLoad.meta.scoreToBeat = levelData["Meta"]["Score"].AsInt;

                levelToLoad.meta.length = levelData["Meta"]["Length"].AsInt;
            }
            catch
            {
                Debug.LogWarning("The level file is missing some/all of metadata.");
            }

            if (Soldevia.Cloud.Instance.challengeData != null)
            {
                levelToLoad.meta.playerId = Soldevia.Cloud.Instance.challengeData.Get<string>("ChallengeFromId");
            }

            try
            {
                // A missing or unknown type becomes None, which LevelFile.SetLevelType treats as a
                // request to auto-detect.
                levelToLoad.meta.type = (LevelType)System.Enum.Parse(typeof(LevelType), (string)levelData["Meta"]["Type"]);
            }
            catch
            {
                levelToLoad.meta.type = LevelType.None;
            }

            // Without a key the seed stays 0 from Init, so the level reads as unseeded.
            if (levelData["Meta"]["Seed"] != null)
                levelToLoad.Seed = levelData["Meta"]["Seed"].AsInt;

            // Challenge levels mark the dare as running, custom and story levels disable it, and
            // every other type, None included, allows creating one. The choice uses the type as
            // read from the file, before any auto-detection.
            if (levelToLoad.meta.type == LevelType.Challenge)
                Soldevia.PlayerPrefs.DareCase = GameSettings.DARE_RUNNING;
            else if (levelToLoad.meta.type == LevelType.Custom || levelToLoad.meta.type == LevelType.Story)
                Soldevia.PlayerPrefs.DareCase = GameSettings.DARE_DISABLED;
            else
                Soldevia.PlayerPrefs.DareCase = GameSettings.DARE_CREATABLE;
        }

        static void LoadThemesToUse(JSONNode levelData, FileData file)
        {
            for (int i = 0; i < levelData["Themes"].Count; i++)
            {
                try
                {
                    // Names that are not ThemeType members are skipped silently; duplicates are
                    // kept since AddTheme is bypassed.
                    ThemeType themeType = (ThemeType)System.Enum.Parse(typeof(ThemeType), levelData["Themes"][i].Value);
                    file.themesToUse.Add(themeType);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Collectables are grouped under keys that are the enum's numeric index as a string, so
        /// "0" holds Collectable.Type 0 and so on; keys beyond the enum's member count are never
        /// read.
        /// </summary>
        public static void LoadCollectables(JSONNode levelData)
        {
            for (int i = 0; i < System.Enum.GetNames(typeof(Collectable.Type)).Length; i++)
            {
                string key = i.ToString();
                if (levelData["Collectables"][key] == null) continue;
                List<CollectableSpawn> collectableSpawns = new List<CollectableSpawn>();
                for (int j = 0; j < levelData["Collectables"][key].Count; j++)
                {
                    CollectableSpawn collectableSpawn = new CollectableSpawn();
                    collectableSpawn.amount = levelData["Collectables"][key][j]["Amount"].AsInt;
                    // The file's Time becomes the spawn distance unchanged; these spawns bypass
                    // AddCollectables, so neither the zero-amount filter nor the
                    // Core.DistanceOffset shift applies.
                    collectableSpawn.distance = levelData["Collectables"][key][j]["Time"].AsFloat;
                    collectableSpawn.lane = levelData["Collectables"][key][j]["Lane"].AsInt;
                    collectableSpawn.powerupType = (PowerUp.PowerUpType)levelData["Collectables"][key][j]["Type"].AsInt;
                    if (levelData["Collectables"][key][j]["Floating"] != null) collectableSpawn.floating = levelData["Collectables"][key][j]["Floating"].AsBool;
                    collectableSpawn.type = (Collectable.Type)i;
                    collectableSpawns.Add(collectableSpawn);
                }
                levelToLoad.collectableSpawns.Add((Collectable.Type)i, collectableSpawns);
            }
        }

        static PieceData LoadTrack(int trackId, JSONNode levelData, FileData file)
        {
            // The piece is added to the file's list as well as returned, so callers can use
            // either.
            PieceData pieceData = new PieceData(levelData["Level"][trackId]);
            file.trackPieces.Add(pieceData);
            return pieceData;
        }

        static void LoadEvents(JSONNode levelData)
        {
            for (int i = 0; i < levelData["Events"].Count; i++)
            {
                string name = (string)levelData["Events"][i]["Name"];
                float distance = levelData["Events"][i]["Distance"].AsFloat;
                TrackEventData eventData = new TrackEventData(name, distance);
                // ArgType picks which of the three argument fields receives Argument; any other
                // value leaves all three at their defaults.
                if (levelData["Events"][i]["ArgType"].Value == "string")
                {
                    eventData.stringArg = levelData["Events"][i]["Argument"].Value; ;
                }
                else if (levelData["Events"][i]["ArgType"].Value == "float")
                {
                    eventData.floatArg = levelData["Events"][i]["Argument"].AsFloat;
                }
                else if (levelData["Events"][i]["ArgType"].Value == "bool")
                {
                    eventData.boolArg = levelData["Events"][i]["Argument"].AsBool;
                }

                levelToLoad.events.Add(eventData);
            }
        }

        static void LoadStoryData(JSONNode levelData)
        {
            // Only the first two entries are read, filling the two slots LevelFile allocates.
            if (levelData["StoryTexts"] != null)
            {
                levelToLoad.storyData[0].text = (string)levelData["StoryTexts"][0];
                levelToLoad.storyData[1].text = (string)levelData["StoryTexts"][1];
            }

            if (levelData["StorySpeakers"] != null)
            {
                // A speaker name missing from the enum makes Enum.Parse throw; LoadLevelData does
                // not catch it, so the events, loaded next, are not read.
                levelToLoad.storyData[0].speaker = (LevelIntroMenu.Speaker)System.Enum.Parse(typeof(LevelIntroMenu.Speaker), levelData["StorySpeakers"][0].Value);
                levelToLoad.storyData[1].speaker = (LevelIntroMenu.Speaker)System.Enum.Parse(typeof(LevelIntroMenu.Speaker), levelData["StorySpeakers"][1].Value);
            }
        }

        /// <summary>
        /// Only CHALLENGE and COMMUNAL pieces take settings; for other types any EncounterSettings
        /// are ignored.
        /// </summary>
        static void LoadEncounterDifficulty(int trackId, JSONNode levelData)
        {
            JSONNode encounterSettings = levelData["Level"][trackId]["EncounterSettings"];

            if (encounterSettings == null) return;

            if (levelToLoad.trackPieces[trackId].Type == TrackType.CHALLENGE)
            {
                ChallengeEncounter.ChallengeDifficulty challengeEncounter = new ChallengeEncounter.ChallengeDifficulty();
                // Stored under trackId + 1, one above the piece's list index, which is what
                // GetEncounterDifficulty's offset lookup expects.
                levelToLoad.encounterDifficulties.Add(trackId + 1, challengeEncounter);

                // Length and the idle durations are always read; the projectile and animation
                // values keep their defaults unless present.
                challengeEncounter.length = encounterSettings["Length"].AsInt;
                challengeEncounter.minIdleDuration = encounterSettings["MinIdleDuration"].AsFloat;
                challengeEncounter.maxIdleDuration = encounterSettings["MaxIdleDuration"].AsFloat;
                if (encounterSettings["ProjectileSpeed"] != null)
                    challengeEncounter.projectileSpeed = encounterSettings["ProjectileSpeed"].AsFloat;
                if (encounterSettings["AnimationSpeed"] != null)
                    challengeEncounter.animationSpeed = encounterSettings["AnimationSpeed"].AsFloat;
                if (encounterSettings["MinProjectiles"] != null)
                    challengeEncounter.minProjectiles = encounterSettings["MinProjectiles"].AsInt;
                if (encounterSettings["MaxProjectiles"] != null)
                    challengeEncounter.maxProjectiles = encounterSettings["MaxProjectiles"].AsInt;
            }
            else if (levelToLoad.trackPieces[trackId].Type == TrackType.COMMUNAL)
            {
                CommunalEncounter.CommunalDifficulty communalEncounter = new CommunalEncounter.CommunalDifficulty();
                levelToLoad.encounterDifficulties.Add(trackId + 1, communalEncounter);

                if (encounterSettings["Length"] != null)
                    communalEncounter.length = encounterSettings["Length"].AsInt;
                if (encounterSettings["SymbolCount"] != null)
                    communalEncounter.symbolCount = encounterSettings["SymbolCount"].AsInt;
                if (encounterSettings["IdleDuration"] != null)
                    communalEncounter.idleDuration = encounterSettings["IdleDuration"].AsFloat;
                if (encounterSettings["ListenDuration"] != null)
                    communalEncounter.listenDuration = encounterSettings["ListenDuration"].AsFloat;
                if (encounterSettings["TalkDuration"] != null)
                    communalEncounter.talkDuration = encounterSettings["TalkDuration"].AsFloat;
            }
        }
    }
}
