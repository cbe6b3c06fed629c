/*
 * Runs the freeze power-up. On enable it sets its run length, plays the sound and the freeze
 * particles, mutes enemies, fades outdoor and ambient light to blue presets and raises
 * flashFreezeEvent(true); on disable it undoes these and raises the event with false. Init loads
 * the shared ice material, finds the two effect children and builds the light presets once, from
 * Awake or OnEnable, whichever runs first. While active, FixedUpdate moves the object onto the
 * player every physics step, so its effects stay with the player.
 */
using Soldevia;
using UnityEngine;

public class Flashfreeze : PowerUp {
	public delegate void FreezeHandler(bool freeze);
	public static event FreezeHandler flashFreezeEvent;
	
	/// <summary>
	/// Static, so every instance shares the one loaded ice material; each Init loads it again.
	/// </summary>
	private static Material freezeMaterial;
	public static Material FreezeMaterial {
		get { return freezeMaterial; }
	}
	
	private Transform iceExplosion, freezeEffect;
	private EffectManager.LightSettings outdoorLightSettings, ambientLightSettings;
	private bool isInitialized;
	
	
	/// <summary>
	/// Base length 800; head 22 gives 920 and head 10 gives 1000.
	/// </summary>
	protected override void SetDistance() {
		distance = 800;
		if(PlayerController.Instance.Customization.CustomHead == 22) {
			distance *= 1.15f;
		}else if(PlayerController.Instance.Customization.CustomHead == 10){
			distance *= 1.25f;
		}
	}

	protected new void Awake () {
		base.Awake();
		
		// The flag keeps Init to a single run whichever of Awake or OnEnable fires first.
		if(!isInitialized) {
			Init();
		}
	}
	
	private void Init() {
		freezeMaterial = Resources.Load("Materials/Ice") as Material;
		
		iceExplosion = transform.FindChild("Ice Explosion");
		freezeEffect = transform.FindChild("FreezeEffect");
		
		outdoorLightSettings = new EffectManager.LightSettings();
		outdoorLightSettings.color = new Color32(78, 128, 255, 255);
		outdoorLightSettings.intensity = 2f;
		
		ambientLightSettings = new EffectManager.LightSettings();
		ambientLightSettings.color = new Color32(46, 166, 238, 255);
		ambientLightSettings.intensity = 1f;
		
		isInitialized = true;
	}
	
	void OnEnable() {
		if(!isInitialized) {
			Init();
		}
		
		SetDistance();

		AudioManager.Instance.Play(AudioClipSettingsBank.Instance.FlashFreeze);

		activationDistance = PlayerMovement.Instance.Distance;
		freezeEffect.GetComponent<ParticleSystem>().Play();

		AudioManager.Instance.MuteEnemySounds();
		EffectManager.Instance.ChangeOutdoorLight(outdoorLightSettings, .5f);
		EffectManager.Instance.customOutdoorLightInUse = true;
		EffectManager.Instance.ChangeAmbientLight(ambientLightSettings, .5f);
		EffectManager.Instance.customAmbientLightInUse = true;
		if(flashFreezeEvent != null){ flashFreezeEvent(true); }
	}

	void FixedUpdate() {
		transform.position = PlayerController.Instance.playerTransform.position;
	}
	
	void OnDisable () {
		AudioManager.Instance.RestoreEnemySounds();
		EffectManager.Instance.ResetOutdoorLight(.5f);
		EffectManager.Instance.ResetAmbientLight(.5f);
		// The custom-light flags are cleared only after the 0.5 s fades back have had time to
		// finish.
		Invoke("SetCustomOutdoorAmbientLightnToFalse", .5f);
		if(flashFreezeEvent != null){ flashFreezeEvent(false); }
	}
	
	private void SetCustomOutdoorAmbientLightnToFalse() {
		EffectManager.Instance.customOutdoorLightInUse = false;
		EffectManager.Instance.customAmbientLightInUse = false;
	}
	
	
	public void Explode() {
		iceExplosion.GetComponent<ParticleSystem>().Play();
	}
}
