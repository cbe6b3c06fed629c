using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using RNG = UnityEngine.Random;

/// <summary>
/// Places one piece's enemies: picks theme-matched objects per spawn area, fixes each into a lane,
/// then hands the activated list to the track.
/// </summary>
public class EnemySpawner : MonoBehaviour, ISeedable
{
    #region variables

    /// <summary>
    /// Shared by every spawner instance; the lane and flying-offset rolls below draw from it, so
    /// nothing may be spawned before SetSeed runs.
    /// </summary>
    public static System.Random EnemyRandom { get; private set; }

    private readonly Vector3 EnemyOffsetArea = new Vector3(10f, 10f, 12f);

    #endregion // variables

    #region interface

    public void SetSeed (int seed)
    {
        // Reseeding restarts the sequence, so the same seed and the same order of calls give the
        // same lanes and offsets.
        EnemyRandom = new System.Random (seed);
    }

    /// <summary>
    /// Spawns the enemies for this track.
    /// Fire and forget - without callbacks.
    /// </summary>
    /// <returns>The enemies to track.</returns>
    public IEnumerator AddEnemiesToTrack (TrackHandler track, LevelDecoder.PieceData pieceData, bool delay)
    {
        List <LevelDecoder.EnemySpawn>[] enemiesFromFile = null;

        List <GameObject>[] enemiesToSpawn = null;

        if (pieceData != null)
        {
            enemiesFromFile = pieceData.GetEnemies ();
        }
        else
        {
            UnityEngine.Debug.LogWarning ("No piece data for enemy spawning to " + track.trackPieceType);
            yield break;
        }

        // An area count of zero only waits one frame here; spawning still goes ahead afterwards.
        if (track.GetEnemySpawnAreaAmount () == 0)
        {
            yield return null;
        }

        if (enemiesFromFile != null)
        {
            enemiesToSpawn = GetEnemyObjects (enemiesFromFile, track.TrackTheme);
        }

        if (enemiesToSpawn != null)
        {
            // The caller sees the enemy lists only after every enemy has been placed, or after a
            // stop ends the spawn early.
            yield return StartCoroutine (SpawnEnemies (track, enemiesToSpawn, enemiesFromFile, delay));

            if (EnvironmentState.Stopped)
            {
                yield break;
            }
        }

        // This yields the object lists, not the placed MinorEnemy components; it is null when the
        // piece had no enemy data.
        yield return enemiesToSpawn;
    }

    #endregion // interface

    #region enemy object selection

    [Obsolete ("Enemies are always loaded from file")]
    List <GameObject>[] GetRandomEnemyObjects (TrackHandler track)
    {
        // Means there are no enemies in this piece
        if (track.EnemySpawnAreas == null)
        {
            return null;
        }

        var enemiesToSpawn = new List <GameObject>[track.EnemySpawnAreas.childCount];

        for (int i = 0; i < enemiesToSpawn.Length; i++)
        {
            enemiesToSpawn[i] = RandomizeEnemiesForArea (track);
        }

        return enemiesToSpawn;
    }

    /// <summary>
    /// Builds one list per spawn area, matching the file's area order, so index i here lines up
    /// with area child i on the track.
    /// </summary>
    List <GameObject>[] GetEnemyObjects (List <LevelDecoder.EnemySpawn>[] enemyData, Theme.ThemeType trackTheme)
    {
        if (enemyData == null || enemyData.Length == 0)
        {
            return null;
        }

        List <GameObject>[] spawnData = new List <GameObject>[enemyData.Length];

        for (int areaIndex = 0; areaIndex < enemyData.Length; areaIndex++)
        {
            spawnData[areaIndex] = new List <GameObject>();

            for (int enemyIndex = 0; enemyIndex < enemyData[areaIndex].Count; enemyIndex++)
            {
                // NONE entries are skipped, so a list can be shorter than its file list and
                // enemyIndex no longer matches the file entry.
                if (enemyData[areaIndex][enemyIndex].type == EnemyBarrack.EnemyTypes.None)
                {
                    continue;
                }

                EnemyBarrack.EnemyTypes type = ConvertEnemyType (enemyData[areaIndex][enemyIndex].type, trackTheme);

                spawnData[areaIndex].Add (EnemyBarrack.Instance.GetMinorEnemy (type));
            }
        }

        return spawnData;
    }

    /// <summary>
    /// Converts the enemytypes between japan theme variations.
    /// </summary>
    EnemyBarrack.EnemyTypes ConvertEnemyType (EnemyBarrack.EnemyTypes originalType, Theme.ThemeType theme)
    {
        // Mapping goes both ways: Tengling and LanternGhost become Baku types in JapanDream, and
        // the reverse happens in JapanNature. Every other type or theme passes through unchanged.
        if (theme == Theme.ThemeType.JapanDream)
        {
            if (originalType == EnemyBarrack.EnemyTypes.Tengling)
            {
                return EnemyBarrack.EnemyTypes.BakuMelee;
            }
            else if (originalType == EnemyBarrack.EnemyTypes.LanternGhost)
            {
                return EnemyBarrack.EnemyTypes.BakuFlying;
            }
        }
        else if (theme == Theme.ThemeType.JapanNature)
        {
            if (originalType == EnemyBarrack.EnemyTypes.BakuMelee)
            {
                return EnemyBarrack.EnemyTypes.Tengling;
            }
            else if (originalType == EnemyBarrack.EnemyTypes.BakuFlying)
            {
                return EnemyBarrack.EnemyTypes.LanternGhost;
            }
        }

        return originalType;
    }

    #endregion // enemy object selection

    #region enemy spawning

    IEnumerator SpawnEnemies (TrackHandler track, List <GameObject>[] enemiesToSpawn, List <LevelDecoder.EnemySpawn>[] enemiesFromFile, bool delay)
    {
        List <MinorEnemy> trackEnemies = new List <MinorEnemy>();

        List <LevelDecoder.EnemySpawn>[] enemiesToFile = null;

        // Only generated levels record the chosen types and lanes; enemiesToFile stays null
        // otherwise and no record is made.
        if (LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Infinite)
        {
            enemiesToFile = new List <LevelDecoder.EnemySpawn>[enemiesToSpawn.Length];
        }

        // Spawnareas
        for (int area = 0; area < enemiesToSpawn.Length; area++)
        {
            // A null area is never given a record list, so that slot of enemiesToFile stays null.
            if (enemiesToSpawn[area] == null)
            {
                continue;
            }

            if (enemiesToFile != null)
            {
                // initialization in here to fill the null option
                enemiesToFile[area] = new List <LevelDecoder.EnemySpawn>();
            }

            // Single enemies in spawnareas
            for (int enemyIndex = 0; enemyIndex < enemiesToSpawn[area].Count; enemyIndex++)
            {
                GameObject enemy = enemiesToSpawn[area][enemyIndex];

                if (enemy == null)
                {
                    continue;
                }

                MinorEnemy minorEnemy = enemy.GetComponent <MinorEnemy> ();

                // Get lane from file if there is data at all
                if (enemiesFromFile != null)
                {
                    // enemyIndex counts only non-NONE entries, so the matching file entry is looked up
                    // with NONE entries skipped.
                    minorEnemy.lane = GetFileLane (enemiesFromFile[area], enemyIndex);
                }
                else
                {
                    minorEnemy.lane = MinorEnemy.Lane.RANDOM;
                }

                EnemySpawnData spawnRules;
                spawnRules.trackPoints = track.PathPoints;
                spawnRules.spawnTransform = track.EnemySpawnAreas.GetChild (area);
                // Must run before the RANDOM check below, because GetEnemyOffset writes the
                // resolved lane back through the ref.
                spawnRules.offset = GetEnemyOffset (minorEnemy, ref minorEnemy.lane, track, area);
                spawnRules.trackId = track.TrackNumber;
                spawnRules.insideTheme = EnvironmentState.Instance.CurrentTheme.Type;

                // No free lane was found, so this enemy is not placed; later enemies still are.
                if (minorEnemy.lane == MinorEnemy.Lane.RANDOM)
                {
                    minorEnemy.InUse = false;
                    continue;
                }

                if (enemiesToFile != null)
                {
                    LevelDecoder.EnemySpawn spawnData;
                    spawnData.type = minorEnemy.enemyType;
                    spawnData.lane = minorEnemy.lane;

                    // the second dimension represents the enemies for one specific spawn area
                    enemiesToFile[area].Add (spawnData);
                }

                // Flock reset depends on these rules, so this order must stay; LanternGhost and
                // BakuFlying are assumed to carry a LanternGhostFlock component.
                minorEnemy.SetEnemySpawn (spawnRules);
                minorEnemy.track = track;

                // Has to be done after setting the spawnRules
                if (minorEnemy.enemyType == EnemyBarrack.EnemyTypes.LanternGhost || minorEnemy.enemyType == EnemyBarrack.EnemyTypes.BakuFlying)
                {
                    ((LanternGhostFlock)minorEnemy).ResetFlockMembers ();
                }

                enemy.SetActive (true);
                trackEnemies.Add (minorEnemy);

                // Space out creation of each enemy a bit for performance reasons
                if (delay)
                {
                    yield return null;
                }

                // A stop ends the spawn without reporting, so the track then holds no enemies for
                // this piece.
                if (EnvironmentState.Stopped)
                {
                    yield break;
                }
            }
        }

        // Report back the spawned enemies to the trackhandler
        track.EnemiesSpawned (trackEnemies);

        yield return null;
    }

    /// <summary>
    /// Gets the lane of the enemyIndex-th non-NONE entry of an area's file list.
    /// </summary>
    private MinorEnemy.Lane GetFileLane (List <LevelDecoder.EnemySpawn> areaEntries, int enemyIndex)
    {
        int count = 0;

        for (int i = 0; i < areaEntries.Count; i++)
        {
            if (areaEntries[i].type == EnemyBarrack.EnemyTypes.None)
            {
                continue;
            }

            if (count == enemyIndex)
            {
                return areaEntries[i].lane;
            }

            count++;
        }

        return MinorEnemy.Lane.RANDOM;
    }

    /// <summary>
    /// Gets the enemy offset (including random lane selection).
    /// Some special enemies are overwritten to lane center and given their respective y/z movement area offsets.
    /// ! Updates passed lane parameter !
    /// </summary>
    Vector3 GetEnemyOffset (MinorEnemy minorEnemy, ref MinorEnemy.Lane setLane, TrackHandler track, int area)
    {
        // x carries the lane's enum value as a sideways offset, y the height and z a forward
        // jitter. A FLYLOW enemy in lane value 1 gets (1, 10, z) with z in [-12, 11], because the
        // upper bound of Next is exclusive.
        Vector3 offset = Vector3.zero;

        // Flocks don't use this offset
        if (minorEnemy.movingType == MinorEnemy.MovingTypes.FLOCK)
        {
            offset.y = EnemyOffsetArea.y;
            // Flocks, like overwhelming enemies, always take CENTER whatever lane the file gave.
            setLane = MinorEnemy.Lane.CENTER;  // add also center => no half free spot...
        }
        else if (!minorEnemy.IsOverWhelming)
        {
            if (setLane == MinorEnemy.Lane.RANDOM)
            {
                setLane = GetRandomEnemyLane (minorEnemy, track, area);
            }

            // Flying low offsets
            if (minorEnemy.movingType == MinorEnemy.MovingTypes.FLYLOW)
            {
                offset.y = EnemyOffsetArea.y;
                offset.z = EnemyRandom.Next ((int)-EnemyOffsetArea.z, (int)EnemyOffsetArea.z);
            }
        }
        else
        {
            // always set to center if overwhelming
            setLane = MinorEnemy.Lane.CENTER;
        }

        offset.x = (int)setLane;

        return offset;
    }

    /// <summary>
    /// Gets the random enemy lane.
    /// </summary>
    MinorEnemy.Lane GetRandomEnemyLane (MinorEnemy minorEnemy, TrackHandler track, int enemyArea)
    {
        // A null result means "no occupancy info", and every candidate lane is allowed.
        List <MinorEnemy.Lane> freeSpawnLanes = track.GetFreeEnemySpawnLanes (enemyArea);

        // List with either possible lanes of this enemy (if no free info is given)
        // or actual lanes available for spawning
        List <MinorEnemy.Lane> possibleLanes = new List <MinorEnemy.Lane> ();

        // No offset specified => free to choose of all lanes
        if (minorEnemy.spawnOffsets [0] == MinorEnemy.Lane.RANDOM)
        {
            // Starts at 1 so the enum value 0 is skipped; this assumes RANDOM is value 0 and every
            // other value is a real lane.
            for (int i = 1; i < Enum.GetValues (typeof (MinorEnemy.Lane)).Length; i++)
            {
                if (freeSpawnLanes == null || freeSpawnLanes.Contains ((MinorEnemy.Lane)i))
                {
                    possibleLanes.Add ((MinorEnemy.Lane)i);
                }
            }
        }
        // Enemy can only be spawned in a list of specific lanes
        else
        {
            for (int i = 0; i < minorEnemy.spawnOffsets.Length; i++)
            {
                if (freeSpawnLanes == null || freeSpawnLanes.Contains (minorEnemy.spawnOffsets [i]))
                {
                    possibleLanes.Add (minorEnemy.spawnOffsets [i]);
                }
            }
        }

        if (possibleLanes.Count == 0)
        {
            // RANDOM signals failure to the caller, and SpawnEnemies stops on it.
            return MinorEnemy.Lane.RANDOM;
        }

        // This draw happens only once a candidate exists, so pieces with no free lane take nothing
        // from the seeded sequence.
        int randomLane = EnemyRandom.Next (0, possibleLanes.Count);

        return possibleLanes [randomLane];
    }

    /// <summary>
    /// Randomize single enemy selection for a spawn area.
    /// The enemy types must have been introduced to the player once & track type specific.
    /// </summary>
    List <GameObject> RandomizeEnemiesForArea (TrackHandler track)
    {
        List <EnemyBarrack.EnemyTypes> possibleEnemies = new List <EnemyBarrack.EnemyTypes> ();

        LevelDecoder.TrackType trackType = track.trackPieceType;

        // A candidate must fit the track shape and must already have been introduced to the
        // player; the current theme decides the pool.
        foreach (EnemyBarrack.EnemyTypes enemy in EnvironmentState.Instance.CurrentTheme.Enemies)
        {
            // Various restrictions for track types

            // Blood tree doesn't fit in turns
            if ((trackType.Equals (LevelDecoder.TrackType.TURNLEFT) ||
                trackType.Equals (LevelDecoder.TrackType.TURNRIGHT)) && enemy == EnemyBarrack.EnemyTypes.BloodLeafTree)
            {
                continue;
            }

            // Wailing waves doesn't fit in turns
            else if (!trackType.Equals (LevelDecoder.TrackType.STRAIGHT) && enemy == EnemyBarrack.EnemyTypes.WailingWaves)
            {
                continue;
            }

            // Check if this type is already introduced
            if (!Soldevia.PlayerPrefs.IsElementIntroduced (EnemyBarrack.Instance.EnemyTypeToTag (enemy)))
            {
                continue;
            }

            possibleEnemies.Add (enemy);
        }

        // Null tells the caller that this area gets no enemy.
        if (possibleEnemies.Count == 0)
        {
            return null;
        }

        EnemyBarrack.EnemyTypes randomEnemy = Difficulty.Instance.GetEnemy (possibleEnemies, trackType, EnemyRandom);

        if (randomEnemy == EnemyBarrack.EnemyTypes.None)
        {
            return null;
        }

        // Currently only allowing one enemy type per area
        List <GameObject> enemies = new List <GameObject> ();
        enemies.Add (EnemyBarrack.Instance.GetMinorEnemy (randomEnemy));

        return enemies;
    }

    #endregion // enemy spawning
}
