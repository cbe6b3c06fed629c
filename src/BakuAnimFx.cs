/*
 * Plays a Baku attack's wave particles with a camera shake, and separately plays its attack sound.
 */
using UnityEngine;

public class BakuAnimFx : MonoBehaviour {

	public ParticleSystem attakwave;

	void Attack()
	{
		attakwave.Play();
		EffectManager.Instance.ShakeCamera(0.5f, 0.8f);
	}

	void AttackSound()
	{
		AudioManager.Instance.Play( AudioClipSettingsBank.Instance.BakuAttack);
	}
}
