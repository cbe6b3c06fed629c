using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;

/// <summary> Object holding the whole difficulty of a level </summary>
public class Difficulty : ISeedable
{
    private const int MAX_LEVEL = 5;
    private static Difficulty instance;

    private readonly bool Logging; // if log messages should apper in the console

    public Dictionary<int, DifficultyData> difficultyLevels;
    private int[] chapterDifficultyMappings;

    private int level = -1;
    private float baseCoefficient = 0.5f;

    public List<Dictionary<Theme.ObstacleTypes, int>> spawnedObstacles;
    private List<int> lastLanesOpen;
    public List<Dictionary<EnemyBarrack.EnemyTypes, int>> spawnedEnemies;

    private System.Random diffRandom;
    private Dictionary<int, string> usedLevels;

    private List<LevelDecoder.TrackType> lastTrackPieces;
    private Dictionary<Theme.ObstacleTypes, float> obstacleCoefficients;
    private Dictionary<EnemyBarrack.EnemyTypes, float> enemyCoefficients;
    private float maxCoefficient;
    private float lastTrackCoefficient;

    private Difficulty()
    {
        // Reset runs before diffRandom exists. This works only because setting Intro never reaches
        // the random branch of the Level setter.
        Reset();

        if (diffRandom == null)
        {
            diffRandom = new System.Random();
        }

        // setup coeficient dictionaries
        obstacleCoefficients = new Dictionary<Theme.ObstacleTypes, float>();
        obstacleCoefficients.Add(Theme.ObstacleTypes.None, 0.0f);
        obstacleCoefficients.Add(Theme.ObstacleTypes.SingleLow, 0.05f);
        obstacleCoefficients.Add(Theme.ObstacleTypes.SingleHigh, 0.1f);
        obstacleCoefficients.Add(Theme.ObstacleTypes.DoubleHigh, 0.2f);
        obstacleCoefficients.Add(Theme.ObstacleTypes.Platform, 0.05f);
        obstacleCoefficients.Add(Theme.ObstacleTypes.Smashable, 0.2f);

        enemyCoefficients = new Dictionary<EnemyBarrack.EnemyTypes, float>();
        enemyCoefficients.Add(EnemyBarrack.EnemyTypes.None, 0.0f);
        enemyCoefficients.Add(EnemyBarrack.EnemyTypes.LanternGhost, 0.2f);
        enemyCoefficients.Add(EnemyBarrack.EnemyTypes.Tengling, 0.4f);
        enemyCoefficients.Add(EnemyBarrack.EnemyTypes.NigthGliders, 0.4f);
        enemyCoefficients.Add(EnemyBarrack.EnemyTypes.WailingWaves, 0.5f);
        enemyCoefficients.Add(EnemyBarrack.EnemyTypes.BloodLeafTree, 0.5f);
        // The Baku types reuse the Tengling and LanternGhost costs, so those entries must be added
        // first.
        enemyCoefficients.Add(EnemyBarrack.EnemyTypes.BakuMelee, enemyCoefficients[EnemyBarrack.EnemyTypes.Tengling]);
        enemyCoefficients.Add(EnemyBarrack.EnemyTypes.BakuFlying, enemyCoefficients[EnemyBarrack.EnemyTypes.LanternGhost]);

        // Add difficulty levels from JSON file
        difficultyLevels = new Dictionary<int, DifficultyData>();
        DifficultyData intro = ParseDifficultyData(JSON.Parse(ResourceManager.Instance.GetResource<TextAsset>("Levels/Difficulty/00_intro").ToString()));
        DifficultyData core = ParseDifficultyData(JSON.Parse(ResourceManager.Instance.GetResource<TextAsset>("Levels/Difficulty/01_core").ToString()));
        DifficultyData laneChanges = ParseDifficultyData(JSON.Parse(ResourceManager.Instance.GetResource<TextAsset>("Levels/Difficulty/02_laneChanges").ToString()));
        DifficultyData shooty = ParseDifficultyData(JSON.Parse(ResourceManager.Instance.GetResource<TextAsset>("Levels/Difficulty/03_shooty").ToString()));
        DifficultyData elevated = ParseDifficultyData(JSON.Parse(ResourceManager.Instance.GetResource<TextAsset>("Levels/Difficulty/04_elevated").ToString()));
        DifficultyData blind = ParseDifficultyData(JSON.Parse(ResourceManager.Instance.GetResource<TextAsset>("Levels/Difficulty/05_blind").ToString()));
        // Keys come from Count at each Add, so the order of these lines defines keys 0 to 5. That
        // order must follow Focus, and MAX_LEVEL is the highest key.
        difficultyLevels.Add(difficultyLevels.Count, intro);
        difficultyLevels.Add(difficultyLevels.Count, core);
        difficultyLevels.Add(difficultyLevels.Count, laneChanges);
        difficultyLevels.Add(difficultyLevels.Count, shooty);
        difficultyLevels.Add(difficultyLevels.Count, elevated);
        difficultyLevels.Add(difficultyLevels.Count, blind);
    }

    private enum Focus
    {
        Intro,
        Core,
        LaneChanges,
        Shooty,
        Elevated,
        Blind
    }

    /// <summary> Probabilities and encounter settings of one difficulty level </summary>
    public struct DifficultyData
    {
        public Dictionary<Theme.ThemeType, float> themes;
        public Dictionary<LevelDecoder.TrackType, float> trackPieces;
        public Dictionary<Theme.ObstacleTypes, float> obstacles;
        public Dictionary<EnemyBarrack.EnemyTypes, float> enemies;
        public ChallengeEncounter.ChallengeDifficulty challenge;
        public CommunalEncounter.CommunalDifficulty communal;
        public int komainuCount;
    }

    public static Difficulty Instance
    {
        get
        {
            // Created on first access. Construction loads all six difficulty files through
            // ResourceManager and reads the current score.
            if (instance == null)
                instance = new Difficulty();

            return instance;
        }
    }

    /// <summary> The difficulty collection for each chapter</summary>
    public int[] ChapterDifficultyMappings
    {
        get
        {
            if (chapterDifficultyMappings == null)
            {
                // Use as many as exist and add more when new chapters are added
                chapterDifficultyMappings = new int[LevelData.levels.Length];

                // Introductory mappings
                chapterDifficultyMappings[0] = (int)Focus.Intro;
                chapterDifficultyMappings[1] = (int)Focus.Intro;
                // Intro + 1 is Core.
                chapterDifficultyMappings[2] = (int)Focus.Intro + 1;

                // Tutorial chapters
                chapterDifficultyMappings[3] = (int)Focus.LaneChanges;
                chapterDifficultyMappings[4] = (int)Focus.Shooty;
                chapterDifficultyMappings[5] = (int)Focus.Elevated;
                chapterDifficultyMappings[6] = (int)Focus.Blind;
            }
            return chapterDifficultyMappings;
        }
    }

    /// <summary> The current level of the light wall </summary>
    public int Level
    {
        get { return level; }
        set
        {
            // Values above MAX_LEVEL pick a random level from diffRandom. At MAX_LEVEL, Next(2, 4)
            // gives LaneChanges or Shooty, because the upper bound is exclusive. Otherwise Next(4,
            // 6) gives Elevated or Blind.
            int oldLevel = level;
            if (value > MAX_LEVEL)
            {
                if (level == MAX_LEVEL)
                {
                    // If current level is at max level, random between 2 and 3
                    level = diffRandom.Next(((int)Focus.LaneChanges), (int)(Focus.Elevated));
                }
                else
                {
                    // Otherwise random between the two highest levels
                    level = diffRandom.Next(((int)Focus.Elevated), (int)(Focus.Blind + 1));
                }
            }
            else
            {
                level = value;
            }

            // Setting the same level again returns here, so no new stat bucket is opened and
            // maxCoefficient stays as it is.
            if (level == oldLevel)
            {
                return;
            }

            // When new level is set also update the maxCoefficient and used levels
            maxCoefficient = baseCoefficient + level / 2.0f;
            // Only the first level set at a given score is recorded. A later change at the same
            // score keeps the first name.
            if (!UsedLevels.ContainsKey(PlayerRunStats.GetScore()))
            {
                UsedLevels.Add(PlayerRunStats.GetScore(), ((Focus)level).ToString());
            }

            if (PlayerRunStats.drawnShapes == null)
            {
                PlayerRunStats.drawnShapes = new List<int[]>();
            }

            // Each level change opens a new bucket in all three lists, so they grow in step.
            // GetEnemy and GetObstaclesForTrack always count into the last bucket.
            spawnedObstacles.Add(new Dictionary<Theme.ObstacleTypes, int>());
            spawnedEnemies.Add(new Dictionary<EnemyBarrack.EnemyTypes, int>());
            PlayerRunStats.drawnShapes.Add(new int[System.Enum.GetNames(typeof(SymbolDetection.Power)).Length]);
        }
    }

    /// <summary> Level names keyed by the score at which each level was set </summary>
    public Dictionary<int, string> UsedLevels
    {
        get { return usedLevels; }
        private set { usedLevels = value; }
    }

    public void SetSeed(int seed)
    {
        // Only the Level setter draws from diffRandom. The other methods use the randomizer passed
        // to them, or a fresh unseeded one when it is null, so seeding here alone does not
        // reproduce track content.
        diffRandom = new System.Random(seed);
    }

    public void Reset()
    {
        lastTrackPieces = new List<LevelDecoder.TrackType>();
        spawnedObstacles = new List<Dictionary<Theme.ObstacleTypes, int>>();
        spawnedEnemies = new List<Dictionary<EnemyBarrack.EnemyTypes, int>>();
        UsedLevels = new Dictionary<int, string>();
        lastLanesOpen = new List<int>();
        maxCoefficient = baseCoefficient;
        // level is forced to -1 so that setting Intro differs from the old value and runs the
        // setter's bookkeeping, which opens the first buckets. diffRandom is left alone, so a seed
        // survives a reset.
        level = -1;
        Level = (int)Focus.Intro;
    }

    /// <summary> Update themes and obstacles for given chapter </summary>
    /// <param name="chapter"> chapter number </param>
    public void SetLevelByChapter(int chapter)
    {
        if (chapter > 0)
        {
            // Chapters are numbered from 1. A value of 0 or below leaves the level unchanged.
            Level = ChapterDifficultyMappings[chapter - 1];
        }
    }

    /// <summary> Returns enemy type based on level's difficulty </summary>
    /// <param name="availableEnemies"> array of enemies available for the level </param>
    /// <param name="trackType"> type of track currently being processed </param>
    /// <param name="randomizer"> random instance if generation is needed </param>
    /// <returns> One of the possible enemy types </returns>
    public EnemyBarrack.EnemyTypes GetEnemy(List<EnemyBarrack.EnemyTypes> availableEnemies, LevelDecoder.TrackType trackType, System.Random randomizer = null)
    {
        // Next's upper bound is exclusive, so the roll range grows with the number of enemies. One
        // enemy gives 0.01 to 0.24, two give 0.01 to 0.49, and four or more give 0.01 to 1.00. An
        // empty list gives Next(1, 0), which throws, so availableEnemies must not be empty.
        int maxRole = Mathf.Min(101, availableEnemies.Count * 25);

        if (randomizer == null)
        {
            randomizer = new System.Random();
        }

        float chance = randomizer.Next(1, maxRole) / 100f;
        DifficultyData options = difficultyLevels[Level];

        foreach (KeyValuePair<EnemyBarrack.EnemyTypes, float> enemy in options.enemies.OrderBy(key => key.Value))
        {
            // Unavailable enemies are skipped without taking their weight off chance.
            if (!availableEnemies.Contains(enemy.Key))
            {
                continue;
            }

            if (enemy.Value >= chance && EnemyCanSpawn(enemy.Key, trackType))
            {
                if (spawnedEnemies.Count == 0)
                {
                    spawnedEnemies.Add(new Dictionary<EnemyBarrack.EnemyTypes, int>());
                }

                if (spawnedEnemies[spawnedEnemies.Count - 1].ContainsKey(enemy.Key))
                {
                    spawnedEnemies[spawnedEnemies.Count - 1][enemy.Key]++;
                }
                else
                {
                    spawnedEnemies[spawnedEnemies.Count - 1][enemy.Key] = 1;
                }

                // The budget starts from what the latest GetObstaclesForTrack call left in
                // lastTrackCoefficient, and each picked enemy adds to it. Several calls for one
                // track therefore share one budget. An enemy that wins the roll but does not fit
                // falls through to the next entry.
                if (lastTrackCoefficient + enemyCoefficients[enemy.Key] <= maxCoefficient)
                {
                    lastTrackCoefficient += enemyCoefficients[enemy.Key];
                    return enemy.Key;
                }
            }

            // if the enemy was not picked then move to the next
            chance -= enemy.Value;
        }

        return EnemyBarrack.EnemyTypes.None;
    }

    /// <summary> Random pre modelled piece set given theme and difficulty level </summary>
    /// <param name="theme"> theme to get piece from </param>
    /// <param name="randomizer"> random instance if generation is needed </param>
    /// <returns> name of the piece file </returns>
    public LevelDecoder.PieceFile GetPresetPiece(Theme.ThemeType theme, System.Random randomizer = null)
    {
        List<LevelDecoder.PieceFile> pieceSets = PieceDataStorage.Instance.GetPieceFiles(theme, Level);

        // Remove all piece sets that are currently used in level
        RemoveTooRecentPieceSets(pieceSets);

        if (pieceSets == null || pieceSets.Count == 0)
        {
            return null;
        }

        // Sort all preset pieceSets before selecting one
        pieceSets = pieceSets.OrderBy(f => f.Name).ToList();

        randomizer = randomizer ?? new System.Random();
        int index = randomizer.Next(0, pieceSets.Count);
        if (Logging)
        {
            Debug.Log(pieceSets[index].Name);
        }

        return pieceSets[index];
    }

    /// <summary>
    /// Removes PieceSets that cannot be spawned due to being too recently spawned or is causing
    /// sequence of curves over the limit
    /// </summary>
    /// <param name="pieceSets"> pieceSets to check and remove from </param>
    private void RemoveTooRecentPieceSets(List<LevelDecoder.PieceFile> pieceSets)
    {
        // Remove tracks that have the same name as the ones in recently used
        List<LevelDecoder.PieceFile> recentPieceSets = EnvironmentState.Instance.TrackExpander.PieceSetsUsed;

        LevelDecoder.TrackType curveType = LevelDecoder.TrackType.NONE;
        int curveSequence = 0;
        List<LevelDecoder.TrackType> recentTrackTypes = EnvironmentState.Instance.TrackExpander.PieceTypesUsed;

        if (recentTrackTypes.Count > 2)
        {
            // Walks back from the most recent piece type. curveType ends as that piece's turn
            // direction when it is a turn, and curveSequence counts the turns that way in a row.
            // It stays NONE when it is not a turn or fewer than three types are recorded.
            for (int i = recentTrackTypes.Count - 1; i >= 0; --i)
            {
                if (recentTrackTypes[i] == LevelDecoder.TrackType.TURNLEFT || recentTrackTypes[i] == LevelDecoder.TrackType.TURNRIGHT)
                {
                    if (curveSequence == 0)
                    {
                        curveType = recentTrackTypes[i];
                        curveSequence++;
                    }
                    else if (curveType != recentTrackTypes[i])
                    {
                        break;
                    }
                    else
                    {
                        curveSequence++;
                    }
                }
                else
                {
                    break;
                }
            }
        }

        // Iterates backwards so RemoveAt does not shift entries not yet checked.
        for (int i = pieceSets.Count - 1; i >= 0; --i)
        {
            if (PieceRules.Instance.IsPieceSetTooRecent(pieceSets[i], recentPieceSets) || PieceRules.Instance.IsPieceSetTooCurvy(pieceSets[i], curveType, curveSequence))
            {
                pieceSets.RemoveAt(i);
            }
        }
    }

    /// <summary> Returns track type based on level's difficulty </summary>
    /// <param name="availablePieces"> array of track pieces available for the level </param>
    /// <param name="randomizer"> random instance if generation is needed </param>
    /// <returns> One of the possible track pieces </returns>
    public LevelDecoder.TrackType GetTrack(List<TrackHandler> availablePieces, System.Random randomizer = null)
    {
        if (randomizer == null)
        {
            randomizer = new System.Random();
        }

        List<LevelDecoder.TrackType> pieces = new List<LevelDecoder.TrackType>();
        foreach (TrackHandler availablePiece in availablePieces)
        {
            LevelDecoder.TrackType pieceType = availablePiece.trackPieceType;
            if (pieces.Contains(pieceType))
            {
                continue;
            }

            pieces.Add(pieceType);
        }

        float chance = randomizer.Next(1, 101) / 100f;
        DifficultyData options = difficultyLevels[Level];

        foreach (KeyValuePair<LevelDecoder.TrackType, float> trackPiece in options.trackPieces.OrderBy(key => key.Value))
        {
            if (!pieces.Contains(trackPiece.Key))
            {
                continue;
            }

            // TrackPieceCanSpawn runs only after the roll passes, because it records the piece as
            // spawned.
            if (trackPiece.Value >= chance && TrackPieceCanSpawn(trackPiece.Key))
            {
                return trackPiece.Key;
            }
            else
            {
                chance -= trackPiece.Value;
            }
        }

        return LevelDecoder.TrackType.NONE;
    }

    /// <summary> Return an obstacle-array for given track piece type. Based on current level difficulty </summary>
    /// <param name="trackType"> the type of the track that is to be filled with obstacles </param>
    /// <param name="obstacleGroupAmount"> The amount of groups of obstacles on the track </param>
    /// <param name="skipFirstGroup"> if the first obstacle group should be skipped </param>
    /// <param name="randomizer"> random instance if generation is needed </param>
    /// <returns> a list of obstacle groups of five obstacles each that are used to decorate a track piece </returns>
    public List<Theme.ObstacleTypes[]> GetObstaclesForTrack(LevelDecoder.TrackType trackType, int obstacleGroupAmount, bool skipFirstGroup, System.Random randomizer = null)
    {
        if (randomizer == null)
        {
            randomizer = new System.Random();
        }

        List<Theme.ObstacleTypes[]> allObstacles = new List<Theme.ObstacleTypes[]>();
        float trackCoefficient = 0.0f;
        // The integer division 3 / obstacleGroupAmount weights each obstacle by how few groups
        // share the track. One group gives 3, two or three groups give 1, and four or more give 0,
        // which is raised to 1. Zero groups also give 1. This must equal the multiplier in
        // GetObstaclesForGroups, or the refunds in CheckTwoAdjacentSingleHigh no longer match the
        // charges.
        float coefficientMultiplier = Mathf.Max(obstacleGroupAmount > 0 ? (3 / obstacleGroupAmount) : 1, 1); // hardcoded 3 because of the amount of lanes

        // Even groups are rolled before odd ones, so they get first claim on the shared budget.
        // This call also appends a placeholder at every odd index, which the next call overwrites
        // by index, so the two calls must stay in this order.
        GetObstaclesForGroups(true, ref allObstacles, obstacleGroupAmount, ref trackCoefficient, trackType, randomizer);
        GetObstaclesForGroups(false, ref allObstacles, obstacleGroupAmount, ref trackCoefficient, trackType, randomizer);

        for (int groupIndex = 0; groupIndex < obstacleGroupAmount; ++groupIndex)
        {
            if (groupIndex == 0 && skipFirstGroup)
            {
                // The skipped group becomes an empty array rather than five lanes.
                allObstacles[0] = new Theme.ObstacleTypes[0];
            }
            else
            {
                Theme.ObstacleTypes[] obstacles = allObstacles[groupIndex];

                // cannot have two singleHigh in a row in a group, combine to doubleHigh instead
                CheckTwoAdjacentSingleHigh(ref obstacles, ref trackCoefficient, coefficientMultiplier, true, randomizer);

                // making sure that no lane becomes entirely filled with an obstacle
                CheckOpenLanes(ref obstacles);

                // Second pass on the CheckTwoAdjacentSingleHigh method, need to check if recent open lanes fixes the "no none" issue for us
                CheckTwoAdjacentSingleHigh(ref obstacles, ref trackCoefficient, coefficientMultiplier, false, randomizer);

                // cache lane position of none and singleLow to make sure to always have at least one lane open
                lastLanesOpen.Clear();
                // lastLanesOpen is a field, so it carries over between calls. The first group of a
                // track is checked against the last group of the previous track.
                for (int obstacleIndex = 0; obstacleIndex < obstacles.Length; ++obstacleIndex)
                {
                    if (obstacles[obstacleIndex] == Theme.ObstacleTypes.None || obstacles[obstacleIndex] == Theme.ObstacleTypes.SingleLow)
                    {
                        lastLanesOpen.Add(obstacleIndex);
                    }
                }

                if (spawnedObstacles.Count == 0)
                {
                    spawnedObstacles.Add(new Dictionary<Theme.ObstacleTypes, int>());
                }

                for (int obstacleIndex = 0; obstacleIndex < obstacles.Length; ++obstacleIndex)
                {
                    if (obstacles[obstacleIndex] == Theme.ObstacleTypes.None)
                    {
                        continue;
                    }

                    if (spawnedObstacles[spawnedObstacles.Count - 1].ContainsKey(obstacles[obstacleIndex]))
                    {
                        spawnedObstacles[spawnedObstacles.Count - 1][obstacles[obstacleIndex]]++;
                    }
                    else
                    {
                        spawnedObstacles[spawnedObstacles.Count - 1][obstacles[obstacleIndex]] = 1;
                    }

                    // A DoubleHigh fills two slots, so skipping the second counts the pair once.
                    if (obstacles[obstacleIndex] == Theme.ObstacleTypes.DoubleHigh)
                    {
                        ++obstacleIndex;
                    }
                }
                allObstacles[groupIndex] = obstacles;
            }
        }

        // The value is floored to two decimals, so 0.456 becomes 0.45. GetEnemy adds enemy costs
        // on top of it.
        lastTrackCoefficient = (Mathf.FloorToInt(trackCoefficient * 100f) / 100f);

        return allObstacles;
    }

    /// <summary> Checks if the obstacles on the track give a viable option of progressing through the track using lane change </summary>
    /// <param name="obstacles"> Obstacles currently on the track and will be changed to open up new lanes </param>
    private void CheckOpenLanes(ref Theme.ObstacleTypes[] obstacles)
    {
        bool laneOpen = false;
        int maxDistance = 2;

        // For each lane open in the previous group, some lane within two positions must be open
        // now, looking right first and then left. Otherwise that lane is cleared. An empty
        // lastLanesOpen changes nothing.
        foreach (int lastLaneOpen in lastLanesOpen)
        {
            laneOpen = false;

            for (int distance = lastLaneOpen; distance <= lastLaneOpen + maxDistance; ++distance)
            {
                if (distance >= obstacles.Length)
                {
                    break;
                }

                if (obstacles[distance] == Theme.ObstacleTypes.None || obstacles[distance] == Theme.ObstacleTypes.SingleLow)
                {
                    laneOpen = true;
                    break;
                }
            }

            if (laneOpen)
            {
                continue;
            }

            for (int distance = lastLaneOpen; distance >= lastLaneOpen - maxDistance; --distance)
            {
                if (distance < 0)
                {
                    break;
                }

                if (obstacles[distance] == Theme.ObstacleTypes.None || obstacles[distance] == Theme.ObstacleTypes.SingleLow)
                {
                    laneOpen = true;
                    break;
                }
            }

            if (laneOpen)
            {
                continue;
            }
            else
            {
                // A DoubleHigh fills two adjacent slots, so clearing one half turns the remaining
                // half into SingleHigh. When three DoubleHigh slots start at this lane the pairing
                // is unclear, and the left neighbour is demoted if there is one.
                if (obstacles[lastLaneOpen] == Theme.ObstacleTypes.DoubleHigh)
                {
                    if (lastLaneOpen < obstacles.Length - 1 && obstacles[lastLaneOpen + 1] == Theme.ObstacleTypes.DoubleHigh)
                    {
                        if (lastLaneOpen < obstacles.Length - 2 && obstacles[lastLaneOpen + 2] == Theme.ObstacleTypes.DoubleHigh)
                        {
                            if (lastLaneOpen > 0)
                            {
                                obstacles[lastLaneOpen - 1] = Theme.ObstacleTypes.SingleHigh;
                            }
                            else
                            {
                                obstacles[lastLaneOpen + 1] = Theme.ObstacleTypes.SingleHigh;
                            }
                        }
                        else
                        {
                            obstacles[lastLaneOpen + 1] = Theme.ObstacleTypes.SingleHigh;
                        }
                    }
                    else if (lastLaneOpen > 0 && obstacles[lastLaneOpen - 1] == Theme.ObstacleTypes.DoubleHigh)
                    {
                        obstacles[lastLaneOpen - 1] = Theme.ObstacleTypes.SingleHigh;
                    }
                }
                obstacles[lastLaneOpen] = Theme.ObstacleTypes.None;
            }
        }
    }

    /// <summary> Checks if obstacles has two singleHigh obstacles adjecent to themselfs. If so, we can create more open lanes that way below these two singleHigh obstacles </summary>
    /// <param name="obstacles"> The obstacles to check upon </param>
    /// <param name="trackCoefficient"> The current coefficient currently on the track </param>
    /// <param name="coefficientMultiplier"> Multiplier to adjust for how many groups there are in the discussed track </param>
    /// <param name="allowNone"> Allow to create 'None's instead </param>
    /// <param name="randomizer"> random instance if generation is needed </param>
    private void CheckTwoAdjacentSingleHigh(ref Theme.ObstacleTypes[] obstacles, ref float trackCoefficient, float coefficientMultiplier, bool allowNone = true, System.Random randomizer = null)
    {
        for (int lane = 0; lane < obstacles.Length - 1; ++lane)
        {
            if (obstacles[lane] == Theme.ObstacleTypes.SingleHigh && obstacles[lane + 1] == Theme.ObstacleTypes.SingleHigh)
            {
                if (randomizer == null)
                {
                    randomizer = new System.Random();
                }

                // With allowNone, half the time one of the pair becomes None and one SingleHigh
                // cost is refunded. Otherwise they merge: 2 × 0.1 is refunded and 0.2 is charged,
                // which nets zero with the current table.
                if (randomizer.Next(0, 2) == 0 && allowNone)
                {
                    obstacles[lane + randomizer.Next(0, 2)] = Theme.ObstacleTypes.None;
                    trackCoefficient -= obstacleCoefficients[Theme.ObstacleTypes.SingleHigh] * coefficientMultiplier;
                    // The next lane is not skipped here. If the left one became None, the
                    // remaining SingleHigh can still pair with the lane to its right.
                    continue;
                }

                trackCoefficient -= obstacleCoefficients[obstacles[lane]] * coefficientMultiplier;
                trackCoefficient -= obstacleCoefficients[obstacles[lane + 1]] * coefficientMultiplier;
                obstacles[lane] = Theme.ObstacleTypes.DoubleHigh;
                obstacles[lane + 1] = Theme.ObstacleTypes.DoubleHigh;
                trackCoefficient += obstacleCoefficients[Theme.ObstacleTypes.DoubleHigh] * coefficientMultiplier;

                ++lane; // One cannot double in three places
            }
        }
    }



    /// <summary> Uses less repeatitive logic for even and odd group indexes to calculate obstacles </summary>
    /// <param name="evenGroups"> if it should adjust for even or odd group indexes </param>
    /// <param name="allObstacles"> the list of obstacles on the track </param>
    /// <param name="obstacleGroupAmount"> the total amount og obstacle groups </param>
    /// <param name="trackCoefficient"> the track coefficient </param>
    /// <param name="trackType"> The track type for the declared track/group </param>
    /// <param name="randomizer"> randomizer for seed support </param>
    private void GetObstaclesForGroups(bool evenGroups, ref List<Theme.ObstacleTypes[]> allObstacles, int obstacleGroupAmount, ref float trackCoefficient, LevelDecoder.TrackType trackType, System.Random randomizer)
    {
        float coefficientMultiplier = Mathf.Max(obstacleGroupAmount > 0 ? (3 / obstacleGroupAmount) : 1, 1); // hardcoded 3 because of the amount of lanes

        for (int groupIndex = 0; groupIndex < obstacleGroupAmount; ++groupIndex)
        {
            Theme.ObstacleTypes[] obstacles = new Theme.ObstacleTypes[5]; // hardcoded 5 because of the amount of lanes

            if (groupIndex % 2 != 0 && evenGroups)
            {
                allObstacles.Add(obstacles);
                continue;
            }

            if (groupIndex % 2 == 0 && !evenGroups)
            {
                continue;
            }

            for (int lane = 0; lane < obstacles.Length; ++lane)
            {
                // chance runs from 0.01 to 1.00. Entries are tried in ascending weight, and each
                // miss takes its weight off chance. With weights 0.2, 0.3 and 0.5 and a roll of
                // 0.45, 0.2 misses, chance drops to 0.25, and 0.3 is picked. An entry that wins
                // the roll but would exceed maxCoefficient counts as a miss. If nothing fits, the
                // lane keeps the array's default value.
                float chance = randomizer.Next(1, 101) / 100f;
                foreach (KeyValuePair<Theme.ObstacleTypes, float> obstacleEntry in difficultyLevels[Level].obstacles.OrderBy(key => key.Value))
                {
                    // Smashable is rolled on its own in GetSmashable, so it is skipped here
                    // without taking its weight off chance.
                    if (obstacleEntry.Key == Theme.ObstacleTypes.Smashable)
                    {
                        continue;
                    }

                    // At Intro, maxCoefficient is 0.5. With one group the multiplier is 3, so
                    // DoubleHigh costs 0.6 and never fits, while a single SingleHigh costs 0.3.
                    if (obstacleEntry.Value >= chance && trackCoefficient + (obstacleCoefficients[obstacleEntry.Key] * coefficientMultiplier) <= maxCoefficient)
                    {
                        obstacles[lane] = obstacleEntry.Key;
                        if (obstacleEntry.Key == Theme.ObstacleTypes.DoubleHigh)
                        {
                            if (lane < obstacles.Length - 1)
                            {
                                obstacles[lane + 1] = obstacleEntry.Key;
                                ++lane;
                            }
                            else
                            {
                                // A DoubleHigh spans two lanes. Rolled on the last lane it has no
                                // partner and becomes SingleHigh, and the next line then charges
                                // the SingleHigh cost.
                                obstacles[lane] = Theme.ObstacleTypes.SingleHigh;
                            }
                        }
                        // After ++lane this reads the second DoubleHigh slot, so a pair is charged
                        // only once.
                        trackCoefficient += obstacleCoefficients[obstacles[lane]] * coefficientMultiplier;
                        break;
                    }
                    else
                    {
                        chance -= obstacleEntry.Value;
                    }
                }
            }

            if (evenGroups)
            {
                allObstacles.Add(obstacles);
            }
            else
            {
                // This relies on the even pass having added an entry at every index, in index
                // order.
                allObstacles[groupIndex] = obstacles;
            }
        }
    }

    /// <summary> Get difficulty data for encounter tracks </summary>
    /// <param name="encounterType"> encounter track type to get data </param>
    /// <returns> returns the adjusted difficulty of an encounter track </returns>
    public Encounter.Difficulty GetEncounterDifficulty(LevelDecoder.TrackType encounterType)
    {
        if (encounterType == LevelDecoder.TrackType.CHALLENGE)
        {
            return difficultyLevels[Level].challenge;
        }
        else if (encounterType == LevelDecoder.TrackType.COMMUNAL)
        {
            return difficultyLevels[Level].communal;
        }

        Debug.LogWarning("Invalid encounter type");
        // Types other than CHALLENGE and COMMUNAL return null, so callers must check.
        return null;
    }

    /// <summary> Generate theme based on level's difficulty </summary>
    /// <param name="themeTypes"> available theme types </param>
    /// <param name="forbiddenTheme"> theme type to NOT generate </param>
    /// <param name="randomizer"> random instance if generation is needed </param>
    /// <returns> One of the possible Themes </returns>
    public Theme.ThemeType GetTheme(List<Theme.ThemeType> themeTypes, Theme.ThemeType forbiddenTheme, System.Random randomizer = null)
    {
        if (randomizer == null)
        {
            randomizer = new System.Random();
        }

        float chance = randomizer.Next(1, 101) / 100f;
        DifficultyData options = difficultyLevels[Level];

        // Unlike the other rolls, the forbidden theme and themes missing from themeTypes still
        // take their weight off chance.
        foreach (KeyValuePair<Theme.ThemeType, float> theme in options.themes.OrderBy(key => key.Value))
        {
            if (theme.Key != forbiddenTheme && theme.Value >= chance)
            {
                foreach (Theme.ThemeType themeType in themeTypes)
                {
                    if (themeType.Equals(theme.Key))
                    {
                        return themeType;
                    }
                }
            }
            chance -= theme.Value;
        }

        // Returned even when it is the forbidden theme or is absent from themeTypes.
        return Theme.ThemeType.JapanNature; // should never get here
    }

    /// <summary> Generate whether an obstacle should be smashable or not based on current difficulty </summary>
    /// <param name="randomizer"> random instance if generation is needed </param>
    /// <returns> True or False for smashable </returns>
    public bool GetSmashable(System.Random randomizer = null)
    {
        bool smashable = false;

        if (randomizer == null)
        {
            randomizer = new System.Random();
        }

        float chance = randomizer.Next(1, 101) / 100f;
        // One roll against the Smashable weight, so 0.3 returns true for 30 of the 100 possible
        // rolls. Every difficulty file needs an Obstacles entry at Smashable's position, or this
        // lookup throws.
        if (difficultyLevels[Level].obstacles[Theme.ObstacleTypes.Smashable] >= chance)
        {
            smashable = true;
        }
        return smashable;
    }

    /// <summary> Number of Komainu for the current level </summary>
    /// <returns> The number of komainu to spawn </returns>
    public int GetKomainuCount()
    {
        return this.difficultyLevels[Level].komainuCount;
    }

    /// <summary> Parses the data contained in a difficulty file to an instance of DifficultyData </summary>
    /// <param name="data"> Parsed data to get originating from a difficulty json file </param>
    /// <returns> An instance of DifficultyData with values associated from declared data </returns>
    private DifficultyData ParseDifficultyData(JSONNode data)
    {
        DifficultyData resultData;
        resultData.themes = new Dictionary<Theme.ThemeType, float>();
        resultData.trackPieces = new Dictionary<LevelDecoder.TrackType, float>();
        resultData.obstacles = new Dictionary<Theme.ObstacleTypes, float>();
        resultData.enemies = new Dictionary<EnemyBarrack.EnemyTypes, float>();
        resultData.challenge = new ChallengeEncounter.ChallengeDifficulty();
        resultData.communal = new CommunalEncounter.CommunalDifficulty();

        // The JSON arrays are positional. Index i is cast to the enum, so each file's order must
        // follow the enum declaration.
        for (int i = 0; i < data["Themes"].Count; i++)
        {
            float percentage = data["Themes"][i].AsFloat;
            resultData.themes.Add((Theme.ThemeType)i, percentage);
        }

        for (int i = 0; i < data["TrackPieces"].Count; i++)
        {
            float percentage = data["TrackPieces"][i].AsFloat;
            resultData.trackPieces.Add((LevelDecoder.TrackType)i, percentage);
        }

        for (int i = 0; i < data["Obstacles"].Count; i++)
        {
            float percentage = data["Obstacles"][i].AsFloat;
            resultData.obstacles.Add((Theme.ObstacleTypes)i, percentage);
        }

        for (int i = 0; i < data["Enemies"].Count; i++)
        {
            float percentage = data["Enemies"][i].AsFloat;
            resultData.enemies.Add((EnemyBarrack.EnemyTypes)i, percentage);
        }
        // The Enemies array must reach Tengling and LanternGhost. An array long enough to hold
        // BakuMelee or BakuFlying makes Add throw on the duplicate key.
        resultData.enemies.Add(EnemyBarrack.EnemyTypes.BakuMelee, resultData.enemies[EnemyBarrack.EnemyTypes.Tengling]);
        resultData.enemies.Add(EnemyBarrack.EnemyTypes.BakuFlying, resultData.enemies[EnemyBarrack.EnemyTypes.LanternGhost]);

        resultData.challenge.length = data["ChallengeDifficulty"]["Length"].AsInt;
        resultData.challenge.minProjectiles = data["ChallengeDifficulty"]["MinProjectiles"].AsInt;
        resultData.challenge.maxProjectiles = data["ChallengeDifficulty"]["MaxProjectiles"].AsInt;
        resultData.challenge.minIdleDuration = data["ChallengeDifficulty"]["MinIdleDuration"].AsFloat;
        resultData.challenge.maxIdleDuration = data["ChallengeDifficulty"]["MaxIdleDuration"].AsFloat;
        resultData.challenge.animationSpeed = data["ChallengeDifficulty"]["AnimationSpeed"].AsFloat;
        resultData.challenge.projectileSpeed = data["ChallengeDifficulty"]["ProjectileSpeed"].AsFloat;

        resultData.communal.length = data["CommunalDifficulty"]["Length"].AsInt;
        resultData.communal.idleDuration = data["CommunalDifficulty"]["IdleDuration"].AsFloat;
        resultData.communal.talkDuration = data["CommunalDifficulty"]["TalkDuration"].AsFloat;
        resultData.communal.listenDuration = data["CommunalDifficulty"]["ListenDuration"].AsFloat;

        // A file without SymbolCount gets 2.
        if (data["CommunalDifficulty"]["SymbolCount"] != null)
        {
            resultData.communal.symbolCount = data["CommunalDifficulty"]["SymbolCount"].AsInt;
        }
        else
        {
            resultData.communal.symbolCount = 2;
        }

        resultData.komainuCount = data["KomainuCount"].AsInt;

        return resultData;
    }

    /// <summary> Checks if requested enemy can be spawned </summary>
    /// <param name="enemy"> Enemy type to validate </param>
    /// <returns> True if they are allowed to spawn, false otherwise </returns>
    private bool EnemyCanSpawn(EnemyBarrack.EnemyTypes enemy, LevelDecoder.TrackType trackType)
    {
        // Flying enemies are not spawned right after a triple jump below the elevated level
        if (enemy.Equals(EnemyBarrack.EnemyTypes.LanternGhost) || enemy.Equals(EnemyBarrack.EnemyTypes.BakuFlying))
        {
            // The last entry in lastTrackPieces is the piece GetTrack picked most recently, and
            // Count - 2 is the one before it. From Elevated upward, flying enemies are allowed
            // after a triple jump.
            if (lastTrackPieces.Count > 1 && lastTrackPieces[lastTrackPieces.Count - 2].Equals(LevelDecoder.TrackType.TRIPLEJUMP))
            {
                if (Level < (int)Focus.Elevated)
                {
                    return false;
                }

                return true;
            }
        }

        if (enemy.Equals(EnemyBarrack.EnemyTypes.NigthGliders))
        {
            if (trackType == LevelDecoder.TrackType.TURNLEFT || trackType == LevelDecoder.TrackType.TURNRIGHT)
            {
                return false;
            }
        }

        // other enemies are not restricted
        return true;
    }

    /// <summary> Checks if requested track piece can be spawned </summary>
    /// <param name="trackPiece"> track piece to validate </param>
    /// <returns> True if they are allowed to spawn, false otherwise </returns>
    private bool TrackPieceCanSpawn(LevelDecoder.TrackType trackPiece)
    {
        // Every piece GetTrack returns is recorded here, keeping the last five picks for
        // EnemyCanSpawn.
        lastTrackPieces.Add(trackPiece);

        if (lastTrackPieces.Count > 5)
        {
            lastTrackPieces.RemoveAt(0);
        }

        // all track pieces are available for any level for now
        return true;
    }
}
