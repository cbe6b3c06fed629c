/*
 * Represents one track piece: its track type, theme, a list of obstacle groups and an array of
 * enemy spawn groups. It is built either directly from a type and theme, with obstacles and
 * enemies attached later, or from a JSON node, which it parses into five groups of five obstacle
 * slots and, if any enemy data exists, four enemy groups. ToJSON writes the piece back in the
 * newer keyed format that ParseJSON also reads, leaving out groups holding only None entries, so
 * on reparse those obstacle groups come back filled with the enum's default value and those enemy
 * groups as empty lists.
 */
using System.Collections.Generic;
using System.Linq;
using static Theme;
using SimpleJSON;

namespace LevelDecoder
{
    public class PieceData
    {
        public PieceData(TrackType trackType, ThemeType themeType)
        {
            Type = trackType;
            ThemeType = themeType;
        }

        public PieceData(JSONNode node)
        {
            ParseJSON(node);
        }

        public TrackType Type { get; private set; }
        public ThemeType ThemeType { get; private set; }

        /// <summary>
        /// Set by ParseObstacleData or SetObstacles; stays null for a piece built from type and
        /// theme until obstacles are attached.
        /// </summary>
        List<ObstacleTypes[]> obstacles;
        List<EnemySpawn>[] enemies;

        /// <summary>
        /// Keeps the caller's list; later changes to it show up here.
        /// </summary>
        public void SetObstacles(List<ObstacleTypes[]> obstacles)
        {
            this.obstacles = obstacles;
        }

        public List<ObstacleTypes[]> GetObstacles()
        {
            return obstacles;
        }

        public void SetEnemies(List<EnemySpawn>[] enemies)
        {
            this.enemies = enemies;
        }

        public List<EnemySpawn>[] GetEnemies()
        {
            return enemies;
        }

        /// <summary>
        /// True if any spawn in any group has one of the given types; no enemies or no types given
        /// yields false.
        /// </summary>
        public bool ContainsEnemy(params EnemyBarrack.EnemyTypes[] enemyTypes)
        {
            if (enemies == null) return false;

            for (int i = 0; i < enemies.Length; i++)
            {
                for (int j = 0; j < enemies[i].Count; j++)
                {
                    if (enemyTypes.Contains(enemies[i][j].type)) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same search over obstacle slots; in a parsed piece, unfilled slots hold the enum's
        /// default value and take part in the match.
        /// </summary>
        public bool ContainsObstacle(params ObstacleTypes[] obstacleTypes)
        {
            if (obstacles == null) return false;

            for (int i = 0; i < obstacles.Count; i++)
            {
                for (int j = 0; j < obstacles[i].Length; j++)
                {
                    if (obstacleTypes.Contains(obstacles[i][j])) return true;
                }
            }
            return false;
        }

        public JSONClass ToJSON(bool includeTheme)
        {
            JSONClass JSONData = new JSONClass();
            // Metadata goes first; obstacle and enemy groups are written only when they hold
            // something other than None.
            AppendMetaData(JSONData, includeTheme);
            AppendObstacleData(JSONData);
            AppendEnemyData(JSONData);
            return JSONData;
        }

        void AppendMetaData(JSONClass trackJSON, bool includeTheme)
        {
            trackJSON["Type"] = Type.ToString();
            // Theme is written by name only when requested and set; the name round-trips through
            // ParseMetaData's Enum.Parse.
            if (includeTheme)
                if (ThemeType != ThemeType.None)
                    trackJSON["Theme"] = System.Enum.GetName(typeof(ThemeType), ThemeType).ToString();
        }

        void AppendEnemyData(JSONClass trackJSON)
        {
            if (enemies != null)
            {
                if (enemies.Length > 0)
                {
                    for (int i = 0; i < enemies.Length; i++)
                    {
                        // Groups keep their original index as key, so a skipped group leaves a
                        // gap, e.g. "0" and "2" with no "1"; ParseEnemyData then gives the missing
                        // group an empty list.
                        if (!GroupHasEnemies(i)) continue;

                        string groupIndex = i.ToString();
                        trackJSON["EnemySpawnAreas"][groupIndex] = new JSONArray();

                        for (int j = 0; j < enemies[i].Count; j++)
                        {
                            // Type and lane are written as enum names, which ParseEnemyData reads
                            // back with Enum.Parse.
                            trackJSON["EnemySpawnAreas"][groupIndex][j]["EnemyType"] = enemies[i][j].type.ToString();
                            trackJSON["EnemySpawnAreas"][groupIndex][j]["Lane"] = enemies[i][j].lane.ToString();
                        }
                    }
                }
            }
        }

        void AppendObstacleData(JSONClass trackJSON)
        {
            if (obstacles != null)
            {
                for (int i = 0; i < obstacles.Count; i++)
                {
                    // An all-None group is omitted, but within a written group None entries are
                    // still written so positions are kept.
                    if (!GroupHasObstacles(i)) continue;

                    string groupIndex = i.ToString();
                    trackJSON["ObstaclesGroup"][groupIndex] = new JSONArray();

                    for (int j = 0; j < obstacles[i].Length; j++)
                    {
                        // Obstacles are written as their numeric values, matching the AsInt read
                        // in ParseObstacleData.
                        trackJSON["ObstaclesGroup"][groupIndex][j] = ((int)obstacles[i][j]).ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Assumes obstacles is non-null; AppendObstacleData checks before calling.
        /// </summary>
        bool GroupHasObstacles(int groupIndex)
        {
            for (int j = 0; j < obstacles[groupIndex].Length; j++)
            {
                if (obstacles[groupIndex][j] != ObstacleTypes.None) { return true; }
            }
            return false;
        }

        bool GroupHasEnemies(int groupIndex)
        {
            for (int j = 0; j < enemies[groupIndex].Count; j++)
            {
                if (enemies[groupIndex][j].type != EnemyBarrack.EnemyTypes.None) { return true; }
            }
            return false;
        }

        void ParseJSON(JSONNode node)
        {
            ParseMetaData(node);
            ParseObstacleData(node);
            ParseEnemyData(node);
        }

        void ParseMetaData(JSONNode node)
        {
            // Type defaults to NONE when absent; an unknown name makes Enum.Parse throw out of the
            // constructor.
            Type = TrackType.NONE;
            if (node["Type"] != null)
            {
                Type = (TrackType)(int)System.Enum.Parse(typeof(TrackType), node["Type"].Value);
                if (Type == TrackType.STRAIGHTPLATFORM) Type = TrackType.STRAIGHT;
            }

            ThemeType = ThemeType.None;
            if (node["Theme"] != null)
            {
                ThemeType = (ThemeType)(int)System.Enum.Parse(typeof(ThemeType), node["Theme"].Value);
            }
            else
            {
                ThemeType = ThemeType.None;
            }
        }

        void ParseObstacleData(JSONNode node)
        {
            List<ObstacleTypes[]> obstaclesGroups = new List<ObstacleTypes[]>();
            // Always produces five groups of five slots, whatever the node holds; a group with
            // more than five entries overflows its array and throws.
            int obstacleGroupCount = 5;

            bool hasObstacleGroup = node["ObstaclesGroup"] != null;
            bool oldObstacleGroupFormat = false;
            // A FirstObstacles key marks the older layout, whose groups are read by position i
            // instead of by the string key.
            if (hasObstacleGroup)
                oldObstacleGroupFormat = node["ObstaclesGroup"]["FirstObstacles"] != null;

            for (int i = 0; i < obstacleGroupCount; i++)
            {
                ObstacleTypes[] obstacles = new ObstacleTypes[5];

                if (hasObstacleGroup)
                {
                    string groupIndex = i.ToString();
                    if (!oldObstacleGroupFormat)
                    {
                        // A missing keyed group keeps the enum's default in every slot.
                        if (node["ObstaclesGroup"][groupIndex] != null)
                        {
                            for (int j = 0; j < node["ObstaclesGroup"][groupIndex].Count; j++)
                            {
                                obstacles[j] = (ObstacleTypes)node["ObstaclesGroup"][groupIndex][j].AsInt;
                            }
                        }
                    }
                    else
                    {
                        for (int j = 0; j < node["ObstaclesGroup"][i].Count; j++)
                        {
                            obstacles[j] = (ObstacleTypes)node["ObstaclesGroup"][i][j].AsInt;
                        }
                    }
                }
                obstaclesGroups.Add(obstacles);
            }
            SetObstacles(obstaclesGroups);
        }

        void ParseEnemyData(JSONNode node)
        {
            List<EnemySpawn>[] enemies;
            int enemyGroupCount = 4;
            // No enemy data, or an explicit null, gives an empty array instead of four empty
            // groups, so callers see Length 0.
            if (node["EnemySpawnAreas"] == null || node["EnemySpawnAreas"].Value == "null")
            {
                enemies = new List<EnemySpawn>[0];
                SetEnemies(enemies);
                return;
            }

            enemies = new List<EnemySpawn>[enemyGroupCount];

            bool oldEnemyGroupFormat = true;
            // The keyed format is assumed as soon as any of the keys "0" to "3" is present;
            // otherwise groups are read by position.
            for (int i = 0; i < enemyGroupCount; i++)
            {
                if (node["EnemySpawnAreas"][i.ToString()] != null) oldEnemyGroupFormat = false;
            }

            for (int i = 0; i < enemyGroupCount; i++)
            {
                if (enemies.Length <= i) continue;
                enemies[i] = new List<EnemySpawn>();
                string groupIndex = i.ToString();
                if (!oldEnemyGroupFormat)
                {
                    // A missing keyed group keeps the empty list created above, so no entry of the
                    // array is null.
                    if (node["EnemySpawnAreas"][groupIndex] == null) continue;

                    for (int j = 0; j < node["EnemySpawnAreas"][groupIndex].Count; j++)
                    {
                        EnemySpawn enemySpawn = new EnemySpawn();
                        enemySpawn.type = (EnemyBarrack.EnemyTypes)(int)System.Enum.Parse(typeof(EnemyBarrack.EnemyTypes), node["EnemySpawnAreas"][groupIndex][j]["EnemyType"].Value);
                        enemySpawn.lane = (MinorEnemy.Lane)(int)System.Enum.Parse(typeof(MinorEnemy.Lane), node["EnemySpawnAreas"][groupIndex][j]["Lane"].Value);
                        enemies[i].Add(enemySpawn);
                    }
                }
                else
                {
                    // The older format can mark whole groups or single spawns as null, and both
                    // are skipped.
                    if (node["EnemySpawnAreas"][i].Value == "null") continue;

                    for (int j = 0; j < node["EnemySpawnAreas"][i].Count; j++)
                    {
                        EnemySpawn enemySpawn = new EnemySpawn();
                        if (node["EnemySpawnAreas"][i][j].Value == "null") continue;

                        enemySpawn.type = (EnemyBarrack.EnemyTypes)(int)System.Enum.Parse(typeof(EnemyBarrack.EnemyTypes), node["EnemySpawnAreas"][i][j]["EnemyType"].Value);
                        enemySpawn.lane = (MinorEnemy.Lane)(int)System.Enum.Parse(typeof(MinorEnemy.Lane), node["EnemySpawnAreas"][i][j]["Lane"].Value);
                        enemies[i].Add(enemySpawn);
                    }
                }
            }
            SetEnemies(enemies);
        }
    }
}
