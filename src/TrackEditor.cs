/*
 * Holds editor-side data for one track: obstacle choices in five groups of five slots, enemy types
 * per spawn area, and two lists of used event names. Each of these is created by its property on
 * first read. Changes reach the scene as they are made: obstacle groups go to the TrackHandler
 * through ActivateObstacles, and enemies are taken from EnemyBarrack and placed under a spawn area
 * found among the parent's children. Each area's list in EnemyData follows that area's child
 * order, because ResetEnemy removes the same index from both.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrackEditor : MonoBehaviour {

	private TrackHandler track;
	private List<string>[] usedEvents;

	private List<Theme.ObstacleTypes[]> obstacleData;
	private List<EnemyBarrack.EnemyTypes>[] enemyData;

	private Transform enemySpawnAreas;

	public TrackHandler Track {
		get {
			if(track == null) {
				track = gameObject.GetComponent<TrackHandler>();
			}

			return track;
		}
	}

	public List<string>[] UsedEvents {
		get {
			if(usedEvents == null) {
				usedEvents = new List<string>[] {
					new List<string>(), 
					new List<string>()
				};
			}

			return usedEvents;
		}
	}

	public List<Theme.ObstacleTypes[]> ObstacleData {
		get {
			if(obstacleData == null) {
				obstacleData = new List<Theme.ObstacleTypes[]>();
				for(int i = 0; i < 5; i++) {
					obstacleData.Add(new Theme.ObstacleTypes[5]);
					for(int j = 0; j < obstacleData[i].Length; j++) {
						obstacleData[i][j] = Theme.ObstacleTypes.None;
					}
				}
			}

			return obstacleData;
		}

		set {
			obstacleData = value;
		}
	}

	public List<EnemyBarrack.EnemyTypes>[] EnemyData {
		get {
			if(enemyData == null) {
				// Sized from the track's spawn area count on first read, so the TrackHandler must
				// be reachable by then.
				enemyData = new List<EnemyBarrack.EnemyTypes>[Track.GetEnemySpawnAreaAmount()];
				for (int i = 0; i < enemyData.Length; i++) {
          enemyData[i] = new List<EnemyBarrack.EnemyTypes>();
        }
			}

			return enemyData;
		}

		set {
			enemyData = value;
		}
	}

	public Transform EnemySpawnAreas {
		get {
			if(enemySpawnAreas == null) {
				// Caches the first sibling tagged EnemySpawnArea. FindEnemySpawnAreas instead
				// matches the name EnemySpawnAreas and searches again on every call.
				for(int i = 0; i < transform.parent.childCount; i++) {
					Transform child = transform.parent.GetChild(i);
					if(child.CompareTag("EnemySpawnArea")) {
						enemySpawnAreas = child;
						break;
					}
				}
			}

			return enemySpawnAreas;
		}
	}

  public Theme.ThemeType TrackForcedTheme {
    get;
    set;
	}

	public void ResetObstacleGroup(int index, TrackHandler track) {
    for (int i = 0; i < ObstacleData[index].Length; i++) {
      ObstacleData[index][i] = Theme.ObstacleTypes.None;
    }
    track.ActivateObstacles(ObstacleData[index], index);
  }

	public void ResetEnemyArea(TrackHandler track, int area) {
		Transform spawnArea = EnemySpawnAreas.GetChild(area);
		if (spawnArea.childCount > 0) {
			// Walks from the last child down, so each RemoveAt in ResetEnemy leaves the indices
			// still to be visited unchanged.
			for (int i = spawnArea.childCount-1; i >= 0; --i) {
				ResetEnemy(track, area, i);
			}
		}
	}

	public void ResetEnemy(TrackHandler track, int area, int enemy) {
		Transform spawnArea = EnemySpawnAreas.GetChild(area);
		if (spawnArea.GetChild (enemy) != null) {
			Destroy (spawnArea.GetChild (enemy).gameObject);
			EnemyData [area].RemoveAt (enemy);
		}
	}

  public Transform FindEnemySpawnAreas() {
    Transform enemySpawnArea = null;
    for (int i = 0; i < Track.transform.parent.childCount; i++) {
      if (Track.transform.parent.GetChild(i).name.Equals("EnemySpawnAreas")) {
        enemySpawnArea = Track.transform.parent.GetChild(i);
        break;
      }
		}

    return enemySpawnArea;
  }

	public void AddObstacles(int obstacleArea, Theme.ObstacleTypes[] obstacles) {
		ObstacleData [obstacleArea] = obstacles;
		Track.ActivateObstacles (obstacles, obstacleArea);
	}

	public GameObject AddEnemy(int enemyArea, EnemyBarrack.EnemyTypes enemyType) {
		// Only the upper bound is checked. The type is stored even when CreateDummyEnemy returns
		// null because the barrack had no enemy to give.
		if (enemyArea >= EnemyData.Length)
			return null;
		EnemyData[enemyArea].Add (enemyType);
		GameObject obj = CreateDummyEnemy (enemyArea, enemyType);
		return obj;
	}

	/// <summary>
	/// Recreates one scene object per stored entry without adding to the data.
	/// </summary>
	public void CreateAllDummyEnemies() {
		for (int i = 0; i < EnemyData.Length; i++) {
			for (int j = 0; j < EnemyData[i].Count; j++) {
				EnemyBarrack.EnemyTypes type = EnemyData [i] [j];
				CreateDummyEnemy (i, type);
			}
		}
	}

	private GameObject CreateDummyEnemy(int spawnAreaIndex, EnemyBarrack.EnemyTypes enemyType) {
		GameObject enemy = EnemyBarrack.Instance.GetMinorEnemy (enemyType);
		Transform spawnArea = FindEnemySpawnAreas().GetChild(spawnAreaIndex);
		if (enemy == null) {
			return null;
		}
		enemy.transform.parent = spawnArea;
		Vector3 pos = new Vector3 ();
		pos.x = 0;
		pos.z = 0;
		MinorEnemy script = enemy.GetComponent<MinorEnemy> ();
		// Flock enemies sit at the area centre at height 12; all other enemies are spread sideways
		// by their order in the area.
		if (script.movingType == MinorEnemy.MovingTypes.FLOCK) {
			pos.y = 12;
		} else {
			// Counted after parenting, so it includes this enemy. The formula x = (-1)^(n-1) *
			// floor(n/2) * 5 alternates sides and widens: n = 1, 2, 3, 4, 5 give 0, -5, 5, -10,
			// 10.
			int numEnemies = spawnArea.childCount;
			pos.x = Mathf.Pow (-1, numEnemies - 1) * (Mathf.FloorToInt (numEnemies / 2) ) * 5F;
			pos.z = Soldevia.MathFunc.RandomInt (-10, 10);

			if (script.movingType == MinorEnemy.MovingTypes.FLYLOW)
				pos.y = 10;
		}
			
		// Declared without new and filled field by field, so EnemySpawnData is a struct. The theme
		// is fixed to JapanNature.
		EnemySpawnData enemyData;
		enemyData.trackPoints = track.PathPoints;
		enemyData.spawnTransform = spawnArea;
		enemyData.offset = pos;
		enemyData.trackId = track.TrackNumber;
		enemyData.insideTheme = Theme.ThemeType.JapanNature;
		script.SetEnemySpawn (enemyData);

		// The cast throws unless the script for a LanternGhost is a LanternGhostFlock.
		if (script.enemyType == EnemyBarrack.EnemyTypes.LanternGhost) {
			LanternGhostFlock flockScript = (LanternGhostFlock)script;
			flockScript.ResetFlockMembers ();
		}

		enemy.SetActive(true);

		return enemy;
	}
}
