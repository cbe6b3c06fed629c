/*
 * Runs scene-wide visual effects as a single persistent instance: fog, outdoor and ambient light,
 * skybox crossfades, camera clear color, camera shake, a selfie camera toggle and a full-screen
 * white fade. Most public methods start a coroutine that reads the current value once and then
 * lerps toward a target, advancing once per shared wait and exiting early when
 * EnvironmentState.Stopped is true. Fog, outdoor light, ambient light and skybox each have an
 * in-use flag; their change coroutines wait while it is set. Fog and skybox changes set their flag
 * when the target equals a built-in preset, and the fog, outdoor and ambient reset coroutines
 * clear theirs after fading back to the player's current theme. InitializeSkyBoxes has to run
 * before any skybox change.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class EffectManager : MonoBehaviour
{
	/// <summary>
	/// Color and intensity pair, applied either to the outdoor Light component or to RenderSettings
	/// ambient light.
	/// </summary>
	public struct LightSettings
	{
		public Color color;

		public float intensity;

		public LightSettings(Color color, float intensity)
		{
			this.color = color;
			this.intensity = intensity;
		}
	}

	/// <summary>
	/// Each value is an index into customFogs, so this order must match the slots filled in Awake:
	/// Ghostform is slot 0 and Tsukuyomi is slot 4.
	/// </summary>
	public enum CustomFog
	{
		Ghostform,
		Spiral,
		Amaterasu,
		Inari,
		Tsukuyomi
	}

	/// <summary>
	/// Each value is an index into customSkyboxes, filled in InitializeSkyBoxes in this same order;
	/// reordering either one breaks the mapping.
	/// </summary>
	public enum CustomSkybox
	{
		Ghostform,
		White,
		Inari,
		Spiral,
		Amaterasu,
		Tsukuyomi
	}

	/// <summary>
	/// Color and start/end distance are faded over time, while density and mode are written only
	/// once a fade completes.
	/// </summary>
	public struct FogSettings
	{
		public Color color;

		public float startDistance;

		public float endDistance;

		public float density;

		public FogMode mode;
	}

	/// <summary>
	/// Set by the first Awake; any later instance destroys its own GameObject.
	/// </summary>
	public static EffectManager Instance;

	/// <summary>
	/// Filled lazily by GetOutdoorLight and null until a matching scene object is found.
	/// </summary>
	private Light outdoorLight;

	/// <summary>
	/// Seeded in Awake; the color, intensity and flash overloads overwrite it with the light's
	/// current values before starting a change.
	/// </summary>
	public LightSettings defaultOutdoorLightSettings;

	public LightSettings defaultAmbientLightSettings;

	/// <summary>
	/// Blend material holding two cubemap slots, _Cube1 and _Cube2, weighted by _Blend1 and
	/// _Blend2.
	/// </summary>
	private Material skybox;

	[HideInInspector]
	public bool customSkyboxInUse;

	[HideInInspector]
	public bool customOutdoorLightInUse;

	[HideInInspector]
	public bool customAmbientLightInUse;

	[HideInInspector]
	public bool customFogInUse;

	/// <summary>
	/// Set to true once an overlay fade starts and reset to false when FadeWhiteCo finishes.
	/// </summary>
	[HideInInspector]
	public bool Fading;

	/// <summary>
	/// Cached on the first fade from the FadeToWhite child of InGameGUI.
	/// </summary>
	private Image fadeToWhite;

	private GameObject selfieCamera;

	private Cubemap[] customSkyboxes;

	private FogSettings[] customFogs;

	/// <summary>
	/// One yield instruction that every coroutine here reuses as its per-step wait.
	/// </summary>
	private WaitForEndOfFrame wait;

	/// <summary>
	/// The first instance stores itself, fills the light defaults and fog presets, and persists
	/// across scene loads.
	/// </summary>
	private void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
			wait = Wait.EndOfFrame;
			defaultAmbientLightSettings = default(LightSettings);
			defaultAmbientLightSettings.color = new Color32(179, 196, 212, byte.MaxValue);
			defaultAmbientLightSettings.intensity = 1f;
			defaultOutdoorLightSettings = default(LightSettings);
			defaultOutdoorLightSettings.color = new Color32(byte.MaxValue, 249, 174, byte.MaxValue);
			defaultOutdoorLightSettings.intensity = 1.8f;
			// Sized from the enum so each CustomFog value has a slot; the five slots are then
			// filled by hand.
			customFogs = new FogSettings[Enum.GetValues(typeof(CustomFog)).Length];
			customFogs[0] = default(FogSettings);
			customFogs[0].startDistance = 50f;
			customFogs[0].endDistance = 100f;
			customFogs[0].color = Color.white;
			customFogs[0].density = 0.02f;
			customFogs[0].mode = FogMode.Linear;
			customFogs[1] = default(FogSettings);
			customFogs[1].startDistance = 0f;
			customFogs[1].endDistance = 0f;
			customFogs[1].color = Color.white;
			customFogs[1].density = 0.02f;
			customFogs[1].mode = FogMode.Linear;
			customFogs[2] = default(FogSettings);
			customFogs[2].startDistance = 0f;
			customFogs[2].endDistance = 250f;
			customFogs[2].color = new Color32(byte.MaxValue, byte.MaxValue, 181, byte.MaxValue);
			customFogs[2].density = 0.02f;
			customFogs[2].mode = FogMode.Linear;
			customFogs[3] = default(FogSettings);
			customFogs[3].startDistance = 25f;
			customFogs[3].endDistance = 200f;
			customFogs[3].color = new Color32(136, 162, 107, byte.MaxValue);
			customFogs[3].density = 0.02f;
			customFogs[3].mode = FogMode.Linear;
			customFogs[4] = default(FogSettings);
			customFogs[4].startDistance = -30f;
			customFogs[4].endDistance = 200f;
			customFogs[4].color = new Color32(25, 45, 75, byte.MaxValue);
			customFogs[4].density = 0.02f;
			customFogs[4].mode = FogMode.Linear;
			customSkyboxInUse = false;
			customOutdoorLightInUse = false;
			customAmbientLightInUse = false;
			customFogInUse = false;
			UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		}
		else
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	private void Start()
	{
	}

	/// <summary>
	/// Loads the blend material and preset cubemaps that ChangeSkybox reads, and starts with _Cube1
	/// fully shown (_Blend1 = 1, _Blend2 = 0).
	/// </summary>
	public void InitializeSkyBoxes()
	{
		skybox = ResourceManager.Instance.GetResource<Material>("Skyboxes/SkyboxBlend");
		skybox.SetFloat("_Blend1", 1f);
		skybox.SetFloat("_Blend2", 0f);
		// Sized from CustomSkybox, so the six loads below must stay in enum order.
		customSkyboxes = new Cubemap[Enum.GetValues(typeof(CustomSkybox)).Length];
		customSkyboxes[0] = ResourceManager.Instance.GetResource<Cubemap>("skyboxes/SkyBoxGhost");
		customSkyboxes[1] = ResourceManager.Instance.GetResource<Cubemap>("skyboxes/SkyBoxWhite");
		customSkyboxes[2] = ResourceManager.Instance.GetResource<Cubemap>("skyboxes/SkyBoxInari");
		customSkyboxes[3] = ResourceManager.Instance.GetResource<Cubemap>("skyboxes/SkyBoxSpiralSpace");
		customSkyboxes[4] = ResourceManager.Instance.GetResource<Cubemap>("skyboxes/SkyBoxAmaterasu");
		customSkyboxes[5] = ResourceManager.Instance.GetResource<Cubemap>("skyboxes/SkyBoxTsukuyomi");
	}

	/// <summary>
	/// Fades the overlay from transparent to opaque; the callback receives true when the fade
	/// finishes.
	/// </summary>
	public void FadeWhiteIn(float fadeTime, bool blockInput, Action<bool> callback = null)
	{
		StartCoroutine(FadeWhiteCo(fadeTime, true, blockInput, callback));
	}

	public void FadeWhiteOut(float fadeTime, bool blockInput, Action<bool> callback = null)
	{
		StartCoroutine(FadeWhiteCo(fadeTime, false, blockInput, callback));
	}

	/// <summary>
	/// Passes the preset by value, so ChangeFogCoroutine's Contains check matches it and sets
	/// customFogInUse.
	/// </summary>
	public void ChangeFog(CustomFog fog, float fadeTime)
	{
		StartCoroutine(ChangeFogCoroutine(customFogs[(int)fog], fadeTime));
	}

	/// <summary>
	/// Custom settings set customFogInUse only if they equal a preset field for field.
	/// </summary>
	public void ChangeFog(FogSettings fogSettings, float fadeTime)
	{
		StartCoroutine(ChangeFogCoroutine(fogSettings, fadeTime));
	}

	/// <summary>
	/// Density and mode keep their current values, and the coroutine writes them to
	/// RenderSettings when the fade ends.
	/// </summary>
	public void ChangeFog(Color fogColor, float fadeTime)
	{
		FogSettings fogSettings = default(FogSettings);
		fogSettings.color = fogColor;
		fogSettings.density = RenderSettings.fogDensity;
		fogSettings.mode = RenderSettings.fogMode;
		// Start and end distance also copy the current values, so only the color actually changes
		// during the fade.
		fogSettings.startDistance = RenderSettings.fogStartDistance;
		fogSettings.endDistance = RenderSettings.fogEndDistance;
		StartCoroutine(ChangeFogCoroutine(fogSettings, fadeTime));
	}

	public void ResetFog(float fadeTime)
	{
		StartCoroutine(ResetFogCoroutine(fadeTime));
	}

	/// <summary>
	/// Does nothing if no outdoor light is found. When fadeTime is 0 or less the values are applied
	/// immediately, without waiting on customOutdoorLightInUse.
	/// </summary>
	public void ChangeOutdoorLight(LightSettings lightSettings, float fadeTime)
	{
		if (!GetOutdoorLight())
		{
			return;
		}
		if (fadeTime > 0f)
		{
			StartCoroutine(ChangeOutdoorLightCoroutine(lightSettings, fadeTime));
			return;
		}
		outdoorLight.color = lightSettings.color;
		outdoorLight.intensity = lightSettings.intensity;
	}

	/// <summary>
	/// Keeps the light's current intensity, changes only the color, and snapshots the current
	/// values into defaultOutdoorLightSettings.
	/// </summary>
	public void ChangeOutdoorLight(Color outdoorColor, float fadeTime)
	{
		if (GetOutdoorLight())
		{
			defaultOutdoorLightSettings = default(LightSettings);
			defaultOutdoorLightSettings.color = outdoorLight.color;
			defaultOutdoorLightSettings.intensity = outdoorLight.intensity;
			LightSettings lightSettings = default(LightSettings);
			lightSettings.color = outdoorColor;
			lightSettings.intensity = defaultOutdoorLightSettings.intensity;
			ChangeOutdoorLight(lightSettings, fadeTime);
		}
	}

	/// <summary>
	/// Keeps the light's current color and changes only the intensity.
	/// </summary>
	public void ChangeOutdoorLight(float intensity, float fadeTime)
	{
		if (GetOutdoorLight())
		{
			defaultOutdoorLightSettings = default(LightSettings);
			defaultOutdoorLightSettings.color = outdoorLight.color;
			defaultOutdoorLightSettings.intensity = outdoorLight.intensity;
			LightSettings lightSettings = default(LightSettings);
			lightSettings.color = defaultOutdoorLightSettings.color;
			lightSettings.intensity = intensity;
			ChangeOutdoorLight(lightSettings, fadeTime);
		}
	}

	/// <summary>
	/// Switches the OutdoorLight component on or off; that component sets the light's yaw to match
	/// the main camera each frame.
	/// </summary>
	public void EnableOutdoorLightRotation(bool enabled)
	{
		if (GetOutdoorLight())
		{
			outdoorLight.GetComponent<OutdoorLight>().enabled = enabled;
		}
	}

	/// <summary>
	/// Raises the light to intensity in its current color over fadeInTime, then falls to the
	/// current theme's outdoor light over fadeOutTime, not back to the starting values.
	/// </summary>
	public void FlashOutdoorLight(float intensity, float fadeInTime, float fadeOutTime)
	{
		if (GetOutdoorLight())
		{
			defaultOutdoorLightSettings = default(LightSettings);
			defaultOutdoorLightSettings.color = outdoorLight.color;
			defaultOutdoorLightSettings.intensity = outdoorLight.intensity;
			LightSettings lightSettings = default(LightSettings);
			lightSettings.color = outdoorLight.color;
			lightSettings.intensity = intensity;
			StartCoroutine(FlashOutdoorLightCoroutine(lightSettings, fadeInTime, fadeOutTime));
		}
	}

	/// <summary>
	/// Resolves the light first, because ResetOutdoorLightCoroutine reads outdoorLight directly.
	/// </summary>
	public void ResetOutdoorLight(float fadeTime)
	{
		if (outdoorLight == null)
		{
			GetOutdoorLight();
		}
		if (!(outdoorLight == null))
		{
			StartCoroutine(ResetOutdoorLightCoroutine(fadeTime));
		}
	}

	/// <summary>
	/// No light lookup is needed here because ambient values live in RenderSettings; a fadeTime of
	/// 0 or less applies them immediately.
	/// </summary>
	public void ChangeAmbientLight(LightSettings lightSettings, float fadeTime)
	{
		if (fadeTime > 0f)
		{
			StartCoroutine(ChangeAmbientLightCoroutine(lightSettings, fadeTime));
			return;
		}
		RenderSettings.ambientLight = lightSettings.color;
		RenderSettings.ambientIntensity = lightSettings.intensity;
	}

	public void ChangeAmbientLight(Color ambientColor, float fadeTime)
	{
		LightSettings lightSettings = default(LightSettings);
		lightSettings.color = ambientColor;
		lightSettings.intensity = RenderSettings.ambientIntensity;
		ChangeAmbientLight(lightSettings, fadeTime);
	}

	public void ChangeAmbientLight(float intensity, float fadeTime)
	{
		LightSettings lightSettings = default(LightSettings);
		lightSettings.color = RenderSettings.ambientLight;
		lightSettings.intensity = intensity;
		ChangeAmbientLight(lightSettings, fadeTime);
	}

	public void ResetAmbientLight(float fadeTime)
	{
		StartCoroutine(ResetAmbientLightCoroutine(fadeTime));
	}

	/// <summary>
	/// Proceeds only when Camera.main has a CameraFollow, even if a different cam is passed in; it
	/// logs a warning when the target camera has no CameraShaker.
	/// </summary>
	public void ShakeCamera(float duration, float intensity, Camera cam = null, bool continuous = false)
	{
		if (!(Camera.main.GetComponent<CameraFollow>() == null))
		{
			if (cam == null)
			{
				cam = Camera.main;
			}
			if (cam.GetComponent<CameraShaker>() == null)
			{
				Debug.LogWarning("Camera has no CameraShaker script attached.");
			}
			else
			{
				cam.GetComponent<CameraShaker>().Shake(duration, intensity, continuous);
			}
		}
	}

	/// <summary>
	/// Finds the SelfieCamera child of the Player-tagged object once and reuses the cached object
	/// afterwards.
	/// </summary>
	public void EnableSelfieCamera(bool enable)
	{
		if (selfieCamera == null)
		{
			selfieCamera = GameObject.FindGameObjectWithTag("Player").transform.FindChild("SelfieCamera").gameObject;
		}
		if (!(selfieCamera == null))
		{
			selfieCamera.SetActive(enable);
		}
	}

	public void ChangeCameraClearColor(Color clearColor, float fadeTime)
	{
		StartCoroutine(ChangeCameraClearColorCoroutine(clearColor, fadeTime));
	}

	/// <summary>
	/// InitializeSkyBoxes must have run, since this indexes customSkyboxes and the coroutine uses
	/// the skybox material.
	/// </summary>
	public void ChangeSkybox(CustomSkybox newSkybox, float fadeTime)
	{
		StartCoroutine(ChangeSkyboxCoroutine(customSkyboxes[(int)newSkybox], fadeTime));
	}

	public void ChangeSkybox(Cubemap newSkybox, float fadeTime)
	{
		StartCoroutine(ChangeSkyboxCoroutine(newSkybox, fadeTime));
	}

	/// <summary>
	/// Crossfades to the current theme's skybox through the general Cubemap overload.
	/// </summary>
	public void ResetSkybox(float swapTime)
	{
		ChangeSkybox(GetPlayerCurrentTheme().Skybox, swapTime);
	}

	/// <summary>
	/// Waits while preset fog is active, then lerps color and distances from their values at that
	/// moment. Example: with fadeTime 2 and 0.016 s frames, lerpValue grows by 0.008 per step,
	/// about 125 steps; with fadeTime 0 or less the target is applied in one step.
	/// </summary>
	private IEnumerator ChangeFogCoroutine(FogSettings fogSettings, float fadeTime)
	{
		while (customFogInUse)
		{
			if (EnvironmentState.Stopped)
			{
				yield break;
			}
			yield return wait;
		}
		// Contains compares the structs by value, so any settings identical to a preset are
		// treated as that preset.
		if (customFogs.Contains(fogSettings))
		{
			customFogInUse = true;
		}
		float lerpValue = 0f;
		Color originalColor = RenderSettings.fogColor;
		float startDistance = RenderSettings.fogStartDistance;
		float endDistance = RenderSettings.fogEndDistance;
		while (lerpValue < 1f)
		{
			if (EnvironmentState.Stopped)
			{
				yield break;
			}
			if (fadeTime <= 0f)
			{
				lerpValue = 1f;
			}
			else
			{
				lerpValue += Time.deltaTime / fadeTime;
			}
			RenderSettings.fogColor = Color.Lerp(originalColor, fogSettings.color, lerpValue);
			RenderSettings.fogStartDistance = Mathf.Lerp(startDistance, fogSettings.startDistance, lerpValue);
			RenderSettings.fogEndDistance = Mathf.Lerp(endDistance, fogSettings.endDistance, lerpValue);
			yield return wait;
		}
		// Density and mode change in one jump after the fade; if Stopped ends the coroutine early
		// they are never applied.
		RenderSettings.fogDensity = fogSettings.density;
		RenderSettings.fogMode = fogSettings.mode;
		yield return null;
	}

	/// <summary>
	/// Does not wait on customFogInUse; it fades to the theme's fog and then clears the flag, which
	/// lets waiting change coroutines proceed.
	/// </summary>
	private IEnumerator ResetFogCoroutine(float fadeTime)
	{
		// The theme is read once, so the whole fade targets the theme current at the start.
		Theme currentTheme = GetPlayerCurrentTheme();
		float lerpValue = 0f;
		Color originalColor = RenderSettings.fogColor;
		float startDistance = RenderSettings.fogStartDistance;
		float endDistance = RenderSettings.fogEndDistance;
		while (lerpValue < 1f)
		{
			if (EnvironmentState.Stopped)
			{
				yield break;
			}
			if (fadeTime <= 0f)
			{
				lerpValue = 1f;
			}
			else
			{
				lerpValue += Time.deltaTime / fadeTime;
			}
			RenderSettings.fogColor = Color.Lerp(originalColor, currentTheme.FogSettings.color, lerpValue);
			RenderSettings.fogStartDistance = Mathf.Lerp(startDistance, currentTheme.FogSettings.startDistance, lerpValue);
			RenderSettings.fogEndDistance = Mathf.Lerp(endDistance, currentTheme.FogSettings.endDistance, lerpValue);
			yield return wait;
		}
		RenderSettings.fogMode = currentTheme.FogSettings.mode;
		RenderSettings.fogDensity = currentTheme.FogSettings.density;
		customFogInUse = false;
		yield return null;
	}

	/// <summary>
	/// The outdoor light is looked up only after the wait, because it may not have existed when the
	/// change was requested.
	/// </summary>
	private IEnumerator ChangeOutdoorLightCoroutine(LightSettings lightSettings, float fadeTime)
	{
		while (customOutdoorLightInUse)
		{
			if (EnvironmentState.Stopped)
			{
				yield break;
			}
			yield return wait;
		}
		float lerpValue = 0f;
		if (outdoorLight == null)
		{
			GetOutdoorLight();
		}
		Color originalColor = outdoorLight.color;
		float originalIntensity = outdoorLight.intensity;
		while (lerpValue < 1f)
		{
			if (EnvironmentState.Stopped)
			{
				yield break;
			}
			if (fadeTime <= 0f)
			{
				lerpValue = 1f;
			}
			else
			{
				lerpValue += Time.deltaTime / fadeTime;
			}
			outdoorLight.color = Color.Lerp(originalColor, lightSettings.color, lerpValue);
			outdoorLight.intensity = Mathf.Lerp(originalIntensity, lightSettings.intensity, lerpValue);
			yield return wait;
		}
		yield return null;
	}

	/// <summary>
	/// Waits on customOutdoorLightInUse, then reads the theme before the rise, so the fall targets
	/// that theme even if the theme changes during the flash.
	/// </summary>
	private IEnumerator FlashOutdoorLightCoroutine(LightSettings lightSettings, float fadeInTime, float fadeOutTime)
	{
		while (customOutdoorLightInUse)
		{
			if (EnvironmentState.Stopped)
			{
				yield break;
			}
			yield return wait;
		}
		Theme currentTheme = GetPlayerCurrentTheme();
		float lerpValue = 0f;
		Color originalColor = outdoorLight.color;
		float originalIntensity = outdoorLight.intensity;
		while (lerpValue < 1f)
		{
			if (EnvironmentState.Stopped)
			{
				yield break;
			}
			if (fadeInTime <= 0f)
			{
				lerpValue = 1f;
			}
			else
			{
				lerpValue += Time.deltaTime / fadeInTime;
			}
			outdoorLight.color = Color.Lerp(originalColor, lightSettings.color, lerpValue);
			outdoorLight.intensity = Mathf.Lerp(originalIntensity, lightSettings.intensity, lerpValue);
			yield return wait;
		}
		// The second phase starts from the flash target values rather than re-reading the light.
		lerpValue = 0f;
		while (lerpValue < 1f)
		{
			if (EnvironmentState.Stopped)
			{
				yield break;
			}
			if (fadeOutTime <= 0f)
			{
				lerpValue = 1f;
			}
			else
			{
				lerpValue += Time.deltaTime / fadeOutTime;
			}
			outdoorLight.color = Color.Lerp(lightSettings.color, currentTheme.OutdoorLightSettings.color, lerpValue);
			outdoorLight.intensity = Mathf.Lerp(lightSettings.intensity, currentTheme.OutdoorLightSettings.intensity, lerpValue);
			yield return wait;
		}
		yield return null;
	}

	/// <summary>
	/// Clears customOutdoorLightInUse only if the fade completes; stopping early leaves the flag
	/// unchanged.
	/// </summary>
	private IEnumerator ResetOutdoorLightCoroutine(float fadeTime)
	{
		Theme currentTheme = GetPlayerCurrentTheme();
		float lerpValue = 0f;
		Color originalColor = outdoorLight.color;
		float originalIntensity = outdoorLight.intensity;
		while (lerpValue < 1f)
		{
			if (EnvironmentState.Stopped)
			{
				yield break;
			}
			if (fadeTime <= 0f)
			{
				lerpValue = 1f;
			}
			else
			{
				lerpValue += Time.deltaTime / fadeTime;
			}
			outdoorLight.color = Color.Lerp(originalColor, currentTheme.OutdoorLightSettings.color, lerpValue);
			outdoorLight.intensity = Mathf.Lerp(originalIntensity, currentTheme.OutdoorLightSettings.intensity, lerpValue);
			yield return wait;
		}
		customOutdoorLightInUse = false;
		yield return null;
	}

	/// <summary>
	/// Same pattern as the outdoor light fade, but reading and writing RenderSettings ambient color
	/// and intensity.
	/// </summary>
	private IEnumerator ChangeAmbientLightCoroutine(LightSettings lightSettings, float fadeTime)
	{
		while (customAmbientLightInUse)
		{
			if (EnvironmentState.Stopped)
			{
				yield break;
			}
			yield return wait;
		}
		float lerpValue = 0f;
		Color originalColor = RenderSettings.ambientLight;
		float originalIntensity = RenderSettings.ambientIntensity;
		while (lerpValue < 1f)
		{
			if (EnvironmentState.Stopped)
			{
				yield break;
			}
			if (fadeTime <= 0f)
			{
				lerpValue = 1f;
			}
			else
			{
				lerpValue += Time.deltaTime / fadeTime;
			}
			RenderSettings.ambientLight = Color.Lerp(originalColor, lightSettings.color, lerpValue);
			RenderSettings.ambientIntensity = Mathf.Lerp(originalIntensity, lightSettings.intensity, lerpValue);
			yield return wait;
		}
		yield return null;
	}

	/// <summary>
	/// Clears customAmbientLightInUse only after reaching the theme's ambient values.
	/// </summary>
	private IEnumerator ResetAmbientLightCoroutine(float fadeTime)
	{
		Theme currentTheme = GetPlayerCurrentTheme();
		float lerpValue = 0f;
		Color originalColor = RenderSettings.ambientLight;
		float originalIntensity = RenderSettings.ambientIntensity;
		while (lerpValue < 1f)
		{
			if (EnvironmentState.Stopped)
			{
				yield break;
			}
			if (fadeTime <= 0f)
			{
				lerpValue = 1f;
			}
			else
			{
				lerpValue += Time.deltaTime / fadeTime;
			}
			RenderSettings.ambientLight = Color.Lerp(originalColor, currentTheme.AmbientLightSettings.color, lerpValue);
			RenderSettings.ambientIntensity = Mathf.Lerp(originalIntensity, currentTheme.AmbientLightSettings.intensity, lerpValue);
			yield return wait;
		}
		customAmbientLightInUse = false;
		yield return null;
	}

	/// <summary>
	/// Reads Camera.main again on each step, so if the main camera changes mid-fade the new main
	/// camera receives the remaining steps.
	/// </summary>
	private IEnumerator ChangeCameraClearColorCoroutine(Color clearColor, float fadeTime)
	{
		float lerpValue = 0f;
		Color originalColor = Camera.main.backgroundColor;
		while (lerpValue < 1f)
		{
			if (EnvironmentState.Stopped)
			{
				yield break;
			}
			if (fadeTime <= 0f)
			{
				lerpValue = 1f;
			}
			else
			{
				lerpValue += Time.deltaTime / fadeTime;
			}
			Camera.main.backgroundColor = Color.Lerp(originalColor, clearColor, lerpValue);
			yield return wait;
		}
		yield return null;
	}

	/// <summary>
	/// Crossfades by loading newSkybox into the slot that is currently hidden and then swapping the
	/// two blend weights.
	/// </summary>
	private IEnumerator ChangeSkyboxCoroutine(Cubemap newSkybox, float fadeTime)
	{
		while (customSkyboxInUse)
		{
			if (EnvironmentState.Stopped)
			{
				yield break;
			}
			yield return wait;
		}
		if (customSkyboxes.Contains(newSkybox))
		{
			customSkyboxInUse = true;
		}
		string textureToChange = "_Cube1";
		float texture1Visibility = skybox.GetFloat("_Blend1");
		float texture2Visibility = skybox.GetFloat("_Blend2");
		// Example: with _Blend1 = 1 and _Blend2 = 0, the new cubemap goes into _Cube2. The weights
		// are first snapped to exactly 1 and 0 so a half-finished blend doesn't carry over. A tie
		// such as 0.5/0.5 takes the else branch and loads _Cube1.
		if (texture2Visibility < texture1Visibility)
		{
			skybox.SetFloat("_Blend1", 1f);
			skybox.SetFloat("_Blend2", 0f);
			textureToChange = "_Cube2";
		}
		else
		{
			skybox.SetFloat("_Blend1", 0f);
			skybox.SetFloat("_Blend2", 1f);
		}
		skybox.SetTexture(textureToChange, newSkybox);
		// Read back after snapping, so the two starts are always 1 and 0 in some order, and each
		// weight lerps toward the other's start.
		float blend1Start = skybox.GetFloat("_Blend1");
		float blend2Start = skybox.GetFloat("_Blend2");
		float lerpValue = 0f;
		while (lerpValue < 1f)
		{
			// Unlike the other coroutines, this one stops on EnvironmentState.Stopped only while
			// customSkyboxInUse is set.
			if (EnvironmentState.Stopped && customSkyboxInUse)
			{
				yield break;
			}
			if (fadeTime <= 0f)
			{
				lerpValue = 1f;
			}
			else
			{
				lerpValue += Time.deltaTime / fadeTime;
			}
			skybox.SetFloat("_Blend1", Mathf.Lerp(blend1Start, blend2Start, lerpValue));
			skybox.SetFloat("_Blend2", Mathf.Lerp(blend2Start, blend1Start, lerpValue));
			yield return wait;
		}
		lerpValue = 1f;
		// Mathf.Lerp clamps t, so this writes the end weights exactly, 0 and 1 swapped from the
		// start.
		skybox.SetFloat("_Blend1", Mathf.Lerp(blend1Start, blend2Start, lerpValue));
		skybox.SetFloat("_Blend2", Mathf.Lerp(blend2Start, blend1Start, lerpValue));
		yield return null;
	}

	/// <summary>
	/// Forces the overlay alpha to its start value no matter what it currently is. A fadeTime above
	/// 1 is counted down to 1 or less before the fade begins, so the visible fade lasts about a
	/// second at most: with fadeTime 3, about 2 s pass and then a roughly 1 s fade follows.
	/// </summary>
	private IEnumerator FadeWhiteCo(float fadeTime, bool fadeIn, bool blockInput, Action<bool> callback = null)
	{
		if (fadeToWhite == null)
		{
			fadeToWhite = InGameGUI.Instance.transform.FindChild("FadeToWhite").GetComponent<Image>();
		}
		if (blockInput)
		{
			// Input stays blocked for the whole coroutine, including the countdown.
			Gestures.Instance.BlockInput();
		}
		if (fadeToWhite != null)
		{
			fadeToWhite.gameObject.SetActive(true);
			Color color = fadeToWhite.color;
			color.a = (fadeIn ? 0f : 1f);
			float startAlpha = color.a;
			float targetAlpha = (fadeIn ? 1f : 0f);
			float lerpValue = 0f;
			Fading = true;
			while (fadeTime > 1f)
			{
				fadeTime -= Time.deltaTime;
				yield return wait;
			}
			while (lerpValue < 1f)
			{
				if (fadeTime <= 0f)
				{
					lerpValue = 1f;
				}
				else
				{
					lerpValue += Time.deltaTime / fadeTime;
				}
				color.a = Mathf.Lerp(startAlpha, targetAlpha, lerpValue);
				fadeToWhite.color = color;
				yield return wait;
			}
			// The overlay stays active only after fading in; after fading out it is hidden.
			fadeToWhite.gameObject.SetActive(fadeIn);
		}
		// Input is re-allowed and the callback still runs even when no overlay image was found.
		if (blockInput)
		{
			Gestures.Instance.AllowInput();
		}
		Fading = false;
		if (callback != null)
		{
			callback(true);
		}
		yield return null;
	}

	/// <summary>
	/// Returns whether outdoorLight is available; it searches the scene by name only while the
	/// cached reference is null.
	/// </summary>
	private bool GetOutdoorLight()
	{
		bool result = false;
		if (outdoorLight == null)
		{
			GameObject gameObject = GameObject.Find("Outdoor light");
			if (gameObject != null)
			{
				outdoorLight = gameObject.GetComponent<Light>();
			}
		}
		if (outdoorLight != null)
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// On an EXIT track piece this uses the next piece's theme, so resets aim at the theme being
	/// entered; any exception during the lookup makes it return null.
	/// </summary>
	private Theme GetPlayerCurrentTheme()
	{
		try
		{
			Theme.ThemeType themeType = PlayerController.Instance.CurrentTheme;
			if (PlayerController.Instance.CurrentTrack.trackPieceType == LevelDecoder.TrackType.EXIT)
			{
				themeType = PlayerController.Instance.CurrentTrack.NextPiece.TrackTheme;
			}
			return EnvironmentState.Instance.TrackExpander.themeSwitcher.ThemeFromThemeType(themeType);
		}
		catch
		{
			return null;
		}
	}
}
