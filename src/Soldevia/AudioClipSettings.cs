/*
 * Plain data for one clip: type, file name and path, looping, start and fade-in volumes, spatial
 * blend, autoHalt.
 */
using UnityEngine;

namespace Soldevia
{
	public class AudioClipSettings
	{
		public enum Type
		{
			BackgroundMusic,
			SoundFx
		}

		public Type type;
		public string fileName;
		public string fullPath;
		public bool loop;

		public float volume = GameSettings.VOLUME;
		public float maxVolume = GameSettings.VOLUME;
		public float spatial;
		public Transform target;
		public bool autoHalt;
	}
}
