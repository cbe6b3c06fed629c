/*
 * Builds the running track one piece at a time and manages what sits on each piece. On activation
 * it reads this object's mesh vertices, turns and moves them so they continue from the last point
 * of the shared BezierPath, computes handle vectors for each interior vertex, and appends the
 * resulting path points before asking the path to expand. It then sets the piece's start and end
 * distances along the level, places pooled obstacles into obstacle groups found by tag among the
 * parent piece's children, and records which of each group's five lanes are blocked for enemy
 * spawns. FixedUpdate deactivates the piece once the player has passed its end distance plus a
 * shared margin. Deactivating hands the path's calculation start point forward, and the resulting
 * OnDisable call resets enemies, collectables and obstacles. The activation steps must run in
 * order, because each one reads the lists the previous step filled.
 */
using LevelDecoder;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TrackHandler : MonoBehaviour, ISeedable
{
	public enum SubType
	{
		None,
		EncounterStart,
		EncounterEnd,
		MythionPiece
	}

	/// <summary>
	/// Static, so every piece shares one margin; SetDeactivationDistance changes it for all pieces
	/// at once.
	/// </summary>
	public const float DeactivationDistanceDefault = 100f;
	private static float deactivationDistance = DeactivationDistanceDefault;

	private int seed;
	private System.Random _trackRandom;
	/// <summary>
	/// Lazily creates a time-seeded generator whenever the field is null. ResetTrackData nulls it,
	/// so SetSeed must be called again after a reset to get a reproducible sequence.
	/// </summary>
	public System.Random TrackRandom { get { _trackRandom = _trackRandom ?? new System.Random(); return _trackRandom; } private set { _trackRandom = value; } }

	[NonSerialized]
	public SubType subType = SubType.None;
	[SerializeField]
	private GameObject[] props;

	private Transform enemySpawnAreas;
	/// <summary>
	/// Caches the first direct child of the piece tagged EnemySpawnArea. If none exists, the cache
	/// stays null and each read rescans; ResetTrackData clears it.
	/// </summary>
	public Transform EnemySpawnAreas
	{
		get
		{
			if (enemySpawnAreas == null)
			{
				foreach (Transform child in trackPiece)
				{
					if (child.gameObject.CompareTag("EnemySpawnArea"))
					{
						enemySpawnAreas = child;
						break;
					}
				}
			}

			return enemySpawnAreas;
		}
	}

	private Transform _obstacleGroupParent;
	/// <summary>
	/// Caches the first direct child of the piece tagged ObstacleGroup. Its children are the
	/// obstacle groups that groupIndex refers to, in child order.
	/// </summary>
	private Transform ObstacleGroupParent
	{
		get
		{
			if (_obstacleGroupParent == null)
			{
				for (int i = 0; i < trackPiece.childCount; i++)
				{
					if (trackPiece.GetChild(i).CompareTag("ObstacleGroup"))
					{
						_obstacleGroupParent = trackPiece.GetChild(i);
						break;
					}
				}
			}

			return _obstacleGroupParent;
		}
	}

	public Theme.ThemeType TrackTheme
	{
		get
		{
			// The Theme component is read from the grandparent of this object, that is, the parent
			// of the track piece; ThemeType.None is returned when it has none.
			Transform themeObject = transform.parent.parent;
			if (themeObject != null)
			{
				Theme theme = themeObject.GetComponent<Theme>();
				if (theme != null)
				{
					return theme.Type;
				}
			}

			return Theme.ThemeType.None;
		}
	}
	[SerializeField]
	public TrackType trackPieceType;
	[SerializeField]
	public bool[] activeLanes;
	public TrackHandler LastPiece { get; set; }
	public TrackHandler NextPiece { get; set; }

	[NonSerialized]
	public List<MinorEnemy> enemiesInTrack;
	[NonSerialized]
	public List<Collectable> collectablesOnTrack;
	[NonSerialized]
	public List<Transform>[] obstaclesOnTrack;
	/// <summary>
	/// One entry per obstacle group, each holding five flags; flag index 0 to 4 corresponds to
	/// lanes -2 to 2. Inner arrays stay null until ResetObstacleGroup or SetNewObstacles fills
	/// them.
	/// </summary>
	private bool[][] blockedEnemyLanes;

	public int TrackNumber { get; set; }
	public bool IsEndPiece { get { return EndPiece != null; } }
	public LevelEndPiece EndPiece { get; private set; }

	/// <summary>
	/// Distances along the whole level; endDistance is set to startDistance plus the summed path
	/// length once activation finishes.
	/// </summary>
	[HideInInspector] public float startDistance, endDistance;
	private float trackLength;

	public List<int> CrossingLanes { get; set; }

	private bool needsToBeIntroduced = false;
	/// <summary>
	/// Index in BezierPath.Instance.points of this piece's last point; it is handed to
	/// SetCalculationStartPoint when the piece is deactivated.
	/// </summary>
	private int lastPathPointIndex = 0;

	// Lists for the vertices, as well as the three needed control points
	private List<Vector3> vertices;
	private List<Vector3> middlePoints;
	private List<Vector3> controlPoints;
	private List<Vector3> secondControlPoints;

	public BezierPath.PathPoint[] PathPoints { get; private set; }
	public bool WasRandomized { get; set; }

	// Reference to the Mesh for this TrackSegment
	private Mesh mesh;
	private Transform trackPiece;
	private BrokenPieceBuilder trackBuilder;

	private void OnLevelWasLoaded(int scene)
	{
		if (scene != GameSettings.Scenes.Level)
		{
			InactivateObject();
		}
	}

	// Use this for initialization
	void Awake()
	{
		// ActivateWithDelay calls Awake by hand when trackPiece is still null, so this guard stops
		// a second initialisation.
		if (trackPiece != null)
		{
			return;
		}

		trackPiece = transform.parent;
		// A negative value marks the length as not yet computed; GetPathLength fills it on its
		// first call and reuses it after that.
		trackLength = -1f;

		// Get Mesh for this TrackSegment
		mesh = GetComponent<MeshFilter>().mesh;
		vertices = new List<Vector3>();
		middlePoints = new List<Vector3>();
		controlPoints = new List<Vector3>();
		secondControlPoints = new List<Vector3>();

		// Must come after trackPiece is set, because counting obstacle groups reads the
		// ObstacleGroupParent lookup, which scans trackPiece's children.
		InitializeObjectsOnTrackLists();
		ResetTrackData();
		SetActiveLanes();

		trackBuilder = GetComponent<BrokenPieceBuilder>();
	}

	private void SetActiveLanes()
	{
		// Pads the array to five lanes, filling the missing entries with true. For example,
		// {true,false,true} becomes {true,false,true,true,true}; arrays of five or more are left
		// as they are.
		if (activeLanes.Length < 5)
		{
			bool[] newActiveLanes = new bool[5];

			for (int i = 0; i < activeLanes.Length; i++)
			{
				newActiveLanes[i] = activeLanes[i];
			}

			for (int i = activeLanes.Length; i < newActiveLanes.Length; i++)
			{
				newActiveLanes[i] = true;
			}

			activeLanes = newActiveLanes;
		}
	}

	/// <summary>
	/// Encounter pieces report zero obstacle groups, so they get empty arrays here. The inner
	/// blocked-lane arrays are left null at this point.
	/// </summary>
	private void InitializeObjectsOnTrackLists()
	{
		collectablesOnTrack = new List<Collectable>();
		enemiesInTrack = new List<MinorEnemy>();

		// Create a list of Lists for obstacles, where the first index refers to its group and the second refers to the obstacles within the said group
		obstaclesOnTrack = new List<Transform>[GetObstacleGroupAmount()];
		for (int i = 0; i < obstaclesOnTrack.Length; i++)
		{
			obstaclesOnTrack[i] = new List<Transform>();
		}

		blockedEnemyLanes = new bool[obstaclesOnTrack.Length][];
	}

	/// <summary>
	/// Replaces the generator outright, so any draws already made from the old one are discarded.
	/// </summary>
	public void SetSeed(int seed)
	{
		this.TrackRandom = new System.Random(seed);
	}

	/// <summary>
	/// Clearing the cached transforms forces the tag lookups to rescan the next time they are read.
	/// This also runs from OnDisable, so EndPiece is already null by the time a deactivated piece's
	/// code continues.
	/// </summary>
	public void ResetTrackData()
	{
		ResetEnemiesOnTrack();
		ResetCollectablesOnTrack();
		ResetObstaclesOnTrack();

		_obstacleGroupParent = null;
		enemySpawnAreas = null;
		EndPiece = null;
		LastPiece = null;

		startDistance = 0;
		endDistance = 0;
		this.TrackRandom = null;
	}

	/// <summary>
	/// With the default margin and an endDistance of 300, the piece is inactivated once the
	/// player's distance passes 400. The introduction flag stays set until IntroduceElement reports
	/// the element as introduced.
	/// </summary>
	void FixedUpdate()
	{
		// Check whether the piece should be reset (either on begin of game or if player is halfway through next piece)
		if (PlayerController.Instance != null && PlayerMovement.Instance.Distance > endDistance + deactivationDistance)
		{
			InactivateObject();
		}
		if (needsToBeIntroduced)
		{
			CheckForIntroduction();
			needsToBeIntroduced = !IntroduceElement.Instance.IsElementIntroduced(trackPieceType.ToString());
		}
	}

	private void CheckForIntroduction()
	{
		// Starts an introduction only when the piece lies ahead of the player by less than
		// IntroductionDistance and no other introduction is running.
		if (startDistance >= 0
			&& startDistance - PlayerMovement.Instance.Distance < IntroduceElement.IntroductionDistance
			&& !IntroduceElement.Instance.IntroductionInProgress)
		{
			IntroduceElement.Instance.StartIntroduction(transform, this.trackPieceType.ToString(), true);
		}
	}

	/// <summary>
	/// Changes the distance from the track where the track piece will be deactivated.
	/// The distance defaults to 100.
	/// </summary>
	public static void SetDeactivationDistance(float distance)
	{
		TrackHandler.deactivationDistance = distance;
	}
	
	/// <summary>
	/// Passing delay spreads the activation stages over several frames, one yield per stage. Every
	/// stage checks EnvironmentState.Stopped, so a stop in between abandons the build partway.
	/// </summary>
	public void Activate(bool delay = false, bool endPiece = false)
	{
		StartCoroutine(ActivateWithDelay(delay, endPiece));
	}

	public IEnumerator ActivateWithDelay(bool delay, bool endPiece)
	{
		if (trackPiece == null)
		{
			Awake();
		}

		// The level's length at this moment becomes the distance at which this piece starts.
		if (EnvironmentState.Instance != null)
		{
			startDistance = EnvironmentState.Instance.LevelLength;
		}

		// Reset lists
		if (collectablesOnTrack != null)
		{
			collectablesOnTrack.Clear();
		}

		// Cleared first because the mesh, conversion and control-point steps all append to these
		// lists rather than replacing them.
		vertices.Clear();
		middlePoints.Clear();
		controlPoints.Clear();
		secondControlPoints.Clear();

		if (delay)
		{
			yield return null;
		}
		if (EnvironmentState.Stopped)
		{
			yield break;
		}

		GetVerticesFromMesh(mesh);
		if (delay)
		{
			yield return null;
		}
		if (EnvironmentState.Stopped)
		{
			yield break;
		}

		// The piece is shown before ConvertMeshVertices moves and turns its transform to the path
		// end.
		trackPiece.gameObject.SetActive(true);
		ConvertMeshVertices();
		if (delay)
		{
			yield return null;
		}
		if (EnvironmentState.Stopped)
		{
			yield break;
		}

		CalculateControlPoints();
		if (delay)
		{
			yield return null;
		}
		if (EnvironmentState.Stopped)
		{
			yield break;
		}

		ExpandBezierPath();
		if (delay)
		{
			yield return null;
		}
		if (EnvironmentState.Stopped)
		{
			yield break;
		}

		EnableChildObjects();

		// In the level scene, the piece numbered 1 becomes the player's current track.
		if (TrackNumber == 1)
		{
			if (SceneManager.GetActiveScene().buildIndex == GameSettings.Scenes.Level)
			{
				PlayerController.Instance.CurrentTrack = this;
			}
		}
		// Placing the end piece uses the last entry of PathPoints, so it must come after
		// ExpandBezierPath.
		if (endPiece)
		{
			CreateEndPiece();
		}

		if (trackBuilder != null)
		{
			if (SceneManager.GetActiveScene().buildIndex == GameSettings.Scenes.Level)
			{
				if (PlayerRunStats.introSequenceRunning)
				{
					trackBuilder.Fix();
				}
				else
				{
					trackBuilder.Break();
				}
			}
		}
		// For example, a startDistance of 200 with a path length of 80 gives an endDistance of
		// 280.
		endDistance = startDistance + GetPathLength();
	}

	/// <summary>
	/// Faces along the last segment of this piece's points. At least two points are needed.
	/// </summary>
	Quaternion GetTrackEndRotation()
	{
		Vector3 lastPoint = PathPoints[PathPoints.Length - 1].p1;
		Vector3 beforeLastPoint = PathPoints[PathPoints.Length - 2].p1;

		return Quaternion.LookRotation((lastPoint - beforeLastPoint).normalized);
	}

	Quaternion GetTrackStartRotation()
	{
		Vector3 point = PathPoints[1].p1;
		Vector3 beforePoint = PathPoints[0].p1;

		return Quaternion.LookRotation((point - beforePoint).normalized);
	}

	/// <summary>
	/// Reuses an existing child of the LevelConstructor object, found by name, instead of creating
	/// a new one. The altar is chosen when the player has a symbol power waiting to be unlocked.
	/// </summary>
	void CreateEndPiece()
	{
		string chosenEndPiece;
		SymbolDetection.Power altarSymbolPower = SymbolDetection.Power.NONE;

		// Check whether the player has some power to unlock; meaning that they used the akhu goggles
		if (PlayerController.Instance != null && PlayerController.Instance.SymbolPowers != null)
		{
			altarSymbolPower = PlayerController.Instance.SymbolPowers.PowerToUnlock;
		}

		if (altarSymbolPower != SymbolDetection.Power.NONE)
		{
			chosenEndPiece = "SymbolAltar";
		}
		else
		{
			chosenEndPiece = "LevelEndPiece";
		}

		Transform prefab = GameObject.FindGameObjectWithTag("LevelConstructor").transform.FindChild(chosenEndPiece);

		prefab.position = PathPoints[PathPoints.Length - 1].p1;
		// Only the altar is raised 4 units above the final path point.
		if (chosenEndPiece.Equals("SymbolAltar"))
		{
			prefab.Translate(Vector3.up * 4f);
		}
		prefab.rotation = GetTrackEndRotation();
		prefab.gameObject.SetActive(true);

		EndPiece = prefab.GetComponent<LevelEndPiece>();
		if (EndPiece != null)
		{
			if (altarSymbolPower != SymbolDetection.Power.NONE)
			{
				EndPiece.SetAltarSymbol(altarSymbolPower);
			}
			EndPiece.distance = MainBezierController.Instance.path.GetDistanceByPosition(prefab.position);
		}
	}

	/// <summary>
	/// Flags a triple-jump piece for introduction the first time it is enabled in the level scene;
	/// FixedUpdate then watches for the player to come near it.
	/// </summary>
	void OnEnable()
	{
		if (SceneManager.GetActiveScene().buildIndex == GameSettings.Scenes.Level
			&& trackPieceType == TrackType.TRIPLEJUMP
			&& !IntroduceElement.Instance.IsElementIntroduced(trackPieceType.ToString()))
		{
			needsToBeIntroduced = true;
		}
	}

	void OnDisable()
	{
		ResetTrackData();
	}

	/// <summary>
	/// Calls Die on every non-null enemy and then empties the list. Because EnemiesSpawned stores
	/// the caller's list itself, that caller's list is emptied as well.
	/// </summary>
	public void ResetEnemiesOnTrack()
	{
		if (enemiesInTrack == null)
		{
			return;
		}

		foreach (MinorEnemy enemy in enemiesInTrack)
		{
			if (enemy != null)
			{
				enemy.Die();
			}
		}

		enemiesInTrack.Clear();
	}

	public void ResetCollectablesOnTrack()
	{
		if (collectablesOnTrack == null)
		{
			return;
		}

		foreach (Collectable collectable in collectablesOnTrack)
		{
			if (collectable != null)
			{
				// Power-ups that have already been collected are skipped; every other collectable
				// is reset.
				if (collectable.type != Collectable.Type.PowerUp
					|| (collectable.type == Collectable.Type.PowerUp && !collectable.collected))
				{
					collectable.Reset();
				}
			}
		}

		collectablesOnTrack.Clear();
	}

	public void ResetObstaclesOnTrack()
	{
		if (obstaclesOnTrack == null)
		{
			return;
		}

		for (int i = 0; i < obstaclesOnTrack.Length; i++)
		{
			ResetObstacleGroup(i);
		}
	}

	/// <summary>
	/// Indices outside the array are ignored. A valid group has its obstacles hidden and its list
	/// emptied, and its blocked-lane flags are replaced with five false values.
	/// </summary>
	private void ResetObstacleGroup(int groupIndex)
	{
		if (obstaclesOnTrack != null
			&& obstaclesOnTrack.Length > groupIndex
			&& groupIndex >= 0
			&& obstaclesOnTrack[groupIndex] != null)
		{
			foreach (Transform obstacle in obstaclesOnTrack[groupIndex])
			{
				if (obstacle != null)
				{
					obstacle.gameObject.SetActive(false);
				}
			}
			obstaclesOnTrack[groupIndex].Clear();

			if (blockedEnemyLanes == null)
			{
				blockedEnemyLanes = new bool[obstaclesOnTrack.Length][];
			}
			blockedEnemyLanes[groupIndex] = new bool[5];	
		}
	}

	public void RemoveObstacleFromTrack(Transform obstacleToRemove)
	{
		if (obstacleToRemove == null || obstaclesOnTrack == null)
		{
			return;
		}

		foreach (List<Transform> obstacleListOfGroup in obstaclesOnTrack)
		{
			if (obstacleListOfGroup == null)
			{
				continue;
			}

			foreach (Transform obstacle in obstacleListOfGroup)
			{
				if (obstacle == obstacleToRemove)
				{
					obstacle.gameObject.SetActive(false);
					// Breaking right after Remove is required, because continuing a foreach over a
					// list that has been changed throws. Only the first match in each group is
					// removed.
					obstacleListOfGroup.Remove(obstacle);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Turns on only the prop whose name matches exactly; if no name matches, every prop is turned
	/// off.
	/// </summary>
	public void SetActiveProps(String propName)
	{
		if (props != null && props.Length > 0)
		{
			for (int i = 0; i < props.Length; i++)
			{
				props[i].SetActive(props[i].name.Equals(propName));
			}
		}
	}

	private void ResetPosition()
	{
		trackPiece.position = Vector3.zero;
		trackPiece.rotation = Quaternion.identity;
	}

	/// <summary>
	/// The guard keeps the current track and any piece ahead of it active while in the level scene.
	/// </summary>
	private void InactivateObject()
	{
		// Exit this function if the piece is the newest piece of the level
		if (PlayerController.Instance.CurrentTrack != null
			&& TrackNumber >= PlayerController.Instance.CurrentTrack.TrackNumber
			&& SceneManager.GetActiveScene().buildIndex == GameSettings.Scenes.Level)
		{
			return;
		}

		MainBezierController.Instance.path.SetCalculationStartPoint(lastPathPointIndex, endDistance);

		EnvironmentState.Instance.TrackPieceDisabled();
		ResetPosition();
		// Captured before the piece is hidden, because hiding it triggers OnDisable, which runs
		// ResetTrackData and nulls EndPiece.
		bool wasEndPiece = IsEndPiece;
		trackPiece.gameObject.SetActive(false);
		if (trackPieceType == TrackType.TRIPLEJUMP && trackPiece.FindChild("Crossing").GetComponent<MeshRenderer>() != null)
		{
			trackPiece.FindChild("Crossing").GetComponent<MeshRenderer>().enabled = true;
		}
		if (wasEndPiece)
		{
			Transform altar = GameObject.FindGameObjectWithTag("LevelConstructor").transform.FindChild("LevelEndPiece");
			altar.gameObject.SetActive(false);
		}
	}

	public bool IsEncounter()
	{
		return IsEncounter(this.trackPieceType);
	}

	public bool IsRegularPiece()
	{
		return this.trackPieceType == TrackType.STRAIGHT
			|| this.trackPieceType == TrackType.TURNLEFT
			|| this.trackPieceType == TrackType.TURNRIGHT
			|| this.trackPieceType == TrackType.HILLUP
			|| this.trackPieceType == TrackType.HILLDOWN
			|| this.trackPieceType == TrackType.ENTRANCE
			|| this.trackPieceType == TrackType.EXIT;
	}

	public static bool IsEncounter(TrackType trackType)
	{
		return trackType == TrackType.CHALLENGE
			|| trackType == TrackType.CHASE
			|| trackType == TrackType.COMMUNAL;
	}

	/// <summary>
	/// Draws a red 25×10×5 wire box, raised 5 units, over each child of the piece whose name is one
	/// of the five group names.
	/// </summary>
	void OnDrawGizmos()
	{
		Transform track = transform.parent;
		string[] groupTags = { "FirstObstacles", "SecondObstacles", "ThirdObstacles", "FourthObstacles", "FifthObstacles" };
		for (int i = 0; i < track.childCount; i++)
		{
			if (!groupTags.Contains(track.GetChild(i).name))
			{
				continue;
			}

			Gizmos.color = Color.red;
			Gizmos.DrawWireCube(track.GetChild(i).position + new Vector3(0, 5, 0), new Vector3(25, 10, 5));
		}
	}

	/// <summary>
	/// Stores the given list itself rather than a copy.
	/// </summary>
	public void EnemiesSpawned(List<MinorEnemy> enemies)
	{
		this.enemiesInTrack = enemies;
	}

	/// <summary>
	/// For each interior vertex, computes two handle vectors as offsets, not absolute positions.
	/// Both lie along the line between the midpoints of the neighbouring segments, and their
	/// lengths are split in proportion to those segments. This gives vertices.Count - 2 handles,
	/// which are used for PathPoints[1] through PathPoints[Count - 2].
	/// </summary>
	private void CalculateControlPoints()
	{
		//Create a list of points which will be connectors between the vertices
		for (int i = 0; i < vertices.Count - 1; i++)
		{
			//Create new middle point
			Vector3 middle = (vertices[i] + vertices[i + 1]) / 2.0f;

			// Add the middle point
			middlePoints.Add(middle);
		}

		for (int i = 1; i < vertices.Count - 1; i++)
		{
			float firstDistance = Vector3.Distance(vertices[i - 1], vertices[i]);
			float secondDistance = Vector3.Distance(vertices[i], vertices[i + 1]);

			//Create new middle point
			Vector3 middle0 = (vertices[i - 1] + vertices[i]) / 2.0f;
			Vector3 middle1 = (vertices[i] + vertices[i + 1]) / 2.0f;

			float middleDistance = Vector3.Distance(middle0, middle1);
			Vector3 middleDirection = middle1 - middle0;
			middleDirection /= middleDirection.magnitude;

			// For vertices at z = 0, 10 and 30: the distances are 10 and 20, the midpoints are at
			// z = 5 and z = 20, and middleDistance is 15. firstRatio is 1/3, so h1 is (0,0,10) and
			// h2 is (0,0,-5).
			float firstRatio = firstDistance / (firstDistance + secondDistance);
			float firstLength = firstRatio * middleDistance;
			float secondLength = (1 - firstRatio) * middleDistance;

			Vector3 p1 = secondLength * middleDirection;

			// Add this control point
			controlPoints.Add(p1);

			Vector3 p2 = firstLength * -middleDirection;

			// Add the second control point
			secondControlPoints.Add(p2);
		}
	}

	/// <summary>
	/// When the path already has two or more points, turns the vertices by the yaw of the path's
	/// last segment and moves them to its last point. Otherwise they keep their mesh-local
	/// coordinates, with the piece placed at the origin.
	/// </summary>
	private void ConvertMeshVertices()
	{
		Vector3 lastPoint = new Vector3(0, 0, 0);
		Vector3 beforeLastPoint = new Vector3(0, 0, 0);
		Vector3 trackDirection = new Vector3(0, 0, 0);

		float trackAngle = 0;

		if (BezierPath.Instance.points.Count > 1)
		{
			lastPoint = BezierPath.Instance.points[BezierPath.Instance.points.Count - 1].p1;
			beforeLastPoint = BezierPath.Instance.points[BezierPath.Instance.points.Count - 2].p1;

			float xDist = lastPoint.x - beforeLastPoint.x;
			float zDist = lastPoint.z - beforeLastPoint.z;
			// For a last segment from (0,0,0) to (10,0,0), atan2(10,0) gives 90 degrees, so a
			// vertex at (0,0,5) becomes (5,0,0) and then (15,0,0). Only yaw is applied to the
			// vertices, while the transform's LookRotation also includes pitch.
			trackAngle = Mathf.Atan2(xDist, zDist) * 180 / Mathf.PI;
			trackDirection = lastPoint - beforeLastPoint;
			trackDirection /= trackDirection.magnitude;
		}

		// This names the same list, so the vertices are changed in place.
		List<Vector3> newVertices = vertices;

		trackPiece.position = Vector3.zero + lastPoint;
		if (trackDirection != Vector3.zero)
		{
			trackPiece.rotation = Quaternion.LookRotation(trackDirection);
		}

		for (int i = 0; i < newVertices.Count; i++)
		{
			newVertices[i] = Quaternion.AngleAxis(trackAngle, Vector3.up) * newVertices[i];
			newVertices[i] += lastPoint;
		}

		vertices = newVertices;
	}

	private void ExpandBezierPath()
	{
		// When the shared path already has points, the first point reuses the previous piece's
		// last point, so the two pieces join without a gap.
		for (int i = 0; i < vertices.Count; i++)
		{
			//The last index of the last point contains only the point position
			if (i == 0 && BezierPath.Instance != null && BezierPath.Instance.points.Any())
			{
				//Reuse the last point from previous TrackSegment as a starting point for this TrackSegment
				PathPoints[i] = BezierPath.Instance.points.Last();
			}
			else
			{
				//Generate new PathPoint
				BezierPath.PathPoint newPoint = new BezierPath.PathPoint();
				newPoint.p1 = vertices[i];
				PathPoints[i] = newPoint;
			}
		}

		for (int i = 1; i <= controlPoints.Count; i++)
		{
			//     Set the first control point as h1
			PathPoints[i].h1 = controlPoints[i - 1];
			//     Set the second control point as h2
			PathPoints[i].h2 = secondControlPoints[i - 1];
		}

		int firstPointIndex = 0;

		// The shared first point is already in the path, so it is not added a second time.
		if (BezierPath.Instance.points.Count > 0)
		{
			firstPointIndex = 1;
		}
		//Add the newly created PathPoints to the Tracks
		for (int i = firstPointIndex; i < vertices.Count; i++)
		{
			BezierPath.Instance.points.Add(PathPoints[i]);
		}

		lastPathPointIndex = BezierPath.Instance.points.Count - 1;

		// PathPoints must already have been sized by GetVerticesFromMesh, one entry per vertex.
		BezierPath.Instance.ExpandBezier(PathPoints.Length);
	}

	/// <summary>
	/// Empties the whole shared path, so the next piece activated starts fresh from the origin with
	/// no direction to follow.
	/// </summary>
	public void ResetPath()
	{
		ResetPosition();
		PathPoints = new BezierPath.PathPoint[vertices.Count];
		BezierPath.Instance.points.Clear();
	}

	/// <summary>
	/// Sums the distance field of every point except the last; with one point or none, the length
	/// is 0.
	/// </summary>
	public float GetPathLength()
	{
		if (trackLength < 0)
		{
			trackLength = 0;
			for (var i = 0; i < PathPoints.Length - 1; i++)
			{
				trackLength += PathPoints[i].distance;
			}
		}

		return trackLength;
	}

	/// <summary>
	/// This function gets the vertices from the mesh and prepares the PathPoint array for them
	/// </summary>
	private void GetVerticesFromMesh(Mesh mesh)
	{
		for (int i = 0; i < mesh.vertices.Length; i++)
		{
			vertices.Add(mesh.vertices[i]);
		}

		// The mesh's vertex order becomes the order of the path points.
		PathPoints = new BezierPath.PathPoint[vertices.Count];
	}

	/// <summary>
	/// Encounter pieces are skipped. The group is reset before the null check, so passing null
	/// simply clears it. Array index i maps to lane i - 2, and the pool is asked with theme None.
	/// Blocked lanes remain all false after this call.
	/// </summary>
	public void ActivateObstacles(Theme.ObstacleTypes[] obstacles, int groupIndex)
	{
		if (this.IsEncounter())
		{
			return;
		}

		ResetObstacleGroup(groupIndex);

		if (obstacles == null)
		{
			return;
		}

		if (ObstacleGroupParent == null || ObstacleGroupParent.childCount <= groupIndex)
		{
			return;
		}

		for (int i = 0; i < obstacles.Length; i++)
		{
			if (obstacles[i] == Theme.ObstacleTypes.None)
			{
				continue;
			}

			Theme.ThemeType currentTrackTheme = Theme.ThemeType.None;

			Transform availableObstacle = ObstaclePool.Instance.GetFreeObstacle(currentTrackTheme, obstacles[i]);
			if (availableObstacle == null)
			{
				continue;
			}
			ActivateObstacle(obstacles[i], availableObstacle, groupIndex, i - 2);
		}
	}

	public void SetNewObstacles(List<Theme.ObstacleTypes[]> obstaclesList)
	{
		if (ObstacleGroupParent == null)
		{
			// A triple-jump piece without obstacle groups instead recentres its crossing and marks
			// lanes -1, 0 and 1 as crossing lanes.
			if (this.trackPieceType == TrackType.TRIPLEJUMP)
			{
				Transform crossing = trackPiece.FindChild("Crossing");
				if (crossing != null)
				{
					crossing.localPosition = Vector3.zero;
					List<int> crossingLanes = new List<int>();
					crossingLanes.Add(-1);
					crossingLanes.Add(0);
					crossingLanes.Add(1);
					CrossingLanes = crossingLanes;
				}
			}

			return;
		}

		for (int i = 0; i < ObstacleGroupParent.childCount; i++)
		{
			if (i > blockedEnemyLanes.Length - 1)
			{
				break;
			}

			// obstaclesList must hold one array for each group index reached here. No lane is
			// blocked when the pool has no free obstacle.
			blockedEnemyLanes[i] = new bool[5];
			Theme.ObstacleTypes[] obstacles = obstaclesList[i];
			for (int j = -2; j < obstacles.GetLength(0) - 2; j ++)
			{
				blockedEnemyLanes[i][j+2] = false;
				Theme.ObstacleTypes obstacle = obstacles[j + 2];
				if (obstacle == Theme.ObstacleTypes.None)
				{
					continue;
				}

				Transform availableObstacle = ObstaclePool.Instance.GetFreeObstacle(this.TrackTheme, obstacle);

				if (availableObstacle == null)
					continue;

				ActivateObstacle(obstacle, availableObstacle, i, j);

				// If we found a '+', we need to block an additional lane for enemies. The additional lane
				// must be to the left or to the right, but not to both.
				if (obstacle == Theme.ObstacleTypes.DoubleHigh)
				{
					// Block a lane for the obstacle
					blockedEnemyLanes[i][j + 2] = true;
					// A DoubleHigh blocks its own lane and the next one, and its next entry is
					// skipped. For [None, DoubleHigh, X, None, SingleHigh], flags 1, 2 and 4 end
					// up set and X is never placed. A DoubleHigh in the last slot blocks only that
					// slot.
					j++;

					// Block the second lane for the obstacle
					if (j + 2 < blockedEnemyLanes[i].Length)
					{
						blockedEnemyLanes[i][j + 2] = true;
					}
				}
				else if (obstacle == Theme.ObstacleTypes.SingleHigh)
				{
					blockedEnemyLanes[i][j + 2] = true;
				}
			}
		}
	}

	private Transform GetObstacleGroup(int groupIndex)
	{
		if (ObstacleGroupParent == null || ObstacleGroupParent.childCount <= groupIndex)
		{
			return null;
		}
		return ObstacleGroupParent.GetChild(groupIndex);
	}

	private void ActivateObstacle(Theme.ObstacleTypes obstacleType, Transform obstacle, int groupIndex, int lane)
	{
		Transform group = GetObstacleGroup(groupIndex);

		PositionObstacle(obstacleType, obstacle, group, lane);
		obstacle.gameObject.SetActive(true);

		if (obstacleType == Theme.ObstacleTypes.Platform)
		{
			Platform platform = obstacle.FindChild("Platform/Mesh").GetComponent<Platform>();
			if (platform != null)
			{
				platform.Activate(obstacleType, lane);
			}
		}
		else if (obstacleType == Theme.ObstacleTypes.HousePlatform)
		{
			Platform platform = obstacle.FindChild("PlatformCollider").GetComponent<Platform>();
			if (platform != null)
			{
				platform.Activate(obstacleType, lane);
			}
		}

		obstaclesOnTrack[groupIndex].Add(obstacle);
	}

	private void PositionObstacle(Theme.ObstacleTypes obstacleType, Transform obstacle, Transform group, int lane)
	{
		obstacle.position = group.position;
		obstacle.rotation = group.rotation;
		// Lanes are 5 units apart. The 2.5 offset centres a DoubleHigh between its lane and the
		// next, so lane -1 sits at -2.5.
		float boost = obstacleType == Theme.ObstacleTypes.DoubleHigh ? 2.5f : 0.0f;

		if (obstacleType != Theme.ObstacleTypes.HousePlatform)
		{
			obstacle.localPosition += group.right * ((lane * 5.0f) + boost);
			if (obstacleType == Theme.ObstacleTypes.Platform)
			{
				obstacle.localPosition -= obstacle.forward * 20f;
			}
		}
		else
		{
			// House platforms ignore the lane's size and only use its sign: negative lanes go 10
			// units left at normal scale, and the rest go 10 units right, mirrored on x.
			if (lane < 0)
			{
				obstacle.localPosition -= obstacle.right * 10f;
				obstacle.localScale = new Vector3(1, 1, 1);
			}
			else
			{
				obstacle.localPosition += obstacle.right * 10f;
				obstacle.localScale = new Vector3(-1, 1, 1);
			}
		}

		obstacle.name = obstacleType.ToString() + lane;
	}

	public List<MinorEnemy.Lane> GetFreeEnemySpawnLanes(int enemyArea)
	{
		bool[] blockedLanes = null;

		// Straight pieces read the groups in reverse order, so area 0 uses group 3 and area 3 uses
		// group 0. Turns always use group 0, and other piece types report every lane as free.
		if (this.trackPieceType == TrackType.STRAIGHT)
		{
			if (this.blockedEnemyLanes[3 - enemyArea] != null)
			{
				blockedLanes = this.blockedEnemyLanes[3 - enemyArea];
			}
		}
		else if (this.trackPieceType == TrackType.TURNLEFT
				|| this.trackPieceType == TrackType.TURNRIGHT)
		{
			if (this.blockedEnemyLanes[0] != null)
			{
				blockedLanes = this.blockedEnemyLanes[0];
			}
		}

		if (blockedLanes == null)
			blockedLanes = new bool[5];

		List<MinorEnemy.Lane> freeLanes = new List<MinorEnemy.Lane>();
		for (int i = 0; i < blockedLanes.Length; i++)
		{
			if (!blockedLanes[i])
			{
				// Flag index i becomes enum value i + 1. Blocked flags {F,T,T,F,T} therefore give
				// Lane values 1 and 4.
				freeLanes.Add((MinorEnemy.Lane)(i + 1));
			}
		}

		return freeLanes;
	}

	public bool HasLimitedLanes()
	{
		if (activeLanes == null)
			return false;

		foreach (bool lane in activeLanes)
		{
			if (!lane)
			{
				return true;
			}
		}

		return false;
	}

	public int GetEnemySpawnAreaAmount()
	{
		return EnemySpawnAreas != null ? EnemySpawnAreas.childCount : 0;
	}

	public int GetObstacleGroupAmount()
	{
		if (this.IsEncounter())
		{
			return 0;
		}

		return ObstacleGroupParent != null ? ObstacleGroupParent.childCount : 0;
	}

	private void EnableChildObjects()
	{
		// Runs after the path has been expanded, so the Komainu group under the piece can measure
		// its spawn distances against this piece.
		if (this.trackPieceType == TrackType.DEMIGOD && this.TrackTheme == Theme.ThemeType.JapanTemple)
		{
			KomainuGroup group = this.transform.parent.GetComponentInChildren<KomainuGroup>();
			group.CalculateSpawnDistances(this);
		}
	}

}
