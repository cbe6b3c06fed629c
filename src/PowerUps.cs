/*
 * Tracks the player's active power-ups, the single major power-up, its cooldown and a safe time
 * that follows some power-ups. Toggle adds or removes a power-up and forwards to its ToggleEffect.
 * UseMajorPowerUp, wired to the in-game button, checks game, tutorial and stock conditions, then
 * activates the matching child under Collectables/PowerUps as a major variant. Update turns
 * distance into cdProgress and publishes it to PlayerRunStats, and CheckSafeTime counts safe time
 * down and ends immortality when it runs out.
 */
using UnityEngine;
using System.Collections.Generic;
using Soldevia;

public class PowerUps {
	private List<PowerUp> activePowerUps;
  public PowerUp.PowerUpType activeMajor;
  public PowerUp activeMajorScript;

  private float cdProgress, majorCooldown, safeTimeRemaining;
 	private readonly bool UseCooldowns;

 	private float CooldownMultiplier { get { return 1; } }
 	
  public PowerUps() {
		if (InGameGUI.Instance != null) {
			InGameGUI.Instance.SetPowerUpButtonListener(UseMajorPowerUp);
		}
    activePowerUps = new List<PowerUp>();
    cdProgress = 1f; majorCooldown = 0f; safeTimeRemaining = 0f;
    activeMajor = PowerUp.PowerUpType.None;
  }
	public void Update() {
		//find cd
		if(activeMajor == PowerUp.PowerUpType.None) {
			if (cdProgress < 1) {
        // cdProgress refills from 0 to 1 over majorCooldown units after deactivation; a NaN
        // result, as 0 divided by 0 gives, leaves it unchanged.
        float refill = (PlayerMovement.Instance.Distance - activeMajorScript.deactivationDistance) / (majorCooldown*CooldownMultiplier);
        if (!float.IsNaN(refill)) {
          cdProgress = Mathf.Clamp(refill, 0 , 1);
        }
        PlayerRunStats.PowerUpCooldown = cdProgress;
      }
    }else {
      // While a major runs, progress drains with distance: activation 1000, Distance 800 and
      // player at 1400 give 1 - 0.5 = 0.5.
      cdProgress = 1f - Mathf.Clamp((PlayerMovement.Instance.Distance - activeMajorScript.activationDistance) / activeMajorScript.Distance, 0 , 1);
      PlayerRunStats.PowerUpCooldown = cdProgress;
    }
    CheckSafeTime();
  }
  
  private void CheckSafeTime() {
    // Counts down in seconds, and only while the environment updates, so pauses stop the timer.
    if(safeTimeRemaining <= 0 || !EnvironmentState.UpdateEnvironment) { return; }
    safeTimeRemaining -= Time.deltaTime;
    if(safeTimeRemaining <= 0) {
      EndSafeTime();
    }
  }
	
	public void Toggle(PowerUp powerUp, bool activate) {
		if (!activate) {
			if (powerUp.variant == PowerUp.Variant.Major) {
				activeMajor = PowerUp.PowerUpType.None;
			}
			RemovePowerUpFromActiveList(powerUp);
			var equippedPowerUp = Soldevia.PlayerPrefs.GetActivePowerUp();
			if(equippedPowerUp != null && Soldevia.PlayerPrefs.GetItemCount(equippedPowerUp) == 0) {
				InGameGUI.Instance.HidePowerUpButton();
			}
		} else {
			// Adding the same power-up twice leaves two entries, and List.Remove drops only the
			// first.
			activePowerUps.Add(powerUp);
		}

		// main ToggleEffect method:
		powerUp.ToggleEffect(activate);
	}
	
	public bool PowerUpInActiveList(PowerUp.PowerUpType powerUpTypeToCheck) {
		bool isInList = false;
		
		for (int i = 0; i < activePowerUps.Count; i++) {
			if (activePowerUps[i].powerUpType == powerUpTypeToCheck) {
				isInList = true;
				break;
			}
		}
		
		return isInList;
	}
	
	public PowerUp GetActivePowerUp(PowerUp.PowerUpType powerUpTypeToGet) {
		PowerUp activePowerUp = null;
		activePowerUp = activePowerUps.Find(powerUp => powerUp.powerUpType == powerUpTypeToGet);
		
		return activePowerUp;
	}
	
	
	public void DisableActivePowerUp() {
		if (activeMajor != PowerUp.PowerUpType.None) {
      		Toggle(activeMajorScript, false);
      		activeMajorScript.Reset();
		}
	}
	
	public void DisableSpiralPower() {
		if (PowerUpInActiveList(PowerUp.PowerUpType.Spiral)) {
			// Calls the effect directly, without Toggle, so the list entry and activeMajor are not
			// changed here.
			GetActivePowerUp(PowerUp.PowerUpType.Spiral).ToggleEffect(false);
		}
	}
	
	public void RemovePowerUpFromActiveList(PowerUp powerUpToRemove) {
		activePowerUps.Remove(powerUpToRemove);
	}

	public bool UseMajorPowerUp() {
		bool activated = false;

		// Any of these states blocks activation outright.
		if ((Encounter.inProgress) || IntroduceElement.Instance.IntroductionInProgress ||
			PlayerController.Instance.bulletTime.IsActive ||
			PlayerController.Instance.powerUps.GetActivePowerUp(PowerUp.PowerUpType.Spiral) != null ||
			PlayerMovement.Instance.Distance <= 0 ||
			(PlayerRunStats.chapter == 7 && PlayerRunStats.level == 6) || PlayerController.IsAlive != 0) {
			return activated;
		}
		
		// During the intro sequence only the PowerUp tutorial step allows activation; otherwise no
		// tutorial step may be running.
		if(PlayerRunStats.introSequenceRunning) {
			if(Tutorial.Instance.CurrentStep != Tutorial.Step.PowerUp) {
				return activated;
			}
		}else {
			if(Tutorial.Instance.CurrentStep != Tutorial.Step.NoTutorial) {
				return activated;
			}
		}

		var spPowerUps = GameObject.Find("Collectables").transform.FindChild("PowerUps");
		var activatedPowerUp = Soldevia.PlayerPrefs.GetActivePowerUp();
		if(activatedPowerUp != null && activatedPowerUp.id != 0) {
			
			if(Soldevia.PlayerPrefs.GetItemCount(activatedPowerUp) > 0 && activeMajor == PowerUp.PowerUpType.None) {
				if(!UseCooldowns || cdProgress == 1) {
					for(int i = 0; i < spPowerUps.childCount; ++i) {
						var child = spPowerUps.GetChild(i);
						if(activatedPowerUp.Name.Equals(child.name)) {
							// Pending safe time is ended first, so its later ResetImmortality
							// cannot cut into the new power-up's immortality.
							if(safeTimeRemaining > 0) {
								EndSafeTime();
							}

							activeMajorScript = child.GetComponent<PowerUp>();
							activeMajor = activeMajorScript.powerUpType;
							activeMajorScript.variant = PowerUp.Variant.Major;
							activeMajorScript.Reset();
							activeMajorScript.ActivatePowerUp(PlayerController.Instance.GetComponent<Collider>());
							child.gameObject.SetActive(true);
							cdProgress = 1;
							PlayerRunStats.PowerUpCooldown = 1;
							activated = true;
						}
					}
					Soldevia.PlayerPrefs.DecreaseItemCount(activatedPowerUp, 1);
					PlayerRunStats.PowerUpUseAmount++;
					PlayerController.OnQuestProgress(Quests.QuestID.MajorPowerUp, 1);
					AnalyticsManager.Instance.SendAnalytic("PowerUpActivated", "PowerUp", activatedPowerUp.Name);
				}
			}
			InGameGUI.Instance.UpdatePowerUpCountUI();
		}

		if(activated && Tutorial.Instance.CurrentStep == Tutorial.Step.PowerUp) {
			Tutorial.Instance.CompleteStep();
		}
		return activated;
	}

  public void StartSafeTime(float distance) {
    // The longer of the pending and requested times wins; a zero request with nothing pending ends
    // safe time at once.
    if(distance > safeTimeRemaining) {
      safeTimeRemaining = distance;
    } else if (distance == 0 && safeTimeRemaining <= 0) {
      EndSafeTime();
    }
  }

  private void EndSafeTime() {
    PlayerController.Instance.ResetImmortality(0);
    safeTimeRemaining = 0;
  }
}
