/*
 * Game-level audio singleton built on the Soldevia base manager, adding saved mute choices and a
 * way to silence enemy sounds. Awake keeps the first instance across scenes and destroys any later
 * copy. Enemy sounds record their clip volume per source, so MuteEnemySounds and
 * RestoreEnemySounds can zero those sources and later put the volumes back.
 */
using System.Collections.Generic;
using Soldevia;

public class AudioManager : Soldevia.AudioManager
{

	public static AudioManager Instance;
	/// <summary>
	/// Maps each enemy AudioSource to the clip volume it was first played at; RestoreEnemySounds
	/// writes these values back.
	/// </summary>
	Dictionary<UnityEngine.AudioSource, float> enemyVolumes;
	// Use this for initialization

	void Awake () {

		if (Instance == null) {
		
			Instance = this;
			// Init must run before any Play call, since it creates the music queue, the fade lists
			// and the clip bank under this object.
			Init();
			ClearBgMusicListOnLevelLoad = true;
			backgroundMusicMuted = PlayerPrefs.MuteBackgroundMusic;
			soundFxMuted = PlayerPrefs.MuteSoundFx;
			enemyVolumes = new Dictionary<UnityEngine.AudioSource, float>();
			DontDestroyOnLoad (gameObject);

		} else {
			
			Destroy (gameObject);
	
		}
	}

	public void AddBackgroundMusicToPlay (string bgMusicClipName, bool playInstantly)
	{
		AddBackgroundMusicToPlay (AudioClipSettingsBank.Instance.ClipByBackgroundMusicName [bgMusicClipName], playInstantly);
	}

	public void Play(AudioClipSettings clip, UnityEngine.Transform target = null, bool enemySound = false)
	{
		if (!enemySound) {
			base.Play (clip, target);
		} else {
			Play (clip, target, (source) =>
			{
				// A reused source keeps the first volume recorded for it.
				if (!enemyVolumes.ContainsKey(source))
				{
					enemyVolumes.Add(source, clip.volume);
				}

				if (ShouldEnemySoundBeMuted())
				{
					source.volume = 0;
				}
			}
			);
		}
	}

	/// <summary>
	/// Muted when no player exists, or while a Flashfreeze or Spiral power-up is active.
	/// </summary>
	private bool ShouldEnemySoundBeMuted()
	{
		if (PlayerController.Instance == null)
		{
			return true;
		}

		var spiralPowerUp = PlayerController.Instance.powerUps.GetActivePowerUp(PowerUp.PowerUpType.Spiral);
		if (PlayerController.Instance.powerUps.activeMajor == PowerUp.PowerUpType.Flashfreeze || (spiralPowerUp != null && spiralPowerUp.powerUpType == PowerUp.PowerUpType.Spiral))
		{
			return true;
		}

		return false;
	}

	public void MuteEnemySounds()
	{
		foreach (var enemySound in enemyVolumes)
		{
			enemySound.Key.volume = 0;
		}
	}

	public void RestoreEnemySounds()
	{
		foreach (var enemySound in enemyVolumes)
		{
			enemySound.Key.volume = enemySound.Value;
		}
	}

	public override void ToggleBackgroundMusic (bool on)
	{
		PlayerPrefs.MuteBackgroundMusic = !on;
		base.ToggleBackgroundMusic (on);
	}

	public override void ToggleSoundFx (bool on)
	{

		PlayerPrefs.MuteSoundFx = !on;
		base.ToggleSoundFx (on);
	}

}
