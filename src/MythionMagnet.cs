/*
 * Sets the magnet's run length and can switch the magnet's pickup collider, a sphere on the
 * player's parent, and its visual effect on or off together.
 */
using UnityEngine;
using Soldevia;

public class MythionMagnet : PowerUp {
	private void OnEnable() {
		SetDistance();
	}

	/// <summary>
	/// Base length 800; head 13 gives 880 and head 1 gives 1000.
	/// </summary>
	protected override void SetDistance() {
		distance = 800;
		if(PlayerController.Instance.Customization.CustomHead == 13) {
			distance *= 1.1f;
		}else if(PlayerController.Instance.Customization.CustomHead == 1){
			distance *= 1.25f;
		}
	}

	public void ActivateEffect(bool activate) {
		PlayerController.Instance.playerTransform.parent.FindChild("MythionMagnet").GetComponent<SphereCollider>().enabled = activate;
		PlayerController.Instance.playerTransform.FindChild("MagnetEffect").gameObject.SetActive(activate);
	}
}
