using UnityEngine;

namespace BezierController
{
    /// <summary>
    /// A transform that MainBezierController moves along its path: it sits at distance, travels at
    /// speed path units per second (negative runs back along the path) and is shifted by
    /// positionOffset (x to the right of the path, y up).
    /// </summary>
    public class Follower
    {
        /// <summary>
        /// The transform that is placed on the path.
        /// </summary>
        public Transform transform;
        /// <summary>
        /// How far along the path the transform is.
        /// </summary>
        public float distance;
        /// <summary>
        /// Path units per second.
        /// </summary>
        public float speed;
        /// <summary>
        /// When set, the transform faces back along the path.
        /// </summary>
        public bool invertRotation;
        /// <summary>
        /// Shift from the path's centre line: x to the right of the direction of travel, y up.
        /// </summary>
        public Vector2 positionOffset;

        // The distance the follower was created at, where it goes back to when the path is cleared.
        internal readonly float startDistance;
        private float previousSpeed;

        public Follower(Transform t, float startDistance, float speed) : this(t, startDistance, speed, Vector2.zero)
        {
        }

        public Follower(Transform t, float startDistance, float speed, Vector2 offset)
        {
            transform = t;
            distance = startDistance;
            this.startDistance = startDistance;
            this.speed = speed;
            previousSpeed = speed;
            positionOffset = offset;
        }

        /// <summary>
        /// Changes the speed and keeps the one it replaces for ResetPreviousSpeed.
        /// </summary>
        public void SetSpeed(float newSpeed)
        {
            previousSpeed = speed;
            speed = newSpeed;
        }

        /// <summary>
        /// Goes back to the speed the last SetSpeed replaced.
        /// </summary>
        public void ResetPreviousSpeed()
        {
            speed = previousSpeed;
        }
    }
}
