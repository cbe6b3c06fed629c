/*
 * Abstract base that plays sound effects and queued background music through an AudioBank of
 * reusable sources, with fades and mute state. Play looks for a free source for the clip and
 * otherwise creates one in a coroutine. Both paths end in the private Play, which applies the
 * type's mute flag, starts the source, runs the onPlay callback and fades the source in.
 * PlayNextBackgroundMusic makes the head of the music queue the current track and fades out the
 * old one. Init must run first, since it builds the bank and the lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Soldevia
{
	public abstract class AudioManager : MonoBehaviour
	{
		protected bool backgroundMusicMuted;
		protected bool soundFxMuted;

		private AudioBank audioBank;
		/// <summary>
		/// Set from outside; the next Update unmutes music and effects, each still subject to its
		/// own mute flag, and then clears this flag.
		/// </summary>
		public static bool unmuteAudioNextUpdate = false;


		public AudioClipSettings CurrentBackgroundMusic { get; set; }



		/// <summary>
		/// Background music waiting to play; index 0 is the next track.
		/// </summary>
		private List<AudioClipSettings> backgroundMusicsToPlay;
		/// <summary>
		/// Starting a fade removes the source from the opposite list, and each fade loop ends once
		/// its source is no longer in its own list, so a newer fade in the other direction takes
		/// over.
		/// </summary>
		private List<AudioSource> fadingOutList;
		private List<AudioSource> fadingInList;
		/// <summary>
		/// When set, the music queue is cleared each time the loading-screen scene loads.
		/// </summary>
		protected bool ClearBgMusicListOnLevelLoad;

		void Update()
		{
			if (unmuteAudioNextUpdate)
			{
				UnmuteCurrentBackgroundMusic();
				UnmuteAllSoundFx();
				unmuteAudioNextUpdate = false;
			}
		}

		protected void Init (Transform clipBankParent = null) {

			backgroundMusicsToPlay = new List<AudioClipSettings> ();
			fadingInList = new List<AudioSource> ();
			fadingOutList = new List<AudioSource> ();

			if (clipBankParent == null)
				clipBankParent = transform;

			audioBank = new AudioBank (clipBankParent);
		}


		// Some clips need to be loaded first, when they are in our bank and we play them, they are mostly cached anyway
		void CreateAudioAndPlay (AudioClipSettings c, Transform target, System.Action<AudioSource> onPlay)
		{
			StartCoroutine (audioBank.CreateAudio (c, target, source => {

				// Muting is applied as soon as the source exists, so a preloaded clip already has
				// the right mute state.
				if (c.type == AudioClipSettings.Type.BackgroundMusic )
					source.mute = this.backgroundMusicMuted;
				else if (c.type == AudioClipSettings.Type.SoundFx)
					source.mute = this.soundFxMuted;

				// With autoHalt set, the clip is only loaded and nothing else happens. Otherwise a
				// sound effect plays through the normal path, while background music is not
				// started here and onPlay decides what happens next, as AddBackgroundMusicToPlay
				// does.
				if (!c.autoHalt){
					if (c.type == AudioClipSettings.Type.SoundFx)
						Play (c, target, source, onPlay);

					if (onPlay != null)
						onPlay (source);

				}

			}));

		}


		protected void Play (AudioClipSettings clip, Transform target = null, System.Action<AudioSource> onPlay = null)
		{
			// A reused source plays at once; a new one plays once its clip has loaded, which may
			// take later frames.
			AudioSource audio = audioBank.GetFreeAudio (clip);

			if (audio == null) {
				CreateAudioAndPlay (clip, target, onPlay);
			} else {
				Play (clip, target, audio, onPlay);
			}

		} // Play

		void Play (AudioClipSettings clip, Transform target, AudioSource source, System.Action<AudioSource> onPlay)
		{
			AudioFollower audioFollower = source.GetComponent<AudioFollower>();

			// SetTarget ignores null, so a reused source given no new target keeps following its
			// old one.
			if (audioFollower != null)
				audioFollower.SetTarget (target);

			Play (clip, source, onPlay);

		} // Play


		void Play (AudioClipSettings clip, AudioSource source, System.Action<AudioSource> onPlay)
		{
			
			if (clip.type == AudioClipSettings.Type.SoundFx) {
				source.mute = soundFxMuted;
			}
			else if (clip.type == AudioClipSettings.Type.BackgroundMusic) {
				source.mute = backgroundMusicMuted;
			}

			source.Play ();

			if (onPlay != null)
				onPlay (source);

			StartCoroutine (FadeIn (source, clip.maxVolume));

		} // Play



		public void Stop (string sound)
		{

			foreach (AudioSource audio in audioBank.GetAudiosWithName(sound)) {
				audio.Stop ();
			}
		}


		public void StopByTransform (Transform transformToStop)
		{
			AudioSource audio = audioBank.GetClipByTarget (transformToStop);
			if (audio != null) {
				audio.Stop ();
			}
		}
	

		public void StopAllAudio ()
		{

			for (int i = 0; i < audioBank.ClipParent.childCount; i++) {
				audioBank.ClipParent.GetChild (i).GetComponent<AudioSource> ().Stop ();
			}

		}


		public void StopAllSoundFx ()
		{
			var list = audioBank.GetAllClipsOfType(AudioClipSettings.Type.SoundFx);
			foreach (AudioSource clip in list) {
				clip.Stop ();
				
			}
		}


		public void MuteAllSoundFx ()
		{
			var list = audioBank.GetAllClipsOfType(AudioClipSettings.Type.SoundFx);
			foreach (AudioSource clip in list) {
				clip.mute = true;
			}
		}

		public void UnmuteAllSoundFx ()
		{
			var list = audioBank.GetAllClipsOfType(AudioClipSettings.Type.SoundFx);
			foreach (AudioSource clip in list) {
				clip.mute = false || soundFxMuted || InGameGUI.Instance.paused || soundFxMuted;
			}
		}


		public void MuteAllBackgroundMusic ()
		{
			var list = audioBank.GetAllClipsOfType(AudioClipSettings.Type.BackgroundMusic);
			foreach (AudioSource clip in list) {
				clip.mute = true;
			}
		}


		public void UnmuteCurrentBackgroundMusic ()
		{
			var list = audioBank.GetAllClipsOfType(AudioClipSettings.Type.BackgroundMusic);
			foreach (AudioSource clip in list) {
				clip.mute = false || this.backgroundMusicMuted;
			}
		}

		public virtual void ToggleBackgroundMusic (bool enable)
		{
			backgroundMusicMuted = !enable;

			if(enable)
				UnmuteCurrentBackgroundMusic();
			else
				MuteAllBackgroundMusic();
		}

		public virtual void ToggleSoundFx (bool enable)
		{
			soundFxMuted = !enable;
		
			if(enable)
				UnmuteAllSoundFx();
			else
				MuteAllSoundFx();
		}


		// After current background music finishes, next background music will be
		// the FIRST of this list.
		public void AddBackgroundMusicToPlay (AudioClipSettings backgroundMusicClip, bool playInstantly = false)
		{

	

			// The first clip ever added becomes current at once; re-adding the current track while
			// the queue is empty is ignored.
			if (CurrentBackgroundMusic == null) {
				CurrentBackgroundMusic = backgroundMusicClip;
			} else if (CurrentBackgroundMusic.fileName == backgroundMusicClip.fileName && backgroundMusicsToPlay.Count == 0) {
				
				// We are already playing this
				return;
			}


			if(playInstantly)
				backgroundMusicsToPlay.Insert (0, backgroundMusicClip);
			else
				backgroundMusicsToPlay.Add (backgroundMusicClip);

			// A queued clip is only preloaded until PlayNextBackgroundMusic clears autoHalt, while
			// an instant clip plays as soon as its source is found or loaded.
			backgroundMusicClip.autoHalt = !playInstantly;


			AudioSource source = audioBank.GetFreeAudio (backgroundMusicClip);

			if (source == null) {
				// The music is loaded here; for an instant clip the callback then starts it, and
				// for a queued one autoHalt keeps the callback from running.
				CreateAudioAndPlay (backgroundMusicClip, null, (audioSource) => {

					if (playInstantly)
						PlayNextBackgroundMusic ();

				});
			} else if(playInstantly) {

				PlayNextBackgroundMusic();

			}

		} // PlayBackgroundMusic


		public void PlayNextBackgroundMusic ()
		{
			if (backgroundMusicsToPlay.Count < 1) {
				Debug.LogError ("No background music was set to play");
				return;
			}

			AudioClipSettings clip = backgroundMusicsToPlay [0];

			clip.autoHalt = false;
			// Zero volume means that a source created for this clip starts silent and then fades
			// in.
			clip.volume = 0;

			// Looked up by name before CurrentBackgroundMusic is replaced, so the old track's
			// source can still be faded out.
			AudioSource source = audioBank.GetAudioWithName (CurrentBackgroundMusic.fileName);


			if (source != null)
			{
				source.mute = backgroundMusicMuted;

				// Change BG Music (fadeout the old one)
				if (CurrentBackgroundMusic.fileName != clip.fileName)
					StartCoroutine("FadeOut", source);
			}

			CurrentBackgroundMusic = clip;

			Play (clip);
			backgroundMusicsToPlay.RemoveAt (0);

		} // PlayNextBackgroundMusic


		public void ClearBackgroundMusicQueue ()
		{
			backgroundMusicsToPlay.Clear ();
		}



		public void ChangeAllPitchs (float newPitch)
		{
			for (int i = 0; i < audioBank.ClipParent.childCount; i++) {
				// Applies to every child of ClipParent, music and effects alike.
				audioBank.ClipParent.GetChild (i).GetComponent<AudioSource> ().pitch = newPitch;
			}
			
		}

		public void ToggleAllPlay ()
		{
			for (int i = 0; i < audioBank.ClipParent.childCount; i++) {

				AudioSource clip = audioBank.ClipParent.GetChild (i).GetComponent<AudioSource> ();

				// Each source flips on its own: playing ones pause and the others are unpaused, so
				// a mixed set stays mixed.
				if (clip.isPlaying) {
					clip.Pause ();
				} else {
					clip.UnPause ();
				}
			}
			
		}



		// Fading

		IEnumerator FadeIn (AudioSource source, float maxVolume)
		{
			if (source == null)
				yield return null;

			fadingInList.Add (source);

			if (fadingOutList.Contains (source))
				fadingOutList.Remove (source);

			while (source != null && source.volume < maxVolume) {
			
				if (!fadingInList.Contains (source))
					yield break;

				// Rises by 0.2 per second, so going from 0 to 1 takes about 5 seconds.
				source.volume = source.volume + (0.2f * Time.deltaTime);

				yield return Wait.EndOfFrame;
			}

			fadingInList.Remove (source);

			yield return null;
		}


		IEnumerator FadeOut (AudioSource source)
		{
			if (source == null)
				yield return null;

			fadingOutList.Add (source);

			if (fadingInList.Contains (source))
				fadingInList.Remove (source);


			while (source.volume > 0) {

				if (!fadingOutList.Contains (source))
					yield break;
				
				// Falls by 0.15 per second, so going from 1 to 0 takes about 6.7 seconds, after
				// which the source is stopped.
				source.volume = source.volume - (0.15f * Time.deltaTime);

				yield return Wait.EndOfFrame;
			}

			source.Stop ();



			fadingOutList.Remove (source);

			yield return null;
		}





		// AudioListener Volume Manipulation

		public void SetAudioListenerVolume (float newVolume)
		{
			// A newer volume replaces a change still under way, so two changes never pull against each other.
			StopCoroutine ("GarduallyChangeAudioListenerVolume");
			StartCoroutine ("GarduallyChangeAudioListenerVolume", newVolume);
		}


		IEnumerator GarduallyChangeAudioListenerVolume (float newVolume)
		{

			if (newVolume == AudioListener.volume)
				yield break;

			float changeStep;

			// Moves one unit of volume per second toward the target; for example, going from 1 to
			// 0.3 takes about 0.7 seconds. The volume then snaps to the exact value, because the
			// last step can overshoot.
			if (newVolume > AudioListener.volume)
				changeStep = 1;
			else
				changeStep = -1;

			while (true) {

				if (changeStep < 0 && AudioListener.volume <= newVolume)
					break;

				if (changeStep > 0 && AudioListener.volume >= newVolume)
					break;

				AudioListener.volume += changeStep * Time.deltaTime;

				yield return Wait.EndOfFrame;
			}

			AudioListener.volume = newVolume;

			yield return null;
		}


		void OnLevelWasLoaded(int scene)
		{
		
			if(backgroundMusicsToPlay != null && ClearBgMusicListOnLevelLoad && scene == GameSettings.Scenes.LoadingScreen)
				backgroundMusicsToPlay.Clear ();

		}
	}
}
