/*
 * Namazin enemy that starts submerged below its parent. Once LookAround reports the player in
 * sight, it charges forward at speed 35, or sinks at double speed after its alive flag is cleared.
 * Until then it turns on the horizontal plane toward a predicted player position. Update runs only
 * in the level scene and looks up the owning track's number through a fixed parent chain every
 * frame. Touching the player while charging either applies the kill through PlayerController.Die
 * or, when the triangle defence power is active, clears alive so the namazin sinks.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Namazin : Demigod
    {
        private const float PredictionDistance = 35;
        private const float SubmergeAmount = 7;

        private bool playSound;
        private bool charging;

        private void Awake()
        {
            base.Awake();
            type = Type.Namazin;
        }

        void Start()
        {
            base.Start();

            // The same 35 serves as both the prediction distance and the movement speed.
            speed = PredictionDistance;
            attackDistance = viewDistance = 110;
            singleRenderer = true;
            deathReason = DeathBlurbs.DeathBy.Namazin;
        }

        new void Update()
        {
            if (SceneManager.GetActiveScene().buildIndex != GameSettings.Scenes.Level)
                return;
            
            base.Update();

            try
            {
                // The Path is looked up three parents up, every frame; a failure is only logged
                // and does not stop the update.
                track = enemyTransform.parent.parent.parent.FindChild("Path").GetComponent<TrackHandler>();
                inTrackId = track.TrackNumber;
            }
            catch
            {
                Debug.LogError("Failed to get track id");
            }

            if (frozenByPowerup == false && EnvironmentState.UpdateEnvironment)
                MoveTowardsPlayer();
        }

        void OnEnable()
        {
            if (enemyTransform.parent != null)
            {
                enemyTransform.position = enemyTransform.parent.position;
                enemyTransform.rotation = enemyTransform.parent.rotation;

                // The parent's position and rotation are copied, then the local y is set to -7, so
                // it starts 7 units below the parent.
                enemyTransform.localPosition = new Vector3(0, -SubmergeAmount, 0); //start submerged
            }

            base.OnEnable();
            
            // Resetting playSound makes the charge sound play once per enable.
            playSound = true;
            charging = false;           
        }

        void MoveTowardsPlayer()
        {
            LookAround();

            if (playerOnSight)
            {
                charging = true;
                if (playSound)
                {
                    AudioManager.Instance.Play(AudioClipSettingsBank.Instance.NamazinCharge, null, false);
                    playSound = false;
                }

                CanAttack(true);

                //Move towards
                Vector3 dir = alive ? enemyTransform.forward : enemyTransform.up * -1;
                var modifier = alive ? 1 : 2;
                enemyTransform.position = Vector3.MoveTowards(enemyTransform.position, enemyTransform.position + dir, Time.deltaTime * speed * modifier);
            }
            else
            {
                Vector3 playerPosition = GetPlayerPositionPrediction(PredictionDistance);
                // Matching the y keeps LookAt to a pure turn on the horizontal plane.
                playerPosition.y = enemyTransform.position.y;

                enemyTransform.LookAt(playerPosition);
            }      
        }

        void OnTriggerEnter(Collider collider)
        {
            if (collider.CompareTag("Player") && charging)
            {
                if (PlayerController.Instance.Die(PlayerController.LiveState.Enemy))
                {
                    PlayerController.Instance.deathBlurbs.SetDeathReason(deathReason);
                    PlayerMovement.Instance.GroundY = -5;
                }
                else
                {
                    // Reached only when Die returned false; with triangle defence active, the
                    // namazin stops charging forward and sinks instead.
                    if(PlayerController.Instance.SymbolPowers.IsActive(SymbolDetection.Power.TRIANGLE_DEFENCE)) //triangle!
                    {
                        alive = false;
                        AudioManager.Instance.Play(AudioClipSettingsBank.Instance.WailingWaveSplash, null, false);
                    }
                }
            }
        }
    }
