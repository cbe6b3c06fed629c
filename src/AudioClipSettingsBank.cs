/*
 * Holds the playback settings for the game's sound effects and music tracks. Each setting is built
 * on its first read and then kept in a backing field, so later reads return the same
 * AudioClipSettings object. Each getter fills fileName and fullPath, which is a folder prefix plus
 * fileName, and may also set volume, maxVolume, loop, spatial and type; any field it skips keeps
 * the type's default. Sounds with several recordings are gathered into a lazily built array, and
 * the public getter picks one entry with UnityEngine.Random.Range on each read. Static
 * dictionaries map music names and god types onto these same cached objects, and NamazinCharge is
 * the only getter that changes its cached object after creating it.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// A plain class with no base type, so it needs no scene object. It declares no constructor, so the
/// implicit public one lets code build more instances beside Instance. Each such instance has its
/// own per-instance caches, but all of them share the static dictionaries.
/// </summary>
public class AudioClipSettingsBank
{
	/// <summary>
	/// Backing field for the shared instance; it stays null until Instance is first read.
	/// </summary>
	private static AudioClipSettingsBank instance = null;
	/// <summary>
	/// Creates the instance on the first read and returns that same object on every later read, so
	/// callers that go through Instance all share one set of cached settings.
	/// </summary>
	public static AudioClipSettingsBank Instance
	{
		get
		{
			if (instance == null) {
				instance = new AudioClipSettingsBank();
			}
			return instance;
		}
	}
	
	/// <summary>
	/// Static, unlike the per-instance backing fields below. The table is built once for the whole
	/// program, from whichever instance reads it first, and every instance reuses it after that.
	/// </summary>
	private static Dictionary<string, Soldevia.AudioClipSettings> clipByBackgroundMusicName = null;
	/// <summary>
	/// Maps a music name to its cached settings. Each key equals the fileName of its entry, so
	/// "JapanGarden" returns the object whose fullPath is "Background/JapanGarden". Keys use the
	/// default case-sensitive string comparer. Looking up an absent or differently cased name with
	/// the indexer throws KeyNotFoundException, while TryGetValue returns false.
	/// </summary>
	public Dictionary<string, Soldevia.AudioClipSettings> ClipByBackgroundMusicName
	{
		get{ 
			// The table is built only while the static field is null, so the Add calls run once
			// and cannot raise their duplicate-key exception on later reads. Reading each theme
			// getter here also creates that theme's cached object if it does not exist yet.
			if (clipByBackgroundMusicName == null) {
				clipByBackgroundMusicName = new Dictionary<string, Soldevia.AudioClipSettings>();
				clipByBackgroundMusicName.Add ("SpiralwaysTheme", SpiralwaysTheme);
				clipByBackgroundMusicName.Add ("JapanNature", JapanNatureTheme);
				clipByBackgroundMusicName.Add ("JapanGarden", JapanGardenTheme);
				clipByBackgroundMusicName.Add ("JapanTemple", JapanTempleTheme);
				clipByBackgroundMusicName.Add ("JapanWater", JapanWaterTheme);
				clipByBackgroundMusicName.Add ("JapanDream", JapanDreamTheme);
				clipByBackgroundMusicName.Add ("ChallengeEncounter", ChallengeEncounterTheme);
				clipByBackgroundMusicName.Add ("CommunalEncounter", CommunalEncounterTheme);
			}
			return clipByBackgroundMusicName; 
		}
	}

#region Player

	/// <summary>
	/// Pool of the jump variants. It is filled on the first read of Jump and stays unchanged
	/// afterwards.
	/// </summary>
	private Soldevia.AudioClipSettings[] jumps = null;
	/// <summary>
	/// Returns one of four jump sounds at random on each read. UnityEngine.Random.Range with int
	/// arguments excludes its upper bound, so with Length 4 the index falls between 0 and 3 and
	/// stays inside the array. Two reads in a row can return the same variant.
	/// </summary>
	public Soldevia.AudioClipSettings Jump
	{
		get{ 
			// Filling the array reads the private variant getters, and each of them builds its
			// object on demand. The array then holds references to those same cached objects, not
			// copies.
			if (jumps == null) {
				jumps = new Soldevia.AudioClipSettings[4];
				jumps [0] = Jump1;
				jumps [1] = Jump2;
				jumps [2] = Jump3;
				jumps [3] = Jump4;
			}
			// Random resolves to UnityEngine.Random because System is not imported here, so this
			// is Unity's generator and not System.Random.
			return jumps[Random.Range(0, jumps.Length)];
		}
	}
	
	/// <summary>
	/// First jump variant: fullPath becomes "Player/Jump1" and volume is 0.3. maxVolume is copied
	/// from volume, so both start equal. The getter is private, so callers reach this variant only
	/// through the Jump pool.
	/// </summary>
	private Soldevia.AudioClipSettings jump1 = null;
	private Soldevia.AudioClipSettings Jump1
	{
		get{
			// The null check builds the object once, and every later read returns that reference.
			// A caller that edits the returned object's fields changes them for every later caller
			// as well.
			if (jump1 == null) {
				jump1 = new Soldevia.AudioClipSettings ();
				jump1.fileName = "Jump1";
				jump1.fullPath = "Player/" + jump1.fileName;
				jump1.volume = 0.3f;
				jump1.maxVolume = jump1.volume;
				jump1.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return jump1;
		}
	}
	
	/// <summary>
	/// Second jump variant: same settings as the first, except fileName and therefore fullPath
	/// "Player/Jump2".
	/// </summary>
	private Soldevia.AudioClipSettings jump2 = null;
	private Soldevia.AudioClipSettings Jump2
	{
		get{
			if (jump2 == null) {
				jump2 = new Soldevia.AudioClipSettings ();
				jump2.fileName = "Jump2";
				jump2.fullPath = "Player/" + jump2.fileName;
				jump2.volume = 0.3f;
				jump2.maxVolume = jump2.volume;
				jump2.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return jump2;
		}
	}
	
	/// <summary>
	/// Third jump variant: identical settings, with fullPath "Player/Jump3".
	/// </summary>
	private Soldevia.AudioClipSettings jump3 = null;
	private Soldevia.AudioClipSettings Jump3
	{
		get{
			if (jump3 == null) {
				jump3 = new Soldevia.AudioClipSettings ();
				jump3.fileName = "Jump3";
				jump3.fullPath = "Player/" + jump3.fileName;
				jump3.volume = 0.3f;
				jump3.maxVolume = jump3.volume;
				jump3.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return jump3;
		}
	}
	
	/// <summary>
	/// Fourth jump variant, with fullPath "Player/Jump4". It sits at index 3, the highest index
	/// Jump can draw.
	/// </summary>
	private Soldevia.AudioClipSettings jump4 = null;
	private Soldevia.AudioClipSettings Jump4
	{
		get{
			if (jump4 == null) {
				jump4 = new Soldevia.AudioClipSettings ();
				jump4.fileName = "Jump4";
				jump4.fullPath = "Player/" + jump4.fileName;
				jump4.volume = 0.3f;
				jump4.maxVolume = jump4.volume;
				jump4.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return jump4;
		}
	}
	
	/// <summary>
	/// Only fileName, fullPath and type are set here, so volume, maxVolume, loop and spatial keep
	/// the defaults of AudioClipSettings.
	/// </summary>
	private Soldevia.AudioClipSettings falling = null;
	public Soldevia.AudioClipSettings Falling
	{
		get{
			if(falling == null){
				falling = new Soldevia.AudioClipSettings ();
				falling.fileName = "Falling";
				falling.fullPath = "Player/" + falling.fileName;
				falling.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return falling;
		}
	}
	
	private Soldevia.AudioClipSettings playerHit = null;
	/// <summary>
	/// Player hit sound at "Player/PlayerHit". Volume and loop are left at their defaults.
	/// </summary>
	public Soldevia.AudioClipSettings PlayerHit
	{
		get{ 
			if (playerHit == null) {
				playerHit = new Soldevia.AudioClipSettings();
				playerHit.fileName = "PlayerHit";
				playerHit.fullPath = "Player/" + playerHit.fileName;
				playerHit.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return playerHit; 
		}
	}
	
	private Soldevia.AudioClipSettings playerDie = null;
	/// <summary>
	/// Player death sound. Its fileName does not follow the property name; the path is still built
	/// from the "Player/" prefix plus that fileName.
	/// </summary>
	public Soldevia.AudioClipSettings PlayerDie
	{
		get{ 
			if (playerDie == null) {
				playerDie = new Soldevia.AudioClipSettings();
				playerDie.fileName = "Eve_death_005";
				playerDie.fullPath = "Player/" + playerDie.fileName;
				playerDie.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return playerDie; 
		}
	}
	
	private Soldevia.AudioClipSettings playerHitObstacle = null;
	/// <summary>
	/// Obstacle hit sound. fileName is "ObstacleHit" rather than the property name, which gives
	/// fullPath "Player/ObstacleHit".
	/// </summary>
	public Soldevia.AudioClipSettings PlayerHitObstacle
	{
		get{ 
			if (playerHitObstacle == null) {
				playerHitObstacle = new Soldevia.AudioClipSettings();
				playerHitObstacle.fileName = "ObstacleHit";
				playerHitObstacle.fullPath = "Player/" + playerHitObstacle.fileName;
				playerHitObstacle.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return playerHitObstacle; 
		}
	}
	
	private Soldevia.AudioClipSettings laneChange = null;
	/// <summary>
	/// Lane change sound in the Player folder, at default volume.
	/// </summary>
	public Soldevia.AudioClipSettings LaneChange
	{
		get{ 
			if (laneChange == null) {
				laneChange = new Soldevia.AudioClipSettings();
				laneChange.fileName = "LaneChange";
				laneChange.fullPath = "Player/" + laneChange.fileName;
				laneChange.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return laneChange;
		}
	}
	
	private Soldevia.AudioClipSettings rejuvenate = null;
	/// <summary>
	/// Rejuvenate sound in the Player folder, at default volume.
	/// </summary>
	public Soldevia.AudioClipSettings Rejuvenate
	{
		get{ 
			if (rejuvenate == null) {
				rejuvenate = new Soldevia.AudioClipSettings();
				rejuvenate.fileName = "Rejuvenate";
				rejuvenate.fullPath = "Player/" + rejuvenate.fileName;
				rejuvenate.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return rejuvenate;
		}
	}

#endregion

#region Enemy	
	
	/// <summary>
	/// Enemy clips use the "Enemy/" prefix. The fileName here spells Bloodleaf with a lowercase l,
	/// so fullPath is "Enemy/BloodleafAttack" even though the property spells BloodLeaf. Volume is
	/// 0.3.
	/// </summary>
	private Soldevia.AudioClipSettings bloodLeafAttack = null;
	public Soldevia.AudioClipSettings BloodLeafAttack
	{
		get{ 
			if (bloodLeafAttack == null) {
				bloodLeafAttack = new Soldevia.AudioClipSettings();
				bloodLeafAttack.fileName = "BloodleafAttack";
				bloodLeafAttack.fullPath = "Enemy/" + bloodLeafAttack.fileName;
				bloodLeafAttack.volume = 0.3f;
				bloodLeafAttack.maxVolume = bloodLeafAttack.volume;
				bloodLeafAttack.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return bloodLeafAttack;
		}
	}
	
	/// <summary>
	/// Destroy sound that loads "Enemy/TreeSmash" at volume 0.8, louder than the attack clip's 0.3.
	/// </summary>
	private Soldevia.AudioClipSettings bloodLeafDestroy = null;
	public Soldevia.AudioClipSettings BloodLeafDestroy
	{
		get{ 
			if (bloodLeafDestroy == null) {
				bloodLeafDestroy = new Soldevia.AudioClipSettings();
				bloodLeafDestroy.fileName = "TreeSmash";
				bloodLeafDestroy.fullPath = "Enemy/" + bloodLeafDestroy.fileName;
				bloodLeafDestroy.volume = 0.8f;
				bloodLeafDestroy.maxVolume = bloodLeafDestroy.volume;
				bloodLeafDestroy.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return bloodLeafDestroy;
		}
	}
	
	/// <summary>
	/// Roots destroy sound whose file is "BloodleafDestroy". The file named like a destroy clip
	/// belongs to this property, not to BloodLeafDestroy.
	/// </summary>
	private Soldevia.AudioClipSettings bloodLeafRootsDestroy = null;
	public Soldevia.AudioClipSettings BloodLeafRootsDestroy
	{
		get{ 
			if (bloodLeafRootsDestroy == null) {
				bloodLeafRootsDestroy = new Soldevia.AudioClipSettings();
				bloodLeafRootsDestroy.fileName = "BloodleafDestroy";
				bloodLeafRootsDestroy.fullPath = "Enemy/" + bloodLeafRootsDestroy.fileName;
				bloodLeafRootsDestroy.volume = 0.8f;
				bloodLeafRootsDestroy.maxVolume = bloodLeafRootsDestroy.volume;
				bloodLeafRootsDestroy.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return bloodLeafRootsDestroy;
		}
	}

	/// <summary>
	/// Backing pool of the two ghost variants, built on the first read of LanternGhost.
	/// </summary>
	private Soldevia.AudioClipSettings[] lanternGhosts = null;
	/// <summary>
	/// Random.Range(0, 2) gives 0 or 1, so each read returns one of the two looping ghost variants.
	/// </summary>
	public Soldevia.AudioClipSettings LanternGhost
	{
		get{ 
			if (lanternGhosts == null) {
				lanternGhosts = new Soldevia.AudioClipSettings[2];
				lanternGhosts [0] = LanternGhost1;
				lanternGhosts [1] = LanternGhost2;
			}
			return lanternGhosts[Random.Range(0, lanternGhosts.Length)];
		}
	}
	
	/// <summary>
	/// Ghost variant with loop true, spatial 1.0 and a low volume of 0.15, which maxVolume copies.
	/// The returned object is shared, so two ghosts that draw the same variant get the very same
	/// settings object.
	/// </summary>
	private Soldevia.AudioClipSettings lanternGhost1 = null;
	private Soldevia.AudioClipSettings LanternGhost1
	{
		get{ 
			if (lanternGhost1 == null) {
				lanternGhost1 = new Soldevia.AudioClipSettings();
				lanternGhost1.fileName = "LanternGhost1";
				lanternGhost1.fullPath = "Enemy/" + lanternGhost1.fileName;
				lanternGhost1.loop = true;
				lanternGhost1.spatial = 1.0f;
				lanternGhost1.volume = 0.15f;
				lanternGhost1.maxVolume = lanternGhost1.volume;
				lanternGhost1.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return lanternGhost1;
		}
	}
	
	/// <summary>
	/// Second ghost variant: the same looped, spatial settings with fullPath "Enemy/LanternGhost2".
	/// </summary>
	private Soldevia.AudioClipSettings lanternGhost2 = null;
	private Soldevia.AudioClipSettings LanternGhost2
	{
		get{ 
			if (lanternGhost2 == null) {
				lanternGhost2 = new Soldevia.AudioClipSettings();
				lanternGhost2.fileName = "LanternGhost2";
				lanternGhost2.fullPath = "Enemy/" + lanternGhost2.fileName;
				lanternGhost2.loop = true;
				lanternGhost2.spatial = 1.0f;
				lanternGhost2.volume = 0.15f;
				lanternGhost2.maxVolume = lanternGhost2.volume;
				lanternGhost2.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return lanternGhost2;
		}
	}
	
	/// <summary>
	/// Fireball charge sound. loop is set to false explicitly, spatial to 1.0 and volume to 0.2.
	/// </summary>
	private Soldevia.AudioClipSettings fireball = null;
	public Soldevia.AudioClipSettings Fireball
	{
		get{ 
			if (fireball == null) {
				fireball = new Soldevia.AudioClipSettings();
				fireball.fileName = "FireballCharge";
				fireball.fullPath = "Enemy/" + fireball.fileName;
				fireball.loop = false;
				fireball.spatial = 1.0f;
				fireball.volume = 0.2f;
				fireball.maxVolume = fireball.volume;
				fireball.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return fireball;
		}
	}
	
	/// <summary>
	/// Charge sound for NightGlider: the same one-shot, spatial 1.0 settings as Fireball, but at
	/// volume 0.3.
	/// </summary>
	private Soldevia.AudioClipSettings nightGlider = null;
	public Soldevia.AudioClipSettings NightGlider
	{
		get{ 
			if (nightGlider == null) {
				nightGlider = new Soldevia.AudioClipSettings();
				nightGlider.fileName = "NightGliderCharge";
				nightGlider.fullPath = "Enemy/" + nightGlider.fileName;
				nightGlider.loop = false;
				nightGlider.spatial = 1.0f;
				nightGlider.volume = 0.3f;
				nightGlider.maxVolume = nightGlider.volume;
				nightGlider.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return nightGlider;
		}
	}

	/// <summary>
	/// Pool of five attack variants, built on the first read of TenglinAttack.
	/// </summary>
	private Soldevia.AudioClipSettings[] tenglinAttacks = null;
	/// <summary>
	/// Random.Range(0, 5) picks an index from 0 to 4, so each of the five variants can be returned.
	/// </summary>
	public Soldevia.AudioClipSettings TenglinAttack
	{
		get{ 
			if (tenglinAttacks == null) {
				tenglinAttacks = new Soldevia.AudioClipSettings[5];
				tenglinAttacks [0] = TenglinAttack1;
				tenglinAttacks [1] = TenglinAttack2;
				tenglinAttacks [2] = TenglinAttack3;
				tenglinAttacks [3] = TenglinAttack4;
				tenglinAttacks [4] = TenglinAttack5;
			}
			return tenglinAttacks[Random.Range(0, tenglinAttacks.Length)];
		}
	}
	
	/// <summary>
	/// Attack variant 1 of 5, at volume 0.8. The four that follow differ only in the numbered
	/// suffix of fileName.
	/// </summary>
	private Soldevia.AudioClipSettings tenglinAttack1 = null;
	private Soldevia.AudioClipSettings TenglinAttack1
	{
		get{ 
			if (tenglinAttack1 == null) {
				tenglinAttack1 = new Soldevia.AudioClipSettings();
				tenglinAttack1.fileName = "Tenglin_attack_001";
				tenglinAttack1.fullPath = "Enemy/" + tenglinAttack1.fileName;
				tenglinAttack1.volume = 0.8f;
				tenglinAttack1.maxVolume = tenglinAttack1.volume;
				tenglinAttack1.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return tenglinAttack1;
		}
	}
	
	/// <summary>
	/// Second attack variant, with file suffix 002.
	/// </summary>
	private Soldevia.AudioClipSettings tenglinAttack2 = null;
	private Soldevia.AudioClipSettings TenglinAttack2
	{
		get{ 
			if (tenglinAttack2 == null) {
				tenglinAttack2 = new Soldevia.AudioClipSettings();
				tenglinAttack2.fileName = "Tenglin_attack_002";
				tenglinAttack2.fullPath = "Enemy/" + tenglinAttack2.fileName;
				tenglinAttack2.volume = 0.8f;
				tenglinAttack2.maxVolume = tenglinAttack2.volume;
				tenglinAttack2.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return tenglinAttack2;
		}
	}
	
	/// <summary>
	/// Third attack variant, with file suffix 003.
	/// </summary>
	private Soldevia.AudioClipSettings tenglinAttack3 = null;
	private Soldevia.AudioClipSettings TenglinAttack3
	{
		get{ 
			if (tenglinAttack3 == null) {
				tenglinAttack3 = new Soldevia.AudioClipSettings();
				tenglinAttack3.fileName = "Tenglin_attack_003";
				tenglinAttack3.fullPath = "Enemy/" + tenglinAttack3.fileName;
				tenglinAttack3.volume = 0.8f;
				tenglinAttack3.maxVolume = tenglinAttack3.volume;
				tenglinAttack3.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return tenglinAttack3;
		}
	}
	
	/// <summary>
	/// Fourth attack variant, with file suffix 004.
	/// </summary>
	private Soldevia.AudioClipSettings tenglinAttack4 = null;
	private Soldevia.AudioClipSettings TenglinAttack4
	{
		get{ 
			if (tenglinAttack4 == null) {
				tenglinAttack4 = new Soldevia.AudioClipSettings();
				tenglinAttack4.fileName = "Tenglin_attack_004";
				tenglinAttack4.fullPath = "Enemy/" + tenglinAttack4.fileName;
				tenglinAttack4.volume = 0.8f;
				tenglinAttack4.maxVolume = tenglinAttack4.volume;
				tenglinAttack4.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return tenglinAttack4;
		}
	}
	
	/// <summary>
	/// Fifth attack variant, with file suffix 005; it sits at index 4 in the pool.
	/// </summary>
	private Soldevia.AudioClipSettings tenglinAttack5 = null;
	private Soldevia.AudioClipSettings TenglinAttack5
	{
		get{ 
			if (tenglinAttack5 == null) {
				tenglinAttack5 = new Soldevia.AudioClipSettings();
				tenglinAttack5.fileName = "Tenglin_attack_005";
				tenglinAttack5.fullPath = "Enemy/" + tenglinAttack5.fileName;
				tenglinAttack5.volume = 0.8f;
				tenglinAttack5.maxVolume = tenglinAttack5.volume;
				tenglinAttack5.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return tenglinAttack5;
		}
	}
	
	/// <summary>
	/// Pool of four charge sounds, built on the first read.
	/// </summary>
	private Soldevia.AudioClipSettings[] tenglinCharges = null;
	/// <summary>
	/// Draws one of the four charge variants at random on each read, using index 0 to 3.
	/// </summary>
	public Soldevia.AudioClipSettings TenglinCharge
	{
		get{ 
			if (tenglinCharges == null) {
				tenglinCharges = new Soldevia.AudioClipSettings[4];
				tenglinCharges [0] = TenglinCharge1;
				tenglinCharges [1] = TenglinCharge2;
				tenglinCharges [2] = TenglinCharge3;
				tenglinCharges [3] = TenglinCharge4;
			}
			return tenglinCharges[Random.Range(0, tenglinCharges.Length)];
		}
	}

	/// <summary>
	/// Charge variant with loop false, spatial 1.0 and volume 0.3. Unlike the attack and notice
	/// files, its fileName has no underscore.
	/// </summary>
	private Soldevia.AudioClipSettings tenglinCharge1 = null;
	private Soldevia.AudioClipSettings TenglinCharge1
	{
		get{ 
			if (tenglinCharge1 == null) {
				tenglinCharge1 = new Soldevia.AudioClipSettings();
				tenglinCharge1.fileName = "TenglinCharge1";
				tenglinCharge1.fullPath = "Enemy/" + tenglinCharge1.fileName;
				tenglinCharge1.loop = false;
				tenglinCharge1.spatial = 1.0f;
				tenglinCharge1.volume = 0.3f;
				tenglinCharge1.maxVolume = tenglinCharge1.volume;
				tenglinCharge1.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return tenglinCharge1;
		}
	}

	/// <summary>
	/// Second charge variant, with fullPath "Enemy/TenglinCharge2".
	/// </summary>
	private Soldevia.AudioClipSettings tenglinCharge2 = null;
	private Soldevia.AudioClipSettings TenglinCharge2
	{
		get{ 
			if (tenglinCharge2 == null) {
				tenglinCharge2 = new Soldevia.AudioClipSettings();
				tenglinCharge2.fileName = "TenglinCharge2";
				tenglinCharge2.fullPath = "Enemy/" + tenglinCharge2.fileName;
				tenglinCharge2.loop = false;
				tenglinCharge2.spatial = 1.0f;
				tenglinCharge2.volume = 0.3f;
				tenglinCharge2.maxVolume = tenglinCharge2.volume;
				tenglinCharge2.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return tenglinCharge2;
		}
	}
	
	/// <summary>
	/// Third charge variant, with fullPath "Enemy/TenglinCharge3".
	/// </summary>
	private Soldevia.AudioClipSettings tenglinCharge3 = null;
	private Soldevia.AudioClipSettings TenglinCharge3
	{
		get{ 
			if (tenglinCharge3 == null) {
				tenglinCharge3 = new Soldevia.AudioClipSettings();
				tenglinCharge3.fileName = "TenglinCharge3";
				tenglinCharge3.fullPath = "Enemy/" + tenglinCharge3.fileName;
				tenglinCharge3.loop = false;
				tenglinCharge3.spatial = 1.0f;
				tenglinCharge3.volume = 0.3f;
				tenglinCharge3.maxVolume = tenglinCharge3.volume;
				tenglinCharge3.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return tenglinCharge3;
		}
	}
	
	/// <summary>
	/// Fourth charge variant, with fullPath "Enemy/TenglinCharge4".
	/// </summary>
	private Soldevia.AudioClipSettings tenglinCharge4 = null;
	private Soldevia.AudioClipSettings TenglinCharge4
	{
		get{ 
			if (tenglinCharge4 == null) {
				tenglinCharge4 = new Soldevia.AudioClipSettings();
				tenglinCharge4.fileName = "TenglinCharge4";
				tenglinCharge4.fullPath = "Enemy/" + tenglinCharge4.fileName;
				tenglinCharge4.loop = false;
				tenglinCharge4.spatial = 1.0f;
				tenglinCharge4.volume = 0.3f;
				tenglinCharge4.maxVolume = tenglinCharge4.volume;
				tenglinCharge4.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return tenglinCharge4;
		}
	}
	
	/// <summary>
	/// A single idle sound set to loop, with spatial 1.0 and volume 0.5. It has no pool, so every
	/// read returns the same object.
	/// </summary>
	private Soldevia.AudioClipSettings tenglinIdle = null;
	public Soldevia.AudioClipSettings TenglinIdle
	{
		get{ 
			if (tenglinIdle == null) {
				tenglinIdle = new Soldevia.AudioClipSettings();
				tenglinIdle.fileName = "Tenglin_idle_001";
				tenglinIdle.fullPath = "Enemy/" + tenglinIdle.fileName;
				tenglinIdle.loop = true;
				tenglinIdle.spatial = 1.0f;
				tenglinIdle.volume = 0.5f;
				tenglinIdle.maxVolume = tenglinIdle.volume;
				tenglinIdle.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return tenglinIdle;
		}
	}
	
	/// <summary>
	/// Pool of four notice variants, built on the first read.
	/// </summary>
	private Soldevia.AudioClipSettings[] tenglinPlayerOnSights = null;
	/// <summary>
	/// Each read draws again, so two calls in a row can return different clips.
	/// </summary>
	public Soldevia.AudioClipSettings TenglinPlayerOnSight
	{
		get{ 
			if (tenglinPlayerOnSights == null) {
				tenglinPlayerOnSights = new Soldevia.AudioClipSettings[4];
				tenglinPlayerOnSights [0] = TenglinPlayerOnSight1;
				tenglinPlayerOnSights [1] = TenglinPlayerOnSight2;
				tenglinPlayerOnSights [2] = TenglinPlayerOnSight3;
				tenglinPlayerOnSights [3] = TenglinPlayerOnSight4;
			}
			return tenglinPlayerOnSights[Random.Range(0, tenglinPlayerOnSights.Length)];
		}
	}
	
	/// <summary>
	/// Notice variant 1, at volume 0.8, with fullPath "Enemy/Tenglin_notice_001".
	/// </summary>
	private Soldevia.AudioClipSettings tenglinPlayerOnSight1 = null;
	private Soldevia.AudioClipSettings TenglinPlayerOnSight1
	{
		get{ 
			if (tenglinPlayerOnSight1 == null) {
				tenglinPlayerOnSight1 = new Soldevia.AudioClipSettings();
				tenglinPlayerOnSight1.fileName = "Tenglin_notice_001";
				tenglinPlayerOnSight1.fullPath = "Enemy/" + tenglinPlayerOnSight1.fileName;
				tenglinPlayerOnSight1.volume = 0.8f;
				tenglinPlayerOnSight1.maxVolume = tenglinPlayerOnSight1.volume;
				tenglinPlayerOnSight1.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return tenglinPlayerOnSight1;
		}
	}
	
	/// <summary>
	/// Notice variant 2, with file suffix 002.
	/// </summary>
	private Soldevia.AudioClipSettings tenglinPlayerOnSight2 = null;
	private Soldevia.AudioClipSettings TenglinPlayerOnSight2
	{
		get{ 
			if (tenglinPlayerOnSight2 == null) {
				tenglinPlayerOnSight2 = new Soldevia.AudioClipSettings();
				tenglinPlayerOnSight2.fileName = "Tenglin_notice_002";
				tenglinPlayerOnSight2.fullPath = "Enemy/" + tenglinPlayerOnSight2.fileName;
				tenglinPlayerOnSight2.volume = 0.8f;
				tenglinPlayerOnSight2.maxVolume = tenglinPlayerOnSight2.volume;
				tenglinPlayerOnSight2.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return tenglinPlayerOnSight2;
		}
	}
	
	/// <summary>
	/// Notice variant 3, with file suffix 003.
	/// </summary>
	private Soldevia.AudioClipSettings tenglinPlayerOnSight3 = null;
	private Soldevia.AudioClipSettings TenglinPlayerOnSight3
	{
		get{ 
			if (tenglinPlayerOnSight3 == null) {
				tenglinPlayerOnSight3 = new Soldevia.AudioClipSettings();
				tenglinPlayerOnSight3.fileName = "Tenglin_notice_003";
				tenglinPlayerOnSight3.fullPath = "Enemy/" + tenglinPlayerOnSight3.fileName;
				tenglinPlayerOnSight3.volume = 0.8f;
				tenglinPlayerOnSight3.maxVolume = tenglinPlayerOnSight3.volume;
				tenglinPlayerOnSight3.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return tenglinPlayerOnSight3;
		}
	}
	
	/// <summary>
	/// Notice variant 4, with file suffix 004.
	/// </summary>
	private Soldevia.AudioClipSettings tenglinPlayerOnSight4 = null;
	private Soldevia.AudioClipSettings TenglinPlayerOnSight4
	{
		get{ 
			if (tenglinPlayerOnSight4 == null) {
				tenglinPlayerOnSight4 = new Soldevia.AudioClipSettings();
				tenglinPlayerOnSight4.fileName = "Tenglin_notice_004";
				tenglinPlayerOnSight4.fullPath = "Enemy/" + tenglinPlayerOnSight4.fileName;
				tenglinPlayerOnSight4.volume = 0.8f;
				tenglinPlayerOnSight4.maxVolume = tenglinPlayerOnSight4.volume;
				tenglinPlayerOnSight4.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return tenglinPlayerOnSight4;
		}
	}
	
	/// <summary>
	/// Shared enemy death sound at volume 0.5 in the Enemy folder.
	/// </summary>
	private Soldevia.AudioClipSettings enemyDie = null;
	public Soldevia.AudioClipSettings EnemyDie
	{
		get{ 
			if (enemyDie == null) {
				enemyDie = new Soldevia.AudioClipSettings();
				enemyDie.fileName = "EnemyDeath";
				enemyDie.fullPath = "Enemy/" + enemyDie.fileName;
				enemyDie.volume = 0.5f;
				enemyDie.maxVolume = enemyDie.volume;
				enemyDie.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return enemyDie; 
		}
	}
	
	/// <summary>
	/// WailingWave charge sound. It sets no volume, so it keeps the type's default.
	/// </summary>
	private Soldevia.AudioClipSettings wailingWave = null;
	public Soldevia.AudioClipSettings WailingWave
	{
		get{ 
			if (wailingWave == null) {
				wailingWave = new Soldevia.AudioClipSettings();
				wailingWave.fileName = "WailingWaveCharge";
				wailingWave.fullPath = "Enemy/" + wailingWave.fileName;
				wailingWave.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return wailingWave; 
		}
	}
	
	/// <summary>
	/// Splash sound whose fileName is lowercase with underscores; fullPath keeps that spelling as
	/// it stands.
	/// </summary>
	private Soldevia.AudioClipSettings wailingWaveSplash = null;
	public Soldevia.AudioClipSettings WailingWaveSplash
	{
		get{ 
			if (wailingWaveSplash == null) {
				wailingWaveSplash = new Soldevia.AudioClipSettings();
				wailingWaveSplash.fileName = "wailingwave_through_001";
				wailingWaveSplash.fullPath = "Enemy/" + wailingWaveSplash.fileName;
				wailingWaveSplash.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return wailingWaveSplash; 
		}
	}

	/// <summary>
	/// Pool of two kappa attack variants.
	/// </summary>
	private Soldevia.AudioClipSettings[] kappaAttacks = null;
	/// <summary>
	/// Draws KappaAttack1 or KappaAttack2 at random. Unlike most variants, these two are public, so
	/// callers can also ask for one of them directly and get the same object the pool holds.
	/// </summary>
	public Soldevia.AudioClipSettings KappaAttack
	{
		get{ 
			if (kappaAttacks == null) {
				kappaAttacks = new Soldevia.AudioClipSettings[2];
				kappaAttacks [0] = KappaAttack1;
				kappaAttacks [1] = KappaAttack2;
			}
			return kappaAttacks[Random.Range(0, kappaAttacks.Length)];
		}
	}
	
	/// <summary>
	/// First attack variant, at volume 0.5. Its fileName uses a different numbering from the second
	/// variant's file.
	/// </summary>
	private Soldevia.AudioClipSettings kappaAttack1 = null;
	public Soldevia.AudioClipSettings KappaAttack1
	{
		get{ 
			if (kappaAttack1 == null) {
				kappaAttack1 = new Soldevia.AudioClipSettings();
				kappaAttack1.fileName = "kappa_003";
				kappaAttack1.fullPath = "Enemy/" + kappaAttack1.fileName;
				kappaAttack1.volume = 0.5f;
				kappaAttack1.maxVolume = kappaAttack1.volume;
				kappaAttack1.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return kappaAttack1;
		}
	}
	
	/// <summary>
	/// Second attack variant, at volume 0.5. Its fileName starts with a capital K.
	/// </summary>
	private Soldevia.AudioClipSettings kappaAttack2 = null;
	public Soldevia.AudioClipSettings KappaAttack2
	{
		get{ 
			if (kappaAttack2 == null) {
				kappaAttack2 = new Soldevia.AudioClipSettings();
				kappaAttack2.fileName = "Kappa_2";
				kappaAttack2.fullPath = "Enemy/" + kappaAttack2.fileName;
				kappaAttack2.volume = 0.5f;
				kappaAttack2.maxVolume = kappaAttack2.volume;
				kappaAttack2.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return kappaAttack2;
		}
	}

	/// <summary>
	/// One settings object serves both charge files. The getter rewrites this object's fileName and
	/// fullPath instead of keeping two objects.
	/// </summary>
	private Soldevia.AudioClipSettings namazinCharge = null;
	/// <summary>
	/// Switches between two files on each read. First read: the field is null, so the else branch
	/// creates the object with volume 0.3 and sets "Namazin_007". Second read: fileName equals
	/// "Namazin_007", so it switches to "Namazin_009". Third read: the name is not 007, so the else
	/// branch skips creation and sets 007 again. The same object is returned each time, so a
	/// reference taken earlier also sees the new name.
	/// </summary>
	public Soldevia.AudioClipSettings NamazinCharge
	{
		get{ 
			// The null test comes first and && short-circuits, so Equals is only called once the
			// object exists.
			if (namazinCharge != null && namazinCharge.fileName.Equals("Namazin_007")) {
				namazinCharge.fileName = "Namazin_009";
				namazinCharge.fullPath = "Enemy/" + namazinCharge.fileName;
			} else {
				// Creation, volume and type happen only once. Later passes through this branch
				// only reset the file name.
				if (namazinCharge == null) {
					namazinCharge = new Soldevia.AudioClipSettings();
					namazinCharge.volume = 0.3f;
					namazinCharge.maxVolume = namazinCharge.volume;
					namazinCharge.type = Soldevia.AudioClipSettings.Type.SoundFx;
				}
				// Set on every pass through this branch. It names a newly built object and also
				// turns a 009 object back to 007.
				namazinCharge.fileName = "Namazin_007";
				namazinCharge.fullPath = "Enemy/" + namazinCharge.fileName;
			}
			return namazinCharge;
		}
	}
	
	/// <summary>
	/// Looped idle sound with spatial 1.0 and volume 0.8, returned as one shared object.
	/// </summary>
	private Soldevia.AudioClipSettings bakuMeleeIdle = null;
	public Soldevia.AudioClipSettings BakuMeleeIdle
	{
		get{ 
			if (bakuMeleeIdle == null) {
				bakuMeleeIdle = new Soldevia.AudioClipSettings();
				bakuMeleeIdle.fileName = "Baku_melee_idle_001";
				bakuMeleeIdle.fullPath = "Enemy/" + bakuMeleeIdle.fileName;
				bakuMeleeIdle.loop = true;
				bakuMeleeIdle.spatial = 1.0f;
				bakuMeleeIdle.volume = 0.8f;
				bakuMeleeIdle.maxVolume = bakuMeleeIdle.volume;
				bakuMeleeIdle.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return bakuMeleeIdle;
		}
	}
	
	/// <summary>
	/// Pool of three notice variants. The array's name leaves out the Melee part that the property
	/// name uses.
	/// </summary>
	private Soldevia.AudioClipSettings[] bakuPlayerOnSight = null;
	/// <summary>
	/// Random.Range(0, 3) picks index 0, 1 or 2, one notice clip per read.
	/// </summary>
	public Soldevia.AudioClipSettings BakuMeleePlayerOnSight
	{
		get{ 
			if (bakuPlayerOnSight == null) {
				bakuPlayerOnSight = new Soldevia.AudioClipSettings[3];
				bakuPlayerOnSight [0] = BakuMeleePlayerOnSight1;
				bakuPlayerOnSight [1] = BakuMeleePlayerOnSight2;
				bakuPlayerOnSight [2] = BakuMeleePlayerOnSight3;
			}
			return bakuPlayerOnSight[Random.Range(0, bakuPlayerOnSight.Length)];
		}
	}
	
	/// <summary>
	/// Notice variant 1, at volume 0.8, with fullPath "Enemy/Baku_melee_notice_001".
	/// </summary>
	private Soldevia.AudioClipSettings bakuPlayerOnSight1 = null;
	private Soldevia.AudioClipSettings BakuMeleePlayerOnSight1
	{
		get{ 
			if (bakuPlayerOnSight1 == null) {
				bakuPlayerOnSight1 = new Soldevia.AudioClipSettings();
				bakuPlayerOnSight1.fileName = "Baku_melee_notice_001";
				bakuPlayerOnSight1.fullPath = "Enemy/" + bakuPlayerOnSight1.fileName;
				bakuPlayerOnSight1.volume = 0.8f;
				bakuPlayerOnSight1.maxVolume = bakuPlayerOnSight1.volume;
				bakuPlayerOnSight1.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return bakuPlayerOnSight1;
		}
	}
	
	/// <summary>
	/// Notice variant 2, with file suffix 002.
	/// </summary>
	private Soldevia.AudioClipSettings bakuPlayerOnSight2 = null;
	private Soldevia.AudioClipSettings BakuMeleePlayerOnSight2
	{
		get{ 
			if (bakuPlayerOnSight2 == null) {
				bakuPlayerOnSight2 = new Soldevia.AudioClipSettings();
				bakuPlayerOnSight2.fileName = "Baku_melee_notice_002";
				bakuPlayerOnSight2.fullPath = "Enemy/" + bakuPlayerOnSight2.fileName;
				bakuPlayerOnSight2.volume = 0.8f;
				bakuPlayerOnSight2.maxVolume = bakuPlayerOnSight2.volume;
				bakuPlayerOnSight2.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return bakuPlayerOnSight2;
		}
	}
	
	/// <summary>
	/// Notice variant 3, with file suffix 003; it sits at index 2 in the pool.
	/// </summary>
	private Soldevia.AudioClipSettings bakuPlayerOnSight3 = null;
	private Soldevia.AudioClipSettings BakuMeleePlayerOnSight3
	{
		get{ 
			if (bakuPlayerOnSight3 == null) {
				bakuPlayerOnSight3 = new Soldevia.AudioClipSettings();
				bakuPlayerOnSight3.fileName = "Baku_melee_notice_003";
				bakuPlayerOnSight3.fullPath = "Enemy/" + bakuPlayerOnSight3.fileName;
				bakuPlayerOnSight3.volume = 0.8f;
				bakuPlayerOnSight3.maxVolume = bakuPlayerOnSight3.volume;
				bakuPlayerOnSight3.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return bakuPlayerOnSight3;
		}
	}
	
	/// <summary>
	/// Pool of three melee attack variants. The array field's name differs from the property's only
	/// in the case of its first letter.
	/// </summary>
	private Soldevia.AudioClipSettings[] bakuMeleeAttack = null;
	/// <summary>
	/// Returns one of the three melee attack clips at random on each read.
	/// </summary>
	public Soldevia.AudioClipSettings BakuMeleeAttack
	{
		get{ 
			if (bakuMeleeAttack == null) {
				bakuMeleeAttack = new Soldevia.AudioClipSettings[3];
				bakuMeleeAttack [0] = BakuMeleeAttack1;
				bakuMeleeAttack [1] = BakuMeleeAttack2;
				bakuMeleeAttack [2] = BakuMeleeAttack3;
			}
			return bakuMeleeAttack[Random.Range(0, bakuMeleeAttack.Length)];
		}
	}
	
	/// <summary>
	/// Melee attack variant with loop false and volume 0.8. spatial is not set, so it keeps the
	/// default, unlike the idle and flying clips.
	/// </summary>
	private Soldevia.AudioClipSettings bakuMeleeAttack1 = null;
	private Soldevia.AudioClipSettings BakuMeleeAttack1
	{
		get{ 
			if (bakuMeleeAttack1 == null) {
				bakuMeleeAttack1 = new Soldevia.AudioClipSettings();
				bakuMeleeAttack1.fileName = "Baku_melee_attack_001";
				bakuMeleeAttack1.fullPath = "Enemy/" + bakuMeleeAttack1.fileName;
				bakuMeleeAttack1.loop = false;
				bakuMeleeAttack1.volume = 0.8f;
				bakuMeleeAttack1.maxVolume = bakuMeleeAttack1.volume;
				bakuMeleeAttack1.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return bakuMeleeAttack1;
		}
	}
	
	/// <summary>
	/// Second melee attack variant, with file suffix 002.
	/// </summary>
	private Soldevia.AudioClipSettings bakuMeleeAttack2 = null;
	private Soldevia.AudioClipSettings BakuMeleeAttack2
	{
		get{ 
			if (bakuMeleeAttack2 == null) {
				bakuMeleeAttack2 = new Soldevia.AudioClipSettings();
				bakuMeleeAttack2.fileName = "Baku_melee_attack_002";
				bakuMeleeAttack2.fullPath = "Enemy/" + bakuMeleeAttack2.fileName;
				bakuMeleeAttack2.loop = false;
				bakuMeleeAttack2.volume = 0.8f;
				bakuMeleeAttack2.maxVolume = bakuMeleeAttack2.volume;
				bakuMeleeAttack2.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return bakuMeleeAttack2;
		}
	}
	
	/// <summary>
	/// Third melee attack variant, with file suffix 003.
	/// </summary>
	private Soldevia.AudioClipSettings bakuMeleeAttack3 = null;
	private Soldevia.AudioClipSettings BakuMeleeAttack3
	{
		get{ 
			if (bakuMeleeAttack3 == null) {
				bakuMeleeAttack3 = new Soldevia.AudioClipSettings();
				bakuMeleeAttack3.fileName = "Baku_melee_attack_003";
				bakuMeleeAttack3.fullPath = "Enemy/" + bakuMeleeAttack3.fileName;
				bakuMeleeAttack3.loop = false;
				bakuMeleeAttack3.volume = 0.8f;
				bakuMeleeAttack3.maxVolume = bakuMeleeAttack3.volume;
				bakuMeleeAttack3.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return bakuMeleeAttack3;
		}
	}
	
	/// <summary>
	/// Looped flying sound with spatial 1.0 at volume 0.5, loaded from "Enemy/Baku_Flying_002".
	/// </summary>
	private Soldevia.AudioClipSettings bakuFlying = null;
	public Soldevia.AudioClipSettings BakuFlying
	{
		get{ 
			if (bakuFlying == null) {
				bakuFlying = new Soldevia.AudioClipSettings();
				bakuFlying.fileName = "Baku_Flying_002";
				bakuFlying.fullPath = "Enemy/" + bakuFlying.fileName;
				bakuFlying.loop = true;
				bakuFlying.spatial = 1.0f;
				bakuFlying.volume = 0.5f;
				bakuFlying.maxVolume = bakuFlying.volume;
				bakuFlying.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return bakuFlying;
		}
	}
	
#endregion

#region Obstacle

#endregion


#region Encounter

	/// <summary>
	/// Static like the music table, so it is filled once for the whole program by the first
	/// instance that reads GodYes.
	/// </summary>
	private static Dictionary<EnemyBarrack.GodTypes, Soldevia.AudioClipSettings> godYes = null;
	/// <summary>
	/// Maps each god type to a yes clip. The values come from the random pool getters at the moment
	/// the table is built, so each god gets one variant drawn once. Every later lookup returns that
	/// same variant for the rest of the run. Reading InariYes or the other pool getters directly
	/// draws again on each read.
	/// </summary>
	public Dictionary<EnemyBarrack.GodTypes, Soldevia.AudioClipSettings> GodYes
	{
		get{ 
			// The four Add calls run only on the first build. Add throws on a duplicate key, so
			// each god type can be added only once.
			if (godYes == null) {
				godYes = new Dictionary<EnemyBarrack.GodTypes, Soldevia.AudioClipSettings>();
				godYes.Add(EnemyBarrack.GodTypes.Inari, InariYes);
				godYes.Add(EnemyBarrack.GodTypes.Amaterasu, AmaterasuYes);
				godYes.Add(EnemyBarrack.GodTypes.Tsukuyomi, TsukuyomiYes);
				godYes.Add(EnemyBarrack.GodTypes.BakuGod, BakuYes);
			}
			return godYes; 
		}
	}

	/// <summary>
	/// Static table for the refusal clips, filled once like GodYes.
	/// </summary>
	private static Dictionary<EnemyBarrack.GodTypes, Soldevia.AudioClipSettings> godNo = null;
	/// <summary>
	/// Same shape as GodYes: four god types, each value fixed to the no variant drawn when the
	/// table was first built.
	/// </summary>
	public Dictionary<EnemyBarrack.GodTypes, Soldevia.AudioClipSettings> GodNo
	{
		get{ 
			if (godNo == null) {
				godNo = new Dictionary<EnemyBarrack.GodTypes, Soldevia.AudioClipSettings>();
				godNo.Add(EnemyBarrack.GodTypes.Inari, InariNo);
				godNo.Add(EnemyBarrack.GodTypes.Amaterasu, AmaterasuNo);
				godNo.Add(EnemyBarrack.GodTypes.Tsukuyomi, TsukuyomiNo);
				godNo.Add(EnemyBarrack.GodTypes.BakuGod, BakuNo);
			}
			return godNo; 
		}
	}

	/// <summary>
	/// Static attack table, filled once on the first read.
	/// </summary>
	private static Dictionary<EnemyBarrack.GodTypes, Soldevia.AudioClipSettings> godAttack = null;
	/// <summary>
	/// Attack clips per god type. Only three types are added and Inari is not among them, so the
	/// indexer throws KeyNotFoundException for Inari while TryGetValue returns false. Each value is
	/// fixed to the variant drawn at build time.
	/// </summary>
	public Dictionary<EnemyBarrack.GodTypes, Soldevia.AudioClipSettings> GodAttack
	{
		get{ 
			if (godAttack == null) {
				godAttack = new Dictionary<EnemyBarrack.GodTypes, Soldevia.AudioClipSettings>();
				godAttack.Add (EnemyBarrack.GodTypes.Amaterasu, AmaterasuAttack);
				godAttack.Add (EnemyBarrack.GodTypes.Tsukuyomi, TsukuyomiAttack);
				godAttack.Add (EnemyBarrack.GodTypes.BakuGod, BakuAttack);
			}
			return godAttack;
		}
	}

	/// <summary>
	/// Pool of three Inari yes variants.
	/// </summary>
	private Soldevia.AudioClipSettings[] inariYes = null;
	/// <summary>
	/// Draws a fresh variant on each direct read. Through GodYes, only the first draw is kept.
	/// </summary>
	public Soldevia.AudioClipSettings InariYes
	{
		get{ 
			if (inariYes == null) {
				inariYes = new Soldevia.AudioClipSettings[3];
				inariYes [0] = InariYes1;
				inariYes [1] = InariYes2;
				inariYes [2] = InariYes3;
			}
			return inariYes[Random.Range(0, inariYes.Length)];
		}
	}
	
	/// <summary>
	/// Inari yes variant at volume 0.6 with loop false, fullPath "Encounter/Inari_Yes_001". This
	/// first file has a capital Y where the next two use lowercase.
	/// </summary>
	private Soldevia.AudioClipSettings inariYes1 = null;
	private Soldevia.AudioClipSettings InariYes1
	{
		get{ 
			if (inariYes1 == null) {
				inariYes1 = new Soldevia.AudioClipSettings();
				inariYes1.fileName = "Inari_Yes_001";
				inariYes1.fullPath = "Encounter/" + inariYes1.fileName;
				inariYes1.volume = 0.6f;
				inariYes1.maxVolume = inariYes1.volume;
				inariYes1.loop = false;
				inariYes1.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return inariYes1;
		}
	}
	
	/// <summary>
	/// Second Inari yes variant, with fullPath "Encounter/Inari_yes_002".
	/// </summary>
	private Soldevia.AudioClipSettings inariYes2 = null;
	private Soldevia.AudioClipSettings InariYes2
	{
		get{ 
			if (inariYes2 == null) {
				inariYes2 = new Soldevia.AudioClipSettings();
				inariYes2.fileName = "Inari_yes_002";
				inariYes2.fullPath = "Encounter/" + inariYes2.fileName;
				inariYes2.volume = 0.6f;
				inariYes2.maxVolume = inariYes2.volume;
				inariYes2.loop = false;
				inariYes2.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return inariYes2;
		}
	}
	
	/// <summary>
	/// Third Inari yes variant, with fullPath "Encounter/Inari_yes_003".
	/// </summary>
	private Soldevia.AudioClipSettings inariYes3 = null;
	private Soldevia.AudioClipSettings InariYes3
	{
		get{ 
			if (inariYes3 == null) {
				inariYes3 = new Soldevia.AudioClipSettings();
				inariYes3.fileName = "Inari_yes_003";
				inariYes3.fullPath = "Encounter/" + inariYes3.fileName;
				inariYes3.volume = 0.6f;
				inariYes3.maxVolume = inariYes3.volume;
				inariYes3.loop = false;
				inariYes3.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return inariYes3;
		}
	}

	/// <summary>
	/// Pool of two Inari no variants.
	/// </summary>
	private Soldevia.AudioClipSettings[] inariNo = null;
	/// <summary>
	/// Random.Range(0, 2) returns 0 or 1, so each read yields one of the two refusal clips.
	/// </summary>
	public Soldevia.AudioClipSettings InariNo
	{
		get{ 
			if (inariNo == null) {
				inariNo = new Soldevia.AudioClipSettings[2];
				inariNo [0] = InariNo1;
				inariNo [1] = InariNo2;
			}
			return inariNo[Random.Range(0, inariNo.Length)];
		}
	}
	
	/// <summary>
	/// Inari no variant at volume 0.6, loop false.
	/// </summary>
	private Soldevia.AudioClipSettings inariNo1 = null;
	private Soldevia.AudioClipSettings InariNo1
	{
		get{ 
			if (inariNo1 == null) {
				inariNo1 = new Soldevia.AudioClipSettings();
				inariNo1.fileName = "Inari_no_001";
				inariNo1.fullPath = "Encounter/" + inariNo1.fileName;
				inariNo1.volume = 0.6f;
				inariNo1.maxVolume = inariNo1.volume;
				inariNo1.loop = false;
				inariNo1.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return inariNo1;
		}
	}
	
	/// <summary>
	/// Second Inari no variant, with file suffix 002 and the same settings.
	/// </summary>
	private Soldevia.AudioClipSettings inariNo2 = null;
	private Soldevia.AudioClipSettings InariNo2
	{
		get{ 
			if (inariNo2 == null) {
				inariNo2 = new Soldevia.AudioClipSettings();
				inariNo2.fileName = "Inari_no_002";
				inariNo2.fullPath = "Encounter/" + inariNo2.fileName;
				inariNo2.volume = 0.6f;
				inariNo2.maxVolume = inariNo2.volume;
				inariNo2.loop = false;
				inariNo2.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return inariNo2;
		}
	}

	/// <summary>
	/// Pool of three Amaterasu yes variants.
	/// </summary>
	private Soldevia.AudioClipSettings[] amaterasuYes = null;
	/// <summary>
	/// Draws one of three yes clips on each direct read; GodYes keeps only the first draw.
	/// </summary>
	public Soldevia.AudioClipSettings AmaterasuYes
	{
		get{ 
			if (amaterasuYes == null) {
				amaterasuYes = new Soldevia.AudioClipSettings[3];
				amaterasuYes [0] = AmaterasuYes1;
				amaterasuYes [1] = AmaterasuYes2;
				amaterasuYes [2] = AmaterasuYes3;
			}
			return amaterasuYes[Random.Range(0, amaterasuYes.Length)];
		}
	}
	
	/// <summary>
	/// Amaterasu clips set loop to false but set no volume. Unlike the Inari clips, they keep the
	/// type's default volume and maxVolume.
	/// </summary>
	private Soldevia.AudioClipSettings amaterasuYes1 = null;
	private Soldevia.AudioClipSettings AmaterasuYes1
	{
		get{ 
			if (amaterasuYes1 == null) {
				amaterasuYes1 = new Soldevia.AudioClipSettings();
				amaterasuYes1.fileName = "Amaterasu_yes_001";
				amaterasuYes1.fullPath = "Encounter/" + amaterasuYes1.fileName;
				amaterasuYes1.loop = false;
				amaterasuYes1.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return amaterasuYes1;
		}
	}
	
	/// <summary>
	/// Second Amaterasu yes variant, with file suffix 002.
	/// </summary>
	private Soldevia.AudioClipSettings amaterasuYes2 = null;
	private Soldevia.AudioClipSettings AmaterasuYes2
	{
		get{ 
			if (amaterasuYes2 == null) {
				amaterasuYes2 = new Soldevia.AudioClipSettings();
				amaterasuYes2.fileName = "Amaterasu_yes_002";
				amaterasuYes2.fullPath = "Encounter/" + amaterasuYes2.fileName;
				amaterasuYes2.loop = false;
				amaterasuYes2.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return amaterasuYes2;
		}
	}
	
	/// <summary>
	/// Third Amaterasu yes variant, with file suffix 003.
	/// </summary>
	private Soldevia.AudioClipSettings amaterasuYes3 = null;
	private Soldevia.AudioClipSettings AmaterasuYes3
	{
		get{ 
			if (amaterasuYes3 == null) {
				amaterasuYes3 = new Soldevia.AudioClipSettings();
				amaterasuYes3.fileName = "Amaterasu_yes_003";
				amaterasuYes3.fullPath = "Encounter/" + amaterasuYes3.fileName;
				amaterasuYes3.loop = false;
				amaterasuYes3.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return amaterasuYes3;
		}
	}

	/// <summary>
	/// Pool of two Amaterasu no variants.
	/// </summary>
	private Soldevia.AudioClipSettings[] amaterasuNo = null;
	/// <summary>
	/// Returns one of the two refusal clips at random on each read.
	/// </summary>
	public Soldevia.AudioClipSettings AmaterasuNo
	{
		get{ 
			if (amaterasuNo == null) {
				amaterasuNo = new Soldevia.AudioClipSettings[2];
				amaterasuNo [0] = AmaterasuNo1;
				amaterasuNo [1] = AmaterasuNo2;
			}
			return amaterasuNo[Random.Range(0, amaterasuNo.Length)];
		}
	}
	
	/// <summary>
	/// First Amaterasu no variant, at default volume with loop false.
	/// </summary>
	private Soldevia.AudioClipSettings amaterasuNo1 = null;
	private Soldevia.AudioClipSettings AmaterasuNo1
	{
		get{ 
			if (amaterasuNo1 == null) {
				amaterasuNo1 = new Soldevia.AudioClipSettings();
				amaterasuNo1.fileName = "Amaterasu_no_001";
				amaterasuNo1.fullPath = "Encounter/" + amaterasuNo1.fileName;
				amaterasuNo1.loop = false;
				amaterasuNo1.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return amaterasuNo1;
		}
	}
	
	/// <summary>
	/// Second Amaterasu no variant, with file suffix 002.
	/// </summary>
	private Soldevia.AudioClipSettings amaterasuNo2 = null;
	private Soldevia.AudioClipSettings AmaterasuNo2
	{
		get{ 
			if (amaterasuNo2 == null) {
				amaterasuNo2 = new Soldevia.AudioClipSettings();
				amaterasuNo2.fileName = "Amaterasu_no_002";
				amaterasuNo2.fullPath = "Encounter/" + amaterasuNo2.fileName;
				amaterasuNo2.loop = false;
				amaterasuNo2.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return amaterasuNo2;
		}
	}

	/// <summary>
	/// Pool of three Amaterasu attack variants. This getter supplies the Amaterasu value in
	/// GodAttack.
	/// </summary>
	private Soldevia.AudioClipSettings[] amaterasuAttacks = null;
	/// <summary>
	/// Draws index 0 to 2 on each read.
	/// </summary>
	public Soldevia.AudioClipSettings AmaterasuAttack
	{
		get{ 
			if (amaterasuAttacks == null) {
				amaterasuAttacks = new Soldevia.AudioClipSettings[3];
				amaterasuAttacks [0] = AmaterasuAttack1;
				amaterasuAttacks [1] = AmaterasuAttack2;
				amaterasuAttacks [2] = AmaterasuAttack3;
			}
			return amaterasuAttacks[Random.Range(0, amaterasuAttacks.Length)];
		}
	}
	
	/// <summary>
	/// First attack variant. It is private while variants 2 and 3 are public, so only 2 and 3 can
	/// be asked for directly.
	/// </summary>
	private Soldevia.AudioClipSettings amaterasuAttack1 = null;
	private Soldevia.AudioClipSettings AmaterasuAttack1
	{
		get{ 
			if (amaterasuAttack1 == null) {
				amaterasuAttack1 = new Soldevia.AudioClipSettings();
				amaterasuAttack1.fileName = "Amaterasu_attack_001";
				amaterasuAttack1.fullPath = "Encounter/" + amaterasuAttack1.fileName;
				amaterasuAttack1.loop = false;
				amaterasuAttack1.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return amaterasuAttack1;
		}
	}
	
	/// <summary>
	/// Second attack variant. It is public and returns the same object the pool holds at index 1.
	/// </summary>
	private Soldevia.AudioClipSettings amaterasuAttack2 = null;
	public Soldevia.AudioClipSettings AmaterasuAttack2
	{
		get{ 
			if (amaterasuAttack2 == null) {
				amaterasuAttack2 = new Soldevia.AudioClipSettings();
				amaterasuAttack2.fileName = "Amaterasu_attack_002";
				amaterasuAttack2.fullPath = "Encounter/" + amaterasuAttack2.fileName;
				amaterasuAttack2.loop = false;
				amaterasuAttack2.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return amaterasuAttack2;
		}
	}
	
	/// <summary>
	/// Third attack variant. It is public and returns the same object as the pool's index 2.
	/// </summary>
	private Soldevia.AudioClipSettings amaterasuAttack3 = null;
	public Soldevia.AudioClipSettings AmaterasuAttack3
	{
		get{ 
			if (amaterasuAttack3 == null) {
				amaterasuAttack3 = new Soldevia.AudioClipSettings();
				amaterasuAttack3.fileName = "Amaterasu_attack_003";
				amaterasuAttack3.fullPath = "Encounter/" + amaterasuAttack3.fileName;
				amaterasuAttack3.loop = false;
				amaterasuAttack3.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return amaterasuAttack3;
		}
	}

	/// <summary>
	/// Pool of three Tsukuyomi yes variants.
	/// </summary>
	private Soldevia.AudioClipSettings[] tsukuyomiYes = null;
	/// <summary>
	/// Draws one yes clip per direct read; the GodYes entry stays fixed to the first draw.
	/// </summary>
	public Soldevia.AudioClipSettings TsukuyomiYes
	{
		get{ 
			if (tsukuyomiYes == null) {
				tsukuyomiYes = new Soldevia.AudioClipSettings[3];
				tsukuyomiYes [0] = TsukuyomiYes1;
				tsukuyomiYes [1] = TsukuyomiYes2;
				tsukuyomiYes [2] = TsukuyomiYes3;
			}
			return tsukuyomiYes[Random.Range(0, tsukuyomiYes.Length)];
		}
	}
	
	/// <summary>
	/// First Tsukuyomi yes variant, at default volume with loop false.
	/// </summary>
	private Soldevia.AudioClipSettings tsukuyomiYes1 = null;
	private Soldevia.AudioClipSettings TsukuyomiYes1
	{
		get{ 
			if (tsukuyomiYes1 == null) {
				tsukuyomiYes1 = new Soldevia.AudioClipSettings();
				tsukuyomiYes1.fileName = "Tsukuyomi_yes_001";
				tsukuyomiYes1.fullPath = "Encounter/" + tsukuyomiYes1.fileName;
				tsukuyomiYes1.loop = false;
				tsukuyomiYes1.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return tsukuyomiYes1;
		}
	}
	
	/// <summary>
	/// Second Tsukuyomi yes variant, with file suffix 002.
	/// </summary>
	private Soldevia.AudioClipSettings tsukuyomiYes2 = null;
	private Soldevia.AudioClipSettings TsukuyomiYes2
	{
		get{ 
			if (tsukuyomiYes2 == null) {
				tsukuyomiYes2 = new Soldevia.AudioClipSettings();
				tsukuyomiYes2.fileName = "Tsukuyomi_yes_002";
				tsukuyomiYes2.fullPath = "Encounter/" + tsukuyomiYes2.fileName;
				tsukuyomiYes2.loop = false;
				tsukuyomiYes2.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return tsukuyomiYes2;
		}
	}
	
	/// <summary>
	/// Third Tsukuyomi yes variant, with file suffix 003.
	/// </summary>
	private Soldevia.AudioClipSettings tsukuyomiYes3 = null;
	private Soldevia.AudioClipSettings TsukuyomiYes3
	{
		get{ 
			if (tsukuyomiYes3 == null) {
				tsukuyomiYes3 = new Soldevia.AudioClipSettings();
				tsukuyomiYes3.fileName = "Tsukuyomi_yes_003";
				tsukuyomiYes3.fullPath = "Encounter/" + tsukuyomiYes3.fileName;
				tsukuyomiYes3.loop = false;
				tsukuyomiYes3.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return tsukuyomiYes3;
		}
	}
	
	/// <summary>
	/// Pool of two Tsukuyomi no variants.
	/// </summary>
	private Soldevia.AudioClipSettings[] tsukuyomiNo = null;
	/// <summary>
	/// Random pick between the two refusal clips; both variants are also public getters.
	/// </summary>
	public Soldevia.AudioClipSettings TsukuyomiNo
	{
		get{ 
			if (tsukuyomiNo == null) {
				tsukuyomiNo = new Soldevia.AudioClipSettings[2];
				tsukuyomiNo [0] = TsukuyomiNo1;
				tsukuyomiNo [1] = TsukuyomiNo2;
			}
			return tsukuyomiNo[Random.Range(0, tsukuyomiNo.Length)];
		}
	}

	/// <summary>
	/// First Tsukuyomi no variant. It is public, so it can be read directly as well as through the
	/// pool, and both routes give the same object.
	/// </summary>
	private Soldevia.AudioClipSettings tsukuyomiNo1 = null;
	public Soldevia.AudioClipSettings TsukuyomiNo1
	{
		get{ 
			if (tsukuyomiNo1 == null) {
				tsukuyomiNo1 = new Soldevia.AudioClipSettings();
				tsukuyomiNo1.fileName = "Tsukuyomi_no_001";
				tsukuyomiNo1.fullPath = "Encounter/" + tsukuyomiNo1.fileName;
				tsukuyomiNo1.loop = false;
				tsukuyomiNo1.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return tsukuyomiNo1;
		}
	}
	
	/// <summary>
	/// Second Tsukuyomi no variant, public, with file suffix 002.
	/// </summary>
	private Soldevia.AudioClipSettings tsukuyomiNo2 = null;
	public Soldevia.AudioClipSettings TsukuyomiNo2
	{
		get{ 
			if (tsukuyomiNo2 == null) {
				tsukuyomiNo2 = new Soldevia.AudioClipSettings();
				tsukuyomiNo2.fileName = "Tsukuyomi_no_002";
				tsukuyomiNo2.fullPath = "Encounter/" + tsukuyomiNo2.fileName;
				tsukuyomiNo2.loop = false;
				tsukuyomiNo2.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return tsukuyomiNo2;
		}
	}

	/// <summary>
	/// Pool of Tsukuyomi attack variants; the field's name is singular but it holds all three.
	/// </summary>
	private Soldevia.AudioClipSettings[] tsukuyomiAttack = null;
	/// <summary>
	/// Draws one of three attack clips per read and feeds the Tsukuyomi entry in GodAttack.
	/// </summary>
	public Soldevia.AudioClipSettings TsukuyomiAttack
	{
		get{ 
			if (tsukuyomiAttack == null) {
				tsukuyomiAttack = new Soldevia.AudioClipSettings[3];
				tsukuyomiAttack [0] = TsukuyomiAttack1;
				tsukuyomiAttack [1] = TsukuyomiAttack2;
				tsukuyomiAttack [2] = TsukuyomiAttack3;
			}
			return tsukuyomiAttack[Random.Range(0, tsukuyomiAttack.Length)];
		}
	}

	/// <summary>
	/// First Tsukuyomi attack variant, with loop false and default volume.
	/// </summary>
	private Soldevia.AudioClipSettings tsukuyomiAttack1 = null;
	private Soldevia.AudioClipSettings TsukuyomiAttack1
	{
		get{ 
			if (tsukuyomiAttack1 == null) {
				tsukuyomiAttack1 = new Soldevia.AudioClipSettings();
				tsukuyomiAttack1.fileName = "Tsukuyomi_attack_001";
				tsukuyomiAttack1.fullPath = "Encounter/" + tsukuyomiAttack1.fileName;
				tsukuyomiAttack1.loop = false;
				tsukuyomiAttack1.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return tsukuyomiAttack1;
		}
	}
	
	/// <summary>
	/// Second Tsukuyomi attack variant, with file suffix 002.
	/// </summary>
	private Soldevia.AudioClipSettings tsukuyomiAttack2 = null;
	private Soldevia.AudioClipSettings TsukuyomiAttack2
	{
		get{ 
			if (tsukuyomiAttack2 == null) {
				tsukuyomiAttack2 = new Soldevia.AudioClipSettings();
				tsukuyomiAttack2.fileName = "Tsukuyomi_attack_002";
				tsukuyomiAttack2.fullPath = "Encounter/" + tsukuyomiAttack2.fileName;
				tsukuyomiAttack2.loop = false;
				tsukuyomiAttack2.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return tsukuyomiAttack2;
		}
	}
	
	/// <summary>
	/// Third Tsukuyomi attack variant, with file suffix 003.
	/// </summary>
	private Soldevia.AudioClipSettings tsukuyomiAttack3 = null;
	private Soldevia.AudioClipSettings TsukuyomiAttack3
	{
		get{ 
			if (tsukuyomiAttack3 == null) {
				tsukuyomiAttack3 = new Soldevia.AudioClipSettings();
				tsukuyomiAttack3.fileName = "Tsukuyomi_attack_003";
				tsukuyomiAttack3.fullPath = "Encounter/" + tsukuyomiAttack3.fileName;
				tsukuyomiAttack3.loop = false;
				tsukuyomiAttack3.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return tsukuyomiAttack3;
		}
	}

	/// <summary>
	/// Pool of three Baku yes variants.
	/// </summary>
	private Soldevia.AudioClipSettings[] bakuYes = null;
	/// <summary>
	/// Supplies the BakuGod entry in GodYes and draws again on each direct read.
	/// </summary>
	public Soldevia.AudioClipSettings BakuYes
	{
		get{ 
			if (bakuYes == null) {
				bakuYes = new Soldevia.AudioClipSettings[3];
				bakuYes [0] = BakuYes1;
				bakuYes [1] = BakuYes2;
				bakuYes [2] = BakuYes3;
			}
			return bakuYes[Random.Range(0, bakuYes.Length)];
		}
	}

	/// <summary>
	/// First Baku yes variant, with loop false, default volume and fullPath
	/// "Encounter/Baku_yes_001".
	/// </summary>
	private Soldevia.AudioClipSettings bakuYes1 = null;
	private Soldevia.AudioClipSettings BakuYes1
	{
		get{ 
			if (bakuYes1 == null) {
				bakuYes1 = new Soldevia.AudioClipSettings();
				bakuYes1.fileName = "Baku_yes_001";
				bakuYes1.fullPath = "Encounter/" + bakuYes1.fileName;
				bakuYes1.loop = false;
				bakuYes1.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return bakuYes1;
		}
	}
	
	/// <summary>
	/// Second Baku yes variant, with file suffix 002.
	/// </summary>
	private Soldevia.AudioClipSettings bakuYes2 = null;
	private Soldevia.AudioClipSettings BakuYes2
	{
		get{ 
			if (bakuYes2 == null) {
				bakuYes2 = new Soldevia.AudioClipSettings();
				bakuYes2.fileName = "Baku_yes_002";
				bakuYes2.fullPath = "Encounter/" + bakuYes2.fileName;
				bakuYes2.loop = false;
				bakuYes2.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return bakuYes2;
		}
	}
	
	/// <summary>
	/// Third Baku yes variant, with file suffix 003.
	/// </summary>
	private Soldevia.AudioClipSettings bakuYes3 = null;
	private Soldevia.AudioClipSettings BakuYes3
	{
		get{ 
			if (bakuYes3 == null) {
				bakuYes3 = new Soldevia.AudioClipSettings();
				bakuYes3.fileName = "Baku_yes_003";
				bakuYes3.fullPath = "Encounter/" + bakuYes3.fileName;
				bakuYes3.loop = false;
				bakuYes3.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return bakuYes3;
		}
	}
	
	/// <summary>
	/// Pool of two Baku no variants.
	/// </summary>
	private Soldevia.AudioClipSettings[] bakuNo = null;
	/// <summary>
	/// Random pick between the two refusal clips; it feeds the BakuGod entry in GodNo.
	/// </summary>
	public Soldevia.AudioClipSettings BakuNo
	{
		get{ 
			if (bakuNo == null) {
				bakuNo = new Soldevia.AudioClipSettings[2];
				bakuNo [0] = BakuNo1;
				bakuNo [1] = BakuNo2;
			}
			return bakuNo[Random.Range(0, bakuNo.Length)];
		}
	}

	/// <summary>
	/// First Baku no variant, at default volume with loop false.
	/// </summary>
	private Soldevia.AudioClipSettings bakuNo1 = null;
	private Soldevia.AudioClipSettings BakuNo1
	{
		get{ 
			if (bakuNo1 == null) {
				bakuNo1 = new Soldevia.AudioClipSettings();
				bakuNo1.fileName = "Baku_no_001";
				bakuNo1.fullPath = "Encounter/" + bakuNo1.fileName;
				bakuNo1.loop = false;
				bakuNo1.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return bakuNo1;
		}
	}
	
	/// <summary>
	/// Second Baku no variant, with file suffix 002.
	/// </summary>
	private Soldevia.AudioClipSettings bakuNo2 = null;
	private Soldevia.AudioClipSettings BakuNo2
	{
		get{ 
			if (bakuNo2 == null) {
				bakuNo2 = new Soldevia.AudioClipSettings();
				bakuNo2.fileName = "Baku_no_002";
				bakuNo2.fullPath = "Encounter/" + bakuNo2.fileName;
				bakuNo2.loop = false;
				bakuNo2.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return bakuNo2;
		}
	}

	/// <summary>
	/// Pool of three Baku attack variants taken from the Encounter folder.
	/// </summary>
	private Soldevia.AudioClipSettings[] bakuAttacks = null;
	/// <summary>
	/// These encounter files are separate from the Enemy-folder melee files that BakuMeleeAttack
	/// returns. This getter feeds the BakuGod entry in GodAttack.
	/// </summary>
	public Soldevia.AudioClipSettings BakuAttack
	{
		get{ 
			if (bakuAttacks == null) {
				bakuAttacks = new Soldevia.AudioClipSettings[3];
				bakuAttacks [0] = BakuAttack1;
				bakuAttacks [1] = BakuAttack2;
				bakuAttacks [2] = BakuAttack3;
			}
			return bakuAttacks[Random.Range(0, bakuAttacks.Length)];
		}
	}
	
	/// <summary>
	/// First Baku attack variant, with loop false and default volume.
	/// </summary>
	private Soldevia.AudioClipSettings bakuAttack1 = null;
	private Soldevia.AudioClipSettings BakuAttack1
	{
		get{ 
			if (bakuAttack1 == null) {
				bakuAttack1 = new Soldevia.AudioClipSettings();
				bakuAttack1.fileName = "Baku_attack_001";
				bakuAttack1.fullPath = "Encounter/" + bakuAttack1.fileName;
				bakuAttack1.loop = false;
				bakuAttack1.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return bakuAttack1;
		}
	}
	
	/// <summary>
	/// Second Baku attack variant, with file suffix 002.
	/// </summary>
	private Soldevia.AudioClipSettings bakuAttack2 = null;
	private Soldevia.AudioClipSettings BakuAttack2
	{
		get{ 
			if (bakuAttack2 == null) {
				bakuAttack2 = new Soldevia.AudioClipSettings();
				bakuAttack2.fileName = "Baku_attack_002";
				bakuAttack2.fullPath = "Encounter/" + bakuAttack2.fileName;
				bakuAttack2.loop = false;
				bakuAttack2.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return bakuAttack2;
		}
	}
	
	/// <summary>
	/// Third Baku attack variant, with file suffix 003.
	/// </summary>
	private Soldevia.AudioClipSettings bakuAttack3 = null;
	private Soldevia.AudioClipSettings BakuAttack3
	{
		get{ 
			if (bakuAttack3 == null) {
				bakuAttack3 = new Soldevia.AudioClipSettings();
				bakuAttack3.fileName = "Baku_attack_003";
				bakuAttack3.fullPath = "Encounter/" + bakuAttack3.fileName;
				bakuAttack3.loop = false;
				bakuAttack3.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return bakuAttack3;
		}
	}
	
#endregion

	
#region Spiral Power
	

	/// <summary>
	/// This group uses two folder prefixes: the bullet time clips use "SpiralPower/" and the symbol
	/// clips below use "SymbolPower/".
	/// </summary>
	private Soldevia.AudioClipSettings bulletTimeBegin = null;
	/// <summary>
	/// Bullet time start sound at default volume, loaded from "SpiralPower/BullettimeBegin".
	/// </summary>
	public Soldevia.AudioClipSettings BulletTimeBegin
	{
		get{ 
			if (bulletTimeBegin == null) {
				bulletTimeBegin = new Soldevia.AudioClipSettings();
				bulletTimeBegin.fileName = "BullettimeBegin";
				bulletTimeBegin.fullPath = "SpiralPower/" + bulletTimeBegin.fileName;
				bulletTimeBegin.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return bulletTimeBegin; 
		}
	}
	
	/// <summary>
	/// Bullet time end sound, also in "SpiralPower/" and at default volume.
	/// </summary>
	private Soldevia.AudioClipSettings bulletTimeEnd = null;
	public Soldevia.AudioClipSettings BulletTimeEnd
	{
		get{ 
			if (bulletTimeEnd == null) {
				bulletTimeEnd = new Soldevia.AudioClipSettings();
				bulletTimeEnd.fileName = "BullettimeEnd";
				bulletTimeEnd.fullPath = "SpiralPower/" + bulletTimeEnd.fileName;
				bulletTimeEnd.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return bulletTimeEnd; 
		}
	}
	
	/// <summary>
	/// Symbol success sound at volume 0.2 with loop false, in "SymbolPower/".
	/// </summary>
	private Soldevia.AudioClipSettings symbolCorrect = null;
	public Soldevia.AudioClipSettings SymbolCorrect
	{
		get{ 
			if (symbolCorrect == null) {
				symbolCorrect = new Soldevia.AudioClipSettings();
				symbolCorrect.fileName = "SymbolCorrect";
				symbolCorrect.fullPath = "SymbolPower/" + symbolCorrect.fileName;
				symbolCorrect.volume = 0.2f;
				symbolCorrect.maxVolume = symbolCorrect.volume;
				symbolCorrect.loop = false;
				symbolCorrect.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return symbolCorrect; 
		}
	}
	
	/// <summary>
	/// Symbol failure sound with the same quiet 0.2, non-looping settings as the success sound.
	/// </summary>
	private Soldevia.AudioClipSettings symbolFailed = null;
	public Soldevia.AudioClipSettings SymbolFailed
	{
		get{ 
			if (symbolFailed == null) {
				symbolFailed = new Soldevia.AudioClipSettings();
				symbolFailed.fileName = "SymbolFailed";
				symbolFailed.fullPath = "SymbolPower/" + symbolFailed.fileName;
				symbolFailed.volume = 0.2f;
				symbolFailed.maxVolume = symbolFailed.volume;
				symbolFailed.loop = false;
				symbolFailed.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return symbolFailed; 
		}
	}
	
	/// <summary>
	/// Shield symbol sound whose file is "Dash_004", giving fullPath "SymbolPower/Dash_004". At
	/// volume 0.8 it is louder than the other symbol clips.
	/// </summary>
	private Soldevia.AudioClipSettings shieldSymbol = null;
	public Soldevia.AudioClipSettings ShieldSymbol
	{
		get{ 
			if (shieldSymbol == null) {
				shieldSymbol = new Soldevia.AudioClipSettings();
				shieldSymbol.fileName = "Dash_004";
				shieldSymbol.fullPath = "SymbolPower/" + shieldSymbol.fileName;
				shieldSymbol.volume = 0.8f;
				shieldSymbol.maxVolume = shieldSymbol.volume;
				shieldSymbol.loop = false;
				shieldSymbol.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return shieldSymbol; 
		}
	}

	/// <summary>
	/// Leaf symbol sound at volume 0.2.
	/// </summary>
	private Soldevia.AudioClipSettings leafSymbol = null;
	public Soldevia.AudioClipSettings LeafSymbol
	{
		get{ 
			if (leafSymbol == null) {
				leafSymbol = new Soldevia.AudioClipSettings();
				leafSymbol.fileName = "LeafSymbol";
				leafSymbol.fullPath = "SymbolPower/" + leafSymbol.fileName;
				leafSymbol.volume = 0.2f;
				leafSymbol.maxVolume = leafSymbol.volume;
				leafSymbol.loop = false;
				leafSymbol.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return leafSymbol; 
		}
	}

	/// <summary>
	/// Clear path symbol sound. Its file is "ClearPath", without the Symbol suffix the property
	/// name has.
	/// </summary>
	private Soldevia.AudioClipSettings clearPathSymbol = null;
	public Soldevia.AudioClipSettings ClearPathSymbol
	{
		get{ 
			if (clearPathSymbol == null) {
				clearPathSymbol = new Soldevia.AudioClipSettings();
				clearPathSymbol.fileName = "ClearPath";
				clearPathSymbol.fullPath = "SymbolPower/" + clearPathSymbol.fileName;
				clearPathSymbol.volume = 0.2f;
				clearPathSymbol.maxVolume = clearPathSymbol.volume;
				clearPathSymbol.loop = false;
				clearPathSymbol.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return clearPathSymbol; 
		}
	}
	
	/// <summary>
	/// Hunt symbol sound at volume 0.2.
	/// </summary>
	private Soldevia.AudioClipSettings huntSymbol = null;
	public Soldevia.AudioClipSettings HuntSymbol
	{
		get{ 
			if (huntSymbol == null) {
				huntSymbol = new Soldevia.AudioClipSettings();
				huntSymbol.fileName = "HuntSymbol";
				huntSymbol.fullPath = "SymbolPower/" + huntSymbol.fileName;
				huntSymbol.volume = 0.2f;
				huntSymbol.maxVolume = huntSymbol.volume;
				huntSymbol.loop = false;
				huntSymbol.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return huntSymbol; 
		}
	}
	
	/// <summary>
	/// Spiral symbol sound at volume 0.6, louder than the other 0.2 symbol clips.
	/// </summary>
	private Soldevia.AudioClipSettings spiralSymbol = null;
	public Soldevia.AudioClipSettings SpiralSymbol
	{
		get{ 
			if (spiralSymbol == null) {
				spiralSymbol = new Soldevia.AudioClipSettings();
				spiralSymbol.fileName = "SpiralSymbol";
				spiralSymbol.fullPath = "SymbolPower/" + spiralSymbol.fileName;
				spiralSymbol.volume = 0.6f;
				spiralSymbol.maxVolume = spiralSymbol.volume;
				spiralSymbol.loop = false;
				spiralSymbol.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return spiralSymbol; 
		}
	}
	
	/// <summary>
	/// Cooldown ready sound from "SymbolPower/meter_full". PowerUpCooldownReady uses a separate
	/// file with a _powerup suffix.
	/// </summary>
	private Soldevia.AudioClipSettings symbolCooldownReady = null;
	public Soldevia.AudioClipSettings SymbolCooldownReady
	{
		get{ 
			if (symbolCooldownReady == null) {
				symbolCooldownReady = new Soldevia.AudioClipSettings();
				symbolCooldownReady.fileName = "meter_full";
				symbolCooldownReady.fullPath = "SymbolPower/" + symbolCooldownReady.fileName;
				symbolCooldownReady.volume = 0.5f;
				symbolCooldownReady.maxVolume = symbolCooldownReady.volume;
				symbolCooldownReady.loop = false;
				symbolCooldownReady.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return symbolCooldownReady; 
		}
	}
	
	/// <summary>
	/// Symbol pickup sound at volume 0.7.
	/// </summary>
	private Soldevia.AudioClipSettings symbolCollected = null;
	public Soldevia.AudioClipSettings SymbolCollected
	{
		get{ 
			if (symbolCollected == null) {
				symbolCollected = new Soldevia.AudioClipSettings();
				symbolCollected.fileName = "Symbol_Collect_001";
				symbolCollected.fullPath = "SymbolPower/" + symbolCollected.fileName;
				symbolCollected.volume = 0.7f;
				symbolCollected.maxVolume = symbolCollected.volume;
				symbolCollected.loop = false;
				symbolCollected.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return symbolCollected; 
		}
	}
	

#endregion

#region Background

	/// <summary>
	/// Unlike most backing fields, the theme fields have no explicit null initializer. Reference
	/// fields still start null, so the lazy check works the same way.
	/// </summary>
	private Soldevia.AudioClipSettings spiralwaysTheme;
	/// <summary>
	/// Main theme: looped, of type BackgroundMusic, with volume and maxVolume both 0.5. Every other
	/// theme starts at volume 0, so this is the only one whose starting volume is above zero. It is
	/// public and also listed in the music table.
	/// </summary>
	public Soldevia.AudioClipSettings SpiralwaysTheme
	{
		get{ 
			if (spiralwaysTheme == null) {
				spiralwaysTheme = new Soldevia.AudioClipSettings();
				spiralwaysTheme.fileName = "SpiralwaysTheme";
				spiralwaysTheme.fullPath = "Background/" + spiralwaysTheme.fileName;
				spiralwaysTheme.volume = 0.5f;
				spiralwaysTheme.maxVolume = spiralwaysTheme.volume;
				spiralwaysTheme.loop = true;
				spiralwaysTheme.type = Soldevia.AudioClipSettings.Type.BackgroundMusic;
			}
			return spiralwaysTheme; 
		}
	}

	/// <summary>
	/// Backing field for the nature theme, filled on first read.
	/// </summary>
	private Soldevia.AudioClipSettings japanNatureTheme;
	/// <summary>
	/// Apart from the main and encounter themes, the music getters are private, so callers reach
	/// them through ClipByBackgroundMusicName. This theme starts at volume 0 with maxVolume 0.3, so
	/// its starting level and its ceiling are set separately instead of copied.
	/// </summary>
	private Soldevia.AudioClipSettings JapanNatureTheme
	{
		get{ 
			if (japanNatureTheme == null) {
				japanNatureTheme = new Soldevia.AudioClipSettings();
				japanNatureTheme.fileName = "JapanNature";
				japanNatureTheme.fullPath = "Background/" + japanNatureTheme.fileName;
				japanNatureTheme.loop = true;
				japanNatureTheme.volume = 0.0f;
				japanNatureTheme.maxVolume = 0.3f;
				japanNatureTheme.type = Soldevia.AudioClipSettings.Type.BackgroundMusic;
			}
			return japanNatureTheme; 
		}
	}

	/// <summary>
	/// Backing field for the garden theme.
	/// </summary>
	private Soldevia.AudioClipSettings japanGardenTheme;
	/// <summary>
	/// Garden theme: looped, starting at 0 with a ceiling of 0.3.
	/// </summary>
	private Soldevia.AudioClipSettings JapanGardenTheme
	{
		get{ 
			if (japanGardenTheme == null) {
				japanGardenTheme = new Soldevia.AudioClipSettings();
				japanGardenTheme.fileName = "JapanGarden";
				japanGardenTheme.fullPath = "Background/" + japanGardenTheme.fileName;
				japanGardenTheme.loop = true;
				japanGardenTheme.volume = 0.0f;
				japanGardenTheme.maxVolume = 0.3f;
				japanGardenTheme.type = Soldevia.AudioClipSettings.Type.BackgroundMusic;
			}
			return japanGardenTheme; 
		}
	}

	/// <summary>
	/// Backing field for the temple theme.
	/// </summary>
	private Soldevia.AudioClipSettings japanTempleTheme;
	/// <summary>
	/// Temple theme, with the same 0 start and 0.3 ceiling.
	/// </summary>
	private Soldevia.AudioClipSettings JapanTempleTheme
	{
		get{ 
			if (japanTempleTheme == null) {
				japanTempleTheme = new Soldevia.AudioClipSettings();
				japanTempleTheme.fileName = "JapanTemple";
				japanTempleTheme.fullPath = "Background/" + japanTempleTheme.fileName;
				japanTempleTheme.loop = true;
				japanTempleTheme.volume = 0.0f;
				japanTempleTheme.maxVolume = 0.3f;
				japanTempleTheme.type = Soldevia.AudioClipSettings.Type.BackgroundMusic;
			}
			return japanTempleTheme; 
		}
	}

	/// <summary>
	/// Backing field for the water theme.
	/// </summary>
	private Soldevia.AudioClipSettings japanWaterTheme;
	/// <summary>
	/// Water theme, with the same 0 start and 0.3 ceiling.
	/// </summary>
	private Soldevia.AudioClipSettings JapanWaterTheme
	{
		get{ 
			if (japanWaterTheme == null) {
				japanWaterTheme = new Soldevia.AudioClipSettings();
				japanWaterTheme.fileName = "JapanWater";
				japanWaterTheme.fullPath = "Background/" + japanWaterTheme.fileName;
				japanWaterTheme.loop = true;
				japanWaterTheme.volume = 0.0f;
				japanWaterTheme.maxVolume = 0.3f;
				japanWaterTheme.type = Soldevia.AudioClipSettings.Type.BackgroundMusic;
			}
			return japanWaterTheme; 
		}
	}

	/// <summary>
	/// Backing field for the dream theme.
	/// </summary>
	private Soldevia.AudioClipSettings japanDreamTheme;
	/// <summary>
	/// Dream theme. Its ceiling of 0.2 is lower than the 0.3 of the other Japan themes.
	/// </summary>
	private Soldevia.AudioClipSettings JapanDreamTheme
	{
		get{ 
			if (japanDreamTheme == null) {
				japanDreamTheme = new Soldevia.AudioClipSettings();
				japanDreamTheme.fileName = "JapanDream";
				japanDreamTheme.fullPath = "Background/" + japanDreamTheme.fileName;
				japanDreamTheme.loop = true;
				japanDreamTheme.volume = 0.0f;
				japanDreamTheme.maxVolume = 0.2f;
				japanDreamTheme.type = Soldevia.AudioClipSettings.Type.BackgroundMusic;
			}
			return japanDreamTheme; 
		}
	}

	/// <summary>
	/// Backing field for ChallengeEncounterTheme, despite its shorter name.
	/// </summary>
	private Soldevia.AudioClipSettings encounterTheme;
	/// <summary>
	/// Challenge encounter music. It is public and also listed in the music table under
	/// "ChallengeEncounter", and both routes return the same object.
	/// </summary>
	public Soldevia.AudioClipSettings ChallengeEncounterTheme
	{
		get{ 
			if (encounterTheme == null) {
				encounterTheme = new Soldevia.AudioClipSettings();
				encounterTheme.fileName = "ChallengeEncounter";
				encounterTheme.fullPath = "Background/" + encounterTheme.fileName;
				encounterTheme.loop = true;
				encounterTheme.volume = 0.0f;
				encounterTheme.maxVolume = 0.3f;
				encounterTheme.type = Soldevia.AudioClipSettings.Type.BackgroundMusic;
			}
			return encounterTheme; 
		}
	}
	
	/// <summary>
	/// Backing field for the communal encounter theme.
	/// </summary>
	private Soldevia.AudioClipSettings communalEncounterTheme;
	/// <summary>
	/// Communal encounter music: looped, starting at 0 with a ceiling of 0.2. It is reachable both
	/// here and through the music table.
	/// </summary>
	public Soldevia.AudioClipSettings CommunalEncounterTheme
	{
		get{ 
			if (communalEncounterTheme == null) {
				communalEncounterTheme = new Soldevia.AudioClipSettings();
				communalEncounterTheme.fileName = "CommunalEncounter";
				communalEncounterTheme.fullPath = "Background/" + communalEncounterTheme.fileName;
				communalEncounterTheme.loop = true;
				communalEncounterTheme.volume = 0.0f;
				communalEncounterTheme.maxVolume = 0.2f;
				communalEncounterTheme.type = Soldevia.AudioClipSettings.Type.BackgroundMusic;
			}
			return communalEncounterTheme; 
		}
	}
	
	#endregion

#region PowerUp

	/// <summary>
	/// Power-up sounds use the "PowerUp/" prefix unless noted otherwise.
	/// </summary>
	private Soldevia.AudioClipSettings flashFreeze = null;
	/// <summary>
	/// Loads "PowerUp/Flashfreeze" at volume 0.8; the file name has a lowercase f.
	/// </summary>
	public Soldevia.AudioClipSettings FlashFreeze
	{
		get{ 
			if (flashFreeze == null) {
				flashFreeze = new Soldevia.AudioClipSettings();
				flashFreeze.fileName = "Flashfreeze";
				flashFreeze.fullPath = "PowerUp/" + flashFreeze.fileName;
				flashFreeze.volume = 0.8f;
				flashFreeze.maxVolume = flashFreeze.volume;
				flashFreeze.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return flashFreeze; 
		}
	}

	private Soldevia.AudioClipSettings flashFreezeShatter = null;
	/// <summary>
	/// Shatter sound for the freeze, at volume 0.8.
	/// </summary>
	public Soldevia.AudioClipSettings FlashFreezeShatter
	{
		get{ 
			if (flashFreezeShatter == null) {
				flashFreezeShatter = new Soldevia.AudioClipSettings();
				flashFreezeShatter.fileName = "FlashfreezeShatter";
				flashFreezeShatter.fullPath = "PowerUp/" + flashFreezeShatter.fileName;
				flashFreezeShatter.volume = 0.8f;
				flashFreezeShatter.maxVolume = flashFreezeShatter.volume;
				flashFreezeShatter.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return flashFreezeShatter; 
		}
	}

	private Soldevia.AudioClipSettings ghostform = null;
	/// <summary>
	/// Ghostform sound, quieter than its neighbours at 0.2.
	/// </summary>
	public Soldevia.AudioClipSettings Ghostform
	{
		get{ 
			if (ghostform == null) {
				ghostform = new Soldevia.AudioClipSettings();
				ghostform.fileName = "Ghostform";
				ghostform.fullPath = "PowerUp/" + ghostform.fileName;
				ghostform.volume = 0.2f;
				ghostform.maxVolume = ghostform.volume;
				ghostform.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return ghostform; 
		}
	}
	
	private Soldevia.AudioClipSettings wingedLeap = null;
	/// <summary>
	/// Winged leap start sound, at volume 0.8.
	/// </summary>
	public Soldevia.AudioClipSettings WingedLeap
	{
		get{ 
			if (wingedLeap == null) {
				wingedLeap = new Soldevia.AudioClipSettings();
				wingedLeap.fileName = "WingedLeap";
				wingedLeap.fullPath = "PowerUp/" + wingedLeap.fileName;
				wingedLeap.volume = 0.8f;
				wingedLeap.maxVolume = wingedLeap.volume;
				wingedLeap.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return wingedLeap; 
		}
	}

	private Soldevia.AudioClipSettings wingedLeapLanding = null;
	/// <summary>
	/// Landing sound at volume 1.0, the loudest value set among the power-up clips.
	/// </summary>
	public Soldevia.AudioClipSettings WingedLeapLanding
	{
		get{ 
			if (wingedLeapLanding == null) {
				wingedLeapLanding = new Soldevia.AudioClipSettings();
				wingedLeapLanding.fileName = "WingedLeapLanding";
				wingedLeapLanding.fullPath = "PowerUp/" + wingedLeapLanding.fileName;
				wingedLeapLanding.volume = 1.0f;
				wingedLeapLanding.maxVolume = wingedLeapLanding.volume;
				wingedLeapLanding.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return wingedLeapLanding; 
		}
	}

	private Soldevia.AudioClipSettings mythionMagnet = null;
	/// <summary>
	/// Magnet sound, at volume 0.8.
	/// </summary>
	public Soldevia.AudioClipSettings MythionMagnet
	{
		get{ 
			if (mythionMagnet == null) {
				mythionMagnet = new Soldevia.AudioClipSettings();
				mythionMagnet.fileName = "MythionMagnet";
				mythionMagnet.fullPath = "PowerUp/" + mythionMagnet.fileName;
				mythionMagnet.volume = 0.8f;
				mythionMagnet.maxVolume = mythionMagnet.volume;
				mythionMagnet.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return mythionMagnet; 
		}
	}

	private Soldevia.AudioClipSettings mythionStormCollect = null;
	/// <summary>
	/// Storm collect sound, at volume 0.8.
	/// </summary>
	public Soldevia.AudioClipSettings MythionStormCollect
	{
		get{ 
			if (mythionStormCollect == null) {
				mythionStormCollect = new Soldevia.AudioClipSettings();
				mythionStormCollect.fileName = "MythionStormCollect";
				mythionStormCollect.fullPath = "PowerUp/" + mythionStormCollect.fileName;
				mythionStormCollect.volume = 0.8f;
				mythionStormCollect.maxVolume = mythionStormCollect.volume;
				mythionStormCollect.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return mythionStormCollect; 
		}
	}
	
	private Soldevia.AudioClipSettings spiralCollect = null;
	/// <summary>
	/// Spiral collect sound. It sits with the power-ups but loads from
	/// "SymbolPower/Spiralway_collect_002".
	/// </summary>
	public Soldevia.AudioClipSettings SpiralCollect
	{
		get{ 
			if (spiralCollect == null) {
				spiralCollect = new Soldevia.AudioClipSettings();
				spiralCollect.fileName = "Spiralway_collect_002";
				spiralCollect.fullPath = "SymbolPower/" + spiralCollect.fileName;
				spiralCollect.volume = 0.8f;
				spiralCollect.maxVolume = spiralCollect.volume;
				spiralCollect.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return spiralCollect; 
		}
	}

	private Soldevia.AudioClipSettings artifactCollect = null;
	/// <summary>
	/// Artifact pickup sound. It sits with the power-ups but loads from the "Misc/" folder.
	/// </summary>
	public Soldevia.AudioClipSettings ArtifactCollect
	{
		get{ 
			if (artifactCollect == null) {
				artifactCollect = new Soldevia.AudioClipSettings();
				artifactCollect.fileName = "Artifact_001";
				artifactCollect.fullPath = "Misc/" + artifactCollect.fileName;
				artifactCollect.volume = 0.8f;
				artifactCollect.maxVolume = artifactCollect.volume;
				artifactCollect.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return artifactCollect; 
		}
	}

	private Soldevia.AudioClipSettings mythionStormAction = null;
	/// <summary>
	/// Storm action sound, at volume 0.8.
	/// </summary>
	public Soldevia.AudioClipSettings MythionStormAction
	{
		get{ 
			if (mythionStormAction == null) {
				mythionStormAction = new Soldevia.AudioClipSettings();
				mythionStormAction.fileName = "MythionStormAction";
				mythionStormAction.fullPath = "PowerUp/" + mythionStormAction.fileName;
				mythionStormAction.volume = 0.8f;
				mythionStormAction.maxVolume = mythionStormAction.volume;
				mythionStormAction.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return mythionStormAction; 
		}
	}
	
	/// <summary>
	/// Like the theme fields, the pickup fields have no explicit initializer and start null.
	/// </summary>
	private Soldevia.AudioClipSettings[] powerUpCollects;
	/// <summary>
	/// Pool of two pickup variants; each read returns PowerUpCollect1 or PowerUpCollect2 at random.
	/// </summary>
	public Soldevia.AudioClipSettings PowerUpCollect
	{
		get{ 
			if (powerUpCollects == null) {
				powerUpCollects = new Soldevia.AudioClipSettings[2];
				powerUpCollects [0] = PowerUpCollect1;
				powerUpCollects [1] = PowerUpCollect2;
			}
			return powerUpCollects[Random.Range(0, powerUpCollects.Length)]; 
		}
	}
	
	/// <summary>
	/// Backing field for the first pickup variant.
	/// </summary>
	private Soldevia.AudioClipSettings powerUpCollect1;
	/// <summary>
	/// First pickup variant, at volume 0.5.
	/// </summary>
	private Soldevia.AudioClipSettings PowerUpCollect1
	{
		get{ 
			if (powerUpCollect1 == null) {
				powerUpCollect1 = new Soldevia.AudioClipSettings();
				powerUpCollect1.fileName = "PowerUpCollect1";
				powerUpCollect1.fullPath = "PowerUp/" + powerUpCollect1.fileName;
				powerUpCollect1.volume = 0.5f;
				powerUpCollect1.maxVolume = powerUpCollect1.volume;
				powerUpCollect1.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return powerUpCollect1;
		}
	}
	
	/// <summary>
	/// Backing field for the second pickup variant.
	/// </summary>
	private Soldevia.AudioClipSettings powerUpCollect2;
	/// <summary>
	/// Second pickup variant, with fullPath "PowerUp/PowerUpCollect2" at the same volume.
	/// </summary>
	private Soldevia.AudioClipSettings PowerUpCollect2
	{
		get{ 
			if (powerUpCollect2 == null) {
				powerUpCollect2 = new Soldevia.AudioClipSettings();
				powerUpCollect2.fileName = "PowerUpCollect2";
				powerUpCollect2.fullPath = "PowerUp/" + powerUpCollect2.fileName;
				powerUpCollect2.volume = 0.5f;
				powerUpCollect2.maxVolume = powerUpCollect2.volume;
				powerUpCollect2.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return powerUpCollect2;
		}
	}

	private Soldevia.AudioClipSettings powerUpCooldownReady = null;
	/// <summary>
	/// Power-up cooldown ready sound, at volume 0.5 with loop false.
	/// </summary>
	public Soldevia.AudioClipSettings PowerUpCooldownReady
	{
		get{ 
			if (powerUpCooldownReady == null) {
				powerUpCooldownReady = new Soldevia.AudioClipSettings();
				powerUpCooldownReady.fileName = "meter_full_powerup";
				powerUpCooldownReady.fullPath = "PowerUp/" + powerUpCooldownReady.fileName;
				powerUpCooldownReady.volume = 0.5f;
				powerUpCooldownReady.maxVolume = powerUpCooldownReady.volume;
				powerUpCooldownReady.loop = false;
				powerUpCooldownReady.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return powerUpCooldownReady; 
		}
	}

#endregion
	
#region Misc

	/// <summary>
	/// Misc clips use the "Misc/" prefix.
	/// </summary>
	private Soldevia.AudioClipSettings templeDoor = null;
	/// <summary>
	/// Door sound. It sets no volume, so it keeps the type's default.
	/// </summary>
	public Soldevia.AudioClipSettings TempleDoor
	{
		get{ 
			if (templeDoor == null) {
				templeDoor = new Soldevia.AudioClipSettings();
				templeDoor.fileName = "TempleDoorOpen";
				templeDoor.fullPath = "Misc/" + templeDoor.fileName;
				templeDoor.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return templeDoor; 
		}
	}
	
	/// <summary>
	/// The backing field is named smashable while the getter is SmashableObstacle.
	/// </summary>
	private Soldevia.AudioClipSettings smashable = null;
	/// <summary>
	/// Smashable obstacle sound at default volume.
	/// </summary>
	public Soldevia.AudioClipSettings SmashableObstacle
	{
		get{ 
			if (smashable == null) {
				smashable = new Soldevia.AudioClipSettings();
				smashable.fileName = "SmashableObstacle";
				smashable.fullPath = "Misc/" + smashable.fileName;
				smashable.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return smashable; 
		}
	}
	
	private Soldevia.AudioClipSettings lowObstacleDestroy = null;
	/// <summary>
	/// Low obstacle destroy sound, at volume 0.5.
	/// </summary>
	public Soldevia.AudioClipSettings LowObstacleDestroy
	{
		get{ 
			if (lowObstacleDestroy == null) {
				lowObstacleDestroy = new Soldevia.AudioClipSettings();
				lowObstacleDestroy.fileName = "LowObstacleDestroy";
				lowObstacleDestroy.fullPath = "Misc/" + lowObstacleDestroy.fileName;
				lowObstacleDestroy.volume = 0.5f;
				lowObstacleDestroy.maxVolume = lowObstacleDestroy.volume;
				lowObstacleDestroy.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return lowObstacleDestroy; 
		}
	}

	private Soldevia.AudioClipSettings mythionCollect = null;
	/// <summary>
	/// Mythion pickup at a very low volume of 0.08.
	/// </summary>
	public Soldevia.AudioClipSettings MythionCollect
	{
		get{ 
			if (mythionCollect == null) {
				mythionCollect = new Soldevia.AudioClipSettings();
				mythionCollect.fileName = "MythionCollect";
				mythionCollect.fullPath = "Misc/" + mythionCollect.fileName;
				mythionCollect.volume = 0.08f;
				mythionCollect.maxVolume = mythionCollect.volume;
				mythionCollect.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return mythionCollect; 
		}
	}

	private Soldevia.AudioClipSettings mythionCollectDouble = null;
	/// <summary>
	/// Double pickup at volume 0.1. Its fileName starts with a lowercase letter, unlike the
	/// property name.
	/// </summary>
	public Soldevia.AudioClipSettings MythionCollectDouble
	{
		get{ 
			if (mythionCollectDouble == null) {
				mythionCollectDouble = new Soldevia.AudioClipSettings();
				mythionCollectDouble.fileName = "mythionCollectDouble";
				mythionCollectDouble.fullPath = "Misc/" + mythionCollectDouble.fileName;
				mythionCollectDouble.volume = 0.1f;
				mythionCollectDouble.maxVolume = mythionCollectDouble.volume;
				mythionCollectDouble.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return mythionCollectDouble; 
		}
	}
	
	private Soldevia.AudioClipSettings mythionRewardLevelEndHigh = null;
	/// <summary>
	/// The high, mid and low reward clips share volume 0.5 and differ only in file.
	/// </summary>
	public Soldevia.AudioClipSettings MythionRewardLevelEndHigh
	{
		get{ 
			if (mythionRewardLevelEndHigh == null) {
				mythionRewardLevelEndHigh = new Soldevia.AudioClipSettings();
				mythionRewardLevelEndHigh.fileName = "MythionRewardHigh";
				mythionRewardLevelEndHigh.fullPath = "Misc/" + mythionRewardLevelEndHigh.fileName;
				mythionRewardLevelEndHigh.volume = 0.5f;
				mythionRewardLevelEndHigh.maxVolume = mythionRewardLevelEndHigh.volume;
				mythionRewardLevelEndHigh.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return mythionRewardLevelEndHigh; 
		}
	}
	
	private Soldevia.AudioClipSettings mythionRewardLevelEndMid = null;
	/// <summary>
	/// Mid reward clip, with fullPath "Misc/MythionRewardMid".
	/// </summary>
	public Soldevia.AudioClipSettings MythionRewardLevelEndMid
	{
		get{ 
			if (mythionRewardLevelEndMid == null) {
				mythionRewardLevelEndMid = new Soldevia.AudioClipSettings();
				mythionRewardLevelEndMid.fileName = "MythionRewardMid";
				mythionRewardLevelEndMid.fullPath = "Misc/" + mythionRewardLevelEndMid.fileName;
				mythionRewardLevelEndMid.volume = 0.5f;
				mythionRewardLevelEndMid.maxVolume = mythionRewardLevelEndMid.volume;
				mythionRewardLevelEndMid.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return mythionRewardLevelEndMid; 
		}
	}
	
	private Soldevia.AudioClipSettings mythionRewardLevelEndLow = null;
	/// <summary>
	/// Low reward clip, with fullPath "Misc/MythionRewardLow".
	/// </summary>
	public Soldevia.AudioClipSettings MythionRewardLevelEndLow
	{
		get{ 
			if (mythionRewardLevelEndLow == null) {
				mythionRewardLevelEndLow = new Soldevia.AudioClipSettings();
				mythionRewardLevelEndLow.fileName = "MythionRewardLow";
				mythionRewardLevelEndLow.fullPath = "Misc/" + mythionRewardLevelEndLow.fileName;
				mythionRewardLevelEndLow.volume = 0.5f;
				mythionRewardLevelEndLow.maxVolume = mythionRewardLevelEndLow.volume;
				mythionRewardLevelEndLow.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return mythionRewardLevelEndLow; 
		}
	}

	private Soldevia.AudioClipSettings storyFragmentCollect = null;
	/// <summary>
	/// Story fragment pickup, at volume 0.3.
	/// </summary>
	public Soldevia.AudioClipSettings StoryFragmentCollect
	{
		get{ 
			if (storyFragmentCollect == null) {
				storyFragmentCollect = new Soldevia.AudioClipSettings();
				storyFragmentCollect.fileName = "StoryFragmentCollect";
				storyFragmentCollect.fullPath = "Misc/" + storyFragmentCollect.fileName;
				storyFragmentCollect.volume = 0.3f;
				storyFragmentCollect.maxVolume = storyFragmentCollect.volume;
				storyFragmentCollect.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return storyFragmentCollect; 
		}
	}
	
	private Soldevia.AudioClipSettings storyFragmentCollectDouble = null;
	/// <summary>
	/// Double story fragment pickup, at volume 0.8.
	/// </summary>
	public Soldevia.AudioClipSettings StoryFragmentCollectDouble
	{
		get{ 
			if (storyFragmentCollectDouble == null) {
				storyFragmentCollectDouble = new Soldevia.AudioClipSettings();
				storyFragmentCollectDouble.fileName = "Double_storyfragment_001";
				storyFragmentCollectDouble.fullPath = "Misc/" + storyFragmentCollectDouble.fileName;
				storyFragmentCollectDouble.volume = 0.8f;
				storyFragmentCollectDouble.maxVolume = storyFragmentCollectDouble.volume;
				storyFragmentCollectDouble.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return storyFragmentCollectDouble; 
		}
	}

	private Soldevia.AudioClipSettings itemPurchase = null;
	/// <summary>
	/// Item purchase sound. It and CurrencyPurchase load the same "Misc/Purchase_002" file with
	/// identical settings, but as two separate objects, so editing one leaves the other unchanged.
	/// </summary>
	public Soldevia.AudioClipSettings ItemPurchase
	{
		get{ 
			if (itemPurchase == null) {
				itemPurchase = new Soldevia.AudioClipSettings();
				itemPurchase.fileName = "Purchase_002";
				itemPurchase.fullPath = "Misc/" + itemPurchase.fileName;
				itemPurchase.volume = 0.3f;
				itemPurchase.maxVolume = itemPurchase.volume;
				itemPurchase.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return itemPurchase; 
		}
	}

	private Soldevia.AudioClipSettings currencyPurchase = null;
	/// <summary>
	/// Currency purchase: the same file and settings as ItemPurchase, held in its own object.
	/// </summary>
	public Soldevia.AudioClipSettings CurrencyPurchase
	{
		get{ 
			if (currencyPurchase == null) {
				currencyPurchase = new Soldevia.AudioClipSettings();
				currencyPurchase.fileName = "Purchase_002";
				currencyPurchase.fullPath = "Misc/" + currencyPurchase.fileName;
				currencyPurchase.volume = 0.3f;
				currencyPurchase.maxVolume = currencyPurchase.volume;
				currencyPurchase.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return currencyPurchase; 
		}
	}

	private Soldevia.AudioClipSettings mythionBundleCollect = null;
	/// <summary>
	/// Bundle pickup, at volume 0.1.
	/// </summary>
	public Soldevia.AudioClipSettings MythionBundleCollect
	{
		get{ 
			if (mythionBundleCollect == null) {
				mythionBundleCollect = new Soldevia.AudioClipSettings();
				mythionBundleCollect.fileName = "MythionBundleCollect";
				mythionBundleCollect.fullPath = "Misc/" + mythionBundleCollect.fileName;
				mythionBundleCollect.volume = 0.1f;
				mythionBundleCollect.maxVolume = mythionBundleCollect.volume;
				mythionBundleCollect.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return mythionBundleCollect; 
		}
	}

	/// <summary>
	/// The backing field is all lowercase while the getter is ChallengeNew.
	/// </summary>
	private Soldevia.AudioClipSettings challengenew = null;
	/// <summary>
	/// New challenge sound, at volume 0.3.
	/// </summary>
	public Soldevia.AudioClipSettings ChallengeNew
	{
		get{ 
			if (challengenew == null) {
				challengenew = new Soldevia.AudioClipSettings();
				challengenew.fileName = "ChallengeNew";
				challengenew.fullPath = "Misc/" + challengenew.fileName;
				challengenew.volume = 0.3f;
				challengenew.maxVolume = challengenew.volume;
				challengenew.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return challengenew; 
		}
	}

	private Soldevia.AudioClipSettings challengeCompleted = null;
	/// <summary>
	/// Challenge complete sound, at volume 0.6.
	/// </summary>
	public Soldevia.AudioClipSettings ChallengeCompleted
	{
		get{ 
			if (challengeCompleted == null) {
				challengeCompleted = new Soldevia.AudioClipSettings();
				challengeCompleted.fileName = "Challenge_Complete_005";
				challengeCompleted.fullPath = "Misc/" + challengeCompleted.fileName;
				challengeCompleted.volume = 0.6f;
				challengeCompleted.maxVolume = challengeCompleted.volume;
				challengeCompleted.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return challengeCompleted; 
		}
	}

	private Soldevia.AudioClipSettings unlockLevel = null;
	/// <summary>
	/// Level unlock sound, at volume 0.6.
	/// </summary>
	public Soldevia.AudioClipSettings UnlockLevel
	{
		get{ 
			if (unlockLevel == null) {
				unlockLevel = new Soldevia.AudioClipSettings();
				unlockLevel.fileName = "UnlockLevel";
				unlockLevel.fullPath = "Misc/" + unlockLevel.fileName;
				unlockLevel.volume = 0.6f;
				unlockLevel.maxVolume = unlockLevel.volume;
				unlockLevel.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return unlockLevel; 
		}
	}

	private Soldevia.AudioClipSettings gateFix = null;
	/// <summary>
	/// Gate fix sound, at volume 0.3.
	/// </summary>
	public Soldevia.AudioClipSettings GateFix
	{
		get{ 
			if (gateFix == null) {
				gateFix = new Soldevia.AudioClipSettings();
				gateFix.fileName = "GateFix";
				gateFix.fullPath = "Misc/" + gateFix.fileName;
				gateFix.volume = 0.3f;
				gateFix.maxVolume = gateFix.volume;
				gateFix.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return gateFix; 
		}
	}
	
	private Soldevia.AudioClipSettings storyPieceUnlocked = null;
	/// <summary>
	/// Story piece unlock sound, at volume 0.5.
	/// </summary>
	public Soldevia.AudioClipSettings StoryPieceUnlocked
	{
		get{ 
			if (storyPieceUnlocked == null) {
				storyPieceUnlocked = new Soldevia.AudioClipSettings();
				storyPieceUnlocked.fileName = "StoryPieceUnlocked";
				storyPieceUnlocked.fullPath = "Misc/" + storyPieceUnlocked.fileName;
				storyPieceUnlocked.volume = 0.5f;
				storyPieceUnlocked.maxVolume = storyPieceUnlocked.volume;
				storyPieceUnlocked.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return storyPieceUnlocked; 
		}
	}
	
	private Soldevia.AudioClipSettings buttonClick = null;
	/// <summary>
	/// Button click from "Misc/button_002", at volume 0.3.
	/// </summary>
	public Soldevia.AudioClipSettings ButtonClick
	{
		get{ 
			if (buttonClick == null) {
				buttonClick = new Soldevia.AudioClipSettings();
				buttonClick.fileName = "button_002";
				buttonClick.fullPath = "Misc/" + buttonClick.fileName;
				buttonClick.volume = 0.3f;
				buttonClick.maxVolume = buttonClick.volume;
				buttonClick.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return buttonClick; 
		}
	}

	private Soldevia.AudioClipSettings logoSound = null;
	/// <summary>
	/// Logo sound, at volume 0.3.
	/// </summary>
	public Soldevia.AudioClipSettings LogoSound
	{
		get{ 
			if (logoSound == null) {
				logoSound = new Soldevia.AudioClipSettings();
				logoSound.fileName = "Spiralwayslogo_001";
				logoSound.fullPath = "Misc/" + logoSound.fileName;
				logoSound.volume = 0.3f;
				logoSound.maxVolume = logoSound.volume;
				logoSound.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return logoSound; 
		}
	}

	/// <summary>
	/// Pool of seven variants, the largest pool here.
	/// </summary>
	private Soldevia.AudioClipSettings[] georgePoke = null;
	/// <summary>
	/// Random.Range(0, 7) picks an index from 0 to 6 with equal odds, so each variant comes up
	/// about one read in seven.
	/// </summary>
	public Soldevia.AudioClipSettings GeorgePoke
	{
		get{ 
			if (georgePoke == null) {
				georgePoke = new Soldevia.AudioClipSettings[7];
				georgePoke [0] = GeorgePoke1;
				georgePoke [1] = GeorgePoke2;
				georgePoke [2] = GeorgePoke3;
				georgePoke [3] = GeorgePoke4;
				georgePoke [4] = GeorgePoke5;
				georgePoke [5] = GeorgePoke6;
				georgePoke [6] = GeorgePoke7;
			}
			return georgePoke[Random.Range(0, georgePoke.Length)]; 
		}
	}
	
	/// <summary>
	/// Variant 1 of 7, at volume 0.5. The next six differ only in the numbered suffix of the file
	/// name.
	/// </summary>
	private Soldevia.AudioClipSettings georgePoke1 = null;
	private Soldevia.AudioClipSettings GeorgePoke1
	{
		get{ 
			if (georgePoke1 == null) {
				georgePoke1 = new Soldevia.AudioClipSettings();
				georgePoke1.fileName = "george_001";
				georgePoke1.fullPath = "Misc/" + georgePoke1.fileName;
				georgePoke1.volume = 0.5f;
				georgePoke1.maxVolume = georgePoke1.volume;
				georgePoke1.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return georgePoke1; 
		}
	}
	
	/// <summary>
	/// Variant 2, with file suffix 002.
	/// </summary>
	private Soldevia.AudioClipSettings georgePoke2 = null;
	private Soldevia.AudioClipSettings GeorgePoke2
	{
		get{ 
			if (georgePoke2 == null) {
				georgePoke2 = new Soldevia.AudioClipSettings();
				georgePoke2.fileName = "george_002";
				georgePoke2.fullPath = "Misc/" + georgePoke2.fileName;
				georgePoke2.volume = 0.5f;
				georgePoke2.maxVolume = georgePoke2.volume;
				georgePoke2.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return georgePoke2; 
		}
	}
	
	/// <summary>
	/// Variant 3, with file suffix 003.
	/// </summary>
	private Soldevia.AudioClipSettings georgePoke3 = null;
	private Soldevia.AudioClipSettings GeorgePoke3
	{
		get{ 
			if (georgePoke3 == null) {
				georgePoke3 = new Soldevia.AudioClipSettings();
				georgePoke3.fileName = "george_003";
				georgePoke3.fullPath = "Misc/" + georgePoke3.fileName;
				georgePoke3.volume = 0.5f;
				georgePoke3.maxVolume = georgePoke3.volume;
				georgePoke3.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return georgePoke3; 
		}
	}
	
	/// <summary>
	/// Variant 4, with file suffix 004.
	/// </summary>
	private Soldevia.AudioClipSettings georgePoke4 = null;
	private Soldevia.AudioClipSettings GeorgePoke4
	{
		get{ 
			if (georgePoke4 == null) {
				georgePoke4 = new Soldevia.AudioClipSettings();
				georgePoke4.fileName = "george_004";
				georgePoke4.fullPath = "Misc/" + georgePoke4.fileName;
				georgePoke4.volume = 0.5f;
				georgePoke4.maxVolume = georgePoke4.volume;
				georgePoke4.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return georgePoke4; 
		}
	}
	
	/// <summary>
	/// Variant 5, with file suffix 005.
	/// </summary>
	private Soldevia.AudioClipSettings georgePoke5 = null;
	private Soldevia.AudioClipSettings GeorgePoke5
	{
		get{ 
			if (georgePoke5 == null) {
				georgePoke5 = new Soldevia.AudioClipSettings();
				georgePoke5.fileName = "george_005";
				georgePoke5.fullPath = "Misc/" + georgePoke5.fileName;
				georgePoke5.volume = 0.5f;
				georgePoke5.maxVolume = georgePoke5.volume;
				georgePoke5.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return georgePoke5; 
		}
	}
	
	/// <summary>
	/// Variant 6, with file suffix 006.
	/// </summary>
	private Soldevia.AudioClipSettings georgePoke6 = null;
	private Soldevia.AudioClipSettings GeorgePoke6
	{
		get{ 
			if (georgePoke6 == null) {
				georgePoke6 = new Soldevia.AudioClipSettings();
				georgePoke6.fileName = "george_006";
				georgePoke6.fullPath = "Misc/" + georgePoke6.fileName;
				georgePoke6.volume = 0.5f;
				georgePoke6.maxVolume = georgePoke6.volume;
				georgePoke6.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return georgePoke6; 
		}
	}
	
	/// <summary>
	/// Variant 7, with file suffix 007; it sits at index 6, the last slot the pool can draw.
	/// </summary>
	private Soldevia.AudioClipSettings georgePoke7 = null;
	private Soldevia.AudioClipSettings GeorgePoke7
	{
		get{ 
			if (georgePoke7 == null) {
				georgePoke7 = new Soldevia.AudioClipSettings();
				georgePoke7.fileName = "george_007";
				georgePoke7.fullPath = "Misc/" + georgePoke7.fileName;
				georgePoke7.volume = 0.5f;
				georgePoke7.maxVolume = georgePoke7.volume;
				georgePoke7.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return georgePoke7; 
		}
	}
	
	private Soldevia.AudioClipSettings caveCrumble = null;
	/// <summary>
	/// Looped Misc sound at full volume 1.0. Its fileName spells Grumble while the property name
	/// says Crumble.
	/// </summary>
	public Soldevia.AudioClipSettings CaveCrumble
	{
		get{ 
			if (caveCrumble == null) {
				caveCrumble = new Soldevia.AudioClipSettings();
				caveCrumble.fileName = "CaveGrumble_001";
				caveCrumble.fullPath = "Misc/" + caveCrumble.fileName;
				caveCrumble.volume = 1.0f;
				caveCrumble.maxVolume = caveCrumble.volume;
				caveCrumble.loop = true;
				caveCrumble.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return caveCrumble; 
		}
	}
	
	private Soldevia.AudioClipSettings introSmashable = null;
	/// <summary>
	/// Intro smashable sound, at volume 1.0.
	/// </summary>
	public Soldevia.AudioClipSettings IntroSmashable
	{
		get{ 
			if (introSmashable == null) {
				introSmashable = new Soldevia.AudioClipSettings();
				introSmashable.fileName = "IntroSmashable";
				introSmashable.fullPath = "Misc/" + introSmashable.fileName;
				introSmashable.volume = 1.0f;
				introSmashable.maxVolume = introSmashable.volume;
				introSmashable.type = Soldevia.AudioClipSettings.Type.SoundFx;
			}
			return introSmashable; 
		}
	}

	#endregion
}
