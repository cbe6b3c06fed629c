/*
 * Moves a menu camera toward cameraPoint at a capped speed while easing its rotation toward
 * cameraTarget, and steps the field of view toward targetFov each frame. Initialize snaps the
 * camera to the current gate's camera point, aims it 4.5 units above the target and fades in from
 * white. TargetPlayer snaps to a narrow close-up on the player's head, and
 * StartPostIntroSequenceExposition uses timed Invoke calls to wake the player, swing back to the
 * first gate and start the guide. cameraTarget must be set before Initialize or Update runs.
 */
using UnityEngine;
using UnityEngine.UI;
using LevelDecoder;

public class MenuCameraController : MonoBehaviour {

	[HideInInspector]
	public GameObject cameraTarget;
	/// <summary>
	/// World units per second for MoveTowards; at 60 fps, 20 allows about 0.33 units per frame.
	/// </summary>
	float camSpeed;
	/// <summary>
	/// Rotation lerp factor per second; at 60 fps, 2 closes about 3% of the remaining turn each
	/// frame.
	/// </summary>
	float camDamping;
	[HideInInspector]
	public Transform cameraPoint;
	[HideInInspector]
	public float targetFov;
	public bool targetPlayer;

	private Camera mainCamera;

	void Awake()
	{
		mainCamera = gameObject.GetComponent<Camera>();
	}

	void Start()
	{
		camSpeed = 20f;
		camDamping = 2f;
		targetFov = 100;
	}

	public void Initialize( Gates gates )
	{
		cameraPoint = gates.CurrentGate.CameraPoint;

		if( gates.CurrentGate.GateId != 0 )
		{
			transform.position = cameraPoint.position - gates.CurrentGate.transform.forward * 15 + new Vector3(0,2,0);
			transform.LookAt(gates.CurrentGate.CamTarget.transform);
		}

		Vector3 target = cameraTarget.transform.position;
		target.y += 4.5f;

		transform.position = cameraPoint.transform.position;
		transform.rotation = Quaternion.LookRotation (target - transform.position);

		EffectManager.Instance.FadeWhiteOut( 1, false, null );
	}
	
	// Update is called once per frame
	void Update ()
	{
		Vector3 target = cameraTarget.transform.position;

		if( !targetPlayer )
		{
			target.y += 4.5f;
		}

		Quaternion newRotation = Quaternion.LookRotation (target - transform.position);

		transform.rotation = Quaternion.Lerp(transform.rotation, newRotation, Time.deltaTime * camDamping);

		transform.position = Vector3.MoveTowards (transform.position, cameraPoint.transform.position, Time.deltaTime * camSpeed);

		UpdateFov();

		// In player mode the eased rotation is replaced, so the camera stays locked on the head
		// while it still drifts toward cameraPoint.
		if( targetPlayer )
		{
			transform.rotation = newRotation;
		}
	}

	private void UpdateFov()
	{
		// Steps 50 degrees per second and clamps to the goal, so going from 30 to 100 takes 1.4 s
		// without overshooting.
		if( mainCamera.fieldOfView != targetFov )
		{
			if( mainCamera.fieldOfView < targetFov )
			{
				mainCamera.fieldOfView += 50 * Time.deltaTime;
				mainCamera.fieldOfView = Mathf.Min( mainCamera.fieldOfView, targetFov );
			}
			else if( mainCamera.fieldOfView > targetFov )
			{
				mainCamera.fieldOfView -= 50 * Time.deltaTime;
				mainCamera.fieldOfView = Mathf.Max( mainCamera.fieldOfView, targetFov );
			}
		}
	}

	public void TargetPlayer( bool targetPlayer )
	{
		this.targetPlayer = targetPlayer;

		if ( targetPlayer )
		{
			targetFov = 30;
			// The player's hierarchy must contain this bone path; Transform.Find returns null
			// otherwise, and .gameObject then throws.
			cameraTarget = PlayerController.Instance.transform.Find( "Eve/EveArmature/Master/CG/Spine/Chest/Neck/Head" ).gameObject;
		}
		else
		{
			targetFov = 100;
		}

		Vector3 target = cameraTarget.transform.position;

		if( !targetPlayer )
		{
			target.y += 4.5f;
		}

		Quaternion newRotation = Quaternion.LookRotation (target - transform.position);

		mainCamera.fieldOfView = targetFov;
		transform.rotation = newRotation;
		transform.position = cameraPoint.transform.position;
	}

	public void StartPostIntroSequenceExposition()
	{
		Gestures.Instance.BlockInput();

		PlayerController.Instance.Animator.SetTrigger("wakeup");

		targetFov = 100;

		// Delays count from this call: wake at 1 s, gate at 6 s, guide at 8 s. Invoke finds the
		// methods by name, so renaming them breaks the sequence.
		Invoke("SetSleepToFalse", 1f);
		Invoke("ChangeTargetToGate", 6f);
		Invoke("InitFirstGuide", 8f);
	}

	private void SetSleepToFalse()
	{
		PlayerController.Instance.Animator.SetBool("sleep", false);
	}

	private void ChangeTargetToGate()
	{
		// Clearing targetPlayer brings back the 4.5 offset and lets Update pan smoothly to the
		// gate instead of snapping.
		targetPlayer = false;

		cameraTarget = GameObject.FindGameObjectWithTag("Gates").transform.GetChild(0).GetComponent<Gate>().CamTarget.gameObject;
	}

	private void InitFirstGuide()
	{
		UIGuideHandler.Instance.StartGuideFlow( new int[ 4 ] { (int)UIGuideHandler.GuideTexts.WelcomeEve, (int)UIGuideHandler.GuideTexts.StoryFragments, (int)UIGuideHandler.GuideTexts.FirstGate, (int)UIGuideHandler.GuideTexts.EnterGate }, 0 );
	}
}
