using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Tap : Gesture {
    public TapDelegate singleTap;
    public TapDelegate doubleTap;
    public TapDelegate longTap;

    private float firstTap;
    /// <summary>
    /// Window in seconds in which a second tap counts as a double tap.
    /// </summary>
    private float doubleTapTime = 0.2f;
    private int tapCount;
    private float swipeDuration;

    public void AddSingleTapListener(TapDelegate listener) {
        if(!HasEventListener(singleTap, listener)) {
            singleTap += listener;
        }
    }

    public void AddDoubleTapListener(TapDelegate listener) {
        if(!HasEventListener(doubleTap, listener)) {
            doubleTap += listener;
        }
    }

    public void AddLongTapListener(TapDelegate listener) {
        if(!HasEventListener(longTap, listener)) {
            longTap += listener;
        }
    }

    public void RemoveSingleTapListener(TapDelegate listener) {
        if(HasEventListener(singleTap, listener)) {
            singleTap -= listener;
        }
    }

    public void RemoveDoubleTapListener(TapDelegate listener) {
        if(HasEventListener(doubleTap, listener)) {
            doubleTap -= listener;
        }
    }

    public void RemoveLongTapListener(TapDelegate listener) {
        if(HasEventListener(longTap, listener)) {
            longTap -= listener;
        }
    }

    public override void RemoveAllListeners() {
        singleTap = null;
        doubleTap = null;
        longTap = null;

    }

    public
    void
    StartHoldDetection() {
        swipeDuration = 0;
    }

    public
    void
    DetectDoubleTap() {
        // Reset
        if(Time.time - firstTap > doubleTapTime && tapCount > 0) {
            if(EventSystem.current.currentSelectedGameObject != null) {
                tapCount = 0;//No need for double tap when UI button got selected already
            } else {
                if(doubleTap != null && tapCount == 2) {
                    doubleTap();
                }
                tapCount = 0;
            }
        }

        // A second tap within the window fires at once instead of waiting for the window to close.
        if(doubleTap != null && tapCount == 2) {
            doubleTap();
            tapCount = 0;
        }
    }

    public
    void
    DetectTouchTap() {
        DetectSingleTap(Input.GetTouch(0).position);
    }

    public
    void
    DetectMouseTap() {
        DetectSingleTap(Input.mousePosition);
    }

    private
    void
    DetectSingleTap(Vector2 touchPosition) {
        Ray touchRay = Camera.main.ScreenPointToRay(touchPosition);
        RaycastHit hit;

        // If in main menu and tapping on george
        if(!UIGuideHandler.Instance.uiGuideRunning && MenuManager.enabledMenu != null && MenuManager.enabledMenu.type == Soldevia.Menu.Type.None) {
            // Poking the tagged character on the main menu uses up the tap, so neither single nor
            // double tap fires.
            if(Physics.Raycast(touchRay, out hit)) {
                if(hit.transform.CompareTag("George")) {
                    hit.transform.GetComponent<GeorgeController>().GeorgePoked();
                    tapCount = 0;
                    return;
                }
            }
        }

        // If there is enough distance detected, reset tapCount and return
        if(Mathf.Abs(Gestures.Instance.TouchDeltaPosition.x) > Gestures.Instance.swipe.SwipeDistance ||
            Mathf.Abs(Gestures.Instance.TouchDeltaPosition.y) > Gestures.Instance.swipe.SwipeDistance || EventSystem.current.currentSelectedGameObject != null) {
            //Setting sound effect, static object vars
            GameObject current = EventSystem.current.currentSelectedGameObject;
            if(current != null) {
                //Check if it is a button or a toggle, explicitly. There are no other UI features yet so we leave like this for now.
                if(current.GetComponent<Button>() != null || current.GetComponent<Toggle>() != null) {
                    AudioManager.Instance.Play(AudioClipSettingsBank.Instance.ButtonClick);
                }
            }
            tapCount = 0;
            return;
        }

        // If tapCount is 0, we just began tapping thus call single tap and set firstTap
        if(tapCount == 0) {
            // The guide finger is hidden only when it is shown without a fixed position.
            if(UIGuideHandler.Instance.TapFingerShowing() && UIGuideHandler.Instance.TapFingerPosition == Vector3.zero) {
                UIGuideHandler.Instance.HideTapFinger();
            }

            if(singleTap != null) {
                singleTap();
            }

            firstTap = Time.time;
        }

        // Increment tap count and confirm tap with DetectDoubleTap()
        tapCount++;
        DetectDoubleTap();
    }

    public
    void
    DetectLongTap() {
        swipeDuration += Input.GetTouch(0).deltaTime;
        // Fires after more than 0.5 s held, only once FingerReleased is true, then clears it so it
        // fires once; does nothing if no long tap listener is set.
        if(swipeDuration > 0.5f && Gestures.Instance.FingerReleased) {
            Gestures.Instance.FingerReleased = false;
            if(longTap != null) {
                longTap();
            }
        }
    }
}
