/*
 * Moves an audio GameObject with its target every frame; once the target goes inactive, it clears
 * the target and stops the sound, leaving the source free for reuse.
 */
using UnityEngine;

namespace Soldevia
{
	public class AudioFollower : MonoBehaviour
	{
		
		[HideInInspector]
		public Transform Target { get; private set; }

		void Update ()
		{
			if (Target != null) {
				transform.position = Target.position;

				if (!Target.gameObject.activeInHierarchy) {
				 	Target = null;
					GetComponent<AudioSource>().Stop ();

				}
			}
		}

		public void SetTarget (Transform target)
		{
			if (target == null)
				return;

			Target = target;
			transform.position = target.position;
		}




	}
}
