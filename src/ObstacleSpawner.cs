/*
 * Seeds one shared obstacle random source and, as a coroutine, passes a piece's decoded obstacle
 * rows to its track handler, then yields those rows as its last value. A frame is optionally
 * skipped, and a stop ends the coroutine before the rows are yielded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RNG = UnityEngine.Random;

public class ObstacleSpawner : MonoBehaviour, ISeedable
{
    #region variables

    private static System.Random _obstacleRandom;

    public static System.Random ObstacleRandom
    {
        get
        {
            // For testing in Dungeon scene
            if (_obstacleRandom == null)
            {
                UnityEngine.Debug.Log ("No seed set for ObstacleRandom");
                _obstacleRandom = new System.Random ();
            }

            return _obstacleRandom;
        }

        private set
        {
            _obstacleRandom = value;
        }
    }

    #endregion // variables

    #region interface

    /// <summary>
    /// The generator is static, so reseeding affects every ObstacleSpawner instance.
    /// </summary>
    public void SetSeed (int seed)
    {
        ObstacleRandom = new System.Random (seed);
    }

    /// <summary>
    /// Spawns the obstacles for this track.
    /// Fire and forget - without callbacks.
    /// </summary>
    /// <returns>The obstacles to track.</returns>
    public IEnumerator AddObstaclesToTrack (TrackHandler track, LevelDecoder.PieceData pieceData, bool delay)
    {
        if (pieceData == null)
        {
            UnityEngine.Debug.LogWarning ("No piece data for obstacle spawning to " + track.trackPieceType);
            yield break;
        }

        List<Theme.ObstacleTypes[] > obstaclesList = new List<Theme.ObstacleTypes[]>();

        // Get decoded obstacles
        obstaclesList = pieceData.GetObstacles ();

        // When no obstacles are decoded, the track is left untouched and null is yielded.
        if (obstaclesList != null)
        {
            track.SetNewObstacles (obstaclesList);

            if (delay)
            {
                yield return null;
            }

            // A stop ends the coroutine here, so the caller never receives the obstacle list.
            if (EnvironmentState.Stopped)
            {
                yield break;
            }
        }

        yield return obstaclesList;
    }
    #endregion // interface
}
