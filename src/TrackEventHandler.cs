/*
 * Runs scripted track events as the player covers distance. Each TrackEventData names a public
 * static method of TrackEventDb, a trigger distance and at most one argument. TrackEventHandler
 * keeps the events sorted by distance and, on each Update, fires the front one once the player is
 * past it, calling the method by reflection. TrackEventDb holds the event bodies: tutorial steps
 * gated on the current level being unfinished, camera, light and environment changes, speed
 * changes and the end of the intro.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;
using Soldevia;
using PlayerPrefs = Soldevia.PlayerPrefs;

/// <summary>
/// The argument fields are nullable so ActivateEvent can tell which one, if any, was set.
/// </summary>
public class TrackEventData {
	public enum ArgType {None, Float, String, Boolean};
	

	public string eventName;
	public float distance;
	public GameObject eventObject;

	public ArgType argType;
	public string stringArg;
	public float? floatArg;
	public bool? boolArg;

	public bool activated;

	/// <summary>
	/// Looked up by name on every read. GetMethod finds only public methods and returns null when
	/// none matches, and ActivateEvent's Invoke call then throws.
	/// </summary>
	public MethodInfo method {
		get {
			return typeof(TrackEventDb).GetMethod (eventName);
		}
	}

	/// <summary>
	/// The two-argument constructor leaves argType at its default, which is also None, the first
	/// enum member.
	/// </summary>
	public TrackEventData(string eventName, float distance, GameObject eventObject) : this(eventName, distance) {
		this.eventObject = eventObject;
		argType = ArgType.None;
	}

	public TrackEventData(string eventName, float distance) {
		this.eventName = eventName;
		this.distance = distance;
		activated = false;
	}
}

public static class TrackEventDb {
	/// <summary>
	/// These arrays group the event methods by what they take: nothing, a bool, a string or a float
	/// (none yet). TrackEventHandler dispatches by method name, not through these arrays.
	/// </summary>
	public static Action[] voidEvents = {
		DisableTutorial, 
		ResetCameraSettings, ResetEnvironmentSettings, 
		CameraFovReduce, CameraMoveToTop, 
		LightEvent, IntroRunCameras, HeroJump, PlayerStop,
		ChangeEnvironmentIntroInterior, ChangeEnvironmentExterior, PlayerStopHeroLand, DoubleSpeed, IntroCollapse, EndIntro, ChangeEnvironmentNature 
	};

	public static Action<bool>[] boolEvents = {
		TeachSwipeLeft, TeachSwipeRight, TeachJump, TeachPowerUp, 
		TeachCollectMythions, TeachTheShield, TeachTheLeafInTheWind, TeachClearPath, TeachTheHunt,
		TeachTheSpiral 
	};

	public static Action<string>[] stringEvents = {
		ShowTutorialText, ShowThoughtBubble
	};

	public static Action<float>[] floatEvents = {

	};

	/// <summary>
	/// Clears both text channels by sending empty strings through the same methods that show text.
	/// </summary>
	public static void DisableTutorial() {
		Tutorial.Instance.DisableTutorial ();
		ShowTutorialText (string.Empty);
		ShowThoughtBubble (string.Empty);
	}

	/// <summary>
	/// Each Teach method acts only while the current mythology, chapter and level from
	/// PlayerRunStats are not marked completed in Soldevia's PlayerPrefs; stop is passed straight
	/// to the tutorial step.
	/// </summary>
	public static void TeachSwipeLeft(bool stop) {
		//resetting is necessary
		if (!PlayerPrefs.IsLevelCompleted (PlayerRunStats.mythology, PlayerRunStats.chapter, PlayerRunStats.level)) {
			Tutorial.Instance.TeachSingleStep (Tutorial.Step.SwipeLeft, stop);
		}
	}

	public static void TeachSwipeRight(bool stop) {
		if (!PlayerPrefs.IsLevelCompleted (PlayerRunStats.mythology, PlayerRunStats.chapter, PlayerRunStats.level)) {
			Tutorial.Instance.TeachSingleStep (Tutorial.Step.SwipeRight, stop);
		}
	}

	public static void TeachJump(bool stop) {
		if (!PlayerPrefs.IsLevelCompleted (PlayerRunStats.mythology, PlayerRunStats.chapter, PlayerRunStats.level)) {
			Tutorial.Instance.TeachSingleStep (Tutorial.Step.Jump, stop);
		}
	}

	public static void TeachPowerUp( bool stop) {
		if (!PlayerPrefs.IsLevelCompleted (PlayerRunStats.mythology, PlayerRunStats.chapter, PlayerRunStats.level)) {
			Tutorial.Instance.TeachSingleStep (Tutorial.Step.PowerUp, stop);
		}
	}

	public static void TeachCollectMythions(bool stop) {
		if (!PlayerPrefs.IsLevelCompleted (PlayerRunStats.mythology, PlayerRunStats.chapter, PlayerRunStats.level)) {
			Tutorial.Instance.TeachSingleStep (Tutorial.Step.CollectMythions, stop);
		}
	}

	/// <summary>
	/// Before the step is shown, this power's cooldown is reset and ExtendPowerDuration is called
	/// with -1. The leaf, clear-path and hunt lessons do the same for their own powers.
	/// </summary>
	public static void TeachTheShield(bool stop) {
		if (!PlayerPrefs.IsLevelCompleted (PlayerRunStats.mythology, PlayerRunStats.chapter, PlayerRunStats.level)) {
			PlayerController.Instance.SymbolPowers.ResetCooldown (SymbolDetection.Power.TRIANGLE_DEFENCE);
			PlayerController.Instance.SymbolPowers.ExtendPowerDuration (SymbolDetection.Power.TRIANGLE_DEFENCE, -1);
			Tutorial.Instance.TeachSingleStep (Tutorial.Step.DrawTriangle, stop);
		}
	}

	public static void TeachTheLeafInTheWind(bool stop) {
		if (!PlayerPrefs.IsLevelCompleted (PlayerRunStats.mythology, PlayerRunStats.chapter, PlayerRunStats.level)) {
			PlayerController.Instance.SymbolPowers.ResetCooldown (SymbolDetection.Power.LOLLIPOP);
			PlayerController.Instance.SymbolPowers.ExtendPowerDuration (SymbolDetection.Power.LOLLIPOP, -1);
			Tutorial.Instance.TeachSingleStep (Tutorial.Step.DrawLeaf, stop);
		}
	}

	public static void TeachClearPath(bool stop) {
		if (!PlayerPrefs.IsLevelCompleted (PlayerRunStats.mythology, PlayerRunStats.chapter, PlayerRunStats.level)) {
			PlayerController.Instance.SymbolPowers.ResetCooldown (SymbolDetection.Power.CLEAR_PATH);
			PlayerController.Instance.SymbolPowers.ExtendPowerDuration (SymbolDetection.Power.CLEAR_PATH, -1);
			Tutorial.Instance.TeachSingleStep (Tutorial.Step.DrawClearPath, stop);
		}
	}

	public static void TeachTheHunt(bool stop) {
		if (!PlayerPrefs.IsLevelCompleted (PlayerRunStats.mythology, PlayerRunStats.chapter, PlayerRunStats.level)) {
			PlayerController.Instance.SymbolPowers.ResetCooldown (SymbolDetection.Power.UP_ARROW);
			PlayerController.Instance.SymbolPowers.ExtendPowerDuration ( SymbolDetection.Power.UP_ARROW, -1);
			Tutorial.Instance.TeachSingleStep (Tutorial.Step.DrawHunt, stop);
		}
	}

	public static void TeachTheSpiral(bool stop) {
		if (!PlayerPrefs.IsLevelCompleted (PlayerRunStats.mythology, PlayerRunStats.chapter, PlayerRunStats.level)) {
			Tutorial.Instance.TeachSingleStep(Tutorial.Step.DrawSpiral, stop);
		}
	}

	public static void ResetCameraSettings() {
		Camera.main.GetComponent<CameraFollow> ().ResetCameraSettings ();
	}

	/// <summary>
	/// Hands environment values back to EnvironmentState.
	/// </summary>
	public static void ResetEnvironmentSettings() {
		EnvironmentState.Instance.UpdateEnvironmentVariables ();
	}

	public static void CameraFovReduce() {
		Camera.main.GetComponent<CameraFollow>().SetTargetFov(40F);
	}

	public static void CameraMoveToTop () {
		CameraFollow camFollow = Camera.main.GetComponent<CameraFollow>();	
		camFollow.SetFollowTarget (PlayerController.Instance.playerTransform);
		camFollow.SetLookTarget (PlayerController.Instance.playerTransform);
		// Follows and looks at the player from 25 units straight above.
		camFollow.SetFollowOffset (new Vector3 (0, 25, 0));
	}

	public static void LightEvent() {
		RenderSettings.fogColor = Color.black;
		// Divides rather than sets, so repeated calls compound: an intensity of 1 becomes 0.25,
		// then 0.0625.
		RenderSettings.ambientIntensity /= 4;
	}

	public static void ShowTutorialText(string text) {
		Tutorial.Instance.SetCustomText (text);
		Tutorial.Instance.TeachSingleStep (Tutorial.Step.ShowText);
	}

	public static void ShowThoughtBubble(string text) {
		Tutorial.Instance.SetThoughtBubbleText (text);
		Tutorial.Instance.TeachSingleStep (Tutorial.Step.ShowThoughtBubble);
	}

	public static void IntroRunCameras() {
		PlayerController.Instance.playerTransform.parent.FindChild ("IntroCameras").GetComponent<Animator> ().SetTrigger ("play");
	}

	/// <summary>
	/// The jump step carries HeroJumpCallback, which plays the leap sound, triggers heroJump on the
	/// player and starts the Landing animator.
	/// </summary>
	public static void HeroJump() {
		Tutorial.Instance.TeachSingleStep (Tutorial.Step.Jump, true, -1f, HeroJumpCallback);
	}

	public static void HeroJumpCallback() {
		AudioManager.Instance.Play (AudioClipSettingsBank.Instance.WingedLeap, null, false);
		PlayerController.Instance.GetComponent<Animator> ().SetTrigger ("heroJump");

		GameObject.Find ("Landing").GetComponent<Animator> ().SetTrigger ("play");
	}

	/// <summary>
	/// Nothing in this method restores speed or movement.
	/// </summary>
	public static void PlayerStop() {
		PlayerMovement.Instance.SetSpeedMultiplier (0);
		PlayerMovement.Instance.AllowMovement = false;

	}

	/// <summary>
	/// Speed is restored after 1.8 through RestoreSpeedAfter. AllowMovement is set false here and
	/// is not set back by this method.
	/// </summary>
	public static void PlayerStopHeroLand() {
		PlayerController.Instance.GetComponent<Animator> ().SetTrigger ("heroLanding");
		AudioManager.Instance.Play (AudioClipSettingsBank.Instance.WingedLeapLanding, null, false);

		PlayerMovement.Instance.SetSpeedMultiplier (0);
		PlayerMovement.Instance.AllowMovement = false;
		PlayerMovement.Instance.RestoreSpeedAfter (1.8f);

		GameObject.Find ("CameraEpicLanding").GetComponent<CameraShaker> ().Shake (0.2f, 1.5f);
	
		GameObject.Find ("GroundHit").GetComponent<ParticleSystem> ().Play ();
	
	}

	/// <summary>
	/// The custom fog and skybox flags are cleared before the changes. Linear fog ends at 350, the
	/// same as the far clip plane, so geometry is fully fogged by the clip distance.
	/// </summary>
	public static void ChangeEnvironmentIntroInterior() {
		Camera.main.farClipPlane = 350F;
		EffectManager.Instance.customFogInUse = false;
		EffectManager.Instance.customSkyboxInUse = false;
		EffectManager.Instance.ChangeSkybox (ResourceManager.Instance.GetResource<Cubemap>("skyboxes/SkyBoxIntroCave"), 1.1F);
		EffectManager.FogSettings fog = new EffectManager.FogSettings ();
		fog.color = new Color32 (25, 45, 75, 255);
		fog.density = 0.02F;
		fog.mode = FogMode.Linear;
		fog.startDistance = 0;
		fog.endDistance = 350;

		EffectManager.Instance.ChangeFog (fog, 1F);

		EffectManager.Instance.ChangeOutdoorLight (new EffectManager.LightSettings (new Color32 (170, 195, 255, 255), 1.5F), 1.1F);

	}

	/// <summary>
	/// The fog end again matches the far clip plane, here at 500.
	/// </summary>
	public static void ChangeEnvironmentExterior() {
		EffectManager.Instance.customSkyboxInUse = false;
		EffectManager.Instance.customFogInUse = false;
		EffectManager.Instance.customOutdoorLightInUse = false;
		Camera.main.farClipPlane = 500F;
		EffectManager.Instance.ChangeSkybox (EffectManager.CustomSkybox.Amaterasu, 1F);
		EffectManager.FogSettings fog = new EffectManager.FogSettings ();
		fog.color = new Color32 (255, 255, 181, 255);
		fog.density = 0.02F;
		fog.mode = FogMode.Linear;
		fog.startDistance = 20;
		fog.endDistance = 500;

		EffectManager.Instance.ChangeFog (fog, 1F);

		EffectManager.Instance.ChangeOutdoorLight (new EffectManager.LightSettings (new Color32 (255, 255, 255, 255), 1.1F), 1F);
		Debug.Log ("set");
	}

	/// <summary>
	/// Raises speed to 2.2 times for 5 through RestoreSpeedAfter.
	/// </summary>
	public static void DoubleSpeed() {
		PlayerMovement.Instance.SetSpeedMultiplier (2.2F);
		PlayerMovement.Instance.RestoreSpeedAfter (5F);
	}

	public static void IntroCollapse() {
	}

	/// <summary>
	/// Closes the intro. It shortens the far clip to 250, queues and starts the JapanNature music,
	/// and hands the environment back to EnvironmentState. It then marks the intro as finished for
	/// this run and in PlayerPrefs, turns on the HUD parts and stops the cave crumble sound.
	/// </summary>
	public static void EndIntro() {
		Camera.main.farClipPlane = 250F;
		AudioManager.Instance.AddBackgroundMusicToPlay ("JapanNature", false);
		AudioManager.Instance.PlayNextBackgroundMusic ();
		EffectManager.Instance.customSkyboxInUse = false;
		EffectManager.Instance.customFogInUse = false;
		EnvironmentState.Instance.UpdateEnvironmentVariables ();
		PlayerRunStats.introSequenceRunning = false;
		PlayerPrefs.IntroSequenceCompleted = true;
		InGameGUI.Instance.ShowStoryfragmentCounter (true);
		InGameGUISwitcher.Instance.ToggleHUD (InGameGUISwitcher.HUD.ScoreInfinity, true);
		InGameGUISwitcher.Instance.ToggleHUD (InGameGUISwitcher.HUD.HUD, true);
		InGameGUISwitcher.Instance.EnablePauseButton (true);
		InGameGUISwitcher.Instance.EnableTopHudFrame (true);
		PlayerPrefs.FirstRun = 1;
		AudioManager.Instance.Stop (AudioClipSettingsBank.Instance.CaveCrumble.fileName);
	}

	/// <summary>
	/// Drops the custom skybox and fog flags and lets EnvironmentState reapply its values.
	/// </summary>
	public static void ChangeEnvironmentNature() {
		EffectManager.Instance.customSkyboxInUse = false;
		EffectManager.Instance.customFogInUse = false;
		EnvironmentState.Instance.UpdateEnvironmentVariables ();
	}
}

public class TrackEventHandler {
	private List<TrackEventData> events;

	/// <summary>
	/// Sorts the caller's list in place and keeps that same list, so removals in Update also shrink
	/// the caller's list.
	/// </summary>
	public TrackEventHandler(List<TrackEventData> events) {
		events.Sort(
			delegate(TrackEventData c1, TrackEventData c2){
				return c1.distance.CompareTo(c2.distance);
			});
		this.events = events;
	}

	/// <summary>
	/// Fires at most one event per call, once the distance is strictly past it. With events at 10
	/// and 12 and the player jumping to 15, the two fire on successive calls, 10 first.
	/// </summary>
	public void Update() {
		if (events.Count > 0 && PlayerMovement.Instance.Distance > events [0].distance) {
			ActivateEvent (events [0]);
			events.RemoveAt (0);
		}
	}

	private void ActivateEvent(TrackEventData eventData) {
		// The argument is chosen by which field is set, not by argType: a string wins over a
		// float, and a float over a bool. With none set, the method is invoked with no arguments.
		// With one set, the method must take exactly one parameter of that type.
		object[] args = new object[]{ null };
		if (eventData.stringArg != null) {
			args [0] = eventData.stringArg;
		} else if (eventData.floatArg != null) {
			// A set float? boxes as a plain float, which Invoke passes to a float parameter.
			args [0] = eventData.floatArg;
		} else if (eventData.boolArg != null) {
			args [0] = eventData.boolArg;
		} 

		if (args [0] != null) {
			MethodInfo  m = eventData.method; 
			// The target is null because TrackEventDb is a static class.
			m.Invoke (null, 	args);
		} else {
			eventData.method.Invoke (null,null);
		}
	}
}
