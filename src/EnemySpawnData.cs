/*
 * Bundles path points, spawn transform, offset, track id and theme for one spawn.
 */
using UnityEngine;
using LevelDecoder;

public struct EnemySpawnData{
    public BezierPath.PathPoint[] trackPoints;
    public Transform spawnTransform;
    public Vector3 offset;
    public int trackId;
    public Theme.ThemeType insideTheme;
}
