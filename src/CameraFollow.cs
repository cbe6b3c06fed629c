/*
 * Drives a camera that moves toward a follow point and turns toward a look point. Each point is a
 * target Transform plus an offset measured along that target's own axes. Awake spawns a
 * path-follower object from a Resources prefab, and Start registers it on the main Bezier path so
 * the default targets ride along the track; Start then captures those defaults. Each LateUpdate,
 * while a look target exists and the player is alive, the camera lerps toward the follow point
 * with clip avoidance, eases its field of view toward the target value and rotates toward the look
 * point. Other code, including CameraTriggers, edits the shared currentSettings through setters,
 * and many of those setters do nothing while lockCameraSettings is set.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class CameraFollow : MonoBehaviour
{
    [System.Serializable]
    public class PositionSettings //settings of different camera positions (e.g. normal, or when a power up is active)
    {
        public Transform lookTarget;        //which object to look
        public Transform followTarget;        //which object to follow
        public Vector3 lookOffset;            //where to look, relative to target lookPosition
        public Vector3 followOffset;        //where to be, relative to target followPosition
        public float targetFov;                //wanted field of view    
        /// <summary>
        /// When true, GetFollowPoint shifts the follow point by the player's local x and y, so the
        /// camera tracks the player's sideways and vertical movement.
        /// </summary>
        public bool usePlayerOffset;

        public void CopyFrom(PositionSettings original)
        {
            lookTarget = original.lookTarget;
            followTarget = original.followTarget;
            lookOffset = original.lookOffset;
            followOffset = original.followOffset;
            targetFov = original.targetFov;
            usePlayerOffset = original.usePlayerOffset;
        }
    }

    public const float DefaultFollowSpeed = 3f;
    /// <summary>
    /// Applied along the follow target's axes: 14 up and 40 behind. It is also the base that
    /// SetFollowOffset adds to when relativeToDefault is set.
    /// </summary>
    public static readonly Vector3 DefaultFollowOffset = new Vector3(0, 14, -40);

    public BezierController.Follower follower;

    private const float DefaultFov = 100.0f;
    private const float DefaultRotationSpeed = 5;

    private Transform cameraPathFollower;

    public CameraTriggers TriggerHandler { get; private set; }

    [SerializeField]
    public PositionSettings currentSettings; //active position and target settings

    [SerializeField]
    private string[] avoidClippingTags;     //tag of the objects to avoid

    /// <summary>
    /// defaultSettings is filled once in Start after ResetCameraSettings; savedSettings is the
    /// snapshot used by SaveCameraSettings and RestoreSavedSettings.
    /// </summary>
    private PositionSettings defaultSettings;
    private PositionSettings savedSettings;

    [SerializeField]
    public bool lockCameraSettings = false;

    [HideInInspector]
    public float followSpeedBeforeStall = -1;

    public float followSpeed;
    /// <summary>
    /// Positive values slerp, zero snaps each frame, and a negative value (Stall sets -1) leaves
    /// the rotation untouched.
    /// </summary>
    private float rotationSpeed;

    private bool usePlayerOffset;

    private GameObject cameraPathFollowerObject;

    /// <summary>
    /// One-deep undo for SetCullingMask, used by SetPreviousCullingMask.
    /// </summary>
    int previousCullingMask;
    int defaultCullingMask;

    private void Awake()
    {
        // The null guard makes this setup run once. currentSettings is replaced with a fresh
        // instance, so any values serialized into it are discarded.
        if (cameraPathFollowerObject == null)
        {
            cameraPathFollowerObject = Instantiate(Resources.Load("Prefabs/CameraPathFollower", typeof(GameObject))) as GameObject;
            cameraPathFollowerObject.name = "CameraPathFollower";
            cameraPathFollower = cameraPathFollowerObject.transform;

            TriggerHandler = new CameraTriggers(this);

            defaultSettings = new PositionSettings();
            savedSettings = new PositionSettings();
            currentSettings = new PositionSettings();

            followSpeedBeforeStall = -1;
        }
    }

    void Start()
    {
        // Registering the follower lets the main path controller move cameraPathFollower, which
        // the default follow and look settings target.
        follower = new BezierController.Follower(cameraPathFollower, 45f, GameSettings.PLAYER_BASE_SPEED);
        MainBezierController.Instance.AddFollower(follower);

        ResetCameraSettings();
        // Defaults are copied after the reset, so they hold the path-follower targets,
        // DefaultFollowOffset and DefaultFov.
        defaultSettings.CopyFrom(currentSettings);

        if (!currentSettings.lookTarget)
            Debug.LogError("'CameraFollow script' has no target assigned to it", transform);

        EnvironmentState.stallEvent += Stall;

        // Both masks start as the camera's startup mask; ResetCullingMask always returns to
        // defaultCullingMask.
        previousCullingMask = Camera.main.cullingMask; 
        defaultCullingMask = Camera.main.cullingMask;
    }

    void OnDisable()
    {
        MainBezierController.Instance.RemoveFollower(follower);
    }

    void LateUpdate()
    {
        // SmoothFollow and GetLookPoint both dereference lookTarget, so nothing runs without one.
        if (!currentSettings.lookTarget)
            return;

        // The camera stays frozen in place whenever the player is not alive.
        if (PlayerController.IsAlive != PlayerController.LiveState.Alive)
            return;

        SmoothFollow();

        UpdateFov();

        // A negative rotationSpeed matches neither branch, so the rotation holds.
        if (rotationSpeed > 0)
            SmoothLookAt();
        else if (rotationSpeed == 0)
            transform.LookAt(GetLookPoint());
    }

    private void UpdateFov()
    {
        // The FOV moves 50 degrees per second and is clamped so it never overshoots. Example: at
        // 90 with a target of 100 and dt 0.02, it gains 1 per frame and reaches 100 after 10
        // frames.
        if (Camera.main.fieldOfView != currentSettings.targetFov)
        {
            if (Camera.main.fieldOfView < currentSettings.targetFov)
            {
                Camera.main.fieldOfView += 50 * Time.deltaTime;
                Camera.main.fieldOfView = Mathf.Min(Camera.main.fieldOfView, currentSettings.targetFov);
            }
            else if (Camera.main.fieldOfView > currentSettings.targetFov)
            {
                Camera.main.fieldOfView -= 50 * Time.deltaTime;
                Camera.main.fieldOfView = Mathf.Max(Camera.main.fieldOfView, currentSettings.targetFov);
            }
        }
    }

    public void SetFollowSpeedMultiplier(float multiplier)
    {
        // Multipliers compound: two calls with 2 give four times the speed.
        followSpeed *= multiplier;
    }

    public void SetFollowSpeed(float value)
    {
        followSpeed = value;
    }

    public void SetRotationSpeed(float value)
    {
        rotationSpeed = value;
    }

    public void SetTargetFov(float value)
    {
        if (lockCameraSettings)
            return;

        currentSettings.targetFov = value;
    }

    public void ResetRotationSpeed()
    {
        rotationSpeed = DefaultRotationSpeed;
    }

    public void ResetSpeed()
    {
        followSpeed = DefaultFollowSpeed;
    }

    public void RestoreSpeed(float restoreSpeed)
    {
        // Steps followSpeed toward the default by restoreSpeed on each call and snaps once within
        // one step. Example: at 5 with a step of 0.5, it goes to 4.5, 4.0 and 3.5; at 3.5 the gap
        // equals the step, so it drops to 3.0 by subtraction.
        if (Mathf.Abs(followSpeed - DefaultFollowSpeed) < restoreSpeed) // if it's close to default speed, just set to that
            followSpeed = DefaultFollowSpeed;
        else if (followSpeed > DefaultFollowSpeed)
            followSpeed -= restoreSpeed;
        else if (followSpeed < DefaultFollowSpeed)
            followSpeed += restoreSpeed;
    }

    public void SetLookTarget(Transform target)
    {
        if (lockCameraSettings)
            return;

        currentSettings.lookTarget = target;
    }

    public void SetLookOffset(Vector3 offset)
    {
        if (lockCameraSettings)
            return;

        currentSettings.lookOffset = offset;
    }    

    public void SetFollowTarget(Transform target)
    {
        if (lockCameraSettings)
            return;

        currentSettings.followTarget = target;
        // The offset is cleared, so the camera heads straight to the new target unless
        // SetFollowOffset is called afterward.
        currentSettings.followOffset = Vector3.zero;
    }


    // If 'relativeToDefault' true, 'offset' will be used as a shift so that in Vector3.zero it would be equal to DefaultFollowOffset.
    public void SetFollowOffset(Vector3 offset, bool usePlayerOffset = false, bool relativeToDefault = false)
    {
        if (lockCameraSettings)
            return;

        // Example: with relativeToDefault set, an offset of (0,10,0) becomes (0,24,-40).
        if(!relativeToDefault)
            currentSettings.followOffset = offset;
        else
            currentSettings.followOffset = DefaultFollowOffset + offset;

        currentSettings.usePlayerOffset = usePlayerOffset;
    }

    #region Default settings shortcuts
    /// <summary>
    /// Unlike the other setters, these shortcuts do not check lockCameraSettings.
    /// </summary>
    public void SetDefaultLookSettings()
    {
        currentSettings.lookTarget = cameraPathFollower;
        currentSettings.lookOffset = Vector3.zero;
    }

    public void SetDefaultFollowSettings()
    {
        currentSettings.followTarget = cameraPathFollower;
        currentSettings.followOffset = DefaultFollowOffset;
        currentSettings.usePlayerOffset = true;
    }
    #endregion

    public void SetCullingMask(int cullingMask)
    {
        // The previous mask is recorded only when the mask actually changes, so repeating the same
        // mask does not overwrite the undo value with itself.
        if (Camera.main.cullingMask != cullingMask)
        { 
            previousCullingMask = Camera.main.cullingMask;
            Camera.main.cullingMask = cullingMask;
        }
    }

    public void SetPreviousCullingMask()
    {  
        Camera.main.cullingMask = previousCullingMask;
    }

    public void ResetCullingMask()
    {
        Camera.main.cullingMask = defaultCullingMask;
    }
      


    /// <summary>
    /// Returns the horizontal world-plane distance: sideways offsets are zeroed, and both points
    /// are flattened to y = 0. Here the look offset is added in world axes, whereas GetLookPoint
    /// uses the target's axes.
    /// </summary>
    public float GetDistanceToLookTarget()
    {
        Vector3 followOffset = currentSettings.followOffset;
        followOffset.x = 0;

        Vector3 followPosition = GetFollowPoint(currentSettings.followTarget, followOffset);
        followPosition.y = 0;

        Vector3 lookOffset = currentSettings.lookOffset;
        lookOffset.x = 0;

        Vector3 lookPosition = currentSettings.lookTarget.position + lookOffset;
        lookPosition.y = 0;

        return Vector3.Distance(followPosition, lookPosition);

    }

    public void SetPosition(Vector3 position)
    { 
        transform.position = position;
    }

    public void ResetCameraFOV()
    {
        if (lockCameraSettings)
            return;

        currentSettings.targetFov = DefaultFov;
    }

    public void SaveCameraSettings()
    {
        savedSettings.CopyFrom(currentSettings);
    }

    public void RestoreSavedSettings()
    {
        // Unlike most setters, this does not check lockCameraSettings.
        currentSettings.CopyFrom(savedSettings);
    }

    private void PrintCameraSettings(PositionSettings settings)
    {
        Debug.LogFormat("Follow: {0} {1} - Look: {2} {3}", settings.followTarget, settings.followOffset,
             settings.lookTarget, settings.lookOffset);
    }

    public void ResetCameraSettings()
    {
        // While locked, the whole reset is skipped, including the near clip plane, follow speed
        // and rotation speed.
        if (lockCameraSettings)
            return;

        ResetCameraFOV();
        SetDefaultFollowSettings();
        SetDefaultLookSettings();
        Camera.main.nearClipPlane = 5;
        ResetSpeed();
        ResetRotationSpeed();
    }

    public void EnableMonochormic(bool enable)
    {
        // Toggles the Grayscale effect and the SpiralCamera child together.
        transform.GetComponent<Grayscale>().enabled = enable;
        transform.FindChild("SpiralCamera").gameObject.SetActive(enable);
       
        if (enable)
        {
            //We need to hide the player's own character
            Camera.main.cullingMask = ~((1 << LayerMask.NameToLayer("Collectables")) | (1 << LayerMask.NameToLayer("Player")));
        }
        else
        {
            // -1 sets every bit.
            Camera.main.cullingMask = -1; //everything
        }
    }

    public void ToggleSpiralCamera(bool enable)
    {
        if (enable)
        {
            // Turning the spiral view on renders only the Player layer. Turning it off goes back
            // to the startup mask rather than the previous one.
            SetCullingMask(1 << LayerMask.NameToLayer("Player"));
        }
       else
        {
            ResetCullingMask();
        }
    }
    void OnDestroy()
    {
        // Unsubscribes from the static event so it never calls into a destroyed camera.
        EnvironmentState.stallEvent -= Stall;
    }

    private void Stall(bool stall)
    {
        if(stall)
        {
            //store the speed before stalling and set to 0
            if (followSpeedBeforeStall == -1)
                followSpeedBeforeStall = followSpeed;

            SetFollowSpeed(0);
            SetRotationSpeed(-1);
        }
        else if (followSpeedBeforeStall != -1)
        {
            followSpeed = followSpeedBeforeStall;
            followSpeedBeforeStall = -1;

            // Rotation returns to the default speed, not to its value before the stall.
            ResetRotationSpeed();
        }
    }

    private void SmoothLookAt()
    {
        var wantedPosition = GetLookPoint();
        var rotation = Quaternion.LookRotation(wantedPosition - transform.position);
        // The slerp fraction is rotationSpeed * dt; at 5 and 60 fps the camera covers about 8% of
        // the remaining angle each frame.
        transform.rotation = Quaternion.Slerp(transform.rotation, rotation, rotationSpeed * Time.deltaTime);
    }

    private Vector3 GetLookPoint()
    {
        // Offsets run along the target's right, up and forward axes, so they rotate with the
        // target.
        return currentSettings.lookTarget.position +
            currentSettings.lookOffset.x * currentSettings.lookTarget.right +
            currentSettings.lookOffset.y * currentSettings.lookTarget.up +
            currentSettings.lookOffset.z * currentSettings.lookTarget.forward;
    }

    private Vector3 GetFollowPoint(Transform followTarget, Vector3 followOffset)
    {
        var followPoint = followTarget.position;

        if (currentSettings.usePlayerOffset)
        {
            // The player's local x and y are added along the follow target's axes, so the camera
            // mirrors the player's lane and height relative to the path.
            followPoint += PlayerController.Instance.playerTransform.localPosition.x * followTarget.right * 1f;
            followPoint += PlayerController.Instance.playerTransform.localPosition.y * followTarget.up * 1f;
        }

        followPoint += followOffset.x * followTarget.right +
                       followOffset.y * followTarget.up +
                       followOffset.z * followTarget.forward;

        return followPoint;
    }

    /* Follows the target, keeping the camera from clipping into objects with the avoided tags */
    private void SmoothFollow()
    {
        var wantedPosition = GetFollowPoint(currentSettings.followTarget, currentSettings.followOffset);
        // The lerp fraction is followSpeed * dt. Example: speed 3 and dt 0.02 close 6% of the gap
        // per frame; speed 0 holds the camera in place.
        var lerpPosition = Vector3.Lerp(transform.position, wantedPosition, followSpeed * Time.deltaTime);
        // This vector points from the look target to the lerped point, so its length is the
        // distance from the target to where the camera will be placed.
        var direction = lerpPosition - currentSettings.lookTarget.position;
        RaycastHit hit;

        /* Check if the position is not overlapping with an object in wanted tag array */
        if (Physics.Raycast(currentSettings.lookTarget.position, direction, out hit, direction.magnitude + 0.3f))
        {
            transform.position = lerpPosition;
            foreach (string tag in avoidClippingTags)
            {
                if (hit.transform.tag == tag)
                {
                    transform.position = hit.point - direction.normalized * 0.3f;
                }
            }
        }
        /* Follow normally */
        else
            transform.position = lerpPosition;
    }
}
