/*
 * Runs a challenge encounter in which a god character fires volleys of projectiles along lanes
 * toward the player. Awake registers per-theme god settings and a default difficulty. Start builds
 * a parent object with one projectile instance, and a coroutine clones it to fill a reusable pool.
 * While Active, the Idle phase waits a random duration, then RandomizeBeams plans lanes and
 * heights and triggers the shoot animation. Shoot places pooled projectiles, and Update moves them
 * and returns each one to the pool after resetDistance. End is deferred while a shot is being
 * prepared, so the encounter ends once that volley's projectiles clear.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Soldevia;

public class ChallengeEncounter : Encounter
{
	/// <summary>
	/// One planned shot: a lane from -2 to 2, whether it is raised, whether it belongs to the
	/// current volley, the pooled Transform assigned in Shoot, and how far it has travelled.
	/// </summary>
	private class Projectile
	{
		public Transform transform;
		public int lane;
		public float distanceMoved;
		public bool high;
		public bool shoot;
	}

	public class ChallengeDifficulty : Difficulty
	{
		public int minProjectiles = 3;
		public int maxProjectiles = 7;
		public float minIdleDuration = 0.1f;
		public float maxIdleDuration = 0.2f;
		public float animationSpeed = 1.0f;
		public float projectileSpeed = 100.0f;
	}

	/// <summary>
	/// Pool size: DuplicateProjectiles adds 17 clones to the single prefab instance, giving 18
	/// children, so two full volleys of up to 9 can be in flight at once.
	/// </summary>
	private const int MaxActiveProjectiles = 18;
	/// <summary>
	/// A projectile is hidden once distanceMoved exceeds 130 units; at the default speed of 100
	/// that takes about 1.3 seconds.
	/// </summary>
	private const float resetDistance = 130.0f;

	private ChallengeDifficulty defaultDifficulty;
	private ChallengeDifficulty difficulty;

	private enum ActionStates
	{
		None,
		Idle,
		Preparing
	}

	/// <summary>
	/// RandomizeBeams marks a shot high when NextDouble() &gt;= 0.5, so about half of all shots are
	/// high.
	/// </summary>
	private const double HighProbability = 0.5;

	private ActionStates actionState;

	private Transform projectileParent;
	private float idleDuration;
	/// <summary>
	/// Set by End while a shot is being prepared; it blocks new volleys and lets Update or Unfreeze
	/// finish the End later.
	/// </summary>
	private bool endAfterNextShot;

	private Projectile[] projectileGroup;
	private List<Projectile> movingProjectiles;

	#region Awake/Start Functions
	void Awake()
	{
		base.Awake();

		//Amaterasu
		GodInfo curInfo = new GodInfo();
		curInfo.godType = EnemyBarrack.GodTypes.Amaterasu;
		curInfo.spawnOffset = new Vector3(0.0f, 4.5f, -300.0f);
		curInfo.hoverOffset = new Vector2(0.0f, 4.5f);
		curInfo.hoverDistance = 90.0f;
		curInfo.camPositionOffset = new Vector3(0f, 0f, 0f);
		curInfo.camLookOffset = new Vector3(0f, 5f, 0f);
		curInfo.obstaclePrefabPath = "Projectiles/AmaterasuProjectile";
		curInfo.skybox = EffectManager.CustomSkybox.Amaterasu;
		curInfo.fog = EffectManager.CustomFog.Amaterasu;
		curInfo.ambientLightSettings = new EffectManager.LightSettings(new Color32(255, 255, 129, 255), 1.0f);
		curInfo.outdoorLightSettings = new EffectManager.LightSettings(new Color32(255, 255, 181, 255), 2.2f);

		// InitGod reads the entry for the track's theme, so a track can only use one of the three
		// themes registered here.
		godInfos.Add(Theme.ThemeType.JapanTemple, curInfo);

		//Tsukuyomi
		curInfo.godType = EnemyBarrack.GodTypes.Tsukuyomi;
		curInfo.spawnOffset = new Vector3(0.0f, 4.5f, 0.0f);
		curInfo.hoverOffset = new Vector2(0.0f, 4.5f);
		curInfo.hoverDistance = 90.0f;
		curInfo.camPositionOffset = new Vector3(0f, 0f, 0f);
		curInfo.camLookOffset = new Vector3(0f, 0f, 0f);
		curInfo.obstaclePrefabPath = "Projectiles/TsukuyomiProjectile";
		curInfo.skybox = EffectManager.CustomSkybox.Tsukuyomi;
		curInfo.fog = EffectManager.CustomFog.Tsukuyomi;
		curInfo.ambientLightSettings = new EffectManager.LightSettings(new Color32(135, 197, 255, 255), 1.0f);
		curInfo.outdoorLightSettings = new EffectManager.LightSettings(new Color32(170, 195, 255, 255), 1.5f );

		godInfos.Add(Theme.ThemeType.JapanGarden, curInfo);

		//Baku
		curInfo.godType = EnemyBarrack.GodTypes.BakuGod;
		curInfo.spawnOffset = new Vector3(0.0f, 12f, 0.0f);
		curInfo.hoverOffset = new Vector2(0.0f, 12f);
		curInfo.hoverDistance = 90.0f;
		curInfo.camPositionOffset = new Vector3(0f, 0f, 0f);
		curInfo.camLookOffset = new Vector3(0f, 0f, 0f);
		curInfo.obstaclePrefabPath = "Projectiles/BakuProjectile";
		curInfo.ambientLightSettings = new EffectManager.LightSettings(new Color32(100, 135, 205, 255), 1.0f);
		curInfo.outdoorLightSettings =  new EffectManager.LightSettings(new Color32(150, 200, 220, 255), 1.5f);
		godInfos.Add(Theme.ThemeType.JapanDream, curInfo);


		defaultDifficulty = new ChallengeDifficulty();
		defaultDifficulty.minProjectiles = 3;
		defaultDifficulty.maxProjectiles = 7;
		defaultDifficulty.minIdleDuration = 0.1f;
		defaultDifficulty.maxIdleDuration = 0.2f;
		defaultDifficulty.animationSpeed = 1.0f;
		defaultDifficulty.projectileSpeed = 100.0f;

		
		// Falls back to the defaults only when SetDifficulty has not already supplied a
		// difficulty.
		if (difficulty == null)
		{
			difficulty = defaultDifficulty;
		}

		endAfterNextShot = false;
	}

	/// <summary>
	/// Clones child 0 one frame at a time, 17 times, copying its rotation; until it finishes, Shoot
	/// may find fewer free projectiles and skips the shots it cannot fill.
	/// </summary>
	private IEnumerator DuplicateProjectiles()
	{
		for (int j = 1; j < MaxActiveProjectiles; j++)
		{
			Transform duplicateProjectile = Object.Instantiate(projectileParent.GetChild(0).gameObject).transform;

			duplicateProjectile.SetParent(projectileParent);
			duplicateProjectile.rotation = projectileParent.GetChild(0).rotation;
			yield return null;
		}
	}
	
	void Start()
	{
		// The parent sits at the god's origin with the god's rotation, so its right and forward
		// axes define the lane offsets in Shoot and the travel direction in Update.
		projectileParent = Object.Instantiate(new GameObject()).transform;
		projectileParent.name = "GodObstacleParent";
		projectileParent.SetParent(godTransform);
		projectileParent.localPosition = Vector3.zero;
		projectileParent.rotation = projectileParent.parent.rotation;

		GameObject projectilePrefab = ResourceManager.Instance.GetResource<GameObject>(godInfo.obstaclePrefabPath);
		Transform projectileTrans = Object.Instantiate(projectilePrefab).transform;

		projectileTrans.SetParent(projectileParent);

		// Holds at most 9 planned shots, matching the loop bound in RandomizeBeams.
		projectileGroup = new Projectile[9];
		movingProjectiles = new List<Projectile>();

		StartCoroutine("DuplicateProjectiles");
	}

	#endregion

	#region Updating/States

	protected override void Update()
	{
		base.Update();

		if (EnvironmentState.UpdateEnvironment == false) return;

		// Starts the flow only during Transition, more than 2 seconds after Begin, and once the
		// god reaches its intro spot.
		if (state == States.Transition && beginTime > 0.0f && (GameTime.time - beginTime > 2.0f) 
		    && godScript.ReachedIntroTargetLocation)
		{
			StartFlow();
			return;
		}
		if (movingProjectiles != null && movingProjectiles.Count > 0)
		{
			float distance = Time.deltaTime * difficulty.projectileSpeed;
			
			// Iterates backwards so that RemoveAt does not skip the next element.
			for (int i = movingProjectiles.Count - 1; i >= 0; i--)
			{
				Projectile obstacle = movingProjectiles[i];
				// Moves speed times deltaTime against the parent's forward axis, e.g. 100 * 0.016
				// = 1.6 units in a 16 ms frame.
				obstacle.transform.Translate(-projectileParent.forward * distance);
				obstacle.distanceMoved += distance;
				if (Mathf.Abs(obstacle.distanceMoved) > resetDistance)
				{
					obstacle.transform.gameObject.SetActive(false);
					movingProjectiles.RemoveAt(i);

					// After a deferred End, the last projectile leaving the list completes the
					// End.
					if (endAfterNextShot && state != States.Finished
					    && state != States.Ended
					    && movingProjectiles.Count == 0)
					{
						End();
						break;
					}
				}
			}
		}
	}

	protected override void Freeze()
	{
		base.Freeze();
		// Freezing removes every in-flight projectile at once instead of letting them finish.
		DeactivateAllProjectiles();
	}

	/// <summary>
	/// On resume, a deferred End is completed at once, since actionState is now Idle and End no
	/// longer defers.
	/// </summary>
	protected override void Unfreeze ()
	{
		base.Unfreeze ();
		actionState = ActionStates.Idle;
		if (endAfterNextShot && state != States.Finished && state != States.Ended)
		{
			End();
		}
	}

	public override void Begin()
	{
		base.Begin();
		cameraFollow.SetFollowOffset(CameraFollow.DefaultFollowOffset + godInfo.camPositionOffset, true, false);
		cameraFollow.SetLookOffset(godInfo.camLookOffset);
		cameraFollow.SetRotationSpeed(1.0f);

		beginTime = GameTime.time;

		AudioManager.Instance.AddBackgroundMusicToPlay("ChallengeEncounter", true);
	}

	public override GameObject InitGod(TrackHandler track)
	{
		return InitGod(LevelDecoder.TrackType.CHALLENGE, track, godInfos[track.TrackTheme]);
	}

	/// <summary>
	/// diff must be a ChallengeDifficulty; otherwise the cast yields null and reading length
	/// throws.
	/// </summary>
	public override void SetDifficulty(Difficulty diff)
	{
		difficulty = diff as ChallengeDifficulty;
		piecesLeft = difficulty.length;
	}

	/// <summary>
	/// Acts only while Active, and stamps lastActionStateChangeTime whenever the action state
	/// changed during this tick.
	/// </summary>
	protected override void StateHandler(float timeInState)
	{
		ActionStates curAction = actionState;
		if (state == States.Active)
		{
			if (actionState == ActionStates.Idle)
			{
				IdleStateUpdate(timeInState);
			}
			else if (actionState == ActionStates.Preparing)
			{
				PrepareStateUpdate(timeInState);
			}
		}

		if (curAction != actionState)
		{
			lastActionStateChangeTime = GameTime.time;
		}
	}

	/// <summary>
	/// Once idleDuration has passed, plans the volley and starts the shoot animation; projectiles
	/// appear only when Shoot is called, which also resets the animator speed to 1.
	/// </summary>
	private void IdleStateUpdate(float timeInState)
	{
		if (timeInState > idleDuration && !endAfterNextShot)
		{
			RandomizeBeams();

			godScript.animator.SetTrigger("shoot");
			actionState = ActionStates.Preparing;
			godScript.animator.speed = difficulty.animationSpeed;
		}
	}

	/// <summary>
	/// Does nothing per frame; Preparing ends when Shoot switches back to Idle.
	/// </summary>
	private void PrepareStateUpdate(float timeInState)
	{
	}

	protected override void StartFlow()
	{
		base.StartFlow();
		actionState = ActionStates.Idle;

		DeactivateAllProjectiles();
	}

	/// <summary>
	/// Returns the first inactive child of the pool, or null when the parent is missing or every
	/// child is in use.
	/// </summary>
	private Transform GetFreeProjectile()
	{
		if (projectileParent == null)
		{
			return null;
		}

		Transform obstacle = null;
		for (int i = 0; i < projectileParent.childCount; i++)
		{
			if (projectileParent.GetChild(i).gameObject.activeInHierarchy == false)
			{
				obstacle = projectileParent.GetChild(i);
				break;
			}
		}
		return obstacle;
	}

	/// <summary>
	/// Sinks the obstacle at 2 units per second until it has moved 5 units, about 2.5 seconds, then
	/// hides it; it returns early, leaving it visible, if the environment stops.
	/// </summary>
	private IEnumerator HideObstacle(Transform obstacle)
	{
		if (obstacle.gameObject.activeInHierarchy == false)
		{
			yield break;
		}

		//Force the obstacles under
		const float targetFadeAmount = 5f;

		float faded = 0.0f;
		const float fadeSpeed = 2f;
		while (faded < targetFadeAmount)
		{
			float fadeAmount = Time.deltaTime * fadeSpeed;
			faded += fadeAmount;
			Vector3 translateVector = new Vector3(0f,-fadeAmount,0f);
			obstacle.Translate(translateVector);
			yield return Wait.EndOfFrame; 

			if (EnvironmentState.Stopped)
			{
				yield break;
			}
		}

		obstacle.gameObject.SetActive(false);
		
		yield return null;
	}

	/// <summary>
	/// Also clears each shot's shoot flag, so Shoot fires nothing until RandomizeBeams plans a new
	/// volley.
	/// </summary>
	private void DeactivateAllProjectiles()
	{
		for (int i = 0; i < movingProjectiles.Count; i++)
		{
			Projectile obstacle = movingProjectiles[i];
			if (obstacle == null) continue;
			obstacle.shoot = false;
			if (obstacle.transform != null)
			{
				obstacle.transform.gameObject.SetActive(false);
			}
		}
		movingProjectiles.Clear();
	}

	/// <summary>
	/// Picks a count from minProjectiles to maxProjectiles inclusive (defaults 3 to 7); each shot
	/// takes a distinct lane from the high or low row, and there are 10 slots for at most 9 shots.
	/// Slots beyond the count keep their old objects but are marked not to shoot.
	/// </summary>
	private void RandomizeBeams()
	{
		int projectileCount = EncounterRandom.Next(difficulty.minProjectiles, difficulty.maxProjectiles+1);
		List<int> highLanes = new List<int>{-1,-2,0,1,2};
		List<int> lowLanes = new List<int>{-1,-2,0,1,2};
		
		for (int i = 0; i < 9; i++)
		{
			if (i < projectileCount)
			{
				projectileGroup[i] = new Projectile();

				projectileGroup[i].high = (EncounterRandom.NextDouble() >= HighProbability);

				List<int> lanesToUse = projectileGroup[i].high ? highLanes : lowLanes;

				if (lanesToUse.Count == 0)
				{
					// List.Equals is reference equality here, so this tells which row was chosen
					// and switches to the other one.
					if (lanesToUse.Equals(highLanes))
						lanesToUse = lowLanes;
					else
						lanesToUse = highLanes;
				}

				int elementNumber = EncounterRandom.Next(0, lanesToUse.Count);

				projectileGroup[i].lane = lanesToUse[elementNumber];

				lanesToUse.RemoveAt(elementNumber);

				projectileGroup[i].shoot = true;
			}
			else if (projectileGroup[i] != null)
			{
				projectileGroup[i].shoot = false;
			}
		}
	}

	/// <summary>
	/// Each planned shot gets a free pooled object, is reset to the parent's origin, and is offset
	/// by lane * 5 units sideways, e.g. lane -2 gives -10, plus 12 units up when high.
	/// </summary>
	public void Shoot()
	{
		godScript.animator.speed = 1.0f;
		for (int i = 0; i < projectileGroup.Length; i++)
		{
			Projectile obstacle = projectileGroup[i];
			if (obstacle == null || !obstacle.shoot) continue;
			
			//Get the free object so it does not repeat the existing elements.
			obstacle.transform = GetFreeProjectile();
			if (obstacle.transform == null)
			{
				continue;
			}
			
			obstacle.transform.name = "GodObstacle" + obstacle.lane.ToString();
			if (obstacle.transform == null) break;
			
			obstacle.transform.gameObject.SetActive(true);
			obstacle.transform.localPosition = Vector3.zero;
			
			obstacle.transform.Translate(projectileParent.transform.right * obstacle.lane * 5f);

			if (obstacle.high)
			{
				obstacle.transform.Translate(Vector3.up * 12.0f);
			}
			movingProjectiles.Add(obstacle);
		}


		// When End is deferred, the state stays Preparing so no new volley starts; Update ends the
		// encounter when these projectiles leave.
		if (endAfterNextShot)
		{
			return;
		}

		actionState = ActionStates.Idle;
		// The next wait comes from MathFunc.GaussianRandom with the difficulty's idle bounds and a
		// value from EncounterRandom.Next().
		idleDuration = Soldevia.MathFunc.GaussianRandom(difficulty.minIdleDuration, difficulty.maxIdleDuration, EncounterRandom.Next());
	}

	private void FinishChallenge()
	{
	}

	/// <summary>
	/// During Preparing, the first call only sets endAfterNextShot and returns; a later call goes
	/// through. With delay, a live encounter plays the "exit" trigger instead of calling base.End.
	/// In every branch the state ends as Finished.
	/// </summary>
	public override void End(bool delay = true)
	{
		if (actionState == ActionStates.Preparing && !endAfterNextShot)
		{
			endAfterNextShot = true;
			return;
		}

		actionState = ActionStates.None;

		if (delay)
		{
			if(state != States.Ended && state != States.Finished)
			{
				godScript.animator.SetTrigger("exit");
			}
			else
			{
				base.End(false);
			}
		}
		else
		{
			base.End(false);
		}
		state = States.Finished;
		
	}
	#endregion

	public override void CollidedWithPlayer()
	{
		// Any collision reported to this encounter kills the player with the Hit state.
		PlayerController.Instance.Die(PlayerController.LiveState.Hit);
	}

	/// <summary>
	/// The stop uses the same string name as the StartCoroutine call, so it halts the cloning if
	/// the object is disabled early.
	/// </summary>
	private void OnDisable()
	{
		DeactivateAllProjectiles();
		StopCoroutine ("DuplicateProjectiles");
	}
}
