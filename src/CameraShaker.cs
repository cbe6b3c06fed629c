/*
 * Shakes the object by adding a random Euler offset, within plus or minus Intensity on each axis,
 * to its local angles every LateUpdate while a shake is active. Shake replaces any running shake
 * and timestamps it with GameTime.time. Once Duration has elapsed, a non-continuous shake calls
 * StopShake, which zeroes its values.
 */
using UnityEngine;

public class CameraShaker : MonoBehaviour
{
    private struct ShakeSettings
    {
        public bool Shaking;

        public float Intensity;
        public float Duration;

        public Vector3 Rotation;
        public float Started;   //when shaking started

        public bool Continuous;
    }

    private ShakeSettings shake;

    public void Shake(float duration, float intensity, bool continuous = false)
    {
        shake = new ShakeSettings();

        shake.Duration = duration;
        shake.Intensity = intensity;

        shake.Started = GameTime.time;
        shake.Shaking = true;

        shake.Continuous = continuous;
    }

    void LateUpdate()
    {
        if (shake.Shaking)
        {
            shake.Rotation = new Vector3
            (Random.Range(-shake.Intensity, shake.Intensity),
             Random.Range(-shake.Intensity, shake.Intensity),
             Random.Range(-shake.Intensity, shake.Intensity));

            transform.localEulerAngles += shake.Rotation;

            // Continuous shakes skip this check and keep going until Shake is called again with
            // continuous false.
            if (GameTime.time > shake.Started + shake.Duration && !shake.Continuous)
                StopShake();
        }
    }

    void StopShake()
    {
        shake.Duration = 0;
        shake.Intensity = 0;
        shake.Started = 0;
        shake.Shaking = true;
    }
}
