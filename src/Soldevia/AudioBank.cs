/*
 * Tracks the AudioSources the audio manager creates, each on its own child GameObject of
 * ClipParent named after the clip's fileName. CreateAudio loads the clip from the resource cache
 * or asynchronously from Resources, builds the source and files it under its clip type. The lookup
 * methods find sources by name, by followed target or by type, so they can be reused, stopped or
 * muted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Soldevia;
using UnityEngine;

namespace Soldevia
{
	public class AudioBank
	{
		public Transform ClipParent { get; private set; }
		/// <summary>
		/// Both clip types get an entry at construction, so GetAllClipsOfType can index either one
		/// without a check.
		/// </summary>
		Dictionary<AudioClipSettings.Type, List<AudioSource>> generatedAudio;


		public AudioBank (Transform clipParent)
		{
			
			ClipParent = clipParent;
			generatedAudio = new Dictionary<AudioClipSettings.Type, List<AudioSource>> ();
			generatedAudio [AudioClipSettings.Type.BackgroundMusic] = new List<AudioSource> ();
			generatedAudio [AudioClipSettings.Type.SoundFx] = new List<AudioSource> ();

		} // AudioBank


		public List<AudioSource> GetAllClipsOfType (AudioClipSettings.Type type)
		{

			return generatedAudio [type];
			
		} // GetAllClipsOfType


		/// <summary>
		/// A source is reusable only if its name matches the clip's fileName and its follower has
		/// no target or it is not playing; sources for other clips are never reused.
		/// </summary>
		public AudioSource GetFreeAudio (AudioClipSettings clip)
		{
			if (generatedAudio [clip.type] == null)
				return null;

			foreach (AudioSource audio in generatedAudio[clip.type]) {
				if (audio.gameObject.name.Equals ( clip.fileName ) && (audio.GetComponent<AudioFollower> ().Target == null || !audio.isPlaying))
					return audio;
			}

			return null;
		}



		public List<AudioSource> GetAudiosWithName (string name)
		{
			List<AudioSource> audioList = new List<AudioSource> ();

			// Scans ClipParent's children rather than generatedAudio, so it finds every child with
			// that name whatever its clip type.
			for (int i = 0; i < ClipParent.childCount; i++) {
				if (ClipParent.GetChild (i).name.Equals (name))
					audioList.Add (ClipParent.GetChild (i).GetComponent<AudioSource> ());

			}

			return audioList;
		}

		// It will only return the first matching AudioSource, use GetAudiosWithName to get all matching AudioSources
		public AudioSource GetAudioWithName (string name)
		{

			foreach (Transform audio in ClipParent) {
				if (audio.name.Equals (name))
					return audio.GetComponent<AudioSource> ();
			}

			return null;

		}

		public AudioSource GetClipByTarget (Transform targetTransform)
		{
			for (int i = 0; i < ClipParent.childCount; i++) {
				Transform clipTransform = ClipParent.GetChild (i);

				// Children built by CreateAudio carry an AudioFollower; the first child whose
				// target matches is returned.
				AudioFollower audioFollower = clipTransform.GetComponent<AudioFollower> ();

				if (audioFollower.Target != null) {
					if (audioFollower.Target == targetTransform) {
						return clipTransform.GetComponent<AudioSource> ();
					}
				}
			}
				
			return null;
		}


		protected AudioSource CreateAudio (AudioClipSettings c, UnityEngine.AudioClip clip, Transform target)
		{
			// Using the fileName as GameObject name.
			GameObject soundGameObject = new GameObject (c.fileName);

			// child of Clips GameObject.
			soundGameObject.transform.parent = ClipParent;

			// Adding and setting AudioSource component.
			soundGameObject.AddComponent<AudioSource> ();
			AudioSource audioSource = soundGameObject.GetComponent<AudioSource> ();

			audioSource.volume = c.volume;
			audioSource.loop = c.loop;
			audioSource.spatialBlend = c.spatial;
			audioSource.clip = clip;
			// With linear rolloff the sound is at full volume within 20 units and silent beyond
			// 200.
			audioSource.minDistance = 20f;
			audioSource.maxDistance = 200f;
			audioSource.rolloffMode = AudioRolloffMode.Linear;
			audioSource.playOnAwake = false;
			audioSource.dopplerLevel = 0;

			AudioFollower audioFollower = soundGameObject.AddComponent<AudioFollower> ();
			audioFollower.SetTarget (target);

			// Registering by type is what lets GetFreeAudio reuse this source and lets the manager
			// mute or stop all sources of one type.
			generatedAudio [c.type].Add (audioSource);

			return audioSource;
		}


		public IEnumerator CreateAudio (AudioClipSettings clip, Transform target, Action<AudioSource> callback = null)
		{
			UnityEngine.AudioClip clipToCreate = null;

			// A clip that ResourceManager already holds under "audio/" plus fileName is used
			// directly; otherwise it is loaded by fullPath from the Resources "Audio" folder,
			// yielding until the request finishes.
			if(global::ResourceManager.Instance.ResourceKeys.Contains("audio/" + clip.fileName)) {
				clipToCreate = global::ResourceManager.Instance.GetResource<UnityEngine.AudioClip>("audio/" + clip.fileName);
			}
			else {
				ResourceRequest req = Resources.LoadAsync("Audio/" + clip.fullPath);
				while (!req.isDone) {
					yield return req;
				}
				clipToCreate = req.asset as UnityEngine.AudioClip;
			}

		
			// The source is built even if loading produced no AudioClip, so the callback always
			// receives a source.
			AudioSource source = CreateAudio (clip, clipToCreate, target);

			if (callback != null)
				callback (source);

			yield return null;
		}
	}
}
