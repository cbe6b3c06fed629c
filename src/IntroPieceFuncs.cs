using UnityEngine;

/// <summary>
/// Runs the intro level's scripted sequence. Steps chain through a tap listener and Invoke by
/// method name, so renaming ShowThoughtBubble or TeachShield breaks the chain. After the tap, the
/// thought bubble appears at 2 s and the shield tutorial 3 s later, 5 s in total.
/// </summary>
public class IntroPieceFuncs : MonoBehaviour
{
    /// <summary>
    /// Holds only the latest popup, which ContinueIntroSequence destroys.
    /// </summary>
    private GameObject symbolPopup;

	// Use this for initialization
	void Start () {	
	}
	
	// Update is called once per frame
	void Update () {
	}

    // Show the popup for the first symbol
    public void ShowShieldSymbolPopup()
    {
        PlayerController.Instance.EveGameCamera.SetFollowOffset(new Vector3(0, 14, -80), false, false);

        // Show the popup.
        symbolPopup = Instantiate(ResourceManager.Instance.GetResource<GameObject>("prefabs/PopUpCollectSymbol"));
        // SetParent keeps the world transform by default, so scale and position are reset
        // afterwards to sit at the GUI's centre at normal size.
        symbolPopup.transform.SetParent(InGameGUI.Instance.transform);
        symbolPopup.transform.localScale = Vector3.one;
        symbolPopup.transform.localPosition = Vector3.zero;

        // Hide symbols
        GameObject.FindGameObjectWithTag("LevelConstructor").transform.Find("IntroPiece(Clone)/Content/SymbolAltar/ShieldSymbol").gameObject.SetActive(false);
        // The prefab holds both symbols, and only the shield one is shown here.
        symbolPopup.transform.Find("Symbols/LeafSymbol").gameObject.SetActive(false);
        symbolPopup.transform.Find("Symbols/ShieldSymbol").gameObject.SetActive(true);

        // Play success sound
        AudioManager.Instance.Play(AudioClipSettingsBank.Instance.SymbolCollected);

        // Continue the intro sequence when the player taps.
        Gestures.Instance.tap.AddSingleTapListener(ContinueIntroSequence);
    }
    
    /**
     * Continue the sequence after showing the popup
     */
    private void ContinueIntroSequence()
    {
        // Stop listening for taps
        Gestures.Instance.tap.RemoveSingleTapListener(ContinueIntroSequence);

        // Remove popup
        Destroy(symbolPopup);

        // Show currentsymbols
        InGameGUI.Instance.ShowUnlockedSymbols();

        // Shake camera
        EffectManager.Instance.ShakeCamera(5, 0.7f);

        // Play rock effect
        GameObject.Find("RockParticles").GetComponent<ParticleSystem>().Play();

        // Play cave collapse sound
        AudioManager.Instance.Play(AudioClipSettingsBank.Instance.CaveCrumble);
        
        // Update the locked vairables in the EffectManager.
        EffectManager.Instance.customFogInUse = false;
        EffectManager.Instance.customSkyboxInUse = false;

        // Change to tsukuyomi
        EffectManager.Instance.ChangeSkybox(EffectManager.CustomSkybox.Tsukuyomi, 1.0f);
        EffectManager.Instance.ChangeFog(EffectManager.CustomFog.Tsukuyomi, 1.0f);
        EffectManager.Instance.ChangeOutdoorLight(new EffectManager.LightSettings(new Color32(170, 195, 255, 255), 1.5f), 1.0f);

        // Show a thought bubble and continue tutorial in a few seconds
        Invoke("ShowThoughtBubble", 2);
    }

    /**
     * Starts the tutorial 
     */
    private void ShowThoughtBubble()
    {
        // Tell what to do
        Tutorial.Instance.SetThoughtBubbleText("This place is collapsing! I need to get out quickly!");
        Tutorial.Instance.TeachSingleStep(Tutorial.Step.ShowThoughtBubble, false);

        // Derkae doesn't talk for a few seconds
        Invoke("TeachShield", 3);
    }

    /**
     * Teaches about the shield. 
     */
    private void TeachShield()
    {
        // We don't want to teach both things, we want to teach them one by one.
        Tutorial.Instance.DisableTutorial();

        // We've allready used the bubble
        Tutorial.Instance.SetThoughtBubbleText(string.Empty);
        // Running the bubble step again with empty text clears the earlier line before the
        // triangle step.
        Tutorial.Instance.TeachSingleStep(Tutorial.Step.ShowThoughtBubble, false);

        // Give the player access.
        Gestures.Instance.AddPlayerListeners();
        // Reset so the shield can be drawn straight away in the tutorial below.
        PlayerController.Instance.SymbolPowers.ResetCooldown(SymbolDetection.Power.TRIANGLE_DEFENCE);
        PlayerController.Instance.SymbolPowers.ExtendPowerDuration(SymbolDetection.Power.TRIANGLE_DEFENCE, -1);

        // Start the triangle tutorial
        Tutorial.Instance.TeachSingleStep(Tutorial.Step.DrawTriangle, true);

        // unlock the shield
        Soldevia.PlayerPrefs.UnlockSymbol(SymbolDetection.Power.TRIANGLE_DEFENCE);
        // Both refreshes come after UnlockSymbol so they read the newly unlocked shield.
        PlayerController.Instance.bulletTime.UpdateUnlockedSymbols();
        PlayerController.Instance.SymbolPowers.UpdateUnlockedSymbols();

        // Show the shield icon
        InGameGUI.Instance.ShieldSymbol.gameObject.SetActive(true);
    }
}
