using UnityEngine;
using System;
using SimpleJSON;
using Soldevia;

namespace LevelDecoder
{
	/// <summary>
	/// This describes one planned collectable placement. The power-up type defaults to None and
	/// both flags start false unless the five-argument constructor is used.
	/// </summary>
	public struct CollectableSpawn
	{
		public int amount;
		public float distance;
		public int lane;
		public bool spawned;
		public Collectable.Type type;
		public bool floating;
		public PowerUp.PowerUpType powerupType;

		/// <summary>
		/// This chains to the four-argument constructor first, so floating and spawned are reset
		/// before the power-up type is set.
		/// </summary>
		public CollectableSpawn(int amount, float distance, int lane, Collectable.Type type, PowerUp.PowerUpType powerupType)
			: this(amount, distance, lane, type)
		{
			this.powerupType = powerupType;
		}

		public CollectableSpawn(int amount, float distance, int lane, Collectable.Type type)
		{
			this.amount = amount;
			this.distance = distance;
			this.lane = lane;
			this.type = type;
			this.powerupType = PowerUp.PowerUpType.None;
			this.floating = false;
			this.spawned = false;
		}
	}

	public struct StoryData
	{
		public string text;
		public LevelIntroMenu.Speaker speaker;

		public StoryData(string text, LevelIntroMenu.Speaker speaker)
		{
			this.text = text;
			this.speaker = speaker;
		}

		public void Clear()
		{
			text = string.Empty;
			speaker = LevelIntroMenu.Speaker.None;
		}
	}

	public class Core
	{
		public const int LEVEL_FILE_VERSION = 3;
		const int EncounterPieceLength = 200;

		/// <summary>
		/// This counts track pieces spawned so far, excluding those still held. For example, 10
		/// spawned with 2 held gives 8.
		/// </summary>
		public static int TrackOffset { get { return Encounter.TotalPiecesSpawned - Encounter.HeldEncountersCount; } }
		/// <summary>
		/// This is the track offset times the fixed piece length. An offset of 8 gives 8 * 200 =
		/// 1600.
		/// </summary>
		public static int DistanceOffset { get { return TrackOffset * EncounterPieceLength; } }

		/// <summary>
		/// Initialize the Core. This will init all other parts of the core.
		/// This must be called before anything will work.
		/// </summary>
		public static void Init(bool forceInit = false)
		{
			if (Cloud.Instance != null && Cloud.Instance.challengeData != null)
			{
				// Static state is cleared before a dare loads, so no values from an earlier level
				// leak into it.
				Clear();

				int seed = Cloud.Instance.challengeData.Get<int>("LevelSeed");

				// A seed above 0 loads only metadata and then sets the seed, so generation
				// reproduces the same level. A seed of 0 or below loads the full level data
				// instead.
				parsedLevelData = JSON.Parse(Cloud.Instance.levelData);

				// If there is a seed, we need to sync metadata to generate the same level
				if (seed > 0)
				{
					Loader.LoadLevelMetaData(parsedLevelData);
					Loader.levelToLoad.Seed = seed;
				}
				else
				{
					Loader.LoadLevelData(parsedLevelData);
				}
				EnvironmentState.Instance.InitDare();

				InGameGUI.Instance.Init();
			}

			// These run on every Init, including right after a dare load. Whether that undoes the
			// loaded level depends on Init honouring forceInit, which is false by default.
			Saver.Init(forceInit);
			Loader.Init(forceInit);
		}

		public static void Clear()
		{
			// Clear all static stuff

			// These reset all values explictly.  There's no telling what a level file may include or
			// leave out, so best to just clear everything out before a level loads.
			Saver.Init(true);
			// Both are forced, so they reinitialise even if they were already set up.
			Loader.Init(true);
		}

		// For when you restart a level
		public static void Reset()
		{
			// Spawns are cleared before reloading, so a restart does not add duplicate
			// collectables. This reuses the last parsed data, which must already be set.
			Loader.levelToLoad.collectableSpawns.Clear();
			Loader.LoadCollectables(parsedLevelData);
		}

		/// <summary>
		/// Parses the chapter and level numbers from a level file name.
		/// </summary>
		public static bool ParseChapterAndStoryFromFile(string fileName, out int chapter, out int level)
		{
			chapter = -1;
			level = -1;

			string[] split = fileName.Split('-');
			if (split.Length == 2)
			{
				// Only a single digit is read on each side of the dash. "Story/1-2" gives chapter
				// 1 and level 2, but chapter 12 would be read as 2. Input with exactly one dash
				// but non-digit characters at those spots makes int.Parse throw, and an empty side
				// makes the indexing throw.
				char chapterChar = split[0][split[0].Length - 1];
				char levelChar = split[1][0];

				chapter = int.Parse(chapterChar.ToString());
				level = int.Parse(levelChar.ToString());
			}

			// This returns false when the name does not split into exactly two parts, since
			// chapter and level then stay at -1.
			return chapter >= 0 && level >= 0;
		}

		public static bool ParseLevelData(string levelFilePath)
		{
			TextAsset levelAsset = Resources.Load(levelFilePath) as TextAsset;
			// The raw text is stored on Cloud.Instance, so this needs a live instance. A missing
			// asset sets it to null and returns false without parsing.
			Cloud.Instance.levelData = levelAsset != null ? levelAsset.ToString() : null;

			if (Cloud.Instance.levelData != null)
			{
				parsedLevelData = JSON.Parse(Cloud.Instance.levelData);
				Loader.LoadLevelData(parsedLevelData);
				return true;
			}
			return false;
		}
		/// <summary>
		/// This holds the last parsed level, which Reset uses to rebuild collectables on a restart.
		/// </summary>
		static SimpleJSON.JSONNode parsedLevelData;
	}
}
