/*
 * A projectile that flies along the player's current track and, in one case, homes in on the enemy
 * closest to the player. OnEnable starts it at the player's position with that track's path points
 * and the flight timer. Each FixedUpdate steps it toward targetPosition, which is either a point
 * ahead along the track or one set by Homing. Homing first asks ClosestEnemyOnSight whether that
 * enemy can be seen. Passing a trigger named "Path" switches it to the next track piece, and
 * Disable destroys it once FlightMaxTime has passed.
 */
using System;
using UnityEngine;

public class PlayerProjectile : MonoBehaviour {

	public const string Path = "Projectiles/PlayerProjectile";

	private BezierPath.PathPoint[] trackPath;
	private int pointIndex;
	private int secondPointIndex;
	private Vector3 targetPosition;
	private GameObject closestEnemy;
	private float flightStartTime;

	protected float FlightMaxTime { get; set; }
	public bool DisableOnEnemyHit { get; set; }

	private void OnEnable() {
		// Stops the projectile's collider from colliding with the player's.
		if (PlayerController.Instance != null)
			Physics.IgnoreCollision(PlayerController.Instance.GetComponent<Collider>(), GetComponent<Collider>());

		if (PlayerController.Instance == null || PlayerController.Instance.CurrentTrack == null)
			return;

		trackPath = PlayerController.Instance.CurrentTrack.PathPoints;
		transform.position = PlayerController.Instance.playerTransform.position;
		flightStartTime = GameTime.time;
	}

	public void OnDisable() {
		trackPath = null;
	}

	protected virtual void OnTriggerEnter(Collider collider) {
		// Switching to the next piece's points lets track following carry on across piece
		// boundaries.
		if (collider.name.Equals("Path"))
			trackPath = collider.GetComponent<TrackHandler>().NextPiece.PathPoints;
	}

	private void FixedUpdate() {		
		if (trackPath == null || !EnvironmentState.UpdateEnvironment)
			return;

		Soldevia.MathFunc.IsBetween(trackPath, transform.position, out pointIndex, out secondPointIndex);
			
		// Homing needs the Hunter body equipped and this object's exact type to be HuntProjectile;
		// subclasses only follow the track.
		if (Soldevia.PlayerPrefs.GetActiveCustomizationItemForSlot(Customization.Slot.Body) == (int)CustomizationItem.ID.HUNTER_BODY && this.GetType() == typeof(HuntProjectile)) {
			if (!Homing()) {
				// Adding the offset between the two path points gives a target ahead along the
				// track: p1 values of (0,0,10) and (0,0,5) put it 5 units ahead of the projectile.
				Vector3 diff = trackPath[pointIndex].p1 - trackPath[secondPointIndex].p1;
				targetPosition = diff + transform.position;
			}
		} else {
			Vector3 diff = trackPath[pointIndex].p1 - trackPath[secondPointIndex].p1;
			targetPosition = diff + transform.position;
		}

		transform.LookAt(targetPosition);
		// During FixedUpdate Time.deltaTime is the fixed step, so a 0.02 s step moves it 1.6
		// units.
		transform.position = Vector3.MoveTowards(transform.position, targetPosition, Time.deltaTime * 80.0f);

		if (GameTime.time - flightStartTime > FlightMaxTime)
			Disable();
	}

	public void Activate(Vector3 location, Quaternion rotation) {
		gameObject.SetActive(true);
		transform.position = location;
		transform.rotation = rotation;
	}

	public void Disable() {
		// The check makes repeat calls do nothing once the object is inactive, so Destroy is
		// requested only once.
		if (gameObject.activeInHierarchy) {
			gameObject.SetActive(false);
			Destroy(gameObject);
		}
	}

	protected bool Homing() {
		if (trackPath == null) {
			pointIndex = 0;
			secondPointIndex = 1;
			Disable();
			return false;
		}

		if (!ClosestEnemyOnSight())
			return false;

		closestEnemy = EnemyBarrack.Instance.GetClosestEnemyToPlayer();
		if (closestEnemy == null)
			return false;

		targetPosition = Soldevia.MathFunc.ProjectPointLine(trackPath[pointIndex].p1, transform.position, closestEnemy.transform.position);

		float distBetwTargetPosAndTrack = Vector3.Distance(closestEnemy.transform.position, targetPosition);
		// The projectile aims straight at the enemy when it is at least as close to it as the
		// projected point is: 8 units against 10 picks the enemy.
		if (Vector3.Distance(closestEnemy.transform.position, transform.position) <= distBetwTargetPosAndTrack)
			targetPosition = closestEnemy.transform.position;

		return true;
	}

	protected bool ClosestEnemyOnSight() {
		closestEnemy = EnemyBarrack.Instance.GetClosestEnemyToPlayer();
		if (closestEnemy == null)
			return false;

		Vector3 startRay = transform.position;
		Vector3 endRay = closestEnemy.transform.position;

		// The ray starts 2 units ahead and ends 5 units above the enemy. The enemy counts as on
		// sight only if it is the first thing the ray hits and lies within 200 units.
		startRay += transform.forward * 2f;
		endRay.y += 5f;

		Debug.DrawLine(startRay, endRay);

		RaycastHit hit;
		if (!Physics.Linecast(startRay, endRay, out hit))
			return false;
		if (hit.transform.gameObject == closestEnemy && Vector3.Distance(transform.position, closestEnemy.transform.position) < 200f)
			return true;

		return false;
	}

	private void OnDrawGizmosSelected() {
		if (!gameObject.activeInHierarchy)
			return;
		
		Gizmos.color = Color.red;
		Gizmos.DrawLine(transform.position + Vector3.up, targetPosition + Vector3.up);

		if (pointIndex < trackPath.Length) {
			Gizmos.color = Color.yellow;
			Gizmos.DrawLine(transform.position, trackPath[pointIndex].p1);

			Gizmos.color = Color.green;
			Gizmos.DrawLine(targetPosition, trackPath[pointIndex].p1);
		}

		if (closestEnemy == null)
			return;

		Gizmos.color = Color.blue;
		Gizmos.DrawLine(transform.position, closestEnemy.transform.position);
	}
}
