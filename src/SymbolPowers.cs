/*
 * Runs one symbol power at a time on the player, applying its effects and later reverting them.
 * ActivatePower records the distance at pickup and derives a duration from the symbol level,
 * adjusted by the equipped costume. ApplyEffect is then called repeatedly: it refreshes ongoing
 * effects and asks CheckPowerDeactivate whether the player has travelled past the duration or
 * died. Before ending a power, CheckPowerExtend casts rays ahead for obstacles or pits. A hit
 * moves the start point forward through ExtendPower; otherwise DeactivatePower restores speed,
 * gravity, colliders and GUI. Durations are measured in distance travelled, not time.
 */
using UnityEngine;
using System;

public class SymbolPowers
{

	/// <summary>
	/// Applied while TRIANGLE_DEFENCE is active; DeactivatePower undoes them with ResetJumpForce,
	/// GameSettings.PLAYER_GRAVITY and a speed multiplier of 1.
	/// </summary>
	public const float
		DashSpeedMultiplier = 1.5f,
		DashJumpForce = 1.245f,
		DashGravity = -0.0665f;



	//INIT

	#region Member variables

	public SymbolDetection.Power ActivePower;  
	/// <summary>
	/// Set whenever a power ends or is replaced; ExtendPower copies it back into ActivePower to
	/// revive a power that CheckPowerDeactivate has just flagged.
	/// </summary>
	public SymbolDetection.Power LastPower; 

	float powerActivationDistance;   // distance at which power was activates
	float powerDuration;    // calculated duration for a new power

	// power option related effects
	Transform mythionMagnet;
	Transform dash;
	Transform levitation;
	Transform spiral;

	GameObject shieldCollider;
	#endregion



	/// <summary>
	/// Needs PlayerController.Instance and an object tagged MythionMagnet at construction time. The
	/// shield collider child is dereferenced here, so if it is missing the constructor throws;
	/// Dash, Levitate and Spiral may be null and are checked where they are used.
	/// </summary>
	public SymbolPowers()
	{
		// Placeholder only; ActivatePower recomputes the duration on every successful activation.
		powerDuration = GameSettings.POWER_DURATION_STEP;	// default duration for symbol power

		mythionMagnet = GameObject.FindGameObjectWithTag("MythionMagnet").transform;
		dash = PlayerController.Instance.playerTransform.FindChild("Dash");
		levitation = PlayerController.Instance.playerTransform.FindChild("Levitate");
		spiral = PlayerController.Instance.playerTransform.FindChild("Spiral");
		shieldCollider = PlayerController.Instance.playerTransform.FindChild("ShieldCollider").gameObject;
	}

	// check if power needs to be deactivated
	public bool CheckPowerDeactivate()
	{
		// Ends the power once the distance since activation exceeds the duration. For example,
		// activation at 100 with duration 30 returns true once Distance passes 130. Death also
		// ends it at once.
		if(ActivePower != SymbolDetection.Power.NONE) 
			if((PlayerMovement.Instance.Distance - powerActivationDistance > powerDuration) || (PlayerController.IsAlive != PlayerController.LiveState.Alive)){
				LastPower = ActivePower;
				return true;
			}
		return false;
	}

	// effect when power is picked up
	public float ActivatePower(SymbolDetection.Power newPower)
	{
		// -1 tells the caller the pickup was refused because a power is already running; no state
		// changes.
		if(ActivePower != SymbolDetection.Power.NONE)
			return -1f;
        

		LastPower = ActivePower;
		ActivePower = newPower;
		powerActivationDistance = PlayerMovement.Instance.Distance;
		
		// Level 3 gives three duration steps. Level 0 gives a duration of 0, so the first check
		// after any forward movement ends the power.
		powerDuration = Soldevia.PlayerPrefs.GetSymbolLevel(newPower) * GameSettings.POWER_DURATION_STEP;


		if(newPower == SymbolDetection.Power.SPIRAL){
			AudioManager.Instance.Play(AudioClipSettingsBank.Instance.SpiralSymbol);
			PlayerRunStats.DecreaseMythometerPowerLevel(1f);
		}else if(newPower == SymbolDetection.Power.TRIANGLE_DEFENCE){
			AudioManager.Instance.Play(AudioClipSettingsBank.Instance.ShieldSymbol);

			// shield power effect
			
			PlayerMovement.Instance.SetSpeedMultiplier(DashSpeedMultiplier);
			// The shield reuses the dash speed, jump and gravity constants, so movement during the
			// shield matches the dash values above.
			PlayerMovement.Instance.SetJumpForce(DashJumpForce);
			PlayerMovement.Instance.Gravity = DashGravity;
			PlayerController.Instance.EveGameCamera.SetFollowOffset(CameraFollow.DefaultFollowOffset, true);
			
			PlayerRunStats.shieldSymbolActive = true;
			InGameGUI.Instance.SetActiveShieldSymbol(true);
			
			PlayerController.Instance.Animator.SetBool("dash", true);
			// Costume bonuses scale the level-based duration. With WARRIOR_BODY, 3 steps become 3.75.
			if(PlayerController.Instance.Customization.CustomDress == (int)CustomizationItem.ID.CHAIN_BODY){
				powerDuration = powerDuration * 1.05f;
				
			}else if(PlayerController.Instance.Customization.CustomDress == (int)CustomizationItem.ID.WARRIOR_BODY){
				powerDuration = powerDuration * 1.25f;
				
			}else if(PlayerController.Instance.Customization.CustomDress == (int)CustomizationItem.ID.STAR_BODY){

				// chance to turn off shield collider
				shieldCollider.SetActive(UnityEngine.Random.Range(0, 2) == 0);
			}else if(PlayerController.Instance.Customization.CustomDress == (int)CustomizationItem.ID.HUNTER_BODY){
				shieldCollider.SetActive(true);
			}
			
		}else if(newPower == SymbolDetection.Power.LOLLIPOP){
			// levitation power effect
			
			PlayerMovement.Instance.Levitate(PlayerMovement.LevitationHeight.High, true);
			
			if(levitation != null){
				levitation.gameObject.SetActive(true);
				// turn on all children of levitation temporarily
				Transform[] info = levitation.GetComponentsInChildren<Transform>(true);
				for(int i = 0; i < info.Length; ++i) 
					info[i].gameObject.SetActive(true);
			}
			
			AudioManager.Instance.Play(AudioClipSettingsBank.Instance.LeafSymbol);
			
			// edit duration if special dress is equipped
			if(PlayerController.Instance.Customization.CustomDress == (int)CustomizationItem.ID.INSECT_BODY){
				powerDuration = powerDuration * 1.1f;
				
			}else if(PlayerController.Instance.Customization.CustomDress == (int)CustomizationItem.ID.NATURE_BODY){
				powerDuration = powerDuration * 1.25f;
			}
			
			PlayerRunStats.leafSymbolActive = true;
			InGameGUI.Instance.SetActiveLeafSymbol(true);
			
        }else if(newPower == SymbolDetection.Power.ARROW_ATTACK){
			AudioManager.Instance.Play(AudioClipSettingsBank.Instance.HuntSymbol);

		}else if(newPower == SymbolDetection.Power.CLEAR_PATH){
			AudioManager.Instance.Play(AudioClipSettingsBank.Instance.ClearPathSymbol);
		}
		
		// Returns the duration after any costume multiplier. ARROW_ATTACK and CLEAR_PATH also
		// return one, although ApplyEffect clears them after a single shot.
		return powerDuration;
	}


	public void DeactivatePower(bool forced = false)
	{
		CameraFollow camFollow;

		// Undoes the field-of-view change that ApplyEffect makes for the shield and spiral.
		if(Camera.main.GetComponent<CameraFollow>() != null){
			camFollow = Camera.main.GetComponent<CameraFollow>();
			camFollow.ResetCameraFOV();
		}
		
		if(ActivePower != SymbolDetection.Power.NONE){
			// ICE_BODY triggers on 1 roll in 4; PRINCESS_BODY triggers on 3 in 20 (15%). A forced
			// deactivation never grants this.
			if(PlayerController.Instance.Customization.CustomDress == (int)CustomizationItem.ID.ICE_BODY && UnityEngine.Random.Range(0, 4) == 0
			   || PlayerController.Instance.Customization.CustomDress == (int)CustomizationItem.ID.PRINCESS_BODY && UnityEngine.Random.Range(0, 20) < 3)
				if(!forced){
					// Grants immortality with a timed reset; a forced deactivation skips this
					// bonus.
					PlayerController.Instance.SetImmortality(true);
					PlayerController.Instance.ResetImmortality(4f);
				}
			
		}else if(ActivePower == SymbolDetection.Power.LOLLIPOP && PlayerController.IsAlive == PlayerController.LiveState.Alive && !forced){
			PlayerController.Instance.SetImmortality(false);
			PlayerController.Instance.ResetImmortality(2f);
		}
		// Clears the meter of the power that is ending, before ActivePower is reset below.
		InGameGUI.Instance.SetSymbolMeterValue(ActivePower, 0f);
		
		if(ActivePower == SymbolDetection.Power.TRIANGLE_DEFENCE) {
			
			PlayerRunStats.shieldSymbolActive = false;
			
			// The GUI icon is only touched when the Level scene is active.
			if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == GameSettings.Scenes.Level)
				InGameGUI.Instance.SetActiveShieldSymbol(false);
			
			if(dash != null)
				dash.gameObject.SetActive(false);
			
			PlayerController.Instance.Animator.SetBool("dash", false);
			
			PlayerMovement.Instance.ResetJumpForce();
			// In mid-air, the speed and gravity reset is deferred through the flags below and
			// applied on the next landing instead of during the jump.
			if(PlayerMovement.Instance.Jumping == false){
				PlayerMovement.Instance.Gravity = GameSettings.PLAYER_GRAVITY;
				if(PlayerController.IsAlive == PlayerController.LiveState.Alive)
					PlayerMovement.Instance.SetSpeedMultiplier(1f);
				
			}else{
				PlayerMovement.Instance.ResetSpeedOnNextLand = true;
				PlayerMovement.Instance.ResetGravityOnNextLand = true;
			}
			shieldCollider.SetActive(false);
			
		} else if(ActivePower == SymbolDetection.Power.LOLLIPOP) {
			
			PlayerRunStats.leafSymbolActive = false;
			PlayerMovement.Instance.Levitate(PlayerMovement.LevitationHeight.High, false);
			
			PlayerRunStats.leafSymbolActive = false;
			
			if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == GameSettings.Scenes.Level)
				InGameGUI.Instance.SetActiveLeafSymbol(false);
			
			// remove all levitating effects
			if(levitation != null){
				// Without true, only active children are returned. The names skipped keep the
				// Levitate root and any MythionMagnet child enabled.
				Transform[] info = levitation.GetComponentsInChildren<Transform>();
				for(int i = 0; i < info.Length; ++i) 
					if(!info[i].name.Equals("MythionMagnet") && !info[i].name.Equals("Levitate")) 
						info[i].gameObject.SetActive(false);
			}
			
		} else if(ActivePower == SymbolDetection.Power.SPIRAL) {
			
			PlayerRunStats.spiralSymbolActive = false;
			PlayerMovement.Instance.Levitate(PlayerMovement.LevitationHeight.High, false);
			
			// Turns off the magnet collider that ApplyEffect enabled for SPIRAL.
			mythionMagnet.GetComponent<SphereCollider>().enabled = false;
			
			if(spiral != null)
				spiral.gameObject.SetActive(false);
		}
		
		LastPower = ActivePower;
		ActivePower = SymbolDetection.Power.NONE;
		
	}


	/// <summary>
	/// extendDistance -1 restarts counting from the current distance; any other value moves the
	/// start point forward, capped at the current distance. Example: start 100, Distance 135,
	/// duration 30 is past its end; extending by 20 gives start 120, so 15 units of the power
	/// remain.
	/// </summary>
	public void ExtendPower(bool extendMidPower = false, float extendDistance = -1f)
	{
		if(!extendMidPower)
			ActivePower = LastPower;

		powerActivationDistance = extendDistance == -1f ? PlayerMovement.Instance.Distance : powerActivationDistance + extendDistance;
		if(powerActivationDistance > PlayerMovement.Instance.Distance)
			powerActivationDistance = PlayerMovement.Instance.Distance;

	}


	/// <summary>
	/// Returns false only on the call where the power ends; otherwise returns true. LOLLIPOP has no
	/// per-call effect because its levitation is applied at activation.
	/// </summary>
	public bool ApplyEffect()
	{
		// apply power depending on modifiers like upgrades, armor, etc
		
		if(ActivePower == SymbolDetection.Power.LOLLIPOP) {

		} else if(ActivePower == SymbolDetection.Power.TRIANGLE_DEFENCE){
			
			Camera.main.GetComponent<CameraFollow>().SetTargetFov(110f);
			if(dash != null)
				dash.gameObject.SetActive(true);
			
			// smash
			GameObject[] smashables = GameObject.FindGameObjectsWithTag("Smashable");
			for(int i = 0; i < smashables.Length; ++i)
				if(smashables[i].GetComponentInChildren<ObjectDestroyable>() != null)
					smashables[i].GetComponentInChildren<ObjectDestroyable>().CheckDestroy(this);
			
			
		} else if(ActivePower == SymbolDetection.Power.SPIRAL){
			
			Camera.main.GetComponent<CameraFollow>().SetTargetFov(100f);
			
			// apply levitation and mythion suck
			PlayerMovement.Instance.Levitate(PlayerMovement.LevitationHeight.High, true);
			mythionMagnet.GetComponent<SphereCollider>().enabled = true;
			
			// smash invincibility
			GameObject[] smashables = GameObject.FindGameObjectsWithTag("Smashable");
			for(int i = 0; i < smashables.Length; ++i){
				ObjectDestroyable go = smashables[i].GetComponentInChildren<ObjectDestroyable>();
				if(go != null)
					go.CheckDestroy(this);
			}
			
			// turn on spiral
			if(spiral != null)
				spiral.gameObject.SetActive(true);
			
		}else if(ActivePower == SymbolDetection.Power.ARROW_ATTACK){
			// One-shot power: it fires once and clears ActivePower, so CheckPowerDeactivate below
			// returns false and DeactivatePower is not called.
			PlayerController.Instance.ShootProjectile<HuntProjectile>(true);
			ActivePower = SymbolDetection.Power.NONE;
			
		}else if(ActivePower == SymbolDetection.Power.CLEAR_PATH){
			PlayerController.Instance.ShootProjectile<ClearPathProjectile>(false);
			ActivePower = SymbolDetection.Power.NONE;
		}
		
		if(CheckPowerDeactivate()){
			// An expiring power near an obstacle or pit is revived with its start moved 20 units
			// forward instead of ending.
			bool state = CheckPowerExtend();
			
			if(state == false){			
				DeactivatePower();
				ActivePower = SymbolDetection.Power.NONE;
				
				PlayerRunStats.shieldSymbolActive = false;
				return false;
			}else
				ExtendPower(false, 20f);

		}
		
		return true;
	}


    // hacky method to check if power duration can be extended
    // does so by raycasting to see if something is coming
    bool CheckPowerExtend()
	{
		bool returnBool = false;
		
		if(ActivePower == SymbolDetection.Power.TRIANGLE_DEFENCE)	// triangle doesnt need to extend because it never walks along anything
			return false;
		
		// Samples 8 points ahead (5, 7.5, … 22.5) and casts 20 units straight down from each
		// against Danger.ObstacleMask; the first hit tagged Obstacle or named Pit stops the
		// search.
		for(float dist = 5f; dist < 25f; dist += 2.5f){
			RaycastHit[] hits = Physics.RaycastAll(PlayerController.Instance.playerTransform.position +PlayerController.Instance.playerTransform.forward*dist, PlayerController.Instance.playerTransform.up * -1, 20f, (int)Danger.ObstacleMask);
			
			foreach(RaycastHit hit in hits)
				if(hit.transform.tag.Contains("Obstacle") || hit.transform.name.Contains("Pit")){
					returnBool = true;
					break;
				}
			
			if(returnBool)
				break;
		}
		
        // While the intro sequence runs, SPIRAL is always extended, whatever the raycasts found.
        if(PlayerRunStats.introSequenceRunning && ActivePower == SymbolDetection.Power.SPIRAL)
            returnBool = true;



		return returnBool;
	}
	
}
