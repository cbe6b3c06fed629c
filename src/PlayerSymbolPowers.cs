/*
 * Holds a fixed array of symbol power slots and tracks, for each power, where along the run it was
 * activated and deactivated, so durations and cooldowns are measured in distance travelled rather
 * than time. ProcessSymbol is the entry point for a drawn symbol: it hands the symbol to a running
 * encounter, triggers the spiral power-up, or puts a shield or leaf power into the first free slot
 * through ActivatePowerInSlot. Update, called by the owner, lets each slot apply its effect,
 * records deactivations and refreshes the GUI meters. The per-power float arrays are indexed by
 * Power value.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerSymbolPowers {

    /// <summary>
    /// Distance added to the shield's activation point for each object destroyed while it is
    /// active; which value applies depends on the equipped regalia.
    /// </summary>
    private const float ObjectDestroyDashExtension = 25f;
    private const float ObjectDestroyDashExtensionLong = 50f;

    private readonly bool UseCooldowns;

    private List<SymbolDetection.Power> unlockedPowers;

    /// <summary>
    /// arraySize sets how many slots can hold a power at the same time.
    /// </summary>
    public PlayerSymbolPowers(int arraySize) {
        SymbolPowers = new SymbolPowers[arraySize];
        for (int i= 0; i < SymbolPowers.Length; i++) {
            SymbolPowers[i] = new SymbolPowers();
        }

        cooldowns = new float[System.Enum.GetNames(typeof(SymbolDetection.Power)).Length];
        // Cooldowns are in distance units. A power left at 0 never reports a cooldown, because the
        // elapsed distance is never below 0.
        cooldowns[(int)SymbolDetection.Power.LOLLIPOP] = 380f;
        cooldowns[(int)SymbolDetection.Power.TRIANGLE_DEFENCE] = 500f;
        if (activationDistances == null) // initialization hasn't taken place yet, so we initialize our stuff here.
        {
            activationDistances     = new float[System.Enum.GetNames(typeof(SymbolDetection.Power)).Length];
            deactivationDistances   = new float[activationDistances.Length];
            powerDurations          = new float[activationDistances.Length];
        }

        // Both meters start full.
        InGameGUI.Instance.SetSymbolMeterValue(SymbolDetection.Power.TRIANGLE_DEFENCE, 1);
        InGameGUI.Instance.SetSymbolMeterValue(SymbolDetection.Power.LOLLIPOP, 1);

		// Only chapter 1 level 2 and chapter 4 level 5 set PowerToUnlock, and only while that
		// symbol is still locked; elsewhere it keeps its default value.
		if (PlayerRunStats.chapter == 1 && PlayerRunStats.level == 2 && !Soldevia.PlayerPrefs.IsSymbolUnlocked(SymbolDetection.Power.TRIANGLE_DEFENCE))
        {
			PowerToUnlock = SymbolDetection.Power.TRIANGLE_DEFENCE;
		}

        if (PlayerRunStats.chapter == 4 && PlayerRunStats.level == 5 && !Soldevia.PlayerPrefs.IsSymbolUnlocked(SymbolDetection.Power.LOLLIPOP))
        {
            PowerToUnlock = SymbolDetection.Power.LOLLIPOP;
        }

        UpdateUnlockedSymbols();
    }

    public delegate void AddQuestProgress(int questID, int amount);
    /// <summary>
    /// Raised with a quest ID and an amount; nothing is reported when no handler is attached.
    /// </summary>
    public static event AddQuestProgress QuestProgress;
    public SymbolPowers[] SymbolPowers { get; private set; }

    public SymbolDetection.Power PowerToUnlock {get; private set;}

    private float CooldownMultiplier
    {
        get
        {
            return 1f;
        }
    }

    private float[] activationDistances, deactivationDistances, powerDurations, cooldowns;

    public void UpdateUnlockedSymbols()
    {
        unlockedPowers = Soldevia.PlayerPrefs.GetAllUnlockedSymbols();
        // SPIRAL is left out so that AnySymbolPowerUsable weighs only the powers that
        // ProcessSymbol puts into slots.
        if (unlockedPowers.Contains(SymbolDetection.Power.SPIRAL)) unlockedPowers.Remove(SymbolDetection.Power.SPIRAL);
    }

    public bool IsActive(SymbolDetection.Power symbolPower) {
        bool power = false;
        foreach (SymbolPowers sp in SymbolPowers) {
            if (sp.ActivePower == symbolPower) {
                power = true;
                break;
            }
        }
        return power;
    }

    public bool IsOnCooldown(SymbolDetection.Power symbolPower) {
        if (!UseCooldowns) return false;
        float deactivationDistance = deactivationDistances[(int)symbolPower];
        // A deactivation point of 0 means the power has not been turned off this run. Example:
        // with a cooldown of 500, turned off at 1000 and now at 1300, 300 < 500, so the power is
        // on cooldown until 1500.
        if (deactivationDistance == 0) return false;
        return PlayerMovement.Instance.Distance - deactivationDistance < (cooldowns[(int)symbolPower] * CooldownMultiplier);
    }

    public void DelayCooldowns(float distance) {
        for (int i = 0; i < System.Enum.GetNames(typeof(SymbolDetection.Power)).Length; i++) {
            // Moves the deactivation point forward, so each running cooldown ends that many
            // distance units later. Powers that are not on cooldown are left untouched.
            if (IsOnCooldown((SymbolDetection.Power)i)) deactivationDistances[i] += distance;
        }
    }

    public void ResetCooldown(SymbolDetection.Power symbolPower) {
        if (!IsOnCooldown(symbolPower)) {
            return;
        }
        // Puts the point exactly one cooldown behind the player, so the elapsed distance equals
        // the cooldown and the strict < check in IsOnCooldown reports false. Example: now at 1300
        // with a cooldown of 500, the stored point is 800.
        deactivationDistances[(int)symbolPower] = PlayerMovement.Instance.Distance - cooldowns[(int)symbolPower];
    }

    public void ExtendPowerDuration(SymbolDetection.Power symbolPower, float extendDistance=-1) {
        foreach (SymbolPowers sp in SymbolPowers) {
            if (sp.ActivePower == symbolPower) {
                // With the default of -1 the power restarts at the current distance. Otherwise the
                // activation point moves forward by extendDistance, capped at the current
                // distance, so at most the full duration is restored. Example: activated at 100,
                // now at 110, extending by 25 gives 125, which is capped to 110.
                activationDistances[(int)symbolPower] = extendDistance == -1 ? PlayerMovement.Instance.Distance : activationDistances[(int)symbolPower] + extendDistance;
                if (activationDistances[(int)symbolPower] > PlayerMovement.Instance.Distance) {
                    activationDistances[(int)symbolPower] = PlayerMovement.Instance.Distance;
                }
                sp.ExtendPower(true, extendDistance);
            }
        }
    }

    public void DisableAll() {
        foreach (SymbolPowers sp in SymbolPowers) {
            // Records a deactivation for each slot's current power before clearing the slot, so
            // that cooldowns start from here.
            OnDisableSymbolPower(sp.ActivePower);
            sp.DeactivatePower(true);
        }
    }

    public void OnObjectDestroyed() {
        if (IsActive(SymbolDetection.Power.TRIANGLE_DEFENCE)) {
			// Only the HUNTER and STAR regalia extend the shield, by 50 and 25; any other regalia
			// leaves it as it is.
			if (PlayerController.Instance.Customization.CustomRegalia == (int)CustomizationItem.ID.HUNTER_REGALIA) {
                ExtendPowerDuration(SymbolDetection.Power.TRIANGLE_DEFENCE, ObjectDestroyDashExtensionLong);
			} else if (PlayerController.Instance.Customization.CustomRegalia == (int)CustomizationItem.ID.STAR_REGALIA) {
                ExtendPowerDuration(SymbolDetection.Power.TRIANGLE_DEFENCE, ObjectDestroyDashExtension);
			}
		}
	}

    void CheckSymbolPowers() {
        foreach (SymbolPowers symbolPower in SymbolPowers) {
            bool powerActive = symbolPower.ApplyEffect();
            // On each call where a slot's effect reports it is no longer active, the current
            // distance is written as its last power's deactivation point.
            if (!powerActive) OnDisableSymbolPower(symbolPower.LastPower);
        }
    }

    void OnDisableSymbolPower(SymbolDetection.Power power) {
        deactivationDistances[(int)power] = PlayerMovement.Instance.Distance;
        activationDistances[(int)power] = 0f;
    }

    public void DisablePowerUp(SymbolDetection.Power power)
    {
        foreach (SymbolPowers symbolPower in SymbolPowers)
        {
            // Deactivates only the first slot that holds this power.
            if (symbolPower.ActivePower == power)
            {
                symbolPower.DeactivatePower(false);
                break;
            }
                
        }
    }

    public bool OneSymbolPowerSlotFree() {
        foreach (SymbolPowers symbolPower in SymbolPowers) {
            // A slot whose power is the enum's zero value counts as free.
            if (symbolPower.ActivePower == 0) return true;
        }
        return false;
    }

    public bool AnySymbolPowerUsable() {
        int count = unlockedPowers.Count;
        for (int i = 0; i < count; i++) {
            // Returns true as soon as one unlocked slot power is neither cooling down nor already
            // active.
            if (!IsOnCooldown(unlockedPowers[i]) && !IsActive(unlockedPowers[i])) return true;
        }
        return false;
    }

    public void ActivatePowerInSlot(int slot, SymbolDetection.Power power) 
    {
        // The same cooldown test as IsOnCooldown, written inline. A power that is still cooling
        // down is ignored and is not counted.
        if(UseCooldowns && deactivationDistances[(int)power] > 0 && PlayerMovement.Instance.Distance - deactivationDistances[(int)power] < (cooldowns[(int)power] * CooldownMultiplier)) 
        {
            return;
        }

        // Counted before activation, indexed by Power value.
        PlayerRunStats.activatedSymbolPowers[(int)power]++;
        if (QuestProgress != null)
        {
            // Only the Shield and the Leaf in the Wind are activated in a slot.
            QuestProgress((int)Quests.QuestID.AdventureSymbol, 1);
            // Any power other than TRIANGLE_DEFENCE counts toward LeafMastery.
            QuestProgress((int)(power == SymbolDetection.Power.TRIANGLE_DEFENCE ? Quests.QuestID.ShieldMastery : Quests.QuestID.LeafMastery), 1);
        }
        // The slot returns the power's duration, which UpdateCooldownMeters combines with the
        // activation distance to drain the meter.
        powerDurations[(int)power] = SymbolPowers[slot].ActivatePower(power);
        activationDistances[(int)power] = PlayerMovement.Instance.Distance;
    }

    public void Update() 
    {
        CheckSymbolPowers();
        UpdateCooldownMeters();
    }

    void UpdateCooldownMeters() 
    {
        for (int i = 0; i < cooldowns.Length; i++) 
        {
            float remainingTime = 1f;
            // While a power is active its meter drains from 1 to 0; for example, with a duration
            // of 200, activated at 1000 and now at 1050, the meter shows 1 - 0.25 = 0.75. After
            // deactivation, with cooldowns in use, it refills from 0 to 1 over the cooldown;
            // otherwise it shows full.
            if (activationDistances[i] > 0f && PlayerMovement.Instance.Distance - activationDistances[i] < powerDurations[i]) {
                remainingTime = 1 - Mathf.Clamp((PlayerMovement.Instance.Distance - activationDistances[i]) / powerDurations[i], 0f, 1f);
            } else if (UseCooldowns && deactivationDistances[i] > 0f) {
                remainingTime = Mathf.Clamp((PlayerMovement.Instance.Distance - deactivationDistances[i]) / (cooldowns[i] * CooldownMultiplier), 0f, 1f);
            }
            InGameGUI.Instance.SetSymbolMeterValue((SymbolDetection.Power)i, remainingTime);
        }
    }

    public int GetPowerIndex()
    {
        int indexNumber = -1;

        // Walks backwards so that the last match is the lowest free index. Returns -1 when every
        // slot is occupied.
        for (int i = SymbolPowers.Length - 1; i >= 0; i--)
        {
            if (SymbolPowers[i].ActivePower == SymbolDetection.Power.NONE)
                indexNumber = i;
        }

        return indexNumber;
    }

    public void ProcessSymbol(SymbolDetection.Power symbol)
    {
        if (symbol == SymbolDetection.Power.NONE)
            return;

        // During an encounter the symbol is only passed to the encounter; it is neither counted
        // nor activated.
        if (Encounter.inProgress)
        {
            if (symbol != SymbolDetection.Power.NONE) {
                EnvironmentState.CurrentEncounter.symbolDrawn = symbol;
            }
            return;
        }

        // Counted even when no power ends up activated.
        PlayerRunStats.drawnShapes[PlayerRunStats.drawnShapes.Count - 1][(int)symbol]++;
        // If the power is already active or no slot is free, everything below is skipped,
        // including the removal of the example objects.
        if (!IsActive(symbol))
        {
            int index = GetPowerIndex();
            if (index != -1)
            {
                // While the spiral power-up is active, only SPIRAL is acted on; leaf and shield
                // drawings do nothing.
                if (PlayerController.Instance.powerUps.PowerUpInActiveList(PowerUp.PowerUpType.Spiral))
                {
                    if (symbol == SymbolDetection.Power.SPIRAL)
                    {
                        PlayerController.Instance.powerUps.GetActivePowerUp(PowerUp.PowerUpType.Spiral).ToggleEffect(true);
                        PlayerController.Instance.bulletTime.End();
                        PlayerRunStats.SpiralPowersActivated();
                        if (QuestProgress != null)
                        {
                            QuestProgress((int)Quests.QuestID.SpiralMastery, 1);
                            QuestProgress((int)Quests.QuestID.GreatSpiral, 1);
                        }

                        if (Tutorial.Instance.CurrentStep == Tutorial.Step.DrawSpiral) {
                            Tutorial.Instance.CompleteStep();
                        }
                    }
                }
                else
                {
                    SymbolDetection.Power symbolToSpawn = SymbolDetection.Power.NONE;

                    if (symbol == SymbolDetection.Power.LOLLIPOP)
                    {
                        // A locked symbol still works when the tutorial step asks for it, and
                        // drawing it completes that step.
                        if (Soldevia.PlayerPrefs.IsSymbolUnlocked(SymbolDetection.Power.LOLLIPOP) || Tutorial.Instance.CurrentStep == Tutorial.Step.DrawLeaf)
                        {
                            symbolToSpawn = SymbolDetection.Power.LOLLIPOP;
                            if (Tutorial.Instance.CurrentStep == Tutorial.Step.DrawLeaf)
                            {
                                Tutorial.Instance.CompleteStep();
                            }
                        }
                    }
                    else if (symbol == SymbolDetection.Power.TRIANGLE_DEFENCE)
                    {
                        if (Soldevia.PlayerPrefs.IsSymbolUnlocked(SymbolDetection.Power.TRIANGLE_DEFENCE) || Tutorial.Instance.CurrentStep == Tutorial.Step.DrawTriangle)
                        {
                            symbolToSpawn = SymbolDetection.Power.TRIANGLE_DEFENCE;
                            if (Tutorial.Instance.CurrentStep == Tutorial.Step.DrawTriangle)
                            {
                                Tutorial.Instance.CompleteStep();
                            }
                        }
                    }

                    if (symbolToSpawn != SymbolDetection.Power.NONE)
                    {
                        // Bullet time ends before the power goes into the first free slot found
                        // above.
                        PlayerController.Instance.bulletTime.End();
                        ActivatePowerInSlot(index, symbol);
                    }
                }

                // The example objects are removed whenever a free slot was found, whether or not a
                // power was activated.
                GameObject shapeExample = GameObject.Find("ShapeExample");
                GameObject lineExample = GameObject.Find("LineExample");
                if (shapeExample != null) {
                    GameObject.Destroy(shapeExample);
                }
                if (lineExample != null) {
                    GameObject.Destroy(lineExample);
                }
            }
        }
    }

}
