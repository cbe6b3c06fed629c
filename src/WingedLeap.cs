/*
 * Drives a timed leap power-up that carries the player along a parabola over a set ground
 * distance. OnEnable records the start height and distance, calls SetDistance for the length and
 * peak, then turns off gravity and takes manual control of the height. Each Update places the
 * player on the curve, delays symbol cooldowns by the distance gained from the speed boost, and
 * ends the leap at the end or on landing after the halfway point. JumpEnded restores gravity,
 * speed and camera field of view in one of three ways.
 */
using UnityEngine;

public class WingedLeap : PowerUp {
	new private const float LeapSpeedMax = 2.4f;
	private float jumpMaxHeight;
	private float leapDistanceCenter;
	private float leapSpeed;
	private bool jumpEnded = false;
	private float parabolaCoefficient;
	private float lastDistancePassed;
	private float startHeight;

	void OnEnable () {
		leapSpeed = LeapSpeedMax;
		jumpEnded = false;
		startHeight = PlayerMovement.Instance.transform.localPosition.y;

		AudioManager.Instance.Play (AudioClipSettingsBank.Instance.WingedLeap);
		activationDistance = PlayerMovement.Instance.Distance;
		lastDistancePassed = 0.0f;

		// Must run before the next two lines, because it resets jumpMaxHeight and
		// leapDistanceCenter.
		SetDistance ();

		// Makes the peak relative to the start height, so the absolute peak stays at the set
		// value. With a start of 5 and a peak of 30, this gives 25, and the player tops out at 5 +
		// 25 = 30.
		jumpMaxHeight -= startHeight;

		// Makes the curve start and end at zero. With a relative peak of 25 and a center of 75,
		// the coefficient is -25/5625, and at a distance of 0 or 150 the height is -25 + 25 = 0.
		parabolaCoefficient = -jumpMaxHeight / (leapDistanceCenter * leapDistanceCenter);

		PlayerMovement.Instance.Gravity = 0f;
		PlayerMovement.Instance.Jumping = true;
		PlayerController.Instance.SetImmortality (false);

		PlayerMovement.Instance.SetSpeedMultiplier (leapSpeed);

		EffectManager.Instance.ShakeCamera (0.2f, 1.5f);
		EffectManager.Instance.FlashOutdoorLight (4, 0.1f, 0.5f);
	}

	protected override void SetDistance () {
		distance = 150f;
		safeTime = 1f;
		jumpMaxHeight = 30f;

		// Head 19 scales both values by 1.1. Head 7 scales them by 1.25, giving 187.5 and 37.5.
		if (PlayerController.Instance.Customization.CustomHead == 19) {
			distance *= 1.1f;
			jumpMaxHeight *= 1.1f;
		} else if (PlayerController.Instance.Customization.CustomHead == 7) {
			distance *= 1.25f;
			jumpMaxHeight *= 1.25f;
		}
		

		leapDistanceCenter = distance / 2f;
	}

	new void Update () {
		base.Update ();
		if (jumpEnded) {
			return;
		}

		if (!EnvironmentState.UpdateEnvironment) {
			return;
		}

		if (!jumpEnded) {
			Camera.main.GetComponent<CameraFollow>().SetTargetFov (100);
		}

		float distanceDone = PlayerMovement.Instance.Distance - activationDistance;
		float newDistance = distanceDone - lastDistancePassed;

		// Only the extra distance from the speed boost delays cooldowns. At 2.4 the factor is
		// about 0.583, so 10 units gives about 5.83.
		PlayerController.Instance.SymbolPowers.DelayCooldowns (newDistance * (1f - (1f / leapSpeed)));

		// Despite its name, this holds the distance still remaining.
		float distancePassed = distance - distanceDone;
		lastDistancePassed = distanceDone;
		// Past the halfway point, landing on a platform ends the leap early.
		if (distancePassed < distanceDone && PlayerMovement.Instance.OnPlatform != null) {
			JumpEnded ();
			return;
		}

		if (distancePassed <= 0) {
			JumpEnded ();
			return;
		}

		float jumpHeight = parabolaCoefficient * Mathf.Pow (distanceDone - leapDistanceCenter, 2) + jumpMaxHeight;
		Vector3 position = PlayerController.Instance.playerTransform.localPosition;
		position.y = startHeight + jumpHeight;
		PlayerController.Instance.playerTransform.localPosition = position;
	}

	void OnDisable () {

		// Calls JumpEnded only if Update has not already done so.
		if (PlayerController.Instance.gameObject != null) {
			PlayerController.Instance.powerUps.StartSafeTime (safeTime);
			if (!jumpEnded) {
				JumpEnded ();
			}
		}
	}

	void JumpEnded () {
		// If TRIANGLE_DEFENCE is active, speed is kept at 1.5 with lighter gravity. If the player
		// is still airborne, stronger gravity applies and speed and gravity reset on landing.
		// Otherwise both return to normal.
		if (PlayerController.Instance.SymbolPowers.IsActive (SymbolDetection.Power.TRIANGLE_DEFENCE)) {
			PlayerMovement.Instance.SetSpeedMultiplier (1.5f);
			PlayerMovement.Instance.Gravity = -0.0665f;
		} else if (PlayerMovement.Instance.Jumping) {
			PlayerMovement.Instance.Gravity = -0.15f;
			PlayerMovement.Instance.ResetGravityOnNextLand = true;
			PlayerMovement.Instance.ResetSpeedOnNextLand = true;
		} else {
			PlayerMovement.Instance.Gravity = GameSettings.PLAYER_GRAVITY;
			PlayerMovement.Instance.SetSpeedMultiplier (1f);
		}

		if (Camera.main != null) {
			CameraFollow camera = Camera.main.GetComponent<CameraFollow> ();
			if (camera != null) {
				camera.ResetCameraFOV ();
			} 
		}

		jumpEnded = true;
	}
}
