/*
 * Singleton component that each frame reads the first touch and routes its phases to the tap,
 * swipe and circle detectors, storing the start, end and delta positions they read back through
 * Instance. It also gates input: BlockInput shows a UI blocker and detaches player, main menu and
 * reward listeners, AllowInput reverses that. The static swipe direction limits are rebuilt in
 * Awake from the left-handed preference.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Gestures : MonoBehaviour {
    /// <summary>
    /// Set only by the first Awake; later instances keep their own detectors but do not replace it.
    /// </summary>
    public static Gestures Instance { get; private set; }

    /// <summary>
    /// Angle limits in radians against Atan2 of the swipe vector, which Swipe compares to pick a
    /// direction.
    /// </summary>
    public static float UPRIGHT_DIVIDER = (Mathf.PI / 4);
    public static float UPLEFT_DIVIDER = (3 * Mathf.PI / 4);
    public static float DOWNRIGHT_DIVIDER = (-Mathf.PI / 4);
    public static float DOWNLEFT_DIVIDER = (-2 * Mathf.PI / 3);

    /// <summary>
    /// Screen-pixel positions; delta is always end minus the start of the current touch.
    /// </summary>
    public Vector2 TouchStartPosition { get; private set; }
    public Vector2 TouchEndPosition { get; private set; }
    public Vector2 TouchDeltaPosition { get; private set; }

    public Swipe swipe;
    public Tap tap;
    public Circle circle;

    /// <summary>
    /// Cleared when a touch begins and set by Swipe after it fires, so one touch gives at most one
    /// swipe.
    /// </summary>
    public bool FingerReleased { get; set; }
    private GameObject uiBlocker;

    private void Awake() {
        if(Instance == null) {
            Instance = this;
        }

        // The circle detector is not created here, and each use of it below is null-checked.
        swipe = new Swipe();
        tap = new Tap();

        // The static limits are set from their base values, so every Awake applies the 0.375 rad
        // offset once.
        bool lefthanded = Convert.ToBoolean(Soldevia.PlayerPrefs.LeftHanded);
        // Right-handed: up-left drops from 2.356 to 1.981 and down-right from -0.785 to -1.160,
        // widening left toward up and right toward down; left-handed raises up-right to 1.160 and
        // down-left from -2.094 to -1.719 instead.
        UPRIGHT_DIVIDER = (Mathf.PI / 4) + (lefthanded ? 0.375f : 0);
        UPLEFT_DIVIDER = (3 * Mathf.PI / 4) + (lefthanded ? 0f : -0.375f);
        DOWNRIGHT_DIVIDER = (-Mathf.PI / 4) + (lefthanded ? 0f : -0.375f);
        DOWNLEFT_DIVIDER = (-2 * Mathf.PI / 3) + (lefthanded ? 0.375f : 0);
    }

    private void
    Update() {
        // Splash and loading scenes skip all input here, including the back key.
        if(SceneManager.GetActiveScene().buildIndex == GameSettings.Scenes.SplashScreen ||
           SceneManager.GetActiveScene().buildIndex == GameSettings.Scenes.LoadingScreen
        ) {
            return;
        }

        DetectTouchInput();

        // Key Call
        if(Input.GetKeyDown("escape")) {
            HandleBackButton();
        }        
    }

    private
    void 
    DetectTouchInput() {
        // Runs every frame, even with no touch, so a pending tap count can expire or fire after
        // the finger lifts.
        tap.DetectDoubleTap();

        // If there is no touch, exit;
        if(Input.touchCount == 0) { return; }

        // Only the first touch is read; further fingers are ignored.
        switch(Input.GetTouch(0).phase) {
            case TouchPhase.Began:
                // The start position is stored before the detectors start, because Circle reads
                // it.
                TouchStartPosition = Input.GetTouch(0).position;
                FingerReleased = false;

                // Call necessary methods
                if(tap != null) {
                    tap.StartHoldDetection();
                }

                if(circle != null) {
                    circle.StartCircleDetection();
                }
                break;

            case TouchPhase.Moved:
                TouchEndPosition = Input.GetTouch(0).position;
                // Measured from where the touch began, not from the last frame, so a slow drag can
                // still reach the swipe distance.
                TouchDeltaPosition = TouchEndPosition - TouchStartPosition;

                if(swipe != null) {
                    // A swipe may fire mid-drag; it then sets FingerReleased, so the check at
                    // Ended does nothing.
                    swipe.DetectSwipe();
                }

                if(circle != null) {
                    circle.DetectCircleProgress();
                }
                break;

            case TouchPhase.Stationary:
                TouchEndPosition = Input.GetTouch(0).position;
                TouchDeltaPosition = TouchEndPosition - TouchStartPosition;

                if(tap != null) {
                    tap.DetectDoubleTap();
                }
                break;

            case TouchPhase.Ended:
                TouchEndPosition = Input.GetTouch(0).position;
                TouchDeltaPosition = TouchEndPosition - TouchStartPosition;

                if(tap != null) {
                    // Tap runs before Swipe at release; it discards itself when the delta exceeds
                    // the swipe distance.
                    tap.DetectTouchTap();
                }

                if(swipe != null) {
                    swipe.DetectSwipe();
                }

                if(circle != null) {
                    // A circle is only checked for completion when the touch ends.
                    circle.DetectCompleteCircle();
                }
                break;

            case TouchPhase.Canceled:
                break;
            default:
                break;
        }
    }

    private
    void
    DetectMouseInput() {
        // Mirrors the touch path with the left mouse button; its release is ignored while any
        // touch is present.
        if(Input.GetMouseButtonDown(0)) {
            TouchStartPosition = Input.mousePosition;
            FingerReleased = false;

            // Call necessary methods
            if(tap != null) {
                tap.StartHoldDetection();
            }

            if(circle != null) {
                circle.StartCircleDetection();
            }
        } else if(Input.GetMouseButtonUp(0) && Input.touchCount == 0) {
            TouchEndPosition = Input.mousePosition;
            TouchDeltaPosition = TouchEndPosition - TouchStartPosition;

            if(tap != null) {
                tap.DetectMouseTap();
            }

            if(swipe != null) {
                swipe.DetectSwipe();
            }

            if(circle != null) {
                circle.DetectCompleteCircle();
            }
        }

        // Debug
        if(Input.GetMouseButtonDown(1)) {
            // Holding the right button triples player speed and calls SetImmortality(false) until
            // release restores both.
            PlayerMovement.Instance.SetSpeedMultiplier(3);
            PlayerController.Instance.SetImmortality(false);
        } else if(Input.GetMouseButtonUp(1)) {
            PlayerMovement.Instance.SetSpeedMultiplier(1);
            PlayerController.Instance.ResetImmortality();
        }
    }

    public
    void
    ResetTouch() {
        // Marking the finger released makes Swipe ignore input until the next touch begins.
        TouchStartPosition = Vector2.zero;
        TouchEndPosition = Vector2.zero;
        FingerReleased = true;
    }

    public
    void
    RemovePlayerListeners() {
        // Removal only happens when subscribed, so calling this with nothing attached does
        // nothing.
        if(tap != null) {
            tap.RemoveDoubleTapListener(PlayerController.Instance.HandleDoubleTap);
        }

        if(swipe != null) {
            swipe.RemoveListener(PlayerController.Instance.HandleSwipe);
        }
    }

    public
    void
    AllowInput() {
        if(uiBlocker != null) {
            uiBlocker.SetActive(false);
        } else {
            // The blocker is looked up by name under the in-game GUI once and cached for later
            // calls.
            uiBlocker = InGameGUI.Instance.transform.FindChild("UIBlocker").gameObject;
            uiBlocker.SetActive(false);
        }

        // Adding player listeners still applies its own scene and menu conditions, so allowing
        // input may leave them detached.
        AddMainMenuListeners();
        AddPlayerListeners();
        RewardSystem.GetInstance().EnableListeners();
    }

    public
    void
    BlockInput() {
        if(uiBlocker != null) {
            uiBlocker.SetActive(true);
        } else {
            uiBlocker = InGameGUI.Instance.transform.FindChild("UIBlocker").gameObject;
            uiBlocker.SetActive(true);
        }

        RemoveMainMenuListeners();
        RemovePlayerListeners();
        RewardSystem.GetInstance().DisableListeners();
    }

    public
    bool
    InputBlocked() {
        // Input counts as blocked while the blocker is active in the hierarchy or the UI guide
        // runs.
        if((uiBlocker != null && uiBlocker.activeInHierarchy) || UIGuideHandler.Instance.uiGuideRunning) {
            return true;
        }

        return false;
    }

    public
    void
    AddPlayerListeners() {
        // Detaching first means that when the conditions below refuse, the player ends up with no
        // handlers.
        RemovePlayerListeners();

        // Player controls are only attached in the level scene, outside the guide, and while no
        // menu other than None or Rejuvenate is open.
        if(SceneManager.GetActiveScene().buildIndex != GameSettings.Scenes.Level ||
            UIGuideHandler.Instance.uiGuideRunning ||
            (MenuManager.enabledMenu != null && MenuManager.enabledMenu.type != Soldevia.Menu.Type.None && MenuManager.enabledMenu.type != Soldevia.Menu.Type.Rejuvenate)
        ) {
            return;
        }

        tap.AddDoubleTapListener(PlayerController.Instance.HandleDoubleTap);
        swipe.AddListener(PlayerController.Instance.HandleSwipe);
    }

    public
    void
    RemoveMainMenuListeners(MainMenu mainMenu = null) {
        // With no argument, the MainMenu on the main camera is used; if none is found nothing is
        // removed.
        if(mainMenu == null && Camera.main != null) {
            mainMenu = Camera.main.GetComponent<MainMenu>();
        }

        if(mainMenu == null) {
            return;
        }

        if(tap != null) {
            tap.RemoveSingleTapListener(mainMenu.HandleSingleTap);
        }

        if(swipe != null) {
            swipe.RemoveListener(mainMenu.HandleSwipe);
        }
    }

    public
    void
    AddMainMenuListeners() {
        MainMenu mainMenu = Camera.main.GetComponent<MainMenu>();
        // No main menu listeners are attached while the UI guide runs.
        if(mainMenu == null || UIGuideHandler.Instance.uiGuideRunning) {
            return;
        }

        if(tap != null) {
            tap.AddSingleTapListener(mainMenu.HandleSingleTap);
        }

        if(swipe != null) {
            swipe.AddListener(mainMenu.HandleSwipe);
        }
    }

    private
    void
    HandleBackButton() {
        if(InputBlocked()) {
            return;
        }        


        // The quit prompt appears only in the main menu scene with no popup open and no menu or a
        // None menu enabled.
        if(SceneManager.GetActiveScene().buildIndex == GameSettings.Scenes.MainMenu && Popup.PopupCount == 0) {
            if((MenuManager.enabledMenu != null && MenuManager.enabledMenu.type == Soldevia.Menu.Type.None) || MenuManager.enabledMenu == null) {
                new Popup("Quit", "Do you want to quit?", "Yes", QuitGame, "No", "Textures/George2");
            }
        }
    }

    /// <summary>
    /// The int argument is not used.
    /// </summary>
    private void QuitGame(int temp) {
        Application.Quit();
    }
}
