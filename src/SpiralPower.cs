/*
 * Runs the spiral power in two stages. The first ToggleEffect(true) hides the pickup, shows the
 * draw-spiral guide, starts spiral bullet time, disables the other symbol powers and waits; a
 * later ToggleEffect(true) while waiting calls Activate, which gives the run its 335-unit length,
 * wings, spiral visuals, fog and skybox. FixedUpdate keeps the player levitating high with a wide
 * view, lands them in the last 25 units and switches fog and skybox in the last 20. Deactivate
 * undoes this, starts two seconds of safe time and disables the object.
 */
using Soldevia;
using UnityEngine;

public class SpiralPower : PowerUp {
	public const float ActiveDistance = 335f;
	private const float FogChangeLength = 20f;
	
	private bool fogChanged;
	private SpiralEffect spiralEffect;
	private Transform mythionMagnet;
	private bool active, waitingForSymbol;
	private Transform spiralGuideImage;

	/// <summary>
	/// Five entries, all true as initialised, shared across instances through AllowedLanes.
	/// </summary>
	private static bool[] allowedLanes = new bool[] {true,true,true,true,true};
	public static bool[] AllowedLanes {
		get { return allowedLanes; }
	}

	private void Start () {
		base.Start();
		spiralEffect = PlayerController.Instance.playerTransform.FindChild("Spiral").GetComponent<SpiralEffect>();
		mythionMagnet = GameObject.FindGameObjectWithTag("MythionMagnet").transform;
		// base.Start has already run SetDistance, so distance is zeroed here until Activate sets
		// it again.
		distance = 0;
		spiralGuideImage = InGameGUISwitcher.Instance.GetHUD(InGameGUISwitcher.HUD.Alive).transform.FindChild("Tutorial").FindChild("DrawSpiral");
	}
	
	protected override void SetDistance() {
		safeTime = 2f;
		distance = ActiveDistance;
	}
	
	void FixedUpdate() {
		if(active) {
			Camera.main.GetComponent<CameraFollow>().SetTargetFov(100);
			
			// Example: activated at 1000, the end is 1335; the landing branch starts past 1310 and
			// the fog change past 1315, firing once thanks to fogChanged.
			if(!fogChanged && GetDistanceRemaining() < FogChangeLength) {
				EffectManager.Instance.customFogInUse = false;
				EffectManager.Instance.ChangeFog(EffectManager.CustomFog.Spiral, 0.5f);
				EffectManager.Instance.customSkyboxInUse = false;
				EffectManager.Instance.ChangeSkybox(EffectManager.CustomSkybox.White, 0.5f);
				Invoke("ResetFogAndCamera", 0.5f);
				fogChanged = true;
			}

			if(GetDistanceRemaining() < 25){
				PlayerMovement.Instance.Levitate(PlayerMovement.LevitationHeight.High, false);
				PlayerController.Instance.WingsAnimator.SetBool("fly", false);
				PlayerController.Instance.SetImmortality(false);
				Camera.main.GetComponent<CameraFollow>().ResetCameraFOV();
			
				if(GetDistanceRemaining() <= 0) {
					spiralEffect.EnableVisualEffects(false);
					active = false;
				}
			}else {
				PlayerMovement.Instance.Levitate(PlayerMovement.LevitationHeight.High);
			}
		}
	}

	public override void ToggleEffect(bool activate) {
		base.ToggleEffect(activate);
		if(activate) {
			GetComponent<Collider>().enabled = false;
			Hide(true);
			if(!waitingForSymbol) {
				spiralGuideImage.gameObject.SetActive(true);
				PlayerController.Instance.bulletTime.Activate(SymbolDetection.Power.SPIRAL);
				PlayerController.Instance.SymbolPowers.DisableAll();
				used = true;
				waitingForSymbol = true;
				distance = 0;
				if(PlayerRunStats.introSequenceRunning && PlayerRunStats.drawnShapes[0][3] == 0) {
					Tutorial.Instance.TeachSingleStep(Tutorial.Step.DrawSpiral,false,-1f,null);
				}
			}else {
				Activate();
			}
		}else {
			Deactivate();
		}
		
		if(spiralEffect != null) {
			spiralEffect.gameObject.SetActive(activate);
		}
		// During the symbol wait active is still false, so levitation stays off until Activate.
		PlayerMovement.Instance.Levitate(PlayerMovement.LevitationHeight.High, active);
	}
	
	private void Hide(bool hide) {
		for(int i = 0; i < transform.childCount; ++i) {
			transform.GetChild(i).gameObject.SetActive(!hide);
		}
	}
	
	private void OnEnable() {
		Hide(false);
	}

	private void Activate() {
		active = true;
		AudioManager.Instance.MuteEnemySounds();
		AudioManager.Instance.Play(AudioClipSettingsBank.Instance.SpiralSymbol);
		PlayerController.Instance.WingsAnimator.gameObject.SetActive(true);
		PlayerController.Instance.WingsAnimator.SetBool("fly", true);
		PlayerMovement.Instance.AllowMovement = true;
		PlayerMovement.Instance.currentRunningLane = 0;
		PlayerRunStats.spiralSymbolActive = true;
		InGameGUI.Instance.HideSymbols();
		InGameGUI.Instance.HidePowerUpButton();
		spiralGuideImage.gameObject.SetActive(false);
		SetDistance();
		active = true;
		waitingForSymbol = false;
		spiralEffect.EnableVisualEffects(true);
		
		EffectManager.Instance.ChangeFog(EffectManager.CustomFog.Spiral, 0.5f);
		EffectManager.Instance.ChangeSkybox(EffectManager.CustomSkybox.White, 0.5f);
		Invoke("EnableSpiralCamera", 0.5f);	

	}
	
	
	private void Deactivate(bool resetCamera = true) {
		// Cleared first so that the SetActive(false) below, which runs OnDisable, does not enter
		// Deactivate again.
		active = false;

		if(resetCamera) {
			Camera.main.GetComponent<CameraFollow>().ResetCameraFOV();
			// At 20 or more units left the end-of-run fog change has not fired, so the view is
			// restored here directly.
			if(GetDistanceRemaining() >= FogChangeLength) {
				ResetFogAndCamera();
			}
		}

		AudioManager.Instance.RestoreEnemySounds();
		InGameGUI.Instance.ShowUnlockedSymbols();
		InGameGUI.Instance.UpdatePowerUpCountUI();
		
		PlayerController.Instance.WingsAnimator.gameObject.SetActive(false);
		PlayerMovement.Instance.currentRunningLane = 0;
		PlayerController.Instance.powerUps.StartSafeTime(safeTime);
		
		PlayerRunStats.spiralSymbolActive = false;
		mythionMagnet.GetComponent<BoxCollider>().enabled = false;
		spiralGuideImage.gameObject.SetActive(false);
		waitingForSymbol = false;
		distance = 0;
		GetComponent<Collider>().enabled = true;
		this.gameObject.SetActive(false);
		if(spiralEffect != null) {
			spiralEffect.ResetSpiralMythions();
			spiralEffect.EnableVisualEffects(false);
		}
	}

	void OnDisable() {
		if(active){
			// When disabled mid-run, cleanup skips the camera and fog reset.
			Deactivate(false);
		}
		available = true;
	}
	
	private void EnableSpiralCamera() {
		Camera.main.GetComponent<CameraFollow>().ToggleSpiralCamera(true);
		EffectManager.Instance.ResetFog(1f);
		EffectManager.Instance.customSkyboxInUse = false;
		EffectManager.Instance.ChangeSkybox(EffectManager.CustomSkybox.Spiral, 1f);
		// Re-arms the end-of-run fog change for this activation.
		fogChanged = false;
	}
	
	private void ResetFogAndCamera() {
		Camera.main.GetComponent<CameraFollow>().ToggleSpiralCamera(false);
		EffectManager.Instance.ResetFog(.5f);
		EffectManager.Instance.customSkyboxInUse = false;
		EffectManager.Instance.ResetSkybox(0.5f);
	}
}
