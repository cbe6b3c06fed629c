/*
 * Holds the decoded contents of a level or piece file: an ordered list of track pieces, each
 * carrying its own obstacle groups and enemy spawns, plus the themes the file uses. Obstacle and
 * enemy data attach to the piece added last, so AddTrackPiece has to come first. Lookups turn a
 * running track index into a list position by subtracting Core.TrackOffset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LevelDecoder
{
    public class FileData
    {
        public Meta meta;
        public TextAsset content;
        public List<PieceData> trackPieces;
        public List<Theme.ThemeType> themesToUse;

        public FileData()
        {
            trackPieces = new List<PieceData>();
            themesToUse = new List<Theme.ThemeType>();
        }

        /// <summary>
        /// STRAIGHTPLATFORM is stored as STRAIGHT, the same normalisation PieceData applies when
        /// parsing JSON.
        /// </summary>
        public void AddTrackPiece(TrackType trackPieceType, Theme.ThemeType themeType)
        {
            if (trackPieceType == TrackType.STRAIGHTPLATFORM) trackPieceType = TrackType.STRAIGHT;

            PieceData piece = new PieceData(trackPieceType, themeType);
            trackPieces.Add(piece);
        }

        /// <summary>
        /// With no pieces yet, the groups are silently dropped.
        /// </summary>
        public void AddObstacleGroups(List<Theme.ObstacleTypes[]> obstaclesGroups)
        {
            if (trackPieces == null || trackPieces.Count == 0) return;

            trackPieces[trackPieces.Count - 1].SetObstacles(obstaclesGroups);
        }

        public void AddEnemies(List<EnemySpawn>[] enemies)
        {
            if (trackPieces == null || trackPieces.Count == 0) return;

            trackPieces[trackPieces.Count - 1].SetEnemies(enemies);
        }

        public void ResetTrackPieces()
        {
            if (trackPieces != null) trackPieces.Clear();
            else trackPieces = new List<PieceData>();
        }
        public void ResetThemes()
        {
            if (themesToUse != null) themesToUse.Clear();
            else themesToUse = new List<Theme.ThemeType>();
        }

        public void SetLength(int length)
        {
            meta.length = length;
        }

        /// <summary>
        /// Keeps the list free of duplicates; direct writes to themesToUse, as Loader makes, skip
        /// this check.
        /// </summary>
        public void AddTheme(Theme.ThemeType theme)
        {
            if (!themesToUse.Contains(theme)) themesToUse.Add(theme);
        }

        /// <summary>
        /// Only the upper bound is checked, so index must be at least Core.TrackOffset or the list
        /// indexer throws.
        /// </summary>
        public PieceData GetNextTrackPiece(int index)
        {
            if (index - Core.TrackOffset >= trackPieces.Count) return null;

            return trackPieces[index - Core.TrackOffset];
        }

        public Theme.ThemeType GetNextTheme(int index)
        {
            if (index - Core.TrackOffset >= trackPieces.Count) return Theme.ThemeType.None;

            return trackPieces[index - Core.TrackOffset].ThemeType;
        }

        /// <summary>
        /// The extra decrement means index Core.TrackOffset + 1 maps to piece 0. Out of range gives
        /// an empty list, but a piece whose obstacles were never set returns null.
        /// </summary>
        public List<Theme.ObstacleTypes[]> GetObstaclesForPiece(int index)
        {
            index--;
            if (index - Core.TrackOffset >= trackPieces.Count || index - Core.TrackOffset < 0) return new List<Theme.ObstacleTypes[]>();

            return trackPieces[index - Core.TrackOffset].GetObstacles();
        }

        /// <summary>
        /// Same index mapping as GetObstaclesForPiece, but out-of-range input yields null instead
        /// of an empty collection.
        /// </summary>
        public List<EnemySpawn>[] GetEnemiesForTrackPiece(int index)
        {
            index--;
            if (index - Core.TrackOffset >= trackPieces.Count || index - Core.TrackOffset < 0) return null;

            return trackPieces[index - Core.TrackOffset].GetEnemies();
        }
    }
}
