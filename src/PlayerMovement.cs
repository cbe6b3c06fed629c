/*
 * Drives the runner on a Bezier path: sideways moves across five lanes, jumps, gravity,
 * levitation, slopes and platforms, path speed, stumbling, and the walk to a gate on the main
 * menu. Lane numbers run from -2 to 2, and the lane arrays are read at lane + 2.
 * PlayerController's transform, collider, animator and camera are shared by every method here.
 * Reset must run before ApplyGravity, PlayerJump or Levitate, because it creates the Levitating
 * array, and InitializeFollower must run before SetSpeedMultiplier. ApplyGravity,
 * UpdatePlayerPosition and UpdatePositionOnSlope move the player a little on each call, so they
 * depend on being called repeatedly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BezierController;
using static SymbolDetection;
using UnityEngine.SceneManagement;

public class PlayerMovement : MonoBehaviour 
{
	/// <summary>
	/// The values are lane steps: a move adds -1 or +1 to currentRunningLane.
	/// </summary>
	public enum Direction
	{
		Left = -1, 
		Right = 1
	}

	/// <summary>
	/// The values are indexes into the Levitating array.
	/// </summary>
	public enum LevitationHeight
	{
		Low = 0,
		High = 1
	}
	
	/// <summary>
	/// With 5 lanes, numberOfRunningLanes / 2 = 2 is the offset from a lane number (-2..2) to an
	/// array index (0..4).
	/// </summary>
	const int numberOfRunningLanes = 5;
	/// <summary>
	/// Lane n is centred at local x = n * 5, so lane -2 sits at x = -10.
	/// </summary>
	const float runningLaneWidth = 5f;
	/// <summary>
	/// This is the most local x that UpdatePlayerPosition moves the player per call, so a 5-unit
	/// lane change takes 5 calls.
	/// </summary>
	const float runningLaneStep = 1f;
	/// <summary>
	/// While falling or drowning, the Gravity property returns these constants in place of the
	/// normal gravity.
	/// </summary>
	const float fallingSpeed = -0.2f;
	const float drowningSpeed = -0.02f;
	
	/// <summary>
	/// Awake sets this to the first instance only; later instances leave it unchanged.
	/// </summary>
	public static PlayerMovement Instance;
	
	Follower follower;
	[HideInInspector]
	// The index of the lane the player is currently running on.
	public int currentRunningLane;
	/// <summary>
	/// Indexed by lane + 2, where true means the lane can be entered.
	/// </summary>
	bool[] activeLanes;
	bool allowMovement;
	float mainMenuSpeed;
	[HideInInspector]
	public Transform mainMenuPosition;
	float gravity;
	/// <summary>
	/// Vertical velocity that ApplyGravity adds to local y on each call. PlayerJump seeds it with
	/// jumpForce and landing sets it to 0.
	/// </summary>
	float accel;
	float jumpForce = GameSettings.PLAYER_JUMP_FORCE;

	/// <summary>
	/// Holds one flag for each LevitationHeight. Reset creates it, and the getters below read it
	/// without a null check.
	/// </summary>
	public bool[] Levitating { get; set; }
	public float Distance 
	{
		get
		{
			// Returns 0 until InitializeFollower has created the follower.
			if(follower == null) return 0f;
			return follower.distance;
		}
	}

	public float Speed
	{
		get
		{
			if (follower == null) return 0f;
			return follower.speed;
		}
	}

	public bool[] ActiveLanes 
	{ 
		get
		{
			// Spiral overrides which lanes are allowed
			if(PlayerController.Instance.powerUps != null && 
				PlayerController.Instance.powerUps.GetActivePowerUp(PowerUp.PowerUpType.Spiral) != null)
			{
				// While Spiral is active, its lanes replace the stored ones, and the setter only
				// changes the stored array.
				return SpiralPower.AllowedLanes;
			}
			return activeLanes;
		}
		set { activeLanes = value; }
	}

	public bool Jumping { get; set; }
	public bool AllowMovement
	{
		get { return allowMovement; }
		set 
		{
			// Listeners are always removed first and only re-added for true, so every assignment
			// goes through Gestures.
			Gestures.Instance.RemovePlayerListeners();
			if(value)
			{
				Gestures.Instance.AddPlayerListeners();
			}
			allowMovement = value; 
		}
	}
	public bool Colliding { get; set; }
	public bool Falling { get { return PlayerController.IsAlive == PlayerController.LiveState.Falling; } }
	public bool Drowning { get { return PlayerController.IsAlive == PlayerController.LiveState.Drowning; } }
	public bool Stumbling { get; private set; }
	/// <summary>
	/// Gets the gravity. Gravity is adjusted if player is falling or drowning.
	/// </summary>
	[HideInInspector]
	public float Gravity 
	{ 
		get 
		{ 
			// Drowning is checked before Falling. Either state ignores any value set through the
			// setter until the state ends.
			if(PlayerController.IsAlive == PlayerController.LiveState.Drowning) return drowningSpeed;
			else if(PlayerController.IsAlive == PlayerController.LiveState.Falling) return fallingSpeed;
			else return gravity;
		}
		set { gravity = value; }
	}
	public bool ResetSpeedOnNextLand { get; set; }
	public bool ResetGravityOnNextLand { get; set; }
	/// <summary>
	/// This property keeps its own value and does not read or write the accel field used by
	/// ApplyGravity.
	/// </summary>
	public float Accel { get; set; }
	public float GroundY { get; set; }
	public float LevitatingY { get; set; }
	public GameObject OnPlatform { get; set; }
	public GameObject OnSlope { get; set; }

	void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
	}

	public void Reset()
	{
		Jumping = false;
		AllowMovement = true;
		OnPlatform = null;
		OnSlope = null;
		currentRunningLane = 0;
		// The setter writes activeLanes, so the loop below fills the new array and not the Spiral
		// one.
		ActiveLanes = new bool[numberOfRunningLanes];
		for (int i = 0; i < activeLanes.Length; i++)
			activeLanes[i] = true;
		accel = 0f;
		GroundY = 0f;
		LevitatingY = 0f;
		gravity = GameSettings.PLAYER_GRAVITY;
		// Levitate indexes this array, so it has to exist before the two calls below.
		Levitating = new bool[2];
		// Immediately turn off the levitation glow effect
		Levitate(LevitationHeight.Low, false);
		Levitate(LevitationHeight.High, false);
    }

	public void InitializeFollower()
	{
		// Only the first call builds the follower. It starts at distance 0 at base speed and is
		// registered with the Bezier controller.
		if(follower == null)
		{
			Transform followerPath = GameObject.Find("PathFollower").transform;
			follower = new Follower(followerPath, 0f, GameSettings.PLAYER_BASE_SPEED);
			MainBezierController.Instance.AddFollower(follower);
		}
	}
	
	public void UpdatePlayerPosition()
	{
		// Moves local x toward the current lane's centre by at most runningLaneStep per call.
		// Local y and z are kept.
		PlayerController.Instance.playerTransform.localPosition = Vector3.MoveTowards(PlayerController.Instance.playerTransform.localPosition, new Vector3(runningLaneWidth * currentRunningLane, PlayerController.Instance.playerTransform.localPosition.y, PlayerController.Instance.playerTransform.localPosition.z), runningLaneStep); 
		// MovePlayer shifts the collider ahead to the target lane. While that offset is non-zero
		// it is recomputed as target x minus current x, so it shrinks as the body catches up.
		// Example: from x = 0 to lane 1, after one step x = 1 and center.x = 4.
		if(PlayerController.Instance.playerCollider.center.x != 0)
		{
			Vector3 center = PlayerController.Instance.playerCollider.center;
			float newX = (currentRunningLane * runningLaneWidth) - PlayerController.Instance.playerTransform.localPosition.x;
			center.x = newX;
			PlayerController.Instance.playerCollider.center = center;
		}	
	}

	public void UpdateMainMenu()
	{
		Vector3 refPos= new Vector3();
		float distance = Vector3.Distance(PlayerController.Instance.playerTransform.position, mainMenuPosition.transform.position);
		// Within 1 unit of the walk point the player turns toward the camera and stops the run
		// animation.
		if(distance < 1f)
		{
			refPos = Camera.main.transform.position;
			PlayerController.Instance.Animator.SetBool("run", false);
		}
		else 
		{
			refPos = mainMenuPosition.transform.position;
			// The dot product is the cosine between facing and the direction to the walk point,
			// with negatives clamped to 0. Example: facing 60° away gives 0.5, so speed is 10.
			// Facing away gives speed 0, so the player only turns until facing the point.
			float dot = Vector3.Dot((mainMenuPosition.transform.position - PlayerController.Instance.playerTransform.position).normalized, PlayerController.Instance.playerTransform.forward);
			if(dot < 0f) dot = 0f;
			mainMenuSpeed = 20f * dot;
			PlayerController.Instance.Animator.SetBool("run", true);
		}	
		// Flattening the target to the player's height keeps the rotation around the vertical axis
		// only.
		refPos.y = PlayerController.Instance.playerTransform.position.y;
		Quaternion look = Quaternion.LookRotation(refPos - PlayerController.Instance.playerTransform.position);
		PlayerController.Instance.playerTransform.rotation = Quaternion.Slerp(PlayerController.Instance.playerTransform.rotation, look, Time.deltaTime * 5);
		// Inside the 1-unit radius mainMenuSpeed keeps its last value, so the player still closes
		// the remaining gap.
		PlayerController.Instance.playerTransform.position = Vector3.MoveTowards(PlayerController.Instance.playerTransform.position, mainMenuPosition.transform.position, Time.deltaTime * mainMenuSpeed);
	}

	public void SetMainMenuPosition(Gates gates)
	{
		// Snaps the player onto the gate's walk point and turns it to face the camera horizontally
		// at once, without the Slerp used in UpdateMainMenu.
		mainMenuPosition = gates.CurrentGate.WalkPoint;
		PlayerController.Instance.playerTransform.position = mainMenuPosition.position;
		PlayerMovement.Instance.GroundY = 0f;
		Vector3 refPos = new Vector3();	
		refPos = Camera.main.transform.position;
		refPos.y = PlayerController.Instance.playerTransform.position.y;
		Quaternion look = Quaternion.LookRotation(refPos - PlayerController.Instance.playerTransform.position);
		PlayerController.Instance.playerTransform.rotation = look;
	}
	
	public void ApplyGravity()
	{	
		// Don't allow player to fall through ground
		if(!Colliding && GroundY > 0 && !CheckForPlatformBeneath())
		{
			GroundY = 0;
		}
		// Integrates only while airborne or sinking. accel grows by Gravity each call and y by
		// accel, with y never going below -50.
		if(Jumping || Drowning || Falling || PlayerController.Instance.playerTransform.localPosition.y > GroundY + .0001f)
		{
			accel += Gravity;
			float newY = Mathf.Max(-50, PlayerController.Instance.playerTransform.localPosition.y + accel);
			PlayerController.Instance.playerTransform.localPosition = new Vector3(PlayerController.Instance.playerTransform.localPosition.x, newY, PlayerController.Instance.playerTransform.localPosition.z);
		}
		CheckLevitationHeight();
		// Landing test. It also fires when LevitatingY has just risen, which lifts the player to
		// GroundY + LevitatingY in 0.5 steps. Falling and drowning skip it, so the player keeps
		// sinking.
		if(PlayerController.Instance.playerTransform.localPosition.y - LevitatingY < GroundY - .0001f && !Falling && !Drowning)
		{
			Vector3 pos = PlayerController.Instance.playerTransform.localPosition;
			if(Jumping) OnJumpLanded();
			// The snapped height is capped at the levitation maximum from GameSettings.
			pos.y = Mathf.Min(GroundY + LevitatingY, GameSettings.MAX_LEVITATION_HEIGHT);
			accel = 0;
			PlayerController.Instance.playerTransform.localPosition = pos;
			// When player is grounded - turn off gem if she was levitating
			if(LevitatingY == 0) PlayerController.Instance.playerTransform.Find("Levitate/MythionMagnet").gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Ends a jump and applies any speed or gravity reset that was queued for the landing.
	/// </summary>
	private void OnJumpLanded()
	{
		Jumping = false;
		if(ResetSpeedOnNextLand)
		{
			SetSpeedMultiplier(1f);
			ResetSpeedOnNextLand = false;
		}

		if(ResetGravityOnNextLand)
		{
			Gravity = GameSettings.PLAYER_GRAVITY;
			ResetGravityOnNextLand = false;
		}
	}
	
	/// <summary>
	/// A delay of zero or less restores speed and movement at once. Otherwise a coroutine counts
	/// the delay down.
	/// </summary>
	public void RestoreSpeedAfter(float seconds)
	{
		if(seconds > 0f)
		{
			StartCoroutine(RestoreSpeedAfterCo(seconds));
		}
		// No delay
		else
		{
			SetSpeedMultiplier(1f);
			AllowMovement = true;
		}
	}
	
	IEnumerator RestoreSpeedAfterCo(float seconds)
	{
		while(seconds > 0)
		{
			// The countdown subtracts Time.deltaTime per resume, so the delay is measured in
			// scaled game time.
			seconds -= Time.deltaTime;
			yield return Wait.FixedUpdate;
		}
		SetSpeedMultiplier(1f);
		AllowMovement = true;
		yield return null;
	}
	
	/// <summary>
	/// Moves the speed multiplier toward 1 by restoreSpeed on each step. Example: after Stumble,
	/// going from 0.1 to 1 at 0.01 takes 90 steps. Stumbling stays true until the loop exits.
	/// </summary>
	public IEnumerator RestoreSpeed(float restoreSpeed)
	{
		while(Speed != GameSettings.PLAYER_BASE_SPEED)
		{
			// Bailing out if player dies or level fails
			if(PlayerController.IsAlive != PlayerController.LiveState.Alive || SceneManager.GetActiveScene().buildIndex != GameSettings.Scenes.Level)
			{
				SetSpeedMultiplier(0f);
				break;
			}
			// While the environment is paused, the loop waits without changing speed.
			if(!EnvironmentState.UpdateEnvironment)
			{
				yield return Wait.FixedUpdate;
			}
			else
			{
				float curSpeed = Speed/GameSettings.PLAYER_BASE_SPEED;
				float newSpeed;
				// Approaching base speed from the slow side
				if(Speed < GameSettings.PLAYER_BASE_SPEED) 
				{
					// Clamping to 1 makes the last step land exactly on base speed, which ends the
					// loop's inequality test.
					newSpeed = Mathf.Min(curSpeed + restoreSpeed, 1f);
				}
				// Approaching base speed from the fast side
				else
				{
					newSpeed = Mathf.Max(curSpeed - restoreSpeed, 1f);
				}
				PlayerController.Instance.EveGameCamera.RestoreSpeed(restoreSpeed * 1.5f);
				SetSpeedMultiplier(newSpeed);
				yield return Wait.FixedUpdate;
			
				if(EnvironmentState.Stopped)
				{
					break;
				}
			}
		}
		Stumbling = false;
		
		// Any exception from the camera reset is caught, so the coroutine still ends normally.
		try
		{
			PlayerController.Instance.EveGameCamera.ResetSpeed();
		}
		catch
		{
		}
	}
	
	public void SetGroundLevel(float newGroundY, GameObject platform)
	{
		// The height is truncated toward zero, so 3.7 becomes 3. Setting Colliding stops
		// ApplyGravity from resetting GroundY.
		GroundY = (int)newGroundY;
		OnPlatform = platform;
		Colliding = true;
	}
	
	public void SetSpeedMultiplier(float newSpeed)
	{
		// Multipliers of 0.1 or less turn the run animation off, including the 0.1 that Stumble
		// uses. The camera's follower gets the same speed so it stays level with the player.
		PlayerController.Instance.Animator.SetBool("run", newSpeed > .1f);
		follower.SetSpeed(GameSettings.PLAYER_BASE_SPEED * newSpeed);
		if(PlayerController.Instance.EveGameCamera != null)
		{
			PlayerController.Instance.EveGameCamera.follower.SetSpeed(GameSettings.PLAYER_BASE_SPEED * newSpeed);
		}
	}
	
	public float GetSpeedMultiplier()
	{
		return Speed / GameSettings.PLAYER_BASE_SPEED;
	}
	
	public void SetJumpForce(float newJumpForce)
	{
		jumpForce = newJumpForce;
	}
	
	public void ResetJumpForce()
	{
		jumpForce = GameSettings.PLAYER_JUMP_FORCE;	
	}
	
	/// <summary>
	/// Blocks input, drops to 0.1 speed, ends bullet time, cancels the triangle defence and removes
	/// 10 mythions. Speed is then restored gradually, and input comes back after 0.8 s by way of
	/// EnableMovement.
	/// </summary>
	public void Stumble()
	{
		AllowMovement = false;
		Stumbling = true;
		Accel = 0;
		SetSpeedMultiplier(.1f);
		PlayerController.Instance.Animator.SetBool("trip", true);
		PlayerController.Instance.EveGameCamera.SetFollowSpeedMultiplier(1f/3f);
		// end bullet time
		if(PlayerController.Instance.bulletTime.IsActive)
			PlayerController.Instance.bulletTime.End();
		// Cancel triangle if active
		PlayerController.Instance.SymbolPowers.DisablePowerUp(Power.TRIANGLE_DEFENCE);
		// Reduce myth count by 10
		PlayerController.Instance.playerRunStats.RemoveCollectedMythions(10);
		StartCoroutine(RestoreSpeed(.01f));
		Invoke("EnableMovement", .8f);
	}
	
	/// <summary>
	/// Does nothing if the scene is no longer the level, so a stumble that runs into a scene change
	/// does not re-enable input.
	/// </summary>
	private void EnableMovement()
	{
		if(SceneManager.GetActiveScene().buildIndex == GameSettings.Scenes.Level)
		{
			AllowMovement = true;
			PlayerController.Instance.Animator.SetBool("trip", false);
		}
	}

	// Checks if the player is beneath a platform and not to go through it
	private bool CheckForPlatformBeneath()
	{
		bool isBelowPlatform = false;
		// The ray points down from the player's position, 2.5 units plus the levitation height, on
		// the obstacle layer mask. Only hits whose parent is tagged Platform or Slope count.
		RaycastHit[] hits = Physics.RaycastAll(PlayerController.Instance.playerTransform.position, PlayerController.Instance.playerTransform.up * -1, 2.5f+LevitatingY, Danger.ObstacleMask);
		for(int i=0; i<hits.Length; ++i)
		{
			if(hits[i].transform.parent != null)
			{
				string parentTag = hits[i].transform.parent.tag;
				if(parentTag.Equals("Platform") || parentTag.Equals("Slope"))
				{
					isBelowPlatform = true;
				}
			}
		}
		return isBelowPlatform;
	}
	
	// Modifies the leviation height if needed
	private void CheckLevitationHeight()
	{
		// High wins over Low. With neither flag set, LevitatingY drops to 0 at once instead of
		// easing down.
		float levitateHeight = 0f;
		if(Levitating[(int)LevitationHeight.High])
			levitateHeight = 15.5f;
		else if(Levitating[(int)LevitationHeight.Low])
			levitateHeight = 1.5f;
		else
		{
			levitateHeight = 0f;
			LevitatingY = 0f;
		}
		
		// LevitatingY moves 0.5 per call toward the target. Because 1.5 and 15.5 are multiples of
		// 0.5, it lands on them exactly: 3 calls up to Low, 31 calls up to High.
		if(LevitatingY < levitateHeight) 
		{
			LevitatingY += 0.5f;
		}
		else if(LevitatingY > levitateHeight)
		{
			LevitatingY -= 0.5f;
		}
	}
	
	public void MovePlayer(Swipe.Direction swipeDirection)
	{
		// Immortality overrides, since check is done else where, and can 
		// be modified by tutorial step instructions.
		if(!AllowMovement) return;
		// During the intro only the gesture of the current tutorial step is accepted. Sideways
		// swipes are also accepted while Spiral is active. Other swipe directions do nothing.
		if (swipeDirection == Swipe.Direction.UP) 
		{
			// Player can not jump out of an obstacle door (breaking any obstacle in tutorial)
			if(PlayerRunStats.introSequenceRunning && Tutorial.Instance.CurrentStep != Tutorial.Step.Jump)
			{
				return;
			}
			PlayerJump();
		} 
		else if (swipeDirection == Swipe.Direction.LEFT) 
		{
			if(PlayerRunStats.introSequenceRunning && Tutorial.Instance.CurrentStep != Tutorial.Step.SwipeLeft && PlayerController.Instance.powerUps.GetActivePowerUp(PowerUp.PowerUpType.Spiral) == null)
			{
				return;
			}
			MovePlayer(Direction.Left);
		} 
		else if (swipeDirection == Swipe.Direction.RIGHT) 
		{
			if(PlayerRunStats.introSequenceRunning && Tutorial.Instance.CurrentStep != Tutorial.Step.SwipeRight && PlayerController.Instance.powerUps.GetActivePowerUp(PowerUp.PowerUpType.Spiral) == null)
			{
				return;
			}
			MovePlayer(Direction.Right);
		}
	}
	
	public void PlayerJump(bool force = false)
	{
		// A jump is refused while already jumping, while more than 2 units above ground, or while
		// levitating at either height.
		if(Jumping || PlayerController.Instance.playerTransform.localPosition.y > (GroundY + 2f) || Levitating[(int)LevitationHeight.High] || Levitating[(int)LevitationHeight.Low])
		{
			return;
		}
		AudioManager.Instance.Play(AudioClipSettingsBank.Instance.Jump);
		if(PlayerController.Instance.Animator.GetCurrentAnimatorStateInfo(0).IsName("Eve_Run"))
		{
			PlayerController.Instance.Animator.SetTrigger("jump");
		}
		Jumping = true;
		// ApplyGravity then adds Gravity to this velocity on each call until the landing check
		// resets it.
		accel = jumpForce;
		// Jumps count toward stats and quests outside the intro, or inside it only at the Jump
		// step.
		if(!PlayerRunStats.introSequenceRunning ||  
			(PlayerRunStats.introSequenceRunning && Tutorial.Instance.CurrentStep == Tutorial.Step.Jump))
		{
			PlayerRunStats.Jumps++;
			PlayerController.OnQuestProgress(Quests.QuestID.Jump, 1);
			if(Tutorial.Instance.CurrentStep == Tutorial.Step.Jump)
			{
				Tutorial.Instance.CompleteStep();
			}
		}
	}
	
	public void MovePlayer(Direction direction)
	{
		int newLaneValue = currentRunningLane + (int)direction;
		// Rejects lanes outside the array or inactive ones. Example: at lane 2, moving right gives
		// lane 3, index 5, which is not below 5, so the move is refused.
		if ((newLaneValue + (numberOfRunningLanes / 2)) >= numberOfRunningLanes || (newLaneValue + (numberOfRunningLanes / 2)) < 0 || !ActiveLanes[(newLaneValue + (numberOfRunningLanes/2))]) 
		{
			return;
		}
		
		bool shouldMove = true;
		
		// The ray starts 1 unit up from the player and reaches one lane width sideways, toward the
		// target lane.
		RaycastHit[] hits = Physics.RaycastAll(PlayerController.Instance.playerTransform.position + PlayerController.Instance.playerTransform.up, 
		                                       PlayerController.Instance.playerTransform.right * (int)direction, runningLaneWidth, Danger.ObstacleMask);	                 
		for(int i=0; i<hits.Length; ++i)
		{
			if(hits[i].transform.tag.Contains("Obstacle")) 
			{
				shouldMove = false;
				break;
			}
			if(hits[i].transform.parent == null)
				continue;
			if((hits[i].transform.parent.tag.Equals("Platform") || hits[i].transform.parent.tag.Equals("Slope")) && 
			    hits[i].transform.parent.gameObject.activeInHierarchy)
			{
				// Whole-unit height of the player above the hit, compared with half the collider's
				// height. Example: a hit at y 0 with a collider 10 units tall gives a limit of 5,
				// so at y 3 the move is blocked and at y 8 it is allowed. Only the first platform
				// or slope hit is considered.
				int distance = (int)PlayerController.Instance.playerTransform.position.y - (int)hits[i].transform.position.y;
				int heightLimit = (int)hits[i].transform.GetComponent<Collider>().bounds.size.y / 2;
				if(distance < heightLimit)
				{
					shouldMove = false;
				}
				break;
			}
		}

		if(!shouldMove)
		{
			return;
		}
		
		AudioManager.Instance.Play(AudioClipSettingsBank.Instance.LaneChange);

		currentRunningLane = newLaneValue;
		// Player moves, but first we move the box collider immediately to the lane
		// the player is going towards.
		Vector3 center = PlayerController.Instance.playerCollider.center;
		// The offset is relative to the body's current x, which becomes the full lane width as the
		// move starts; UpdatePlayerPosition then shrinks it.
		center.x = (int)direction * runningLaneWidth;
		PlayerController.Instance.playerCollider.center = center;
		if(PlayerController.Instance.Animator.GetCurrentAnimatorStateInfo(0).IsName("Eve_Run"))
		{
			PlayerController.Instance.Animator.SetTrigger((direction == Direction.Right)? "right" : "left");
		}
		PlayerRunStats.LaneChanges++;
		// A lane change completes the tutorial step only when its direction matches the step.
		if(Tutorial.Instance.CurrentStep == Tutorial.Step.SwipeLeft && direction == Direction.Left)
		{
			Tutorial.Instance.leftSwipes++;
			Tutorial.Instance.CompleteStep();	
		}
		else if(Tutorial.Instance.CurrentStep == Tutorial.Step.SwipeRight && direction == Direction.Right)
		{
			Tutorial.Instance.rightSwipes++;
			Tutorial.Instance.CompleteStep();	
		}
	}
	
	public void ForcePlayerToClosestActiveLane()
	{
		// Don't do anything, lane is still active (immortality in this case is actually not correct of
		// me to choose as a criteria but I'm doing it anyway - I mean, I WANT to have immortality as a separate
		// control, but this is abit to wide I think - a lil risky)
		if(ActiveLanes[currentRunningLane + 2] || !PlayerController.Instance.Immortality)
		{
			return;
		}
		bool foundLane = false;
		bool reachedLeftLimit = false;
		bool reachedRightLimit = false;
		bool tryLeftFirst = true; //check left first on the next iteration
		int areaToSearch = 0;
		// Lanes are tried at offsets -1, +1, -2, +2 and so on. Every miss or edge flips
		// tryLeftFirst, and a new offset is taken only on left turns. Example: from lane 0, if
		// indexes 1 and 3 are inactive and index 0 is active, the player goes to lane -2. Only the
		// break leaves this loop, so at least one lane must be active.
		while(foundLane == false || (reachedLeftLimit == false || reachedRightLimit == false))
		{
			if(tryLeftFirst)
			{
				areaToSearch++;
			}
			areaToSearch = -areaToSearch;
			
			int newPosition = currentRunningLane + areaToSearch;
			if(newPosition + 2 < 0)
			{
				reachedLeftLimit = true;
				tryLeftFirst = !tryLeftFirst;
			}
			else if(newPosition + 2 >= ActiveLanes.Length)
			{
				reachedRightLimit = true;
				tryLeftFirst = !tryLeftFirst;
			}
			else
			{
				if(ActiveLanes[newPosition + 2])
				{
					foundLane = true;
					currentRunningLane = newPosition;
					break;
				}
				else
				{
					tryLeftFirst = !tryLeftFirst;
				}
			}
		}
	}

	
	public void UpdatePositionOnSlope()
	{
		if(OnSlope != null && !Levitating[(int)LevitationHeight.High])
		{
			// Ground height rises linearly with straight-line distance from the slope's origin,
			// capped at its full height. Example: a slope 4 tall and 20 deep at distance 10 gives
			// GroundY = 2.
			float distance = Vector3.Distance(PlayerController.Instance.playerTransform.position, OnSlope.transform.position);
			float distanceRatio = Mathf.Min(distance/OnSlope.GetComponent<Collider>().bounds.size.z, 1f);
			GroundY = OnSlope.GetComponent<Collider>().bounds.size.y * distanceRatio;
			Colliding = true;
		}
	}
	
	/// <summary>
	/// The animator flag stays on while either height is set. So turning Low off while High is on
	/// keeps the levitation or spiral animation running.
	/// </summary>
	public void Levitate(LevitationHeight height, bool shouldLevitate = true)
	{
		Levitating[(int)height] = shouldLevitate;
		string animationType = "levitate";
		if(PlayerController.Instance.powerUps != null && PlayerController.Instance.powerUps.GetActivePowerUp(PowerUp.PowerUpType.Spiral) != null)
		{
			animationType = "spiral";
		}
		else
		{
			PlayerController.Instance.Animator.SetBool("spiral", false);
		}
		if(shouldLevitate)
		{
			PlayerController.Instance.Animator.SetBool("dash", false);
		}
		PlayerController.Instance.Animator.SetBool(animationType, Levitating[(int)LevitationHeight.Low] || Levitating[(int)LevitationHeight.High]);
	}
}
