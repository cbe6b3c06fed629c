/*
 * Kappa enemy that waits below ground and rises when the player comes within range, playing one
 * effect as it rises and another on player contact. OnEnable puts it back at its sunken height and
 * clears the risen amount, so a reused kappa can rise again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class Kappa : Demigod
    {
        private const float RiseDistance = 68;
        private const float RiseSpeed = 0.17f;
        /// <summary>
        /// Rise adds 0.17 per physics step until the total reaches at least 2.5: 15 steps, for 2.55
        /// units.
        /// </summary>
        private const float WantedRiseAmount = 2.5f;
        private const float ogYPosition = -3.5f;

        private float risenAmount;

        public ParticleSystem riseEffect;
        public ParticleSystem attackEffect;

        private void Awake()
        {
            base.Awake();
            type = Type.Kappa;
        }

        void Start()
        {
            base.Start();

            deathReason = DeathBlurbs.DeathBy.Kappa;
            type = Type.Kappa;
        }

        void OnTriggerEnter(Collider collider)
        {
            
            if (collider.CompareTag("Player") && !frozenByPowerup)
            {
                CanAttack(false);
                AudioManager.Instance.Play(AudioClipSettingsBank.Instance.KappaAttack, null, false);
                attackEffect.Play();
            }
        }

        void FixedUpdate()
        {
            if (SceneManager.GetActiveScene().buildIndex != GameSettings.Scenes.Level || frozenByPowerup)
                return;

            LookAround();

            // StartCoroutine runs Rise up to its first yield at once, so risenAmount is already
            // nonzero on the next FixedUpdate and the coroutine starts only once per enable.
            if (distanceToPlayer < RiseDistance && risenAmount == 0)
                StartCoroutine("Rise");
        }

        IEnumerator Rise()
        {
            riseEffect.Play();
            while (risenAmount < WantedRiseAmount)
            {
                risenAmount += RiseSpeed;
                enemyTransform.Translate(RiseSpeed * Vector3.up);
                yield return Wait.FixedUpdate;
            }
        }

        void OnEnable()
        {
            base.OnEnable();
            // Only the local y is reset, to -3.5; x and z are kept.
            enemyTransform.localPosition = new Vector3(enemyTransform.localPosition.x, ogYPosition, enemyTransform.localPosition.z);
            risenAmount = 0;
        }
    }
