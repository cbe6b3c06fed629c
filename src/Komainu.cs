/*
 * Komainu enemy that fires a fireball in two legs. Setting Acting true creates or reuses a
 * Fireball child placed in front of and above the statue. Once the player is within ShootDistance
 * of spawnDistance along the path and CanAttack(false) returns true, ShootToPoint is given a prep
 * point beside the track. FixedUpdate then waits for the fireball to arrive within 0.5 units,
 * holds 0.2 s of game time, and retargets it 50 units along the parent's forward at a lower speed.
 * Reset, which also runs on disable, clears the timers, hides the fireball and sets spawnDistance
 * to -1, halting FixedUpdate until CalculateDistanceOnPath runs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Komainu : Demigod
    {
        private const float ShootDistance = 100f;
        private const float ShootSpeedToPrepPoint = 45f;
        private const float ShootSpeedForward = 35f;
        private const float TimeFromPrepToForward = 0.2f;

        private Vector3 prepPoint;
        private bool shotForward;
        
        private bool acting;
        private Transform projectile;

        /// <summary>
        /// -1 means not yet. firstShotTime is set when the prep shot is fired, and prepShotDoneTime
        /// when the fireball reaches the prep point.
        /// </summary>
        private float firstShotTime = -1f;
        private float prepShotDoneTime = -1f;

        public int TargetLane { get; set; }

        public bool Acting
        {
            get
            {
                return acting;
            }
            set
            {
                // True fills in a default projectile path if none is set and reinitialises the
                // fireball; false hides an existing Fireball child.
                acting = value;
                if (Acting)
                {
                    if (projectilePath == null)
                        projectilePath = "Projectiles/Fireball";

                    InitProjectile();
                }
                else
                {
                    if (transform.FindChild("Fireball") != null)
                        transform.FindChild("Fireball").gameObject.SetActive(false);
                }
            }
        }

        private void OnDrawSelectedGizmos()
        {
            Gizmos.DrawSphere(prepPoint, 5.5f);
        }

        private void InitProjectile()
        {
            if (transform.FindChild("Fireball") == null)
            {
                var instance = Instantiate(ResourceManager.Instance.GetResource<GameObject>(projectilePath));
                // Cuts the name at the first "(", so the later FindChild("Fireball") lookups can
                // match the instance.
                instance.name = instance.name.Substring(0, instance.name.IndexOf("("));
                instance.transform.SetParent(transform);
                instance.GetComponent<TargetProjectile>().source = this;
            }

            projectile = transform.FindChild("Fireball");
            projectile.position = transform.position + transform.forward * 6f + transform.up * 13f;
            // The projectile state and both timers are reset every time Acting turns on, so each
            // activation starts a fresh two-leg shot.
            projectile.GetComponent<TargetProjectile>().target = Vector3.zero;
            projectile.GetComponent<TargetProjectile>().speed = ShootSpeedToPrepPoint;
            projectile.GetComponent<TargetProjectile>().shootTime = -1f;
            projectile.gameObject.SetActive(true);
            shotForward = false;
            
            firstShotTime = -1f;
            prepShotDoneTime = -1f;
        }

        public void CalculateDistanceOnPath()
        {
            if (enemyTransform == null)
                enemyTransform = transform;

            // Stores the komainu's distance along the main path; FixedUpdate compares it with the
            // player's distance.
            spawnDistance = MainBezierController.Instance.path.GetDistanceByPosition(enemyTransform.position);
        }

        private Vector3 CalculatePrepPoint()
        {
            Vector3 position = transform.position;
            position += transform.parent.up * 2f;

            // The id comes from the parent's name with "komainu" removed. Odd ids offset to the
            // parent's right and even ids to its left, by (1 + TargetLane) * 5. Example:
            // "komainu3" with lane 2 gives 15 units right plus 2 up. A non-numeric remainder makes
            // int.Parse throw.
            int id = int.Parse(transform.parent.name.Replace("komainu", string.Empty));
            int id_cor = id % 2;
            
            if(id_cor == 1)
                position += transform.parent.right * (1 + TargetLane) * 5f;
            else
                position -= transform.parent.right * (1 + TargetLane) * 5f;

            prepPoint = position;

            return prepPoint;
        }

        private void Awake()
        {
            base.Awake();
            type = Type.Komainu;
        }

        void Start()
        {
            base.Start();

            deathReason = DeathBlurbs.DeathBy.Komainu;
            projectilePath = "Projectiles/Fireball";

            attacksLeft = 1;
            type = Type.Komainu;
        }

        void FixedUpdate()
        {
            if (SceneManager.GetActiveScene().buildIndex != GameSettings.Scenes.Level)
                return;

            if (spawnDistance == -1)
                return;

            if (!EnvironmentState.UpdateEnvironment)
                return;
            
            if (!shotForward && projectile != null)
            {
                if (prepShotDoneTime == -1)
                {                    
                    // Arrival is checked only after the prep shot has been fired, because the
                    // target is zero before that.
                    if (firstShotTime >= 0f && Vector3.Distance(projectile.position, projectile.GetComponent<TargetProjectile>().target) < 0.5f)
                        prepShotDoneTime = GameTime.time;
                }
                else if (GameTime.time - prepShotDoneTime > TimeFromPrepToForward)
                {                    
                    ShootForward();
                }
            }

            // Example: spawnDistance 500 and player distance 420 give 80 < 100, so it fires.
            // CanAttack(false) is evaluated only when the first two conditions hold.
            if (Acting && spawnDistance - PlayerMovement.Instance.Distance < ShootDistance && CanAttack(false))
            {
                AudioManager.Instance.Play(AudioClipSettingsBank.Instance.Fireball, transform, true);
                ShootToPoint(CalculatePrepPoint(), projectile.position);
                firstShotTime = GameTime.time;

                if (animator != null)
                    animator.SetBool("openMouth", true);
            }
        }

        void ShootForward()
        {
            // The forward leg heads 50 units along the parent's forward from the prep point.
            var target = prepPoint + transform.parent.forward * 50f;
            projectile.GetComponent<TargetProjectile>().target = target;
            projectile.GetComponent<TargetProjectile>().speed = ShootSpeedForward;

            shotForward = true;
        }

        void OnDisable()
        {
            Reset();
        }

        public void Reset()
        {
            attacksLeft = 1;

            firstShotTime = -1f;
            prepShotDoneTime = -1f;

            shotForward = false;
            Acting = false;
            // -1 makes FixedUpdate return early until CalculateDistanceOnPath sets a real
            // distance.
            spawnDistance = -1f;
        }
    }
