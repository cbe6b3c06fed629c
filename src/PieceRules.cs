/*
 * Holds the rules that decide whether a track piece or a set of pieces may come next in a
 * generated level. A lazily created singleton supplies the instance, and the encounter-to-theme
 * table is built on first use. PieceAllowedToSpawn checks intro and level-type limits, the
 * encounter switch, theme support for encounters and the spacing after the last encounter. The two
 * IsPieceSet checks reject sets that repeat recent ones or extend a run of curves too far.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PieceRules
{

    #region Defines
    /// <summary>
    /// The number of most recent piece sets that IsPieceSetTooRecent compares against.
    /// </summary>
    const int MinDistanceBetweenSamePieceCategory = 2;
    /// <summary>
    /// The longest run of same-direction curves that IsPieceSetTooCurvy allows.
    /// </summary>
    const int MaxCurve = 2;


    /// <summary>
    /// The minimum gap in track numbers required before a new encounter can follow a non-encounter
    /// piece.
    /// </summary>
    const int MIN_PIECES_BETWEEN_ENCOUNTERS = 5;

    #endregion

  
    #region Variables
    private static PieceRules instance;

    private LevelDecoder.TrackType[] allowedInIntroSequence;
    #endregion

    #region Properties
    /// <summary>
    /// Created on first access, with no locking.
    /// </summary>
    public static PieceRules Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PieceRules();
            }
            return instance;
        }
    }

    /// <summary>
    /// The only track types allowed during the intro sequence and in Story or Custom levels.
    /// </summary>
    private LevelDecoder.TrackType[] AllowedInIntroSequence
    {
        get
        {
            if (allowedInIntroSequence == null)
            {
                allowedInIntroSequence = new LevelDecoder.TrackType[]
                {
                    LevelDecoder.TrackType.STRAIGHT,
                    LevelDecoder.TrackType.TURNLEFT,
                    LevelDecoder.TrackType.TURNRIGHT,
                    LevelDecoder.TrackType.HILLUP,
                    LevelDecoder.TrackType.HILLDOWN,
                    LevelDecoder.TrackType.INTRO
                };
            }
            return allowedInIntroSequence;
        }
    }

    #endregion

    #region Public methods

    private Dictionary<LevelDecoder.TrackType, List<Theme.ThemeType>> encountersInThemes;
    public int lastEncounterTrackNumber = 0;

    /// <summary>
    /// Only COMMUNAL and CHALLENGE have entries. Each lists the themes that support that encounter.
    /// </summary>
    private Dictionary<LevelDecoder.TrackType, List<Theme.ThemeType>> EncountersInThemes
    {
        get
        {
            if (encountersInThemes == null)
            {
                encountersInThemes = new Dictionary<LevelDecoder.TrackType, List<Theme.ThemeType>>();

                encountersInThemes.Add(LevelDecoder.TrackType.COMMUNAL, new List<Theme.ThemeType>());
                encountersInThemes[LevelDecoder.TrackType.COMMUNAL].Add(Theme.ThemeType.JapanNature);
                encountersInThemes[LevelDecoder.TrackType.COMMUNAL].Add(Theme.ThemeType.JapanTemple);
                encountersInThemes[LevelDecoder.TrackType.COMMUNAL].Add(Theme.ThemeType.JapanGarden);
                encountersInThemes[LevelDecoder.TrackType.COMMUNAL].Add(Theme.ThemeType.JapanDream);

                encountersInThemes.Add(LevelDecoder.TrackType.CHALLENGE, new List<Theme.ThemeType>());
                encountersInThemes[LevelDecoder.TrackType.CHALLENGE].Add(Theme.ThemeType.JapanTemple);
                encountersInThemes[LevelDecoder.TrackType.CHALLENGE].Add(Theme.ThemeType.JapanGarden);
                encountersInThemes[LevelDecoder.TrackType.CHALLENGE].Add(Theme.ThemeType.JapanDream);
            }
            return encountersInThemes;
        }
    }

    /// <summary>
    /// The rules run in order, and the first one that fails returns false.
    /// </summary>
    public bool PieceAllowedToSpawn(LevelDecoder.LevelType levelType, LevelDecoder.TrackType trackType, TrackHandler lastPiece, Theme.ThemeType themeType, int trackNumber)
    {
        if(PlayerRunStats.introSequenceRunning  || levelType == LevelDecoder.LevelType.Story || levelType == LevelDecoder.LevelType.Custom)
        {
            if (Array.IndexOf(AllowedInIntroSequence, trackType) < 0)
            {
                return false;
            }
        }

        if(GameSettings.DisableEncounters)
        {
            if(trackType == LevelDecoder.TrackType.COMMUNAL || trackType == LevelDecoder.TrackType.CHALLENGE || trackType == LevelDecoder.TrackType.CHASE)
            {
                return false;
            }
        }


        // In Story and Challenge levels, an encounter piece is only allowed in a theme listed for
        // that encounter.
        if (levelType == LevelDecoder.LevelType.Story ||levelType == LevelDecoder.LevelType.Challenge)
        {
            if (TrackHandler.IsEncounter(trackType))
            {
                if (!EncountersInThemes[trackType].Contains(themeType))
                {
                    return false;
                }
            }
            
        }

        // The spacing applies only when the previous piece is not itself an encounter. For
        // example, with lastEncounterTrackNumber 10, trackNumber 14 is rejected and 15 is allowed.
        if (lastPiece!= null && !lastPiece.IsEncounter() && TrackHandler.IsEncounter(trackType))
        {
            if (trackNumber < lastEncounterTrackNumber + MIN_PIECES_BETWEEN_ENCOUNTERS)
            {
                return false;
            }
        }


        return true;
    }

    /// <summary>
    /// Returns false for encounter types that have no entry in the table.
    /// </summary>
    public bool ThemeHasEncounter(Theme.ThemeType themeType, LevelDecoder.TrackType encounterType)
    {
        if(EncountersInThemes.ContainsKey(encounterType))
        {
            return EncountersInThemes[encounterType].Contains(themeType);
        }
        return false;
    }


    public bool IsPieceSetTooRecent(LevelDecoder.PieceFile pieceSet, List<LevelDecoder.PieceFile> previousPieceSets)
    {
        // Category is compared when the set has one; otherwise the set name is compared.
        bool considerCategory = pieceSet.Category != string.Empty;

        // Only the last two entries of previousPieceSets are checked. An empty list never counts
        // as too recent.
        for (int i = 0; i < MinDistanceBetweenSamePieceCategory; i++)
        {
            if (previousPieceSets.Count <= i)
            {
                break;
            }

            if(considerCategory)
            {
                if (previousPieceSets[previousPieceSets.Count - 1 - i].Category == pieceSet.Category)
                {
                    return true;
                }
            }
            else
            {
                if (previousPieceSets[previousPieceSets.Count - 1 - i].Name == pieceSet.Name)
                {
                    return true;
                }
            }
        }
        return false;
    }


    /// <summary>
    /// Adds the set's leading pieces that match curveDirection to the current run, stopping at the
    /// first piece that differs. For example, a curveCount of 1 plus two matching leading pieces
    /// gives 3, which is more than 2, so the set is too curvy. A curveCount of 0 always passes.
    /// </summary>
    public bool IsPieceSetTooCurvy(LevelDecoder.PieceFile pieceSet, LevelDecoder.TrackType curveDirection, int curveCount)
    {
        if (curveCount == 0)
        {
            return false;
        }

        for (int i = 0; i < pieceSet.trackPieces.Count; i++)
        {
            if (pieceSet.trackPieces[i].Type != curveDirection)
            {
                break;
            }
            curveCount++;
        }

        if (curveCount > MaxCurve)
        {
            return true;
        }
        return false;
    }
    #endregion

}
