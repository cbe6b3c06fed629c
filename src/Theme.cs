/*
 * Holds one environment theme and hands its child objects to the track builder on demand. Its
 * track pieces, platforms and blocks are children of this component. Start fills the fog colour
 * and the outdoor and ambient light settings from a fixed table per ThemeType, except in the
 * LevelEditor scene. FogSettings then combines that colour with fixed linear-fog values. Skybox,
 * Demigod and the piece arrays are built lazily on first access and cached in private fields.
 * Later changes to the children are therefore not picked up unless a setter replaces the array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Skybox, pieces, outdoorLightning, ambLight and obstacles nested within the asset as its children
/// </summary>
[Serializable]
public class Theme : MonoBehaviour
{
	/// <summary>
	/// Set in the Inspector. Copy shares the same list instance rather than duplicating it, and
	/// Enemies returns it directly.
	/// </summary>
	[SerializeField]
	public List<EnemyBarrack.EnemyTypes> SpawningEnemies;
	public enum ThemeType
	{
		JapanTemple,
		JapanWater,
		JapanNature,
		JapanGarden,
		JapanDream,
		None
	}

	public enum ObstacleTypes
	{
		None,
		SingleLow,
		SingleHigh,
		DoubleHigh,
		Smashable,
		Platform,
		HousePlatform
	}

	/// <summary>
	/// Serialized so it can be chosen per asset; exposed read-only through Type and changed in code
	/// only by Copy.
	/// </summary>
	[SerializeField]
	private ThemeType type;

	public ThemeType Type {
		get {
			return type;
		}
	}

	private EffectManager.LightSettings outdoorLightSettings;

	public EffectManager.LightSettings OutdoorLightSettings {
		get { return outdoorLightSettings; }
	}

	private EffectManager.LightSettings ambientLightSettings;

	public EffectManager.LightSettings AmbientLightSettings {
		get { return ambientLightSettings; }
	}

	/// <summary>
	/// Stays black for ThemeType.None and in the LevelEditor scene, because Start assigns it only
	/// in the matching switch cases.
	/// </summary>
	private Color fogColor = Color.black;

	/// <summary>
	/// A single instance reused by every FogSettings read.
	/// </summary>
	private EffectManager.FogSettings fogSettings = new EffectManager.FogSettings ();

	private Cubemap skybox;
	private Demigod themeDemigod;
	private List<GameObject> tracks;
	private GameObject[] themePlatforms;
	private GameObject[] themeObstacles;
	private GameObject[] themeSmashables;

	private void Start ()
	{
		// Returns before EffectManager.Instance is touched, so in the editor scene the light
		// settings keep their field defaults.
		if (SceneManager.GetActiveScene ().name == "LevelEditor") {
			return;
		}

		// JapanNature takes both light settings from EffectManager's defaults, and JapanWater
		// takes only the outdoor one; the other themes build their own.
		switch (Type) {
		case ThemeType.JapanNature:
			fogColor = new Color32 (255, 250, 208, 255);
			outdoorLightSettings = EffectManager.Instance.defaultOutdoorLightSettings;
			ambientLightSettings = EffectManager.Instance.defaultAmbientLightSettings;
			break;
		case ThemeType.JapanTemple:
			fogColor = new Color32 (124, 154, 212, 255);
			outdoorLightSettings = new EffectManager.LightSettings (new Color32 (255, 255, 255, 255), 2.2f);
			ambientLightSettings = new EffectManager.LightSettings (new Color32 (0, 0, 0, 255), 1f);
			break;
		case ThemeType.JapanGarden:
			fogColor = new Color32 (200, 200, 241, 255);
			outdoorLightSettings = new EffectManager.LightSettings (new Color32 (255, 220, 100, 255), 2.2f);
			ambientLightSettings = new EffectManager.LightSettings (new Color32 (125, 65, 145, 255), 1f);
			break;
		case ThemeType.JapanWater:
			fogColor = new Color32 (117, 233, 255, 255);
			outdoorLightSettings = EffectManager.Instance.defaultOutdoorLightSettings;
			ambientLightSettings = new EffectManager.LightSettings (new Color32 (255, 255, 255, 255), 1f);
			break;
		case ThemeType.JapanDream:
			fogColor = new Color32 (25, 45, 75, 255);
			outdoorLightSettings = new EffectManager.LightSettings (new Color32 (150, 200, 220, 255), 1.5f);
			ambientLightSettings = new EffectManager.LightSettings (new Color32 (100, 135, 205, 255), 1f);
			break;

		// None leaves the fog black and the light settings unassigned.
		default:
			break;
		}
	}

	public EffectManager.FogSettings FogSettings {
		// Overwrites the shared fogSettings object on every read and returns it. All callers
		// therefore hold the same instance: linear fog from 20 to 230 in the theme's colour.
		get {
			fogSettings.color = fogColor;
			fogSettings.startDistance = 20f;
			fogSettings.endDistance = 230f;
			fogSettings.mode = FogMode.Linear;
			fogSettings.density = 0.02f;
			return fogSettings;
		}
	}

	public Cubemap Skybox {
		get {
			// Cached only once the load returns non-null. The path uses the enum name, e.g.
			// JapanWater loads "skyboxes/JapanWater".
			if (skybox == null) {
				skybox = ResourceManager.Instance.GetResource<Cubemap> ("skyboxes/" + Type);
			}
			return skybox;
		}
	}

	/// <summary>
	/// Copies only the theme type and enemy list. Fog and light values are set from the type when
	/// Start runs.
	/// </summary>
	public void Copy (Theme other)
	{
		type = other.type;
		SpawningEnemies = other.SpawningEnemies;
	}

	public List<EnemyBarrack.EnemyTypes> Enemies {
		get {
			return SpawningEnemies;
		}
	}

	public Demigod Demigod {
		get {
			// Only JapanTemple, JapanGarden and JapanWater map to a demigod prefab, which is
			// instantiated once and cached. Other themes return null and repeat this check on
			// every access.
			if (themeDemigod == null) {
				if (Type == ThemeType.JapanTemple) {
					themeDemigod = ((GameObject)Instantiate (Resources.Load ("Enemies/komainu"))).GetComponent<Demigod> ();
					themeDemigod.type = Demigod.Type.Komainu;
				} else if (Type == ThemeType.JapanGarden) {
					themeDemigod = ((GameObject)Instantiate (Resources.Load ("Enemies/kappa"))).GetComponent<Demigod> ();
					themeDemigod.type = Demigod.Type.Kappa;
				} else if (Type == ThemeType.JapanWater) {
					themeDemigod = ((GameObject)Instantiate (Resources.Load ("Enemies/Namazin"))).GetComponent<Demigod> ();
					themeDemigod.type = Demigod.Type.Namazin;
				}
			}
			return themeDemigod;
		}
	}

	public List<GameObject> TrackPieces {
		get {
			// Merges the children of every direct child named "PathSet", in hierarchy order.
			if (tracks == null) {
				tracks = new List<GameObject> ();
				foreach (Transform setTransform in transform) {
					if (setTransform.name.Equals ("PathSet")) {
						foreach (Transform trackTransform in setTransform) {
							tracks.Add (trackTransform.gameObject);
						}
					}
				}
			}

			return tracks;
		}
	}

	public GameObject[] Platforms {
		get {
			// Takes the children of PlatformSet in index order.
			if (themePlatforms == null) {
				Transform platformSetTransform = transform.FindChild ("PlatformSet");
				themePlatforms = new GameObject[platformSetTransform.childCount];
				for (int i = 0; i < platformSetTransform.childCount; i++) {
					themePlatforms [i] = platformSetTransform.GetChild (i).gameObject;
				}
			}

			return themePlatforms;
		}
		set { themePlatforms = value; }
	}


	public GameObject[] Obstacles {
		get {
			// Two passes over BlockSet: the first counts matches so the array is sized exactly,
			// and the second fills it. Contains matches any tag with "Obstacle" anywhere in it.
			if (themeObstacles == null) {
				Transform blockSetTransform = transform.FindChild ("BlockSet");

                int i = 0;
                for (int count = 0; count < blockSetTransform.childCount; count ++){
                    if (blockSetTransform.GetChild(count).tag.Contains("Obstacle")){
                        i++;
                    }
                }

				themeObstacles = new GameObject[i];

                i = 0;

				for (int x = 0; x < blockSetTransform.childCount; x++) {
					if (blockSetTransform.GetChild (x).tag.Contains ("Obstacle")) {
						themeObstacles [i++] = blockSetTransform.GetChild (x).gameObject;
					} 
				}
			}

			return themeObstacles;
		}
		set { themeObstacles = value; }
	}

	public GameObject[] Smashables {
		get {
			// Requires the exact tag "Smashable", which does not contain "Obstacle", so no child
			// appears in both Obstacles and Smashables.
			if (themeSmashables == null) {
				Transform blockSetTransform = transform.FindChild ("BlockSet");

                int i = 0;
                for (int count = 0; count < blockSetTransform.childCount; count++)
                {
                    if (blockSetTransform.GetChild(count).tag.Equals("Smashable"))
                    {
                        i++;
                    }
                }

                themeSmashables = new GameObject[i];

                i = 0;

				for (int x = 0; x < blockSetTransform.childCount; x++) {
					if (blockSetTransform.GetChild (x).tag.Equals ("Smashable")) {
						themeSmashables [i++] = blockSetTransform.GetChild (x).gameObject;
					} 
				}
			}

			return themeSmashables;
		}
		set { themeSmashables = value; }
	}

	/// <summary>
	/// True for every theme except JapanTemple and JapanDream, None included. CheckForThemeChange
	/// uses this to choose between entrance and exit pieces.
	/// </summary>
	public static bool IsOutsideTheme (ThemeType themeType)
	{
		return (themeType != ThemeType.JapanTemple) && (themeType != ThemeType.JapanDream);
	}

	public bool IsOutsideTheme ()
	{
		return IsOutsideTheme (Type);
	}
}
