/*
 * Keeps the light's pitch and roll while copying the main camera's yaw every frame.
 */
using UnityEngine;

public class OutdoorLight : MonoBehaviour
{
	private void Update()
	{
		Vector3 eulerAngles = base.transform.rotation.eulerAngles;
		eulerAngles.y = Camera.main.transform.rotation.eulerAngles.y;
		base.transform.rotation = Quaternion.Euler(eulerAngles);
	}
}
