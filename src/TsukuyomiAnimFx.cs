/*
 * Plays the reward and shine particles together, the fan trail, or the attack sound, each from a
 * parameterless method.
 */
using UnityEngine;

public class TsukuyomiAnimFx : MonoBehaviour
{

    public ParticleSystem rewardparticles;
    public ParticleSystem rewardshine;
    public ParticleSystem fantrail;

    void GiveReward()
    {
        rewardparticles.Play();
        rewardshine.Play();
    }
    
    void Attack()
    {

    }
    
    void FanTrail()
    {
        fantrail.Play();
    }

    void AttackSound()
    {
        AudioManager.Instance.Play(AudioClipSettingsBank.Instance.TsukuyomiAttack);
    }
}
