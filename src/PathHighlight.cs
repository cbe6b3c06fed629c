/*
 * Builds a flat ribbon mesh that trails behind a moving target. Each sampled centre point becomes
 * a pair of vertices pushed sideways by the lane width, and consecutive pairs are joined into
 * quads. ExpandVertices samples the spawner position and stamps it with the time. ContractVertices
 * drops the oldest pair once it is older than trailTime and destroys the object when nothing is
 * left. MovePathHighlight recomputes every pair for a new lane, and CheckPits hides the whole
 * ribbon when a downward ray meets a collider whose name contains Pit.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathHighlight : MonoBehaviour {

	[SerializeField]private GameObject collectableSpawner;

	/// <summary>
	/// Full strip width in world units; each lane step also shifts the strip by this same amount.
	/// </summary>
	private float trailWidth = 5F;
	/// <summary>
	/// Seconds a sampled point lives before ContractVertices removes it.
	/// </summary>
	private float trailTime = 1F;

	//components
	private Mesh mesh;
	private List<Vector3> originalPoints;
	private List<Vector3> vertices;
	/// <summary>
	/// Time.time of each point added through ExpandVertices; index 0 is the oldest and decides when
	/// the front pair is dropped.
	/// </summary>
	private List<float> verticeAddTimes;
	private List<int> triangles;
	private List<Vector2> uvs;
	private List<Vector3> normals;
	/// <summary>
	/// Vertex count at the last mesh build; the uv pass in UpdateMeshData starts from here so
	/// earlier vertices keep their uvs.
	/// </summary>
	private int lastVerticeCount;

	void Awake() {
		originalPoints = new List<Vector3> ();
		vertices = new List<Vector3>();
		verticeAddTimes = new List<float> ();
		triangles = new List<int>();
		uvs = new List<Vector2> ();
		normals = new List<Vector3> ();
		mesh = GetComponent<MeshFilter> ().mesh;
		lastVerticeCount = 0;
		currentLane = 0;
	}

	/// <summary>
	/// The direction is the unit vector from oldPoint to newPoint. When the two are equal it is
	/// zero, and CalculateLeftRightPoints then leaves both points on the centre, giving a
	/// zero-width pair. CheckPits decides afterwards whether the mesh is rebuilt and shown.
	/// </summary>
	public void AddPointToTrail(Vector3 newPoint, Vector3 oldPoint) {
		Vector3 directionVector;
		Vector3 left = newPoint;
		Vector3 right = newPoint;
		originalPoints.Add (newPoint);

		if (oldPoint != newPoint) {
			//calc direction
			directionVector = newPoint - oldPoint;
			directionVector = directionVector / (directionVector.magnitude); //normalized
		} else {
			directionVector = Vector3.zero;
		}


		//move left and right
		CalculateLeftRightPoints (out left, out right, directionVector, newPoint);

		vertices.Add (left);
		vertices.Add (right);

		//Create mesh data
		CheckPits();
	}

	public int currentLane {
		get;
		set;
	}

	/// <summary>
	/// The loop starts at 1 because each pair needs the previous point for its direction, so N
	/// points yield N-1 pairs. For example, 4 points give 6 vertices, and the first point no longer
	/// has a pair of its own.
	/// </summary>
	public void MovePathHighlight(int newLane) {
		currentLane = newLane;
		List<Vector3> newVertices = new List<Vector3> ();

		for(int i = 1; i < originalPoints.Count; i++)
		{
			Vector3 directionVector;
			Vector3 oldPoint = originalPoints [i-1];
			Vector3 newPoint = originalPoints [i];

			if (oldPoint != newPoint) {
				//calc direction
				directionVector = newPoint - oldPoint;
				directionVector = directionVector / (directionVector.magnitude); //normalized
			} else {
				directionVector = Vector3.zero;
			}


			Vector3 left = originalPoints[i];
			Vector3 right = originalPoints[i];
			//move left and right
			CalculateLeftRightPoints (out left, out right, directionVector, newPoint);

			newVertices.Add (left);
			newVertices.Add (right);
		}

		vertices = newVertices;
		// Set before CheckPits so the uv pass in UpdateMeshData treats the rebuilt vertices as
		// already covered.
		lastVerticeCount = vertices.Count;
		//Update how mesh looks
		CheckPits();
	}

	/// <summary>
	/// Moves the centre perpendicular to travel: the z part of the direction shifts x, and the x
	/// part shifts z, each weighted by its absolute size. Heading +z in lane 0 gives left.x -= 2.5
	/// and right.x += 2.5, a 5-wide strip on the point. Lane 1 gives left.x += 2.5 and right.x +=
	/// 7.5, the same width one lane over. A zero direction adds nothing in any branch.
	/// </summary>
	private void CalculateLeftRightPoints(out Vector3 leftPoint, out Vector3 rightPoint,  Vector3 directionVector, Vector3 centerPoint) {
		leftPoint = centerPoint;
		rightPoint = centerPoint;
		if (directionVector.z < 0) {
			//left
			leftPoint.x += (trailWidth * 0.5F - ((int)currentLane) * trailWidth) * Mathf.Abs(directionVector.z);
			rightPoint.x -= (trailWidth * 0.5F - ((int)-currentLane) * trailWidth) * Mathf.Abs(directionVector.z);
		} else {
			//right
			leftPoint.x -= (trailWidth * 0.5F + ((int)-currentLane) * trailWidth) * Mathf.Abs(directionVector.z);
			rightPoint.x += (trailWidth * 0.5F + ((int)currentLane) * trailWidth) * Mathf.Abs(directionVector.z);
		}
		if (directionVector.x < 0) {
			//left
			leftPoint.z -= (trailWidth * 0.5F + ((int)-currentLane) * trailWidth) * Mathf.Abs(directionVector.x);
			rightPoint.z += (trailWidth * 0.5F + ((int)currentLane) * trailWidth) * Mathf.Abs(directionVector.x);
		} else {
			//right
			leftPoint.z += (trailWidth * 0.5F + ((int)-currentLane) * trailWidth) * Mathf.Abs(directionVector.x);
			rightPoint.z -= (trailWidth * 0.5F + ((int)currentLane) * trailWidth) * Mathf.Abs(directionVector.x);
		}
	}

	/// <summary>
	/// Takes the spawner position as the next point only when it is more than one unit from the
	/// last stored point. When the trail is empty it takes it unconditionally, with the origin as
	/// the previous point. The lane is synced to the player after the mesh is rebuilt, so a lane
	/// change shapes points from the next call on.
	/// </summary>
	public void ExpandVertices() {
		if (vertices.Count > 0) {
			//only add target if is not the latest added
			if (collectableSpawner.transform.position != originalPoints [originalPoints.Count - 1] &&
			    Vector3.Distance(collectableSpawner.transform.position , originalPoints [originalPoints.Count - 1] ) > 1f) {
				AddPointToTrail (collectableSpawner.transform.position, originalPoints [originalPoints.Count - 1]);
				verticeAddTimes.Add (Time.time);
			}
		} else {
			AddPointToTrail (collectableSpawner.transform.position, Vector3.zero);
			verticeAddTimes.Add (Time.time); 
		}
		UpdateMeshData ();
		if (PlayerMovement.Instance.currentRunningLane != currentLane) {
			currentLane = PlayerMovement.Instance.currentRunningLane;
		}
	}

	//destroys timeout vertices and removes if empty, true if destroy
	public bool ContractVertices() {
		// Removes at most one expired point per call: its timestamp, its vertex pair and its
		// centre point. Removing the last pair leaves zero vertices, and the following call
		// destroys the object and returns true.
		if(vertices.Count > 1 && Time.time - verticeAddTimes [0] > trailTime) {
			verticeAddTimes.RemoveAt (0);
			vertices.RemoveRange (0, 2);

			originalPoints.RemoveAt (0);
			lastVerticeCount = vertices.Count;
			// UpdateMeshData rebuilds the whole triangle list next, so this trim only matters in
			// between.
			if (triangles.Count > 6) {
				triangles.RemoveRange (0, 6);
			}
			UpdateMeshData ();

			return false;
		} else if (vertices.Count == 0) {
			Destroy(this.gameObject);
			return true;
		}
		return false;
	}

	//set the color of the renderer
	public void SetColor(Color color) {
		// Alpha is forced to half whatever the caller passes.
		color.a = 0.5F;
		// Reading material gives this renderer its own material instance, so other highlights keep
		// their colour.
		GetComponent<Renderer>().material.SetColor ("_Color", color);
	}
		
	//called every update
	private void UpdateMeshData() { //rebuild all triangles, only add last uvs
		if (lastVerticeCount == 0) {
			lastVerticeCount = 2;
		}
		//clear all triangles
		triangles.Clear ();
		//recreate all triangles that dont already exist
		for (int i = 2; i < vertices.Count; i += 2) {
			// Each step joins pair (i-2, i-1) to pair (i, i+1) with two triangles. For example, 6
			// vertices give indices 0,2,1, 2,3,1, 2,4,3, 4,5,3.
			triangles.Add(i -2);
			triangles.Add(i);
			triangles.Add(i -1);

			triangles.Add(i);
			triangles.Add(i+1);
			triangles.Add(i-1);
		}

		//add uvs
		for (int i = lastVerticeCount; i < vertices.Count - 4; i += 4) {
			uvs.Add (new Vector2 (0, 1));
			uvs.Add (new Vector2 (1, 1));
			uvs.Add (new Vector2 (0, 0));
			uvs.Add (new Vector2 (1, 0));
		}
		for (int i = lastVerticeCount; i < normals.Count; i++) {
			normals.Add (new Vector3 (0, 0, 1));
		}
		//update mesh
		mesh.Clear ();
		// The mesh.Clear call above drops the old triangle indices, so a shorter vertex array
		// after ContractVertices cannot clash with indices past its end.
		mesh.vertices = vertices.ToArray ();
		mesh.triangles = triangles.ToArray ();
		mesh.uv = uvs.ToArray();
		mesh.normals = normals.ToArray ();
		lastVerticeCount = vertices.Count;
	}

	//checks if the pathhighlight leads over a pit
	private void CheckPits() {
		if (vertices.Count == 0)
			return;
		RaycastHit hitInfo;

		// Casts down from vertex Count/2, then from Count/2 - 1 if that misses. With one pair
		// these are its right and left points; with three pairs they are the middle pair, indices
		// 3 and 2. A Pit hit hides the object without rebuilding the mesh, while any other hit or
		// two misses rebuild it and show it.
		bool hit = Physics.Raycast (vertices[vertices.Count/2], Vector3.down, out hitInfo);
		if (hit) {
			if (hitInfo.collider.name.Contains ("Pit")) {
				gameObject.SetActive (false);
			} else {
				UpdateMeshData ();
				gameObject.SetActive (true);
			}
		} else if (Physics.Raycast (vertices[vertices.Count/2 - 1], Vector3.down, out hitInfo)) {
			if (hitInfo.collider.name.Contains ("Pit")) {
				gameObject.SetActive (false);
			} else {
				UpdateMeshData ();
				gameObject.SetActive (true);
			}
		} else {
			UpdateMeshData ();
			gameObject.SetActive (true);
		}
	}
}
