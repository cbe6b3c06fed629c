/*
 * Gives the player immortality and low levitation for a stretch of distance, with dark skybox, fog
 * and lighting while the effect is on. OnEnable and ToggleEffect(true) both record the start
 * distance and set immortality. FixedUpdate measures how much of the run is left so it can bring
 * the player down before the end. OnDisable and ToggleEffect(false) undo the levitation,
 * immortality and visual changes.
 */
using UnityEngine;
using Soldevia;

public class Ghostform : PowerUp {
	private const float endLevitationThreshold = 30;
	private const float safeZoneThreshold = 15;
	private EffectManager.LightSettings ambientLightSettings;
	
	protected new void Awake () {
		base.Awake();
		
		ambientLightSettings = new EffectManager.LightSettings();
		ambientLightSettings.color = Color.black;
		ambientLightSettings.intensity = 1f;
	}
	
	/// <summary>
	/// Base length 400; head 16 gives 420 and head 4 gives 500.
	/// </summary>
	protected override void SetDistance() {
		distance = 400;
		if(PlayerController.Instance.Customization.CustomHead == 16) {
			distance *= 1.05f;
		}else if(PlayerController.Instance.Customization.CustomHead == 4){
			distance *= 1.25f;
		}
	}

	void OnEnable() {
		SetDistance();

		AudioManager.Instance.Play(AudioClipSettingsBank.Instance.Ghostform);		

		activationDistance = PlayerMovement.Instance.Distance;
		PlayerController.Instance.SetImmortality(true);
	}

	void FixedUpdate () {
		// Nothing changes while the environment is paused.
		if(!EnvironmentState.UpdateEnvironment) { return; }
		// Example: distance 400, activated at 1000, player at 1380 gives 20 left, so levitation
		// ends; at 1390 it gives 10, below 15, so the player material is also switched back with
		// null.
		float distanceRemaining = distance - (PlayerMovement.Instance.Distance - activationDistance);
		//end levitation:
		if(distanceRemaining < endLevitationThreshold && PlayerMovement.Instance.Levitating[(int)PlayerMovement.LevitationHeight.Low]) {
			PlayerMovement.Instance.Levitate (PlayerMovement.LevitationHeight.Low, false);
		}else if(distanceRemaining >= endLevitationThreshold) {
			PlayerMovement.Instance.Levitate (PlayerMovement.LevitationHeight.Low);
		}

		if(distanceRemaining < safeZoneThreshold) {
			PlayerController.Instance.SwitchPlayerMaterial(null);
		}
	}

	void OnDisable () {
		// Skips cleanup when the player's GameObject compares equal to null, as Unity reports for
		// a destroyed object.
		if(PlayerController.Instance.gameObject == null) {return;}
		if(PlayerMovement.Instance.Levitating[(int)PlayerMovement.LevitationHeight.Low]) {
			PlayerMovement.Instance.Levitate(PlayerMovement.LevitationHeight.Low, false);
		}
		PlayerController.Instance.ResetImmortality(0);
	}

	public override void ToggleEffect(bool activate) {
		base.ToggleEffect(activate);
		if(activate) {
			AudioManager.Instance.Play(AudioClipSettingsBank.Instance.Ghostform);		

			activationDistance = PlayerMovement.Instance.Distance;
			PlayerController.Instance.SetImmortality(true);
			EffectManager.Instance.ChangeSkybox(EffectManager.CustomSkybox.Ghostform, .5f);
			EffectManager.Instance.ChangeFog(EffectManager.CustomFog.Ghostform,.5f);
			EffectManager.Instance.ChangeOutdoorLight(0, .5f);
			EffectManager.Instance.customOutdoorLightInUse = true;
			EffectManager.Instance.ChangeAmbientLight(ambientLightSettings, .5f);
			EffectManager.Instance.customAmbientLightInUse = true;
		}else {
			EffectManager.Instance.ResetSkybox(.5f);
			EffectManager.Instance.ResetFog(.5f);
			EffectManager.Instance.ResetOutdoorLight(.5f);
			EffectManager.Instance.ResetAmbientLight(.5f);
			// The skybox flag is cleared after the 0.5 s fade back.
			Invoke("SetCustomSkyboxToFalse", .5f);
		}
	}
	
	private void SetCustomSkyboxToFalse() {
		EffectManager.Instance.customSkyboxInUse = false;
	}
}
