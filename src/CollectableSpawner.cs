/*
 * Places collectables along a Bezier track path, either from level data for set levels or on a
 * seeded random schedule per collectable type. SpawnCollectables picks the mode and hands each
 * group to SpawnCollectableGroup. That method tests the group spawn by spawn through
 * TestGroupPosition and TryCollectablePosition, trying other lanes and then shifting and shrinking
 * the group until it fits. Obstacle overlap checks along the way either block a spawn or lift it.
 * The last spawn distance and the interval for each type are shared across tracks, so spacing
 * carries over from one track piece to the next. Init and SetSeed must run before any random
 * spawning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Soldevia;
using UnityEngine;

/// <summary>
/// Pulls pooled collectables from a static pool shared across scenes and positions them by lane and
/// distance on the main path.
/// </summary>
public class CollectableSpawner : MonoBehaviour, ISeedable
{
	// Using signed integers for lane calculations

	public class Group
	{
		/// <summary>
		/// Random variations applied to a randomly spawned Mythion group; a field left at -1 means
		/// that variation is not used.
		/// </summary>
		public class Mutations
		{
			public int mythionBundlePoint = -1;
			public int floatPoint = -1;
			public int floatCount = -1;
			public int laneChangePoint = -1;

			/// <summary>
			/// Draws one number rand and picks at most one layout branch. With rand at or below 0.1
			/// and at least 6 items, two consecutive items float: for amount 8, floatPoint =
			/// Next(0, 6) gives 0 to 5. With rand up to 0.5 and at least 6 items, the lane shifts
			/// at an index from 2 up to amount - 3. With rand up to 0.6, the whole group floats.
			/// </summary>
			public Mutations(System.Random randomizer, Group group)
			{
				double rand = randomizer.NextDouble();
				if (rand <= MythionGroupFloatProbability)
				{
					if (group.data.amount >= GroupMutationMinSize)
					{
						floatPoint = randomizer.Next(0, group.data.amount - GroupPartialFloatCount);
						floatCount = GroupPartialFloatCount;
					}
				}
				else if (rand <= 0.5f)
				{
					if (group.data.amount >= GroupMutationMinSize)
					{
						laneChangePoint = randomizer.Next(2, group.data.amount - GroupPartialFloatCount);
					}
				}
				else if (rand <= 0.6f)
				{
					floatPoint = 0;
					floatCount = group.data.amount;
				}
				// The bundle test reuses rand. For a group of 10 the chance is 1 - 0.995^10, about
				// 0.049, so a bundle only appears when rand is also low enough to have taken the
				// first branch. This holds for any amount up to 21.
				if (group.data.type == Collectable.Type.Mythion)
				{
					float prob = 1f - Mathf.Pow(1f - MythionBundleProbability, group.data.amount);
					if (rand <= prob)
					{
						mythionBundlePoint = randomizer.Next(0, group.data.amount);
					}
				}
			}
		}

		/// <summary>
		/// Lane, distance, amount and type of the group; the spawning code edits these while it
		/// searches for a position that fits.
		/// </summary>
		public LevelDecoder.CollectableSpawn data;
		/// <summary>
		/// One entry per item, filled in order by TestGroupPosition; trailing entries stay null if
		/// the group was cut short.
		/// </summary>
		public Spawn[] spawns;
		public float lift;
		public bool floating;
		public bool randomSpawn;
		public Mutations mutations;
		/// <summary>
		/// Index of the first item that could not be placed, or -1 when every tested item fit.
		/// </summary>
		public int spawnFailPosition = -1;

		// For set spawns
		public Group(LevelDecoder.CollectableSpawn spawnData)
		{
			data = spawnData;
			spawns = new Spawn[data.amount];
		}

		// For RemainingCollectablesMode
		public Group(LevelDecoder.CollectableSpawn spawnData, GameObject[] collectableObjects)
		{
			data = spawnData;
			spawns = new Spawn[collectableObjects.Length];
			for (int i = 0; i < spawns.Length; i++)
			{
				spawns[i] = new Spawn(this);
				spawns[i].collectableScript = collectableObjects[i].GetComponent<Collectable>();
			}
		}

		// For Spin powerup spawning
		public Group(int amount, float distance, int lane, Collectable.Type type, PowerUp.PowerUpType powerupType)
			: this(amount, distance, lane, type)
		{
			data.powerupType = powerupType;
		}

		// For Mythion group spawn
		public Group(int amount, float distance, int lane, Collectable.Type type)
		{
			data.amount = amount;
			data.distance = distance;
			data.lane = lane;
			data.type = type;
			if (data.type == Collectable.Type.PowerUp)
			{
				data.powerupType = PowerUp.PowerUpType.Spiral;
			}
			else
			{
				data.powerupType = PowerUp.PowerUpType.None;
			}
			spawns = new Spawn[data.amount];
		}
	}

	/// <summary>
	/// Placement state for a single collectable. lift raises it above obstacles, laneOffset shifts
	/// it sideways within its lane, and collectableScript is the pooled object, or null when
	/// nothing could be placed.
	/// </summary>
	public class Spawn
	{
		public float lift;
		public bool floating;
		public Vector3 position;
		public Collectable collectableScript;
		public Group group;
		public float distance;
		public int lane;
		public float laneOffset;
		public Collectable.Type type;
		public PowerUp.PowerUpType powerupType;
		public bool canSpawn = true;

		// For set spawns
		public Spawn(Group group)
		{
			this.group = group;
			distance = group.data.distance;
			lane = group.data.lane;
			type = group.data.type;
			powerupType = group.data.powerupType;
			floating = group.data.floating;
		}

		// For RemainingCollectablesMode
		public Spawn()
		{
			powerupType = PowerUp.PowerUpType.None;
		}
	}

	private const bool DrawDebugSpheres = true;
	public const float DefaultFloatHeight = 2.5f;
	public const float PowerupFloatHeight = 5f;
	public const float FloatingInAirHeight = 10f;
	/// <summary>
	/// Chance per collectable; the group chance is derived from it in Mutations.
	/// </summary>
	private const float MythionBundleProbability = .005f;
	private const float MythionGroupFloatProbability = .1f;
	private const float GroupPartialFloatProbability = .1f;
	/// <summary>
	/// Number of items that float in a partial float, and the margin kept from the end of a group
	/// when picking a mutation index.
	/// </summary>
	private const int GroupPartialFloatCount = 2;
	private const float GroupLaneChangeProbability = .4f;
	/// <summary>
	/// Groups smaller than this never get partial float or lane change mutations.
	/// </summary>
	private const int GroupMutationMinSize = 6;

	// How frequently collectables will spawn
	// Coordinated with GetCollectableGroupAmount(), minimum interval needs to make time to pick up and keep amount from 2 to 3
	private readonly Dictionary<Collectable.Type, float> minGroupSpawnInterval = new Dictionary<Collectable.Type, float>()
	{
		{ Collectable.Type.Mythion, 120f },
		{ Collectable.Type.StoryFragment, 2000f },
		{ Collectable.Type.PowerUp, 4000f }
	};
	/// <summary>
	/// A new interval is drawn between the min and max entry for a type. Types missing from these
	/// tables are not spawned at random and never get a new interval.
	/// </summary>
	private readonly Dictionary<Collectable.Type, float> maxGroupSpawnInterval = new Dictionary<Collectable.Type, float>()
	{
		{ Collectable.Type.Mythion, 200f },
		{ Collectable.Type.StoryFragment, 5000f },
		{ Collectable.Type.PowerUp, 8000f }
	};

	/// <summary>
	/// Static so the pool, and the container created in Init, outlive scene loads.
	/// </summary>
	private static CollectablePool collectablePool;

	private float spawnOffset;
	[HideInInspector]
	public int[] totalSpawnedCollectables;

	/// <summary>
	/// Per type, indexed by (int)Collectable.Type: the distance of the last placed item, updated
	/// for each item in TestGroupPosition. Random scheduling adds the type's interval to it.
	/// </summary>
	private float[] lastCollectableSpawnDistances;
	/// <summary>
	/// Per type, the gap left between the last spawn and the end of a track; it is restored after
	/// an encounter so spacing continues across it.
	/// </summary>
	private float[] savedDistanceOffsets;
	private float[] groupSpawnIntervals;

	/// <summary>
	/// Debug positions drawn as gizmos: red blocked, blue lifted, green plain.
	/// </summary>
	private Dictionary<Color, List<Vector3>> testSpheres;

	/// <summary>
	/// Bit mask of the "Obstacles" layer only, used by every overlap query here.
	/// </summary>
	private static LayerMask collectableCollisionMask = ((1 << LayerMask.NameToLayer("Obstacles")));
	/// <summary>
	/// Lanes from -2 to 2 that the current track piece allows; it is replaced by SetUsableLanes and
	/// by SpiralMythion groups.
	/// </summary>
	private List<int> usableLanes;

	private LevelDecoder.LevelType levelType;
	private float maxSpawnDistance;

	private TrackHandler nextTrack;
	private TrackHandler currentTrack;
	private bool firstRandomSpawn = true;

	/// <summary>
	/// Seeded in SetSeed so random layouts repeat for the same seed.
	/// </summary>
	private System.Random collectableRandom;
	int activeChallengeId = 0;

	private void Update()
	{
		collectablePool.RotateMythions();
	}

	public void Init()
	{
		// Arrays are sized to the enum's member count so they can be indexed with
		// (int)Collectable.Type.
		spawnOffset = 0f;
		firstRandomSpawn = true;
		int length = Enum.GetValues(typeof(Collectable.Type)).Length;
		lastCollectableSpawnDistances = new float[length];
		totalSpawnedCollectables = new int[length];
		groupSpawnIntervals = new float[length];
		savedDistanceOffsets = new float[length];

		// The run stats are one-based and the lookup takes zero-based indices.
		Quest activeChallenge = LevelData.GetActiveChallenge(PlayerRunStats.mythology - 1, PlayerRunStats.chapter - 1, PlayerRunStats.level - 1);
		if (activeChallenge != null)
		{
			activeChallengeId = activeChallenge.ID;
		}

		// The pool and its container are created only once; later Init calls reuse them.
		if (collectablePool == null)
		{
			GameObject collObjectContainer = Instantiate(ResourceManager.Instance.GetResource <GameObject>("prefabs/Collectables"));
			collObjectContainer.name = "Collectables";
			DontDestroyOnLoad(collObjectContainer);

			collectablePool = new CollectablePool();
			collectablePool.Init();
		}

		testSpheres = new Dictionary<Color, List<Vector3>>()
		{
			{ Color.blue, new List<Vector3>() },
			{ Color.red, new List<Vector3>() },
			{ Color.yellow, new List<Vector3>() },
			{ Color.green, new List<Vector3>() }
		};
	}

	/// <summary>
	/// Must run before any random spawn; every random choice here except the lane picked by
	/// SpawnCollectablesAtCurrentDistance uses this generator.
	/// </summary>
	public void SetSeed(int seed)
	{
		collectableRandom = new System.Random(seed);
	}

	private void OnDrawGizmos()
	{
		if (testSpheres == null)
		{
			return;
		}
		// Each gizmo pass removes at most one old point from a list longer than 28, so the lists
		// shrink slowly back toward that size.
		foreach (KeyValuePair<Color, List<Vector3>> sphere in testSpheres)
		{
			Gizmos.color = sphere.Key;
			foreach (Vector3 pos in sphere.Value)
			{
				Gizmos.DrawSphere(pos, 4f);
			}
			if (sphere.Value.Count > 28)
			{
				sphere.Value.RemoveAt(0);
			}
		}
	}

	/// <summary>
	/// Entering the level scene resets spawn state; leaving it hides every pooled collectable.
	/// </summary>
	private void OnLevelWasLoaded(int level)
	{
		if (level == GameSettings.Scenes.Level)
		{
			Init();
		}
		else
		{
			collectablePool.DeactivateAllCollectables();
		}
	}

	public void SetLevelType(LevelDecoder.LevelType levelType)
	{
		this.levelType = levelType;
	}

	/// <summary>
	/// Reset to zero at the end of each SpawnRandomCollectables pass.
	/// </summary>
	public void IncreaseSpawnOffset(float distance)
	{
		spawnOffset += distance;
	}

	/// <summary>
	/// Stores the current and next track so TestGroupPosition can spill a group onto the next piece
	/// past maxSpawnDistance.
	/// </summary>
	public IEnumerator SpawnCollectables(TrackHandler track, TrackHandler nextTrack, bool random, bool delay)
	{
		if (track != null)
		{
			SetUsableLanes(track);

			this.nextTrack = nextTrack;
			this.currentTrack = track;
			maxSpawnDistance = track.endDistance;
			// On the first random track, each type gets an interval and its last spawn distance is
			// set to the track start, so the first group lands one interval into the track.
			if (firstRandomSpawn && random)
			{
				foreach (KeyValuePair<Collectable.Type, float> entry in minGroupSpawnInterval)
				{
					groupSpawnIntervals[(int)entry.Key] = GetNewInterval(entry.Key);
				}
				for (int i = 0; i < lastCollectableSpawnDistances.Length; i++)
				{
					lastCollectableSpawnDistances[i] = track.startDistance;
				}
				firstRandomSpawn = false;
			}

			if (random)
			{
				yield return StartCoroutine(SpawnRandomCollectables(track, delay));
			}
			else
			{
				yield return StartCoroutine(SpawnSetCollectables(track, delay));
			}
		}
	}

	/// <summary>
	/// A lane of -3 means none was given; a lane from -2 to 2 is then picked with Unity's unseeded
	/// Random. This relies on currentTrack having been set by an earlier SpawnCollectables call.
	/// </summary>
	public IEnumerator SpawnCollectablesAtCurrentDistance(Collectable.Type collectableType, int amount, float distanceFromPlayer, int lane = -3, float lift = 0f)
	{
		if (lane == -3)
		{
			lane = UnityEngine.Random.Range(-2, 3);
		}
		float distance = PlayerMovement.Instance.Distance + distanceFromPlayer;
		SetUsableLanes(currentTrack);
		nextTrack = currentTrack.NextPiece;
		maxSpawnDistance = currentTrack.endDistance;
		Group group = new Group(amount, distance, lane, collectableType);
		group.lift = lift;
		yield return StartCoroutine(SpawnCollectableGroup(group, currentTrack, false));
	}

	public void SpawnCollectableAtDistance(Collectable.Type colType, float distance, int lane, float laneOffset = 0f, float lift = 0f, bool skipCollisionCheck = false)
	{
		// A lone Spawn with no group, so TestGroupPosition and its lane rules are not used.
		Spawn spawn = new Spawn();
		spawn.lane = lane;
		spawn.distance = distance;
		spawn.lift = lift;
		spawn.type = colType;
		spawn.canSpawn = true;
		spawn.laneOffset = laneOffset;

		// StartCoroutine runs TryCollectablePosition up to its first yield right away, so
		// collectableScript is already set when the next line checks it.
		StartCoroutine(TryCollectablePosition(spawn, false, skipCollisionCheck));
		if (spawn.collectableScript != null)
		{
			// When the collision check runs with a positive lift, CheckSphereCollision has already
			// added the lift to the position. This translate only applies lift when that step did
			// not.
			spawn.collectableScript.transform.Translate(Vector3.up * (skipCollisionCheck || lift <= 0f ? lift : 0f));
			ActivateCollectable(spawn);
		}
	}

	/// <summary>
	/// Only Mythions come in multi-item groups; every other type spawns singly.
	/// </summary>
	private int GetCollectableGroupAmount(Collectable.Type colType)
	{
		int amount = 1;
		if (colType == Collectable.Type.Mythion)
		{
			amount = (int)MathFunc.GaussianRandom(3f, 10f, collectableRandom.Next());
		}
		return amount;
	}

	/// <summary>
	/// Walks types from the highest enum value down, and for each type spawns groups every interval
	/// until the next spawn would pass the track end. Power-ups are held back around encounter and
	/// DEMIGOD pieces.
	/// </summary>
	private IEnumerator SpawnRandomCollectables(TrackHandler track, bool delay)
	{
		bool lastPieceWasEncounter = track.LastPiece != null && track.LastPiece.IsEncounter();
		bool nextPieceIsEncounter = track.NextPiece != null && track.NextPiece.IsEncounter();
		bool lastPieceWasDemigod = track.LastPiece != null && track.LastPiece.trackPieceType == LevelDecoder.TrackType.DEMIGOD;
		bool nextPieceIsDemigod = track.NextPiece != null && track.NextPiece.trackPieceType == LevelDecoder.TrackType.DEMIGOD;

		for (int i = Enum.GetValues(typeof(Collectable.Type)).Length - 1; i >= 0; i--) // Iterating backwards one time to spawn in reverse order
		{
			Collectable.Type collectableType = (Collectable.Type)i;
			if (!minGroupSpawnInterval.ContainsKey(collectableType))
			{
				continue;
			}
            if (collectableType == Collectable.Type.PowerUp)
            {
                if (nextPieceIsEncounter || nextPieceIsDemigod || track.trackPieceType == LevelDecoder.TrackType.DEMIGOD)
                {
                    continue;
                }
                else if (lastPieceWasEncounter || lastPieceWasDemigod)
                {
                    // Only when the power-up is overdue: it is placed 30 to 59 units into the
                    // first piece after an encounter.
                    if (lastCollectableSpawnDistances[i] + groupSpawnIntervals[i] < track.startDistance)
                    {
                        lastCollectableSpawnDistances[i] = track.startDistance + collectableRandom.Next(30, 60);
                    }
                }
            }
			else if (lastPieceWasEncounter && savedDistanceOffsets[i] > 0)
			{
				lastCollectableSpawnDistances[i] = track.startDistance - savedDistanceOffsets[i];
				savedDistanceOffsets[i] = 0;
			}
			float nextSpawnDistance = lastCollectableSpawnDistances[i] + groupSpawnIntervals[i];

			// A power-up is skipped for this track if fewer than 335 units would remain before the
			// next encounter.
			if (collectableType == Collectable.Type.PowerUp && (EnvironmentState.Instance.TrackExpander.NextEncounterDistance - nextSpawnDistance) < 335f)
			{
				continue;
			}

			while (nextSpawnDistance < track.endDistance)
			{
				// Spawning pauses while the player is not alive.
				while (PlayerController.IsAlive != PlayerController.LiveState.Alive)
				{
					yield return null;
				}

				if (nextSpawnDistance < track.startDistance)
				{
					nextSpawnDistance = track.startDistance;
				}

				// On EXIT pieces nothing spawns in the first 45 units; such spawns are moved 45 to
				// 59 units in.
				if (track.trackPieceType == LevelDecoder.TrackType.EXIT && nextSpawnDistance < track.startDistance + 45)
				{
					nextSpawnDistance = track.startDistance + collectableRandom.Next(45, 60);
				}

				int lane = usableLanes[collectableRandom.Next(0, usableLanes.Count)];
				int amount = GetCollectableGroupAmount(collectableType);
				Group collectableGroup = new Group(amount, nextSpawnDistance, lane, collectableType);
				collectableGroup.randomSpawn = true;
				yield return StartCoroutine(SpawnCollectableGroup(collectableGroup, track, false));

				// Recomputed from the last spawn distance, which TestGroupPosition or the failure
				// path in SpawnCollectableGroup moved forward; that is what moves this loop on.
				nextSpawnDistance = lastCollectableSpawnDistances[i] + groupSpawnIntervals[i];
			}
			if (collectableType != Collectable.Type.PowerUp)
			{
				if (lastCollectableSpawnDistances[i] < track.endDistance)
				{
					savedDistanceOffsets[i] = track.endDistance - lastCollectableSpawnDistances[i];
				}
			}
		}
		spawnOffset = 0f;

		yield return null;
	}

	private IEnumerator SpawnSetCollectables(TrackHandler track, bool delay)
	{
		for (int i = 0; i < Enum.GetNames(typeof(Collectable.Type)).Length; i++)
		{
			// Level data is queried per type with the track end distance cut to an int.
			List<LevelDecoder.CollectableSpawn> spawns = LevelDecoder.Loader.levelToLoad.GetCollectablesAtDistance((Collectable.Type)i, (int)track.endDistance);
			for (int j = 0; j < spawns.Count; j++)
			{
				Group group = new Group(spawns[j]);
				yield return StartCoroutine(SpawnCollectableGroup(group, track, false));
				if (EnvironmentState.Stopped)
				{
					yield break;
				}
			}
		}
	}

	/// <summary>
	/// Tries the group's lane first, then the other usable lanes in random order. Once every lane
	/// has failed, it moves the group forward and shrinks it, up to three times, then gives up. On
	/// an encounter track it stops after one test and does not activate the group.
	/// </summary>
	private IEnumerator SpawnCollectableGroup(Group group, TrackHandler track, bool skipCollisionCheck = false)
	{
		if (group.data.type == Collectable.Type.SpiralMythion)
		{
			usableLanes = new List<int>() { -2, -1, 0, 1, 2 };
		}
		List<int> lanesNotTested = new List<int>(usableLanes);
		int failCount = 0;

		while (lanesNotTested.Count > 0)
		{
			lanesNotTested.Remove(group.data.lane);
			// Mutations are drawn again for every lane tried, so each attempt may have a different
			// layout.
			if (group.randomSpawn && group.data.type == Collectable.Type.Mythion)
			{
				group.mutations = new Group.Mutations(collectableRandom, group);
			}

			yield return StartCoroutine(TestGroupPosition(group, skipCollisionCheck));

			if (track.IsEncounter())
			{
				break;
			}
			if (group.spawnFailPosition == -1 && group.spawns.Length > 0)
			{
				SpawnGroup(group, track);
				break;
			}
			else if (lanesNotTested.Count > 0)
			{
				group.data.lane = lanesNotTested[collectableRandom.Next(0, lanesNotTested.Count)];
			}
			else if (failCount < 3)
			{
				lanesNotTested = new List<int>(usableLanes);
				OnGroupTestFailed(group);
				failCount++;
			}
			else
			{
                Debug.LogError("Spawn failed for " + group.data.type + " at " + group.data.distance + " " + MainBezierController.Instance.path.GetPositionByDistance(group.data.distance));
				// Moves the schedule past the failed spot so the random spawn loop can go on.
				lastCollectableSpawnDistances[(int)group.data.type] = group.data.distance;
				break;
			}
		}

		yield return null;
	}

	/// <summary>
	/// Moves the group past the item that failed. If it failed at index 3, the group moves 4 spawn
	/// intervals forward. The amount shrinks by one but never below 2. Mutations are drawn again
	/// for the new size.
	/// </summary>
	private void OnGroupTestFailed(Group group)
	{
		group.data.distance += Collectable.SINGLE_SPAWN_INTERVAL * (group.spawnFailPosition + 1);
		if (group.data.amount > 2)
		{
			group.data.amount--;
		}
		if (group.mutations != null)
		{
			group.mutations = new Group.Mutations(collectableRandom, group);
		}
	}

	/// <summary>
	/// Activates each placed item and its children, counts it, attaches the group to the track,
	/// then draws the type's next interval.
	/// </summary>
	private void SpawnGroup(Group group, TrackHandler track)
	{
		foreach (Spawn spawn in group.spawns)
		{
			if (spawn == null || spawn.collectableScript == null)
			{
				continue;
			}
			Transform trans = spawn.collectableScript.transform;
			trans.gameObject.SetActive(true);
			if (group.data.type == Collectable.Type.PowerUp && group.data.powerupType == PowerUp.PowerUpType.Spiral)
			{
				// A Spiral power-up adds 100 to the Mythion count.
				totalSpawnedCollectables[(int)Collectable.Type.Mythion] += 100;
			}
			for (int i = 0; i < trans.childCount; i++)
			{
				trans.GetChild(i).gameObject.SetActive(true);
			}
			totalSpawnedCollectables[(int)group.data.type]++;
		}
		SetCollectablesToTrack(group, track);
		float newGroupInterval = GetNewInterval(group.data.type);
		if (newGroupInterval > 0)
		{
			groupSpawnIntervals[(int)group.data.type] = newGroupInterval;
		}
	}

	/// <summary>
	/// Returns -1 for types without interval entries. Random.Next excludes the upper bound, so
	/// Mythions get 120 to 199.
	/// </summary>
	private float GetNewInterval(Collectable.Type type)
	{
		if (!minGroupSpawnInterval.ContainsKey(type) || !maxGroupSpawnInterval.ContainsKey(type))
		{
			return -1;
		}
		return collectableRandom.Next((int)minGroupSpawnInterval[type], (int)maxGroupSpawnInterval[type]);
	}

	/// <summary>
	/// Only on STRAIGHT pieces: fills all five lanes with 18 Mythions each, starting 10 units into
	/// the piece, with collision checks skipped.
	/// </summary>
	public IEnumerator SpawnMythionPieceMythions(TrackHandler straightTrack)
	{
		if (straightTrack == null || straightTrack.trackPieceType != LevelDecoder.TrackType.STRAIGHT)
		{
			yield break;
		}
		else
		{
			SetUsableLanes(straightTrack);
			currentTrack = straightTrack;
			maxSpawnDistance = straightTrack.endDistance;

			for (int lane = -2; lane <= 2; lane++)
			{
				Group mythionGroup = new Group(6 * 3, currentTrack.startDistance + FloatingInAirHeight, lane, Collectable.Type.Mythion);

				yield return StartCoroutine(SpawnCollectableGroup(mythionGroup, currentTrack, true));

				yield return null;
			}

			yield return null;
		}
	}

	public void SpawnCollectableAtPosition(Collectable.Type collectableType, Vector3 position)
	{
		var availableCollectable = collectablePool.GetAvailableCollectable(collectableType, PowerUp.PowerUpType.None);
		GameObject collectable = availableCollectable != null ? availableCollectable.gameObject : null;
		if (collectable != null)
		{
			collectable.transform.position = position;
			collectable.SetActive(true);
		}
	}

	/// <summary>
	/// On other pieces, activeLanes index 0 to 4 maps to lanes -2 to 2. Removing from the back
	/// keeps the earlier indices valid. For example, [true, false, true, true, false] leaves {-2,
	/// 0, 1}.
	/// </summary>
	private void SetUsableLanes(TrackHandler track)
	{
		if (track.trackPieceType == LevelDecoder.TrackType.TRIPLEJUMP)
		{
			usableLanes = track.CrossingLanes;
		}
		else
		{
			usableLanes = new List<int>() { -2, -1, 0, 1, 2 };
			for (int i = track.activeLanes.Length - 1; i >= 0; i--)
			{
				if (!track.activeLanes[i])
				{
					usableLanes.RemoveAt(i);
				}
			}
		}
	}

	private void SetCollectablesToTrack(Group group, TrackHandler track)
	{
		if (track == null)
		{
			Debug.LogError("Trying to set collectables to null track");
		}
		foreach (Spawn spawn in group.spawns)
		{
			if (spawn != null && spawn.collectableScript != null)
			{
				spawn.collectableScript.SetToTrack(track);
			}
		}
	}

	/// <summary>
	/// Builds the spawns one SINGLE_SPAWN_INTERVAL apart. It stops at the first item that cannot be
	/// placed and records its index in spawnFailPosition. It also stops, without marking a failure,
	/// when the group runs into an encounter or Mythion piece, which leaves the remaining entries
	/// null.
	/// </summary>
	private IEnumerator TestGroupPosition(Group group, bool skipCollisionCheck)
	{
		group.spawns = new Spawn[group.data.amount];
		group.spawnFailPosition = -1;
		int lane = group.data.lane;
		float distance = group.data.distance;

		int laneOffset = 0;
		int i = 0;
		while (i < group.data.amount)
		{
			if (distance > maxSpawnDistance)
			{
				if (nextTrack != null && currentTrack != nextTrack)
				{
					if (!nextTrack.IsEncounter() && nextTrack.subType != TrackHandler.SubType.MythionPiece)
					{
						SetUsableLanes(nextTrack);
					}
					else
					{
                        break;
                    }
				}
			}
			Spawn spawn = new Spawn(group);
			if (group.mutations != null)
			{
				if (group.mutations.floatPoint >= 0)
				{
					if (i >= group.mutations.floatPoint && i < group.mutations.floatPoint + group.mutations.floatCount)
					{
						spawn.floating = true;
					}
				}
				else if (i == group.mutations.laneChangePoint)
				{
					// The lane shift moves one lane inward at an edge; for example lane 2 becomes
					// 1. Otherwise it moves one lane left or right at random.
					if (lane + laneOffset + 1 > 2)
					{
						laneOffset--;
					}
					else if (lane + laneOffset - 1 < -2)
					{
						laneOffset++;
					}
					else
					{
						laneOffset += collectableRandom.Next(0, 2) * 2 - 1;
					}
				}
				if (i == group.mutations.mythionBundlePoint)
				{
					spawn.type = Collectable.Type.MythionBundle;
				}
			}
			spawn.distance = distance;
			// Candidates are the planned lane and then its two neighbours in random order. Any
			// that are not usable, or more than one lane from the previous item, are dropped,
			// walking backward so RemoveAt keeps later indices valid.
			List<int> possibleLanes = new List<int>();
			possibleLanes.Add(lane + laneOffset);
			int signedOne = collectableRandom.Next(0, 2) * 2 - 1;
			possibleLanes.Add(lane + laneOffset + signedOne);
			possibleLanes.Add(lane + laneOffset - signedOne);
			for (int j = possibleLanes.Count - 1; j >= 0; j--)
			{
				int ln = possibleLanes[j];
				if (!usableLanes.Contains(ln))
				{
					possibleLanes.RemoveAt(j);
				}
				else if (i > 0)
				{
					if (Mathf.Abs(group.spawns[i - 1].lane - ln) > 1)
					{
						possibleLanes.RemoveAt(j);
					}
				}
			}

			if (group.lift > 0f)
			{
				spawn.lift = group.lift;
			}
			// The first candidate lane that yields a pooled collectable wins.
			for (int j = 0; j < possibleLanes.Count; j++)
			{
				spawn.lane = possibleLanes[j];
				yield return StartCoroutine(TryCollectablePosition(spawn, true, skipCollisionCheck));
				if (spawn.collectableScript != null)
				{
					break;
				}
			}
			if (spawn.collectableScript == null)
			{
				group.spawnFailPosition = i;
				break;
			}
			else if (i > 0 && !CheckSubsequentSpawnRule(spawn, group.spawns[i - 1]))
			{
				group.spawnFailPosition = i;
				break;
			}

			// Updated for each placed item, so the random schedule measures from the last item of
			// the group.
			lastCollectableSpawnDistances[(int)group.data.type] = distance;
			group.spawns[i] = spawn;
			distance += Collectable.SINGLE_SPAWN_INTERVAL;
			i++;
		}
	}

	/// <summary>
	/// Consecutive items in different lanes must share floating state and have lifts within 0.1 of
	/// each other; items in the same lane always pass.
	/// </summary>
	private bool CheckSubsequentSpawnRule(Spawn s1, Spawn s2)
	{
		if (s1.lane != s2.lane)
		{
			if (Mathf.Abs(s1.lift - s2.lift) > .1f)
			{
				return false;
			}
			if (s1.floating != s2.floating)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Computes the path position, runs the obstacle checks unless skipped, then takes a pooled
	/// collectable. collectableScript is null when the spot is blocked or the pool has none
	/// available.
	/// </summary>
	private IEnumerator TryCollectablePosition(Spawn spawn, bool delay, bool skipCollisionCheck = false)
	{
		spawn.position = CalculateCollectablePosition(spawn);
		spawn.canSpawn = true;

		if (!skipCollisionCheck)
		{
			CheckSphereCollision(spawn, delay);
		}

		if (spawn.canSpawn)
		{
			Collectable availableCollectable = collectablePool.GetAvailableCollectable(spawn);
			spawn.collectableScript = availableCollectable;
			if (spawn.collectableScript != null)
			{
				spawn.collectableScript.transform.position = spawn.position;
				spawn.collectableScript.spawnDistance = spawn.distance;

				if (spawn.type == Collectable.Type.PowerUp)
				{
					// Power-ups are turned to face along the path at their distance.
					Vector3 rotation = MainBezierController.Instance.path.GetRotationAtDistance(spawn.distance);

					spawn.collectableScript.transform.rotation = Quaternion.LookRotation(rotation);
				}
			}
		}
		else
		{
			spawn.collectableScript = null;
		}
		yield return null;
	}

	/// <summary>
	/// The far check can forbid the spawn or raise its lift. The near check is skipped for floating
	/// items. The final lift is added to the position here and nowhere else in this path.
	/// </summary>
	private void CheckSphereCollision(Spawn spawn, bool delay)
	{
		CheckAndApplyFarCollision(spawn);

		if (spawn.canSpawn)
		{
			if (!spawn.floating)
			{
				CheckAndApplyNearCollision(spawn);
			}
			if (spawn.lift > 0)
			{
				testSpheres[Color.blue].Add(spawn.position);
				spawn.position += Vector3.up * spawn.lift;
			}
			else
			{
				testSpheres[Color.green].Add(spawn.position);
			}
		}
		else
		{
			testSpheres[Color.red].Add(spawn.position);
		}
	}

	private Vector3 CalculateCollectablePosition(Spawn spawn)
	{
		return CalculateCollectablePosition(MainBezierController.Instance.path, spawn.type, spawn.lane, spawn.laneOffset, spawn.floating, spawn.distance);
	}

	/// <summary>
	/// Lanes are 5 units apart; lane 1 with offset 0 sits 5 units to the path's right. Height is
	/// 2.5, or 5 for power-ups, plus 10 when floating, so a floating power-up sits 15 units up.
	/// </summary>
	public static Vector3 CalculateCollectablePosition(BezierPath path, Collectable.Type type, int lane, float laneOffset, bool floating, float distance)
	{
		float floatHeight = type == Collectable.Type.PowerUp ? PowerupFloatHeight : DefaultFloatHeight;
		float laneOffsetWidth = lane * 5f + laneOffset;
		if (floating)
		{
			floatHeight += FloatingInAirHeight;
		}

		Vector3 lateralDir = GetRightDirectionAtDistance(distance);
		return path.GetPositionByDistance(distance) + laneOffsetWidth * lateralDir + Vector3.up * floatHeight;
	}

	private static Vector3 GetRightDirectionAtDistance(float distance)
	{
		Vector3 rotation = MainBezierController.Instance.path.GetRotationAtDistance(distance);
		// The path direction crossed with up gives the left side in Unity's left-handed axes, so
		// it is negated to get the right.
		return -Vector3.Cross(rotation, Vector3.up).normalized;
	}

	public GameObject GetCollectable(int lane, Collectable.Type collectableType)
	{
		Spawn spawn = new Spawn();
		// Placed 200 units ahead of the player; the same synchronous first step of StartCoroutine
		// lets the result be read on return.
		spawn.distance = PlayerMovement.Instance.Distance + 200f;
		spawn.lane = lane;
		spawn.type = collectableType;

		StartCoroutine(TryCollectablePosition(spawn, false, false));
		return spawn.collectableScript != null ? spawn.collectableScript.gameObject : null;
	}

	public static Collider[] GetFarCollisions(Vector3 position, Collectable.Type collectableType)
	{
		// Mythions check a radius of 7.2; every other type checks 12.
		float radius = collectableType == Collectable.Type.Mythion ? 7.2f : 12f;
		return Physics.OverlapSphere(position, radius, collectableCollisionMask);
	}

	public static Collider[] GetNearCollisions(Vector3 position)
	{
		return Physics.OverlapSphere(position, 2f, collectableCollisionMask);
	}

	private void CheckAndApplyNearCollision(Spawn spawn)
	{
		float lift = GetNearCollisionLift(GetNearCollisions(spawn.position), spawn.lane);
		if (lift > spawn.lift)
		{
			spawn.lift = lift;
		}
	}

	/// <summary>
	/// Returns the highest lift needed over obstacles within 2 units. A matching low obstacle gives
	/// 7.5 and stops. A slope in the lane adds half its collider height and keeps looking, so
	/// several slopes add up. A Platform in the lane or a Pit adds half its height and stops.
	/// </summary>
	public static float GetNearCollisionLift(Collider[] collisions, int lane)
	{
		if (collisions.Length <= 0)
		{
			return 0f;
		}

		float lift = 0f;
		for (int i = 0; i < collisions.Length; i++)
		{
			if (collisions[i].CompareTag("LowObstacle") && LaneMatches(collisions[i].transform, lane))
			{
				lift = 7.5f;
				break;
			}
			if (collisions[i].transform.parent.CompareTag("Slope") && LaneMatches(collisions[i].transform.parent.parent, lane))
			{
				lift += collisions[i].GetComponent<Collider>().bounds.size.y / 2f;
			}
			if (collisions[i].transform.parent.CompareTag("Platform"))
			{
				Platform platform = collisions[i].GetComponent<Platform>();
				if (platform != null && platform.ObstacleType == Theme.ObstacleTypes.Platform && platform.CoversLane(lane))
				{
					lift += collisions[i].GetComponent<Collider>().bounds.size.y / 2f;
					break;
				}
			}
			if (collisions[i].name.Contains("Pit"))
			{
				lift += collisions[i].GetComponent<Collider>().bounds.size.y / 2f;
				break;
			}
		}
		return lift;
	}

	private void CheckAndApplyFarCollision(Spawn spawn)
	{
		float lift;
		if (GetFarCollisionLift(GetFarCollisions(spawn.position, spawn.type), spawn.lane, levelType != LevelDecoder.LevelType.Story, out lift))
		{
			if (lift > spawn.lift)
			{
				spawn.lift = lift;
			}
		}
		else
		{
			spawn.canSpawn = false;
		}
	}

	/// <summary>
	/// Returns false when the spawn must be dropped. Blocking only happens when
	/// allowSpawnPrevention is set, which CheckAndApplyFarCollision does for any level type except
	/// Story. In the same lane, a low obstacle or a Pit1 or Pit3 gives lift 5. A HousePlatform adds
	/// half its height, except in lane 0, where it blocks instead.
	/// </summary>
	public static bool GetFarCollisionLift(Collider[] collisions, int lane, bool allowSpawnPrevention, out float lift)
	{
		lift = 0f;
		if (collisions.Length <= 0)
		{
			return true;
		}

		for (int i = 0; i < collisions.Length; i++)
		{
			if (allowSpawnPrevention)
			{
				if (collisions[i].CompareTag("HighObstacle"))
				{
					if (LaneMatches(collisions[i].transform, lane))
					{
						return false;
					}
					else if (collisions[i].transform.name.Contains("Double") && LaneMatches(collisions[i].transform, (lane - 1)))
					{
						return false;
					}
				}
				if (collisions[i].CompareTag("BloodLeafTree"))
				{
					return false;
				}
				if (collisions[i].CompareTag("Smashable"))
				{
					return false;
				}
			}
			if (collisions[i].CompareTag("LowObstacle") && LaneMatches(collisions[i].transform, lane))
			{
				lift = 5f;
				break;
			}
			if (collisions[i].name.Contains("Pit1") || collisions[i].name.Contains("Pit3"))
			{
				lift = 5f;
				break;
			}
			if (collisions[i].transform.parent.CompareTag("Platform"))
			{
				Platform platform = collisions[i].GetComponent<Platform>();
				if (platform != null && platform.ObstacleType == Theme.ObstacleTypes.HousePlatform && platform.CoversLane(lane))
				{
					if (lane == 0)
					{
						if (allowSpawnPrevention)
						{
							return false;
						}
					}
					else
					{
						lift += collisions[i].GetComponent<Collider>().bounds.size.y / 2f;
						break;
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Reads the first integer in the object's name, minus sign included; for example a name ending
	/// in "-1" means lane -1. A name with no number matches no lane.
	/// </summary>
	public static bool LaneMatches(Transform obstacle, int lane)
	{
		int obstacleLane;
		if (int.TryParse(System.Text.RegularExpressions.Regex.Match(obstacle.name, @"-?\d+").Value, out obstacleLane))
		{
			return obstacleLane == lane;
		}
		return false;
	}

	private void ActivateCollectable(Spawn spawn)
	{
		if (spawn.collectableScript == null)
		{
			return;
		}
		spawn.collectableScript.gameObject.SetActive(true);
		for (int i = 0; i < spawn.collectableScript.transform.childCount; i++)
		{
			spawn.collectableScript.transform.GetChild(i).gameObject.SetActive(true);
		}
	}

	public void ResetAllSpiralCollectables()
	{
		collectablePool.ResetAllSpiralCollectables();
	}
}
