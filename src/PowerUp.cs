/*
 * Abstract base for collectable power-ups. Touching the player, or a direct ActivatePowerUp call,
 * registers the power-up with the player's PowerUps list, which calls ToggleEffect(true).
 * ToggleEffect records the start or end distance, switches the magnet pieces for MythionMagnet and
 * stops the particles on deactivation. Update ends the power-up once the player has run past
 * activationDistance plus distance, and each subclass sets distance in SetDistance.
 */
using UnityEngine;

public abstract class PowerUp : Collectable {
	public enum Variant { Minor, Major }
	public enum PowerUpType { MythionMagnet, MythionStorm, Flashfreeze, Ghostform, WingedLeap, Spiral, None }

	[SerializeField]
	public Variant variant;
	[SerializeField]
	public PowerUpType powerUpType;

  private ParticleSystem ps;

	[HideInInspector]
	public float activationDistance;
	[HideInInspector]
	public float deactivationDistance;

	protected float distance, safeTime, majorCooldown;
	public float Distance { get { return distance; } }
	protected bool used;

	public static string prefix = "PowerUp_";

	protected void Start () {
		majorCooldown = distance;
		// A subclass that needs this false, as MythionStorm does, clears it after calling Start.
		used = true;

		base.Start();
		SetDistance();
	}
	
	protected abstract void SetDistance();

	protected void Update () {
		//Ignore update if in another scene
		if(Application.loadedLevel != GameSettings.Scenes.Level) {
			return;
		}

		base.Update();
		//MAJOR UPDATE
		if(GetDistanceRemaining() < 0 && activationDistance > 0 && (((collected && used) || variant == Variant.Major ))) {
			PlayerController.Instance.powerUps.Toggle(this, false);
			Reset();
		}
	}
	
	void OnTriggerEnter(Collider collider) {
    if(collider.CompareTag("Player")) {
      ActivatePowerUp(collider);
    }
  }

	protected float GetDistanceRemaining() {
		float remaining = activationDistance + distance - PlayerMovement.Instance.Distance;
		return remaining;
	}
	
	public void ActivatePowerUp(Collider collider) {
		collider.GetComponent<PlayerController>().powerUps.Toggle(this, true);
		activationDistance = PlayerMovement.Instance.Distance;
		available = false;
		if(variant == Variant.Minor) {
			collected = true;
		}
		
		if(ps == null) {
			// Found lazily on the player as a child named after the enum value plus PS, for
			// example FlashfreezePS.
			FindParticleSystem();
		}
		if(ps != null) {
			ps.Play();
		}

		if(powerUpType == PowerUpType.MythionMagnet) {
			AudioManager.Instance.Play(AudioClipSettingsBank.Instance.MythionMagnet);
		}
	}

	public virtual void ToggleEffect(bool activate) {
		if(activate) {
			// These distances feed the cooldown computed in PowerUps.Update.
			activationDistance = PlayerMovement.Instance.Distance;
		}else {
			deactivationDistance = PlayerMovement.Instance.Distance;
		}
		
		//MYTHION MAGNET
		if(powerUpType == PowerUpType.MythionMagnet){
			PlayerController.Instance.playerTransform.parent.FindChild("MythionMagnet").GetComponent<SphereCollider>().enabled = activate;
			PlayerController.Instance.playerTransform.FindChild("MagnetEffect").gameObject.SetActive(activate);
		}
		
		//PARTICLE SYSTEM:
		if(!activate && ps != null) {
			ps.Stop();
			ps.Clear();
		}
	}
	
	private void FindParticleSystem() {
		//get particle system:
		Transform ts = GameObject.FindGameObjectWithTag("Player").transform.FindChild(powerUpType + "PS");
		if(ts != null) {
			ps = ts.GetComponent<ParticleSystem>();
		}
	}
	
	void OnLevelWasLoaded(int scene) {
		//Deactivated PowerUps that were transported across levels
		if(this.gameObject.activeInHierarchy) {
			this.gameObject.SetActive(false);
		}
	}
	
	void OnDisable() {
		// Almost always deactivated when it shouldn't because it just turns off. New runs MUST load all scripts anyways so we got to make this exception, should be updated when too many powerups reqs this.
		if(powerUpType != PowerUpType.Ghostform) {
				ToggleEffect(false);
		}
		// The pickup becomes available again whenever it is disabled.
		available = true;
	}
}
