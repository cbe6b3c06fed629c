/*
 * Turns a touch's start-to-end vector into one of four directions and notifies listeners, once per
 * touch. The trigger distance is derived from screen width and DPI so it is about 0.6 cm
 * physically. Gestures supplies positions and the FingerReleased flag; left and right swipes also
 * increment the last entry of swipeCount.
 */
using System.Collections.Generic;
using UnityEngine;

public class Swipe : Gesture {
    public enum Direction {
        LEFT,
        RIGHT,
        UP,
        DOWN
    }

    private const float SwipeDistanceCentimeters = 0.6f;

    public float SwipeDistance { get; private set; }
    private event SwipeDelegate swipe;

    [HideInInspector]
    public List<int> swipeCount;

    public Swipe() {
        CalculateSwipeDistance();
        swipeCount = new List<int>();
        swipeCount.Add(0);
    }

    private
    void
    CalculateSwipeDistance() {
        // Width divided by dpi is the width in inches, so SwipeDistance equals 0.6 cm in pixels:
        // 1080 px at 440 dpi gives 2.45 in, a factor of 0.096 and about 104 px. A dpi of 0 makes
        // the factor 0 and SwipeDistance 0.
        float pixelsPerInch = Screen.width / Screen.dpi;
        float distanceInches = SwipeDistanceCentimeters / 2.54f;
        float distanceFactor = distanceInches / pixelsPerInch;

        // The warning fires past 90 percent of the width; the distance is still used.
        if(distanceFactor > 0.9) {
            Debug.LogWarning("Too long swipe distance for the screen.");
        }

        SwipeDistance = Screen.width * distanceFactor;
    }

    public
    void
    AddListener(SwipeDelegate listener) {
        if(!HasEventListener(swipe, listener)) {
            swipe += listener;
        }
    }

    public
    void
    RemoveListener(SwipeDelegate listener) {
        if(HasEventListener(swipe, listener)) {
            swipe -= listener;
        }
    }

    public override void RemoveAllListeners() {
        swipe = null;
    }

    public
    List<int>
    GetSwipeCount() {
        return swipeCount;
    }

    public
    void
    ResetSwipeCounts() {
        swipeCount.Clear();
        swipeCount.Add(0);
    }

    public
    void
    ForceSwipe(Direction direction) {
        // Fires listeners directly without touching swipeCount or FingerReleased.
        if(swipe != null) {
            swipe(direction);
        }
    }

    public
    void
    DetectSwipe() {
        // After a swipe has fired, nothing more is detected until Gestures clears the flag at the
        // next touch start.
        if(Gestures.Instance.FingerReleased) { return; }

        // If we can't get enough change vertically nor horizontally, exit
        float xDelta = Mathf.Abs(Gestures.Instance.TouchDeltaPosition.x);
        float yDelta = Mathf.Abs(Gestures.Instance.TouchDeltaPosition.y);
        // Either axis alone exceeding the distance is enough.
        if(xDelta > SwipeDistance || yDelta > SwipeDistance) {
            // Calculate The Angle
            float angle = Mathf.Atan2(Gestures.Instance.TouchEndPosition.y - Gestures.Instance.TouchStartPosition.y, Gestures.Instance.TouchEndPosition.x - Gestures.Instance.TouchStartPosition.x); //Angle of Swipe in Radians

            // Atan2 gives -pi to pi; e.g. a straight down drag is -1.571, between the down limits,
            // so DOWN. Up and down use strict bounds, so an exact limit angle falls to left or
            // right.
            if(angle < Gestures.DOWNRIGHT_DIVIDER && angle > Gestures.DOWNLEFT_DIVIDER) {
                if(swipe != null) {
                    swipe(Direction.DOWN);
                }
            } else if(angle > Gestures.UPRIGHT_DIVIDER && angle < Gestures.UPLEFT_DIVIDER) {
                if(swipe != null) {
                    swipe(Direction.UP);
                }
            } else if(angle >= Gestures.UPLEFT_DIVIDER || angle <= Gestures.DOWNLEFT_DIVIDER) {
                // Re-creates an entry if the public list was emptied elsewhere, so the increment
                // has an index.
                if(swipeCount.Count < 1) {
                    swipeCount.Add(0);
                }

                ++swipeCount[swipeCount.Count - 1];
                if(swipe != null) {
                    swipe(Direction.LEFT);
                }
            } else if(angle >= Gestures.DOWNRIGHT_DIVIDER && angle <= Gestures.UPRIGHT_DIVIDER) {
                if(swipeCount.Count < 1) {
                    swipeCount.Add(0);
                }

                ++swipeCount[swipeCount.Count - 1];
                if(swipe != null) {
                    swipe(Direction.RIGHT);
                }
            }

            // The four ranges cover every angle, so reaching here means a direction fired and the
            // rest of the touch is ignored.
            Gestures.Instance.FingerReleased = true;
        }
    }
}
