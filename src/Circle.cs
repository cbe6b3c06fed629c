/*
 * Measures how far one touch turns around a pivot and notifies listeners once it passes a full
 * turn. SetCenterPoint fixes the pivot, StartCircleDetection records the starting angle and clears
 * the total, DetectCircleProgress adds the short arc between the previous and current angle on
 * each move, and DetectCompleteCircle fires and resets past 360 degrees. Arcs add as positive
 * amounts whatever their direction.
 */
using UnityEngine;

public class Circle : Gesture {
    private Gesture.TapDelegate circle;
    private Vector2 touchCurrentPosition;
    private Vector2 centerPoint;
    private float startAngle;
    /// <summary>
    /// Degrees swept since the last start or completion; each step adds between 0 and 180.
    /// </summary>
    private float totalAngle;


    public void AddListener(TapDelegate listener) {
        // The membership check makes a repeated add a no-op, so one listener runs once per
        // completed circle.
        if(!HasEventListener(circle, listener)) {
            circle += listener;
        }
    }

    public void RemoveListener(TapDelegate listener) {
        if(HasEventListener(circle, listener)) {
            circle -= listener;
        }
    }

    public override void RemoveAllListeners() {
        circle = null;
    }

    public
    void
    StartCircleDetection() {
        // Reads the shared touch start from Gestures, so that must be set first; negative Atan2
        // results shift into 0 to 360, e.g. -90 becomes 270.
        startAngle = Mathf.Atan2(Gestures.Instance.TouchStartPosition.y - centerPoint.y, Gestures.Instance.TouchStartPosition.x - centerPoint.x) * 180 / Mathf.PI;
        if(startAngle < 0) {
            startAngle = 360 + startAngle;
        }
        totalAngle = 0;
    }

    public
    void 
    DetectCircleProgress() {
        // Get Touch Position
        touchCurrentPosition = Input.GetTouch(0).position;

        // For each new position of that touch
        float currentAngle = Mathf.Atan2(touchCurrentPosition.y - centerPoint.y, touchCurrentPosition.x - centerPoint.x) * 180 / Mathf.PI;
        if(currentAngle < 0) { 
            currentAngle = 360 + currentAngle; 
        }

        // If current angle is smaller than start angle
        if(currentAngle < startAngle) {
            // A gap over 180 means the touch crossed 0 degrees, so the short way round is added:
            // start 350, current 10 gives 360 + 10 - 350 = 20.
            if(startAngle - currentAngle > 180) {
                totalAngle += (360 + currentAngle) - startAngle;
            } else {
                totalAngle += startAngle - currentAngle;
            }
        } else if(currentAngle > startAngle) {
            if(currentAngle - startAngle > 180) {
                totalAngle += (360 + startAngle) - currentAngle;
            } else {
                totalAngle += currentAngle - startAngle;
            }
        } else {
            totalAngle += currentAngle - startAngle;
        }
        // The current angle becomes the reference for the next move.
        startAngle = currentAngle;
    }

    public
    void
    DetectCompleteCircle() {
        // Needs strictly more than 360 degrees; the total restarts here and whenever detection
        // starts, so turning from earlier gestures does not count.
        if(totalAngle > 360) {
            totalAngle = 0;
            if(circle != null) {
                circle.Invoke();
            }
        }
    }

    public
    void
    SetCenterPoint(Vector2 newCenterPoint) {
        // Must share the screen-pixel space of touch positions, since angles are taken from it.
        centerPoint = newCenterPoint;
    }
}
