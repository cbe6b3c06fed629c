/*
 * Keeps this object trailing a bone by sampling the bone's pose each physics step and closing part
 * of the gap to it each frame.
 */
using UnityEngine;
/// <summary>
/// Smoothly follows the position and rotation of a bone
/// </summary>
public class FollowBone : MonoBehaviour {

    public Transform tBone;
    private Quaternion tRotation;
    private Vector3 tPosition;
    public float smoothTime = 6f;

    private void FixedUpdate()
    {
        tRotation = tBone.rotation;
        tPosition = tBone.position;
    }

    private void Update()
    {
        // At smoothTime 6 and 60 frames per second the factor is 0.1, so each frame closes a tenth
        // of the remaining gap.
        transform.rotation = Quaternion.Slerp(transform.rotation, tRotation, smoothTime * Time.deltaTime);
        transform.position = Vector3.Lerp(transform.position, tPosition, smoothTime * Time.deltaTime);
    }
}
