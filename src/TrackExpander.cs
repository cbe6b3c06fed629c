/*
 * Builds the run's track one piece at a time. Init seeds the random generators, picks the track
 * list and theme switcher and switches to the first theme. Each ExpandTrackCoroutine call then
 * picks a piece type, fetches and activates the piece, links it to the previous one and fills it
 * with obstacles, enemies and collectables. Types come first from the level file. After that,
 * Challenge and Infinite levels draw from timed encounters, mythion pieces, queued preset sets and
 * theme entrance/exit changes, while other random levels fall back to straights. A static flag
 * makes overlapping calls wait, and an ongoing encounter diverts expansion to
 * ExpandEncounterTrack.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// TrackExpander implements this. ThemeSwitcher and TrackHandler also receive seeds drawn from its
/// mainRandom.
/// </summary>
public interface ISeedable
{
	/// <summary>
	/// Set a new random seed for what you need to create a deterministic sequence
	/// </summary>
	/// <param name="seed">Seed.</param>
	void SetSeed (int seed);
}

public class TrackExpander : MonoBehaviour, ISeedable
{
	/// <summary>
	/// Distances share units with EffectiveLevelLength. The bounds are cast to int for Random.Next,
	/// whose upper bound is exclusive, so a roll adds 5000 to 9999.
	/// </summary>
	private const float MinMythionPieceInterval = 5000f;
	private const float MaxMythionPieceInterval = 10000f;
	private const float MinEncounterInterval = 5000f;
	private const float MaxEncounterInterval = 10000f;
	private const int ChallengeEncounterProbability = 60;
	private const int UsedSetsStored = 10;

	/// <summary>
	/// With these values GetNextTrackPieceType tries encounters, then mythion pieces, then the
	/// preset queue, and a theme change only once the queue yields nothing.
	/// </summary>
	private readonly bool PrioritizeThemeChange = false;
	private readonly bool PrioritizeEncounterPiece = true;
	private readonly bool PrioritizeMythionPiece = true;
	/// <summary>
	/// Static, so one flag is shared by every instance. True while a piece is being built;
	/// ExpandTrackCoroutine and ExpandEncounterTrack clear it on every completed or failed build.
	/// </summary>
	private static bool activatingInCoroutine;
	[HideInInspector]
	public ThemeSwitcher themeSwitcher;

	public float NextMythionPieceDistance { get; private set; }

	public float NextEncounterDistance { get; private set; }

	public bool FirstPiece { get; private set; }

	/// <summary>
	/// Keeps only the latest 20 types; OnNewTrackGenerated trims the oldest.
	/// </summary>
	public List<LevelDecoder.TrackType> PieceTypesUsed { get; private set; }

	public bool PiecesFromFileLeft { get; private set; }

	public float PiecesFromFileEndedAt { get; private set; }

	/// <summary>
	/// Keeps only the latest UsedSetsStored sets.
	/// </summary>
	public List<LevelDecoder.PieceFile> PieceSetsUsed { get; private set; }

	#region Delegates

	public delegate void TrackEventDelegate (TrackHandler track);

	/// <summary>
	/// Static, so each live expander's handler is subscribed in Awake and invoked for every
	/// generated piece.
	/// </summary>
	public static event TrackEventDelegate onTrackGenerated;

	#endregion

	/// <summary>
	/// Tail of the linked chain of built pieces; InformLastPiece attaches each new piece after it.
	/// </summary>
	private TrackHandler latestPiece;
	/// <summary>
	/// Once true, CheckIfEndPiece is not consulted again for the level.
	/// </summary>
	private bool endPieceSpawned;
	private int trackNumber;
	private int piecesAfterChangeLeft;
	/// <summary>
	/// Grows by each value ThemeSwitcher.SwitchTheme returns; CheckForThemeChange fires once
	/// EffectiveLevelLength reaches it.
	/// </summary>
	private float nextThemeChangeDistance;
	private TrackInitializer trackInitializer;
	/// <summary>
	/// mainRandom is the root generator. miscRandom rolls the interval distances, and
	/// trackMetaRandom is recreated from mainRandom for each piece.
	/// </summary>
	private System.Random mainRandom;
	private System.Random miscRandom;
	private System.Random trackMetaRandom;

	private bool usePieceSets;
	private Queue<LevelDecoder.PieceData> pieceQueue;

	private void Awake ()
	{
		//init events
		onTrackGenerated += OnNewTrackGenerated;
	}

	private void OnDestroy ()
	{
		// Unsubscribes so the static event stops calling a destroyed expander.
		onTrackGenerated -= OnNewTrackGenerated;
	}

	/// <summary>
	/// Initialize the specified levelType and seed.
	/// </summary>
	/// <param name="levelType">Level type.</param>
	/// <param name="seed">Seed.</param>
	public void Init (LevelDecoder.LevelType levelType, int seed)
	{
		SetSeed (seed);

		// Only these two level types draw from preset piece sets and interval pieces.
		usePieceSets = levelType == LevelDecoder.LevelType.Challenge || levelType == LevelDecoder.LevelType.Infinite;
		activatingInCoroutine = false;
		latestPiece = null;
		endPieceSpawned = false;
		FirstPiece = true;
		trackNumber = EnvironmentState.Instance.startingTrack;
		pieceQueue = new Queue<LevelDecoder.PieceData> ();
		PieceSetsUsed = new List<LevelDecoder.PieceFile> ();
		PieceTypesUsed = new List<LevelDecoder.TrackType> ();

		if (trackNumber > 0) {
			Debug.Log ("Starting level from track " + trackNumber);
		}

		trackInitializer = GetComponent<TrackInitializer> ();

		// An empty level file switches to random generation at once, which also rolls the first
		// encounter and mythion distances.
		if (LevelDecoder.Loader.levelToLoad.trackPieces.Count () == 0)
			OnPiecesFromFileEnded ();
		else
			PiecesFromFileLeft = true;
		GetAvailableTracks ();

		// Drawn after SetSeed so the theme switcher's sequence also follows from the Init seed.
		var themeSeed = mainRandom.Next ();
		themeSwitcher = new ThemeSwitcher (levelType, trackInitializer.themeList, trackInitializer.UnlockedThemeTypes);
		themeSwitcher.SetSeed (themeSeed);

		// Picks the first theme and queues its background music before any piece is built.
		SwitchTheme ();
	}

	public void SetSeed (int seed)
	{
		mainRandom = new System.Random (seed);
		// miscRandom is seeded from mainRandom's first draw, so distance rolls stay tied to the
		// seed without consuming per-piece draws.
		miscRandom = new System.Random (mainRandom.Next ());
		if (themeSwitcher != null) {
			themeSwitcher.SetSeed (mainRandom.Next ());
		}
	}

	public IEnumerator ExpandTrackCoroutine (LevelDecoder.TrackType forcedNextPiece = LevelDecoder.TrackType.NONE, bool delay = false, bool endPiece = false)
	{
		//Wait for coroutine to finish looping
		while (activatingInCoroutine) {
			// Polled once per physics step; a stopped environment abandons the wait.
			yield return Wait.FixedUpdate;
			if (EnvironmentState.Stopped)
				yield break;
		}

		//create a new seed for this piece so it can be used in multiple classes for randomization
		trackMetaRandom = new System.Random (mainRandom.Next ());

		activatingInCoroutine = true;

		// An ongoing encounter builds its piece synchronously in ExpandEncounterTrack, which
		// clears activatingInCoroutine itself.
		if (CheckForOngoingEncounter ())
			yield break;

		TrackHandler.SubType trackSubType = TrackHandler.SubType.None;
		LevelDecoder.PieceData pieceData = null;
		LevelDecoder.TrackType nextTrackPieceType = GetNextTrackPieceType (forcedNextPiece, out trackSubType, out pieceData, trackMetaRandom);

		if (!TrackHandler.IsEncounter (nextTrackPieceType)) {
			if (!endPieceSpawned)
				endPiece = endPiece ? endPiece : CheckIfEndPiece (trackNumber);

			// Switching before the fetch builds the entrance piece in the new theme. An exit
			// switches after the fetch, so the exit itself keeps the old theme.
			if (nextTrackPieceType == LevelDecoder.TrackType.ENTRANCE)
				SwitchTheme ();
		}

		TrackHandler track = GetNextTrackPiece (themeSwitcher.CurrentThemeToBuild.Type, nextTrackPieceType, trackSubType);

		// Clears the flag on failure so waiting calls can proceed.
		if (track == null) {
			Debug.LogErrorFormat ("Error when fetching track piece {0} {1}", themeSwitcher.CurrentThemeToBuild.Type, nextTrackPieceType);
			EnvironmentState.Instance.TrackPieceDisabled ();
			activatingInCoroutine = false;
			yield break;
		}

		//initialize new track
		track.SetSeed (trackMetaRandom.Next ());
		// True only while generating at random, and then only in piece-set levels or when no file
		// data was used.
		track.WasRandomized = EnvironmentState.Instance.GeneratingAtRandom () && (usePieceSets || pieceData == null);
		track.transform.parent.Translate (new Vector3 (0, -900f, 0));
		// Pre-increment: the first piece built gets startingTrack + 1.
		track.TrackNumber = ++trackNumber;

		// End theme at exit, start new one at entrance
		if (nextTrackPieceType == LevelDecoder.TrackType.EXIT)
			SwitchTheme ();

		yield return StartCoroutine (track.ActivateWithDelay (delay, endPiece));


		if (EnvironmentState.Stopped) {
			yield break;
		}

		if (trackSubType == TrackHandler.SubType.EncounterStart) {
			EnvironmentState.Instance.InitEncounter (track);
		}

		//Tell the track about which track it was attached from, and which track was attached afterwards
		InformLastPiece (track);

		// Obstacles and enemies need placement data from the file or a preset set. Pieces without
		// it have their obstacles reset instead.
		if (ShouldSpawnObstacles (track) && pieceData != null) {
			yield return StartCoroutine (EnvironmentState.Instance.ObstacleSpawner.AddObstaclesToTrack (track, pieceData, delay));

			if (EnvironmentState.Stopped) {
				yield break;
			}
		} else {
			track.ResetObstaclesOnTrack ();
		}

		if (ShouldSpawnEnemies (track) && pieceData != null) {
			yield return StartCoroutine (EnvironmentState.Instance.EnemySpawner.AddEnemiesToTrack (track, pieceData, delay));

			if (EnvironmentState.Stopped) {
				yield break;
			}
		}

		if (track.subType == TrackHandler.SubType.MythionPiece) {
			yield return StartCoroutine (EnvironmentState.Instance.CollectableSpawner.SpawnMythionPieceMythions (track));
		}

		// Collectables are spawned onto the previous piece with the new one as continuation, so
		// each piece is filled once its successor exists. The final piece is filled directly.
		if (ShouldSpawnCollectables (track)) {
			TrackHandler nextCollectableTrack = null;
			//if final track - then collectables are added to this one
			//if not final - add them to the previous track
			TrackHandler collectableTrack;
			if (endPiece) {
				collectableTrack = track;
			} else {
				collectableTrack = track.LastPiece;
				nextCollectableTrack = track;
			}

			var randomCollectables = false;
			if (usePieceSets && collectableTrack.WasRandomized) {
				randomCollectables = true;
			}

			yield return StartCoroutine (EnvironmentState.Instance.CollectableSpawner.SpawnCollectables (collectableTrack, nextCollectableTrack, randomCollectables, delay));

			if (EnvironmentState.Stopped) {
				yield break;
			}
		} else if (track.LastPiece != null && !FirstPiece) {
			EnvironmentState.Instance.CollectableSpawner.IncreaseSpawnOffset (track.LastPiece.GetPathLength ());
		}

		if (FirstPiece)
			FirstPiece = false;

		onTrackGenerated (track);

		activatingInCoroutine = false;
	} //Loop -  Expand track


	private void OnNewTrackGenerated (TrackHandler track)
	{
		// A 21st entry drops the oldest, so the list never exceeds 20.
		PieceTypesUsed.Add (track.trackPieceType);
		if (PieceTypesUsed.Count > 20) {
			PieceTypesUsed.RemoveAt (0);
		}
	}

	private bool CheckForOngoingEncounter ()
	{
		// Example: with piecesLeft 2, the next two calls each build an encounter piece, the second
		// as EncounterEnd. A later call that finds piecesLeft 0 gives the latest piece its end
		// props and returns false, so normal generation resumes.
		if (EnvironmentState.CurrentEncounter != null) {
			if (EnvironmentState.CurrentEncounter.piecesLeft > 0) {
				EnvironmentState.CurrentEncounter.piecesLeft--;
				ExpandEncounterTrack (EnvironmentState.CurrentEncounter.piecesLeft == 0);
				return true;
			} else {
				// Last encounterTrack should never have dares on it.
				latestPiece.SetActiveProps ("EndProps");
			}
		}
		return false;
	}

	private void EnqueueNewPieceSet ()
	{
		LevelDecoder.PieceFile presetPiece;
		// Get a set from presetPieces
		presetPiece = Difficulty.Instance.GetPresetPiece (themeSwitcher.CurrentThemeToBuild.Type, trackMetaRandom);

		// Enqueue!
		if (presetPiece.trackPieces != null && presetPiece.trackPieces.Count > 0) {
			PieceSetsUsed.Add (presetPiece);
			if (PieceSetsUsed.Count > UsedSetsStored) {
				PieceSetsUsed.RemoveAt (0);
			}

			for (int i = 0; i < presetPiece.trackPieces.Count; i++)
				pieceQueue.Enqueue (presetPiece.trackPieces [i]);
		}
	}

	/// <summary>
	/// Check if collectables should be spawned on the track
	/// </summary>
	/// <param name="trackToSpawn">Track to spawn.</param>
	private bool ShouldSpawnCollectables (TrackHandler trackToSpawn)
	{
		// The first piece never gets collectables, because they are spawned onto a piece's
		// predecessor.
		if (FirstPiece) {
			return false;
		}

		if (trackToSpawn.WasRandomized) {
			if (LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Custom
			    || LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Story) {
				return false;
			}
		}

		//Dont spawn collectables if given piece if was encounter
		//Dont spawn collectables if given piece is first part of a piece accepted through mythion challenge
		if ((trackToSpawn.LastPiece != null)
		    && (trackToSpawn.LastPiece.IsEncounter () || trackToSpawn.LastPiece.subType == TrackHandler.SubType.MythionPiece)) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Check if obstacles should be spawned on the track
	/// </summary>
	/// <param name="trackToSpawn">Track to spawn.</param>
	private bool ShouldSpawnObstacles (TrackHandler trackToSpawn)
	{
		if (trackToSpawn.subType == TrackHandler.SubType.MythionPiece || trackToSpawn.subType == TrackHandler.SubType.EncounterStart) {
			return false;
		}

		// The first piece is kept empty unless the level file still supplies pieces.
		if (FirstPiece && !PiecesFromFileLeft) {
			return false;
		}

		if (trackToSpawn.WasRandomized) {
			if (LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Custom
			    || LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Story) {
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Check if enemies should be spawned on the track
	/// </summary>
	/// <param name="trackToSpawn">Track to spawn.</param>
	private bool ShouldSpawnEnemies (TrackHandler trackToSpawn)
	{
		if (trackToSpawn.subType == TrackHandler.SubType.MythionPiece || trackToSpawn.subType == TrackHandler.SubType.EncounterStart) {
			return false;
		}

		if (FirstPiece && !PiecesFromFileLeft) {
			return false;
		}

		if (trackToSpawn.WasRandomized) {
			if (LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Custom
			    || LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Story) {
				return false;
			}
		}

		return true;
	}

	private void RandomizeMythionPieceDistance ()
	{
		// Example: at an EffectiveLevelLength of 1200, the next mythion piece falls between 6200
		// and 11199.
		NextMythionPieceDistance = EnvironmentState.Instance.EffectiveLevelLength + miscRandom.Next ((int)MinMythionPieceInterval, (int)MaxMythionPieceInterval);
	}

	private void RandomizeEncounterDistance ()
	{
		NextEncounterDistance = EnvironmentState.Instance.EffectiveLevelLength + miscRandom.Next ((int)MinEncounterInterval, (int)MaxEncounterInterval);
	}

	private void IncreaseIntervalPieceDistances (float amount)
	{
		// Used while encounter pieces are built, so their length pushes both timers back rather
		// than counting toward them.
		NextMythionPieceDistance += amount;
		NextEncounterDistance += amount;
	}

	/// <summary>
	/// Sets the transform to attach to and which track should be attached to it.
	/// </summary>
	/// <param name="track">Track.</param>
	private void InformLastPiece (TrackHandler track)
	{
		// Links both ways, so each piece knows its neighbours.
		if (latestPiece != null) {
			latestPiece.NextPiece = track;
			track.LastPiece = latestPiece;
		}

		latestPiece = track;
	}

	/// <summary>
	/// Expands the encounter track.
	/// </summary>
	/// <param name="lastEncounterPiece">If set to <c>true</c> last piece is an encounterTrack with a dart.</param>
	private void ExpandEncounterTrack (bool lastEncounterPiece)
	{
		if (lastEncounterPiece) {
			// Recorded before the increment, so it holds the number of the piece preceding the
			// encounter's end piece.
			PieceRules.Instance.lastEncounterTrackNumber = trackNumber;
		}

		TrackHandler.SubType subType = lastEncounterPiece ? TrackHandler.SubType.EncounterEnd : TrackHandler.SubType.None;

		TrackHandler track = GetNextTrackPiece (
			                     themeSwitcher.CurrentThemeToBuild.Type, 
			                     EnvironmentState.CurrentEncounter.encounterType,
			                     subType
		                     );

		if (track == null) {
			Debug.LogErrorFormat ("Error when fetching encounter piece {0} {1}", themeSwitcher.CurrentThemeToBuild.Type, EnvironmentState.CurrentEncounter.encounterType);
			EnvironmentState.Instance.TrackPieceDisabled ();
			activatingInCoroutine = false;
			return;
		}

		track.TrackNumber = ++trackNumber;

		// Started but not awaited, so the rest of the method runs before the piece finishes
		// activating.
		StartCoroutine (track.ActivateWithDelay (false, false));

		Encounter.AddPieceCountForCurrent ();

		InformLastPiece (track);

		// LastPiece was just set by InformLastPiece, so this is the previous piece's length.
		EnvironmentState.Instance.CollectableSpawner.IncreaseSpawnOffset (track.LastPiece.GetPathLength ());

		IncreaseIntervalPieceDistances (track.LastPiece.GetPathLength ());
		onTrackGenerated (track);

		activatingInCoroutine = false;
	} //ExpandEncounterTrack

	private LevelDecoder.TrackType GetRandomPieceType (LevelDecoder.LevelType levelType, Theme.ThemeType themeType)
	{
		LevelDecoder.TrackType nextPieceType;
		// Redraws until Difficulty returns a real type that PieceRules allows after latestPiece at
		// this track number.
		do {
			nextPieceType = Difficulty.Instance.GetTrack (trackInitializer.UsedTrackList [themeType], trackMetaRandom);
		} while (nextPieceType == LevelDecoder.TrackType.NONE || !PieceRules.Instance.PieceAllowedToSpawn (levelType, nextPieceType, latestPiece, themeType, trackNumber));
		return nextPieceType;
	}

	public LevelDecoder.TrackType GetNextTrackPieceType (LevelDecoder.TrackType forcedNextPiece, out TrackHandler.SubType subType, out LevelDecoder.PieceData pieceData, System.Random randomizer)
	{
		LevelDecoder.TrackType nextPieceType = LevelDecoder.TrackType.NONE;
		subType = TrackHandler.SubType.None;
		pieceData = null;
		// A forced piece does not consume a file piece; the file is read again on the next call.
		if (forcedNextPiece != LevelDecoder.TrackType.NONE) {
			nextPieceType = forcedNextPiece;
		} else if (PiecesFromFileLeft) {
			pieceData = LevelDecoder.Loader.levelToLoad.GetNextTrackPiece (trackNumber);
			if (pieceData == null) {
				OnPiecesFromFileEnded ();
			} else {
				nextPieceType = pieceData.Type;
			}
		}

		// Forced and file types skip this block. Without piece sets, random levels always get
		// STRAIGHT.
		if (nextPieceType == LevelDecoder.TrackType.NONE && EnvironmentState.Instance.GeneratingAtRandom ()) {
			if (usePieceSets) {
				if (PrioritizeThemeChange) {
					nextPieceType = CheckForThemeChange ();
				}

				if (PrioritizeEncounterPiece && nextPieceType == LevelDecoder.TrackType.NONE) {
					nextPieceType = CheckForEncounter (randomizer);
				}

				if (PrioritizeMythionPiece && nextPieceType == LevelDecoder.TrackType.NONE) {
					nextPieceType = CheckForMythionPiece (out subType);
				}

				if (nextPieceType == LevelDecoder.TrackType.NONE && pieceQueue.Count > 0) {
					pieceData = pieceQueue.Dequeue ();
					nextPieceType = pieceData.Type;
				}

				if (!PrioritizeThemeChange && nextPieceType == LevelDecoder.TrackType.NONE) {
					nextPieceType = CheckForThemeChange ();
				}

				if (!PrioritizeEncounterPiece && nextPieceType == LevelDecoder.TrackType.NONE) {
					nextPieceType = CheckForEncounter (randomizer);
				}

				if (!PrioritizeMythionPiece && nextPieceType == LevelDecoder.TrackType.NONE) {
					nextPieceType = CheckForMythionPiece (out subType);
				}



				// Refills from a new preset set only when the queue is empty and every interval
				// check passed. An empty set yields STRAIGHT.
				if ((pieceQueue.Count == 0) && nextPieceType == LevelDecoder.TrackType.NONE) {
					EnqueueNewPieceSet ();
					if (pieceQueue.Count > 0) {
						pieceData = pieceQueue.Dequeue ();
						nextPieceType = pieceData.Type;
					} else {
						nextPieceType = LevelDecoder.TrackType.STRAIGHT;
					}
				}
			} else {
				nextPieceType = LevelDecoder.TrackType.STRAIGHT;
			}
		}

		// Any encounter type starts an encounter, whichever branch chose it.
		if (TrackHandler.IsEncounter (nextPieceType)) {
			subType = TrackHandler.SubType.EncounterStart;
		}
		return nextPieceType;
	}

	private LevelDecoder.TrackType CheckForThemeChange ()
	{
		if (nextThemeChangeDistance <= EnvironmentState.Instance.EffectiveLevelLength) {
			// Outside themes return an entrance only if the temple theme is unlocked and the level
			// is not Story. Inside themes always exit. The queue is cleared so preset sets restart
			// in the new theme.
			if (themeSwitcher.CurrentThemeToBuild.IsOutsideTheme () &&
			    trackInitializer.IsThemeUnlocked (Theme.ThemeType.JapanTemple) &&
			    LevelDecoder.Loader.levelToLoad.meta.type != LevelDecoder.LevelType.Story) {
				pieceQueue.Clear ();
				return LevelDecoder.TrackType.ENTRANCE;
			} else if (!themeSwitcher.CurrentThemeToBuild.IsOutsideTheme ()) {
				pieceQueue.Clear ();
				return LevelDecoder.TrackType.EXIT;
			}
		}

		return LevelDecoder.TrackType.NONE;
	}

	private LevelDecoder.TrackType CheckForEncounter (System.Random randomizer)
	{
		//Check if the distance for the next encounter has been reached
		if (NextEncounterDistance > 0 && EnvironmentState.Instance.EffectiveLevelLength > NextEncounterDistance
		    && EnvironmentState.CurrentEncounter == null) {
			LevelDecoder.TrackType nextPieceType;
			// Challenge is chosen when a roll of 0 to 99 is under 60, so about 60 percent of the
			// time; communal otherwise. If the theme lacks the rolled type, no new distance is rolled
			// and the next piece tries again.
			nextPieceType = randomizer.Next (0, 100) < ChallengeEncounterProbability ?
				LevelDecoder.TrackType.CHALLENGE : LevelDecoder.TrackType.COMMUNAL;
			if (PieceRules.Instance.ThemeHasEncounter (themeSwitcher.CurrentThemeToBuild.Type, nextPieceType)) {
				RandomizeEncounterDistance ();
				return nextPieceType;
			} //if
		}
		return LevelDecoder.TrackType.NONE;
	}

	private LevelDecoder.TrackType CheckForMythionPiece (out TrackHandler.SubType subType)
	{
		subType = TrackHandler.SubType.None;
		// A mythion piece is a STRAIGHT marked with the MythionPiece subtype, and the next
		// distance is rolled at once.
		if (NextMythionPieceDistance > 0 && EnvironmentState.Instance.EffectiveLevelLength > NextMythionPieceDistance) {
			subType = TrackHandler.SubType.MythionPiece;
			RandomizeMythionPieceDistance ();
			return LevelDecoder.TrackType.STRAIGHT;
		}
		return LevelDecoder.TrackType.NONE;
	}

	private void OnPiecesFromFileEnded ()
	{
		// Marks where file pieces ended and starts both interval timers from the current length.
		PiecesFromFileEndedAt = EnvironmentState.Instance.LevelLength;
		PiecesFromFileLeft = false;
		RandomizeEncounterDistance ();
		RandomizeMythionPieceDistance ();

        // Changes the track list in use once the dare handler reports the level passed its limit.
        if (EnvironmentState.Instance.dareHandler && EnvironmentState.Instance.dareHandler.LevelPassedLimit())
        {
            trackInitializer.SetTrackListToUse(true);
        }
	} //OnPiecesFromFileEnded

	public TrackHandler GetNextTrackPiece (Theme.ThemeType themeType, LevelDecoder.TrackType trackType, TrackHandler.SubType subType)
	{
		TrackHandler track = null;

		string propName = null;
		// Encounter pieces get prop sets by role: EndProps for the last piece, StartProps for the
		// first and DefaultProps between. Other pieces pass null.
		if (subType == TrackHandler.SubType.EncounterEnd) {
			propName = "EndProps";
		} else if (subType == TrackHandler.SubType.EncounterStart) {
			propName = "StartProps";
		} else if (TrackHandler.IsEncounter (trackType)) {
			propName = "DefaultProps";
		}


		track = trackInitializer.GetTrackPiece (themeType, trackType, propName);

		if (track == null) {
			Debug.LogWarningFormat ("Couldn't find track {0} {1}", themeType.ToString (), trackType.ToString ());
			return null;
		} else {
			track.subType = subType;
		}

		return track;
	} //GetNextTrackPiece


	private void SwitchTheme ()
	{
		if (themeSwitcher == null) {
			return;
		}

		// The returned amount extends the distance until the next theme change.
		var switchTheme = themeSwitcher.SwitchTheme (trackNumber);
		nextThemeChangeDistance += switchTheme;
		AudioManager.Instance.AddBackgroundMusicToPlay (themeSwitcher.CurrentThemeToBuild.Type.ToString (), FirstPiece);
	}

	private bool CheckIfEndPiece (int trackNumber)
	{
		if (LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Custom
		    || LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Story) {
			// Only Custom and Story levels end. The end piece is reached when the file has no
			// piece at this track number or the next one.
			if ((LevelDecoder.Loader.levelToLoad.GetNextTrackPiece (trackNumber + 1) == null) || LevelDecoder.Loader.levelToLoad.GetNextTrackPiece (trackNumber) == null) {
				endPieceSpawned = true;
				return true;
			}
		}
		return false;
	}

	private void GetAvailableTracks ()
	{
		trackInitializer.UpdateUnlockedTracks ();
		// Infinite and Challenge levels use the track list selected by true; all others use false.
		if (LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Infinite ||
		    LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Challenge) {
			trackInitializer.SetTrackListToUse (true);
		} else {
			trackInitializer.SetTrackListToUse (false);
		}
	}
} //TrackExpander
