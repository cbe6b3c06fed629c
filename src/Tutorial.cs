/// <summary>
/// Controls in level tutorial.
/// </summary>
#pragma warning disable 618

using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

using Action = System.Action;
using UIText = UnityEngine.UI.Text;

public class Tutorial : MonoBehaviour
{
    // Singleton
    private static Tutorial instance;

    public enum Step
    {
        NoTutorial = 0,
        ChangeLane,
        SwipeLeft,
        SwipeRight,
        Jump,
        StartDraw,
        DoubleTap,
        PowerUp,
        CollectMythions,
        DrawTriangle,
        DrawLeaf,
        DrawClearPath,
        DrawHunt,
        DrawSpiral,
        ShowText,
        End,
        StepComplete,
        Wait,
        ShowThoughtBubble,
    }

    private readonly int NO_TUTORIAL_INDEX = 0;           // Used to disable the tutorial for people who have already played
    [HideInInspector] public int stepIndex = 0;
    private string[] stepTexts;
    [HideInInspector] public int leftSwipes = 0;          // Left swipes by Eve, used for tutorial only
    [HideInInspector] public int rightSwipes = 0;         // Right swipes by Eve, used for tutorial only
    [HideInInspector] public bool mythionsCollected = false;
    private float endTimer = 0f;
    private float waitTimer = 0f;                         // Wait for a bit after Eve has done something well
    private bool teachSingleStep = false;                 // If the tutorial has only one step
    private float teachSingleStepStartDistance;
    private Action teachSingleStepCallback;
    private bool stopPlayer = false;                      // Stops the player when on a single step tutorial
    private float[] stopPlayerDistances;                  // Distances required for eve to run after tutorial step appears. 100 = default
    private readonly Step[] steps =                       // The order all tutorial steps should be done in
    {
        Step.SwipeLeft,
        Step.SwipeRight,
        Step.Jump,
        Step.PowerUp,
        Step.CollectMythions,
        Step.DrawSpiral,
        Step.End,
        Step.Wait,
        Step.NoTutorial,
        Step.DrawTriangle,
        Step.DrawLeaf,
        Step.DrawClearPath,
        Step.DrawHunt,
        Step.SwipeLeft,
        Step.SwipeRight,
        Step.PowerUp,
        Step.ShowText,
        Step.ShowThoughtBubble,
    };
    private float drawSpeed = 40f;                        // Drawing speed for tutorial symbol example
    private int destinationPoint = 1;                     // where the symbol-drawer is headed
    private Material drawMaterial;                        // Material for drawn symbols

    // Trail-prefab positions
    private Vector3[] shieldTriangleVectors;
    private Vector3[] shieldLineVectors;
    private Vector3[] leafEllipseVectors;
    private Vector3[] leafLineVectors;
    private Vector3[] spiralVectors;

    // Objects that are used as tutorial guides
    private Dictionary<Step, GameObject> guideObjects;

    #region Accessors
    public static Tutorial Instance
    {
        get { return instance; }
        set { instance = value; }
    }
    public Step CurrentStep
    {
        get
        {
            // Indexes the step order array, not the enum, so the same Step can sit at two indices;
            // an index at or past steps.Length throws.
            return steps[stepIndex];
        }
        set

        {
            // Picks the first position holding the value, so the second SwipeLeft, SwipeRight and
            // PowerUp entries are never reached through this setter. A value missing from steps
            // leaves stepIndex unchanged.
            for (int i = 0; i < steps.Length; i++)
            {
                if (steps[i] == value)
                {
                    stepIndex = i;
                    break;
                }
            }
        }
    }
    #endregion

    private void Start()
    {
        // Only the level scene runs the tutorial. In other scenes no arrays or guide objects are
        // built, and Update and FixedUpdate return early there too.
        if (SceneManager.GetActiveScene().buildIndex != GameSettings.Scenes.Level)
        {
            return;
        }

        AnalyticsManager.Instance.SendAnalytic("IntroStarted");

        // One slot per enum member, indexed by (int)Step. This relies on the members keeping their
        // default consecutive values starting at 0.
        stopPlayerDistances = new float[System.Enum.GetValues(typeof(Step)).Length];
        for (int i = 0; i < stopPlayerDistances.Length; i++)
        {
            // Default of 100 distance units before the runner is stopped. The lines below override
            // only the steps that should halt sooner.
            stopPlayerDistances[i] = 100f;
        }
        stopPlayerDistances[(int)Step.SwipeLeft] = 50f;
        stopPlayerDistances[(int)Step.SwipeRight] = 100f;
        stopPlayerDistances[(int)Step.Jump] = 10f;
        stopPlayerDistances[(int)Step.PowerUp] = 10f;
        stopPlayerDistances[(int)Step.DrawSpiral] = 10f;


        instance = this;

        // Turn on tutorial only if tutorial is not done and introSequence is running
        if (!Soldevia.PlayerPrefs.IntroSequenceCompleted && PlayerRunStats.introSequenceRunning)
        {
            // This runs before InitializeStepTexts, so SetTextForStep builds the texts itself when
            // stepTexts is still null.
            SetCurrentStep(Step.SwipeLeft);
        }
        else
        {
            SetCurrentStep(Step.NoTutorial);
        }

        mythionsCollected = false;
        endTimer = 0f;
        waitTimer = 0f;
        teachSingleStep = false;

        // For drawn symbols
        drawSpeed = 40f;
        destinationPoint = 1;
        drawMaterial = Resources.Load("Materials/SymbolExample") as Material;
        shieldTriangleVectors = new Vector3[4];
        shieldLineVectors = new Vector3[2];
        shieldTriangleVectors[0] = new Vector3(-2.0f, 1.0f, 10);
        shieldTriangleVectors[1] = new Vector3(2.0f, 1.0f, 10);
        shieldTriangleVectors[2] = new Vector3(0.0f, -1.5f, 10);
        shieldTriangleVectors[3] = new Vector3(-2.0f, 1.0f, 10);
        shieldLineVectors[0] = new Vector3(-2.0f, -2.0f, 10);
        shieldLineVectors[1] = new Vector3(2.0f, -2.0f, 10);

        leafEllipseVectors = new Vector3[20];
        leafLineVectors = new Vector3[2];
        float leafRadius = 1.5f;
        for (int i = 0; i < leafEllipseVectors.Length; i++)
        {
            // The integer division 360 / 20 gives 18, so the points sit 18 degrees apart. Point 0
            // is at 90 degrees (0, 1.5) and point 19 at 432 degrees, just short of closing the
            // ring.
            float angle = i * (360 / leafEllipseVectors.Length);
            // Shifts the angle by 90 degrees and converts it to radians. Because x uses -Cos, the
            // curve starts at the top and runs clockwise.
            angle = ((angle + 90.0f) / 180.0f) * Mathf.PI;
            float x = leafRadius * -Mathf.Cos(angle);
            float y = leafRadius * Mathf.Sin(angle);
            leafEllipseVectors[i] = new Vector3(x, y, 10);
        }
        leafLineVectors[0] = new Vector3(0, 0, 10);
        leafLineVectors[1] = new Vector3(0, -3.0f, 10);

        float spiralRadius = 2.0f;
        spiralVectors = new Vector3[20];
        for (int i = 0; i < spiralVectors.Length; i++)
        {
            // Divides by leafEllipseVectors.Length, which is also 20, so the points sit 36 degrees
            // apart over nearly two turns.
            float angle = i * (720 / leafEllipseVectors.Length);
            angle = ((angle + 90.0f) / 180.0f) * Mathf.PI;
            float x = spiralRadius * -Mathf.Cos(angle);
            float y = spiralRadius * Mathf.Sin(angle);
            spiralVectors[i] = new Vector3(x, y, 10);

            // The radius shrinks by 0.075 per point, from 2.0 down to 0.575 at the last point,
            // which draws the spiral inward.
            spiralRadius -= 1.5f / spiralVectors.Length;
        }

        InitializeStepTexts();
        // Throws if AliveGUI or Tutorial is missing under the in-game GUI, so the guide lookups
        // below depend on that hierarchy.
        Transform tutorial = InGameGUI.Instance.transform.Find("AliveGUI").Find("Tutorial");

        // Add all objects that guide the player into guideObjects
        guideObjects = new Dictionary<Step, GameObject>();
        // Dictionary.Add throws on a duplicate key. Start runs again on every level load, so the
        // dictionary is rebuilt fresh here rather than added to.
        guideObjects.Add(Step.StartDraw, tutorial.Find("StartDraw").gameObject);
        guideObjects.Add(Step.ChangeLane, tutorial.Find("LaneChange").gameObject);
        guideObjects.Add(Step.SwipeLeft, tutorial.Find("SwipeLeft").gameObject);
        guideObjects.Add(Step.SwipeRight, tutorial.Find("SwipeRight").gameObject);
        guideObjects.Add(Step.PowerUp, tutorial.Find("PowerUp").gameObject);
        guideObjects.Add(Step.Jump, tutorial.Find("Jump").gameObject);
        guideObjects.Add(Step.DrawSpiral, tutorial.Find("DrawSpiral").gameObject);
        guideObjects.Add(Step.DrawLeaf, tutorial.Find("DrawLeaf").gameObject);
        guideObjects.Add(Step.DrawClearPath, tutorial.Find("DrawClearPath").gameObject);
        guideObjects.Add(Step.DrawTriangle, tutorial.Find("DrawTriangle").gameObject);
        guideObjects.Add(Step.DrawHunt, tutorial.Find("DrawHunt").gameObject);

        // Hide all objects initially
        HideGuides();
        // Overrides the step chosen above. The intro only starts later, through CurrentStep or
        // TeachSingleStep calls made elsewhere.
        SetCurrentStep(Step.NoTutorial);
    }

    /// <summary> 
    /// OnLevelWasLoaded runs if PlayerDontDestroyOnLoad is loaded into a new scene that isn't the level scene. 
    /// Resolves the unsolved singleton issue of running OnLevelWasLoaded on PlayerDontDestroyOnLoad a second time,
    /// which sets the instance to null.
    /// </summary> 
    /// <param name="scene"> If the new scene is Level or not.  </param>
    private void OnLevelWasLoaded(int scene)
    {
        // Re-runs the full initialisation, including resetting the singleton, each time the level
        // scene loads.
        if (scene == GameSettings.Scenes.Level)
        {
            Start();
        }
    }

    private void Update()
    {
        // NoTutorial is also the parking state set by DisableTutorial, so nothing below runs after
        // the tutorial ends.
        if (SceneManager.GetActiveScene().buildIndex != GameSettings.Scenes.Level || CurrentStep == Step.NoTutorial)
        {
            return;
        }

        // When a step is teached, show target for some time before complete step
        if (waitTimer > 0f)
        {
            // The 2 seconds set in CompleteStep hold every later check, including the
            // Wait-to-disable check for single steps.
            waitTimer -= Time.deltaTime;
            return;
        }

        if (teachSingleStep)
        {
            // In single-step mode, CompleteStep moves to Wait, so reaching Wait after the delay
            // ends the single-step lesson.
            if (CurrentStep == Step.Wait)
            {
                DisableTutorial();
                return;
            }
        }

        if (guideObjects.ContainsKey(CurrentStep))
        {
            if (!guideObjects[CurrentStep].activeInHierarchy)
            {
                guideObjects[CurrentStep].SetActive(true);
            }
        }

        // Matches by name, so every step whose name contains "Draw" is handled here. Each such
        // step needs an entry in guideObjects or the indexer throws.
        if (CurrentStep.ToString().Contains("Draw"))
        {
            // Shows the symbol guide only while bullet time or an encounter is active. Otherwise
            // it shows the generic draw prompt.
            if (PlayerController.Instance.bulletTime.IsActive || Encounter.inProgress)
            {
                InGameGUI.Instance.SetCustomText(string.Empty);
                guideObjects[Step.StartDraw].SetActive(false);
                guideObjects[CurrentStep].SetActive(true);
            }
            else
            {
                InGameGUI.Instance.SetCustomText(stepTexts[(int)Step.StartDraw]);
                guideObjects[CurrentStep].SetActive(false);
                guideObjects[Step.StartDraw].SetActive(true);
            }
        }

        if (CurrentStep == Step.CollectMythions)
        {
            // The mythionsCollected flag keeps CompleteStep from firing on every frame while the
            // meter stays full.
            if (PlayerRunStats.MythometerPowerLevel >= 1f && !mythionsCollected)
            {
                mythionsCollected = true;
                CompleteStep();
            }
        }
        else if (CurrentStep == Step.End)
        {
            // Keeps the End text on screen for about 3 seconds before ending the tutorial.
            if (endTimer > 3f)
            {
                DisableTutorial();
            }
            else
            {
                endTimer += Time.deltaTime;
            }
        }
    }

    private void FixedUpdate()
    {
        if (SceneManager.GetActiveScene().buildIndex != GameSettings.Scenes.Level)
        {
            return;
        }

        if (teachSingleStep)
        {
            // Actually stop the player from running after a certain distance has passed for that precise first few seconds of symbol drawing
            if (stopPlayer && CurrentStep != Step.Wait)
            {
                // Distance is measured from where TeachSingleStep was called. The threshold comes
                // from the per-step table, for example 10 for Jump.
                if (PlayerMovement.Instance.Distance - teachSingleStepStartDistance >= stopPlayerDistances[(int)CurrentStep])
                {
                    // Freezes the world and the camera along with the player, so that drawing
                    // starts with everything stationary.
                    if (EnvironmentState.UpdateEnvironment)
                    {
                        EnvironmentState.UpdateEnvironment = false;
                    }

                    PlayerMovement.Instance.ApplyGravity();
                    PlayerMovement.Instance.SetSpeedMultiplier(0.0f);
                    Camera.main.GetComponent<CameraFollow>().SetFollowSpeed(0.0f);
                }
            }
        }
    }

    /// <summary>
    /// Completes the current step and continues to the next one.
    /// </summary>
    public void CompleteStep()
    {
        // Pauses Update's step logic for 2 seconds so the player sees the result before the next
        // prompt.
        waitTimer = 2f;

        // Hide the guide object in all cases
        if (guideObjects.ContainsKey(CurrentStep))
        {
            guideObjects[CurrentStep].SetActive(false);
        }

        // These events key on the total lane-change and jump counters, so each one is sent only
        // when the counter matches the expected count at that moment.
        if (CurrentStep == Step.SwipeRight && PlayerRunStats.LaneChanges == 1)
        {
            AnalyticsManager.Instance.SendAnalytic("IntroFirstSwipeRightPassed");
        }
        else if (CurrentStep == Step.SwipeLeft && PlayerRunStats.LaneChanges == 2)
        {
            AnalyticsManager.Instance.SendAnalytic("IntroFirstSwipeLeftPassed");
        }
        else if (CurrentStep == Step.Jump && PlayerRunStats.Jumps == 1)
        {
            AnalyticsManager.Instance.SendAnalytic("IntroFirstJumpPassed");
        }
        else if (CurrentStep == Step.Jump && PlayerRunStats.Jumps == 2)
        {
            AnalyticsManager.Instance.SendAnalytic("IntroSecondJumpPassed");
        }
        else if (CurrentStep == Step.SwipeLeft && PlayerRunStats.LaneChanges == 3)
        {
            AnalyticsManager.Instance.SendAnalytic("IntroSecondSwipeLeftPassed");
        }
        else if (CurrentStep == Step.SwipeRight && PlayerRunStats.LaneChanges == 4)
        {
            AnalyticsManager.Instance.SendAnalytic("IntroSecondSwipeRightPassed");
        }

        // Set the default bullet time update in case we're still teaching post-2nd-run symbols based on PlayerPrefs
        PlayerController.Instance.bulletTime.SetDuration(GameSettings.BULLETTIME_DURATION);

        if (CurrentStep == Step.DrawSpiral)
        {
            Soldevia.PlayerPrefs.UnlockSymbol(SymbolDetection.Power.SPIRAL);
            AnalyticsManager.Instance.SendAnalytic("IntroSpiralActivated");
        }
        else if (CurrentStep == Step.DrawTriangle)
        {
            Soldevia.PlayerPrefs.UnlockSymbol(SymbolDetection.Power.TRIANGLE_DEFENCE);
            PlayerController.Instance.bulletTime.UpdateUnlockedSymbols();
            InGameGUI.Instance.ShieldSymbol.gameObject.SetActive(true);
        }
        else if (CurrentStep == Step.DrawLeaf)
        {
            Soldevia.PlayerPrefs.UnlockSymbol(SymbolDetection.Power.LOLLIPOP);
            PlayerController.Instance.bulletTime.UpdateUnlockedSymbols();
            InGameGUI.Instance.LeafSymbol.gameObject.SetActive(true);
        }

        if (teachSingleStepCallback != null)
        {
            // The callback is cleared after use so one TeachSingleStep call fires it at most once.
            teachSingleStepCallback();
            teachSingleStepCallback = null;
        }

        if (teachSingleStep)
        {
            Camera camera = Camera.main;
            // Restores the player, camera and world that FixedUpdate may have frozen during a
            // stopPlayer lesson.
            camera.GetComponent<CameraFollow>().followSpeedBeforeStall = 3.0f;

            PlayerMovement.Instance.SetSpeedMultiplier(1.0f);
            camera.GetComponent<CameraFollow>().ResetSpeed();

            HideGuides();

            // Show good job text and wait a bit
            if (CheckForGoodJob(CurrentStep))
            {
                InGameGUI.Instance.SetCustomText(stepTexts[(int)Step.StepComplete]);
                Invoke("ResetGoodJobText", 1.5f);
                // Passes false so the Wait text does not replace "GOOD JOB!". ResetGoodJobText
                // clears it after 1.5 seconds.
                SetCurrentStep(Step.Wait, false);
            }
            else
            {
                SetCurrentStep(Step.Wait);
            }

            EnvironmentState.UpdateEnvironment = true;
            // Single-step mode never advances stepIndex, so it does not walk into the full
            // sequence.
            return;
        }

        // Advances through the steps array. After End comes Wait, which holds nothing in Update,
        // and DisableTutorial later moves to NoTutorial.
        stepIndex++;
        SetTextForStep(CurrentStep);

        // End tutorial
        if (CurrentStep == Step.End)
        {
            AnalyticsManager.Instance.SendAnalytic("IntroFinished");

            // Spiral is hidden at the end, but still active
            guideObjects[Step.DrawSpiral].SetActive(false);
            Soldevia.PlayerPrefs.IntroSequenceCompleted = true;
            EnvironmentState.Instance.ExpandTrack(LevelDecoder.TrackType.ENTRANCE, false, true);
        }

        // Change duration after draw symbol tutorial steps
        if (CurrentStep == Step.DrawSpiral ||
            CurrentStep == Step.DrawTriangle ||
            CurrentStep == Step.DrawLeaf ||
            CurrentStep == Step.DrawHunt)
        {
            PlayerController.Instance.bulletTime.SetDuration(GameSettings.BULLETTIME_DURATION_EXTENDED);
        }

        // Force powerup usage
        if (CurrentStep == Step.PowerUp)
        {
            // Grants and equips item ID 4 so the double-tap prompt has a power-up to use.
            Item wingedLeap = Lists.Instance.GetItemByID((int)Item.ID.WINGEDLEAP, Item.Type.PowerUp);
            Soldevia.PlayerPrefs.AddItemCount(wingedLeap, 1);
            Soldevia.PlayerPrefs.SetActivePowerUp(wingedLeap);
        }
    }
    
    public void SetTextForStep(Step newStep)
    {
        if (stepTexts == null)
        {
            InitializeStepTexts();
        }

        if (newStep == Step.DrawSpiral ||
            newStep == Step.DrawTriangle ||
            newStep == Step.DrawLeaf ||
            newStep == Step.DrawClearPath ||
            newStep == Step.DrawHunt)
        {
            // Until bullet time starts, drawing steps show the generic "SWIPE TO DRAW" prompt
            // instead of the symbol name.
            if (!PlayerController.Instance.bulletTime.IsActive)
            {
                InGameGUI.Instance.SetCustomText(stepTexts[(int)Step.StartDraw]);
                return;
            }
        }

        // Checks stepIndex, not newStep, against the text count; stepIndex is always below
        // steps.Length.
        if (stepIndex >= 0 && stepIndex < stepTexts.Length)
        {
            if (newStep == Step.ShowThoughtBubble)
            {
                InGameGUI.Instance.SetThoughtBubbleText(stepTexts[(int)newStep]);
            }
            else InGameGUI.Instance.SetCustomText(stepTexts[(int)newStep]);
        }
        else
        {
            InGameGUI.Instance.SetCustomText(string.Empty);
        }
    }

    public void SetCustomText(string text)
    {
        // Needs stepTexts to exist, so it throws if called before Start or SetTextForStep has
        // built the texts.
        stepTexts[(int)Step.ShowText] = text;
    }

    public void SetThoughtBubbleText(string text)
    {
        stepTexts[(int)Step.ShowThoughtBubble] = text;
    }

    /// <summary>
    /// CALLED AT CompleteSteps TO RESET Good Job! TEXT.
    /// Remove "Good Job" -text if still on the screen, for example when eve is in the middle of a swipe
    /// when a lane change happens.
    /// </summary>
    private void ResetGoodJobText()
    {
        if (InGameGUI.Instance != null)
        {
            // Clears the text only if it is still the good-job text, so a newer prompt shown in
            // the meantime is kept.
            if (InGameGUI.Instance.GetCustomText() == stepTexts[(int)Step.StepComplete])
            {
                InGameGUI.Instance.SetCustomText(string.Empty);
            }
        }
    }

    /// <summary>
    /// Shows "Good Job"-text after some steps have been completed.
    /// </summary>
    /// <param name="completedStep"></param>
    /// <returns>Wether the conditions for "Good Job"-text were met.</returns>
    private bool CheckForGoodJob(Step completedStep)
    {
        // LaneChanges of 2 means the first left and right swipes are both done.
        if ((completedStep == Step.SwipeLeft || completedStep == Step.SwipeRight) && PlayerRunStats.LaneChanges == 2)
        {
            return true;
        }
        if (completedStep == Step.Jump && PlayerRunStats.Jumps == 2)
        {
            return true;
        }

        return false;
    }

    public void DisableTutorial()
    {
        // End tutorial
        for (int i = 0; i < steps.Length; i++)
        {
            // NoTutorial's position in steps becomes the index, which makes CurrentStep return
            // NoTutorial.
            if (steps[i] == Step.NoTutorial)
            {
                stepIndex = i;
                break;
            }
        }

        Soldevia.PlayerPrefs.TutorialHide = 1;
        Soldevia.PlayerPrefs.IntroSequenceCompleted = true;
        mythionsCollected = false;
        waitTimer = 0f;
        endTimer = 0f;
        teachSingleStep = false;
        HideGuides();
    }

    /// <summary>
    /// Teach only a single tutorial step. Multiple use possibilities, for example when player powers up
    /// for the first time and we wish to teach them about powerups during the run.
    /// </summary>
    /// <param name="stepToTeach"> The tutorial step that we wish to teach with this function call. </param>
    /// <param name="stopPlayer"> If we wish to stop player when he reaches certain distance from target. Intended for symbol drawing tutorials. </param>
    /// <param name="fadeOutTime"> How long we wish to teach about that particular tutorial step. If value is below 0, we wish to show it until the player has done the task asked for him. </param>
    /// <param name="callback"> Due to tutorial not ending until CompleteStep has been called, we need to call any necessary functions at the end of the step via this. </param>
    public void TeachSingleStep(Step stepToTeach, bool stopPlayer = false, float fadeOutTime = -1f, Action callback = null)
    {
        // Skips the lesson if that shield or leaf power is already active.
        if ((stepToTeach == Step.DrawTriangle && PlayerController.Instance.SymbolPowers.IsActive(SymbolDetection.Power.TRIANGLE_DEFENCE)) ||
            (stepToTeach == Step.DrawLeaf && PlayerController.Instance.SymbolPowers.IsActive(SymbolDetection.Power.LOLLIPOP)))
        {
            return;
        }

        // This tutorial step needs a little setup before we start teaching the player
        if (stepToTeach == Step.PowerUp)
        {
            Item wingedLeap = Lists.Instance.GetItemByID((int)Item.ID.WINGEDLEAP, Item.Type.PowerUp);
            Soldevia.PlayerPrefs.AddItemCount(wingedLeap, 1);
            Soldevia.PlayerPrefs.SetActivePowerUp(wingedLeap);
        }

        // All symbol teaching should have normal time, not what ever we might have left before or used in an earlier level
        if (stepToTeach == Step.DrawSpiral || stepToTeach == Step.DrawTriangle || stepToTeach == Step.DrawLeaf)
        {
            // Clears active powers and any power-up so the drawing lesson starts with the extended
            // bullet time.
            PlayerController.Instance.SymbolPowers.DisableAll();
            PlayerController.Instance.powerUps.DisableActivePowerUp();
            PlayerController.Instance.bulletTime.SetDuration(GameSettings.BULLETTIME_DURATION_EXTENDED);
        }

        teachSingleStep = true;
        teachSingleStepCallback = callback;
        // Sets the step before storing stopPlayer and the start distance. FixedUpdate measures
        // distance from that start point.
        SetCurrentStep(stepToTeach);
        this.stopPlayer = stopPlayer;
        teachSingleStepStartDistance = PlayerMovement.Instance.Distance;

        // If no fadeOutTime given, we want to teach until player has completed the step
        if (fadeOutTime > 0f)
        {
            StartCoroutine(FadeOutText(fadeOutTime));
        }
    }

    /// <summary>
    /// Fade the tutorial text after given time.
    /// </summary>
    /// <param name="fadeOutTime"> The time until fading of the tutorial step starts. </param>
    private IEnumerator FadeOutText(float fadeOutTime)
    {
        // Cancels quietly if the environment stops while waiting.
        while (fadeOutTime > 0f)
        {
            if (EnvironmentState.Stopped)
            {
                yield break;
            }

            fadeOutTime -= Time.deltaTime;
            yield return Wait.EndOfFrame;
        }

        if (EnvironmentState.Stopped)
        {
            yield break;
        }

        UIText text = InGameGUISwitcher.Instance.GetHUD(InGameGUISwitcher.HUD.Alive).transform.Find("Tutorial").Find("TutorialText").GetComponent<UIText>();
        Color originalText = text.color;
        // The alpha drops by about 1 per second, so a fully opaque text fades out in roughly one
        // second.
        while (text.color.a > 0f)
        {
            if (EnvironmentState.Stopped)
            {
                // Restores the colour so later prompts are not left invisible.
                text.color = originalText;
                yield break;
            }

            Color color = text.color;
            color.a -= Time.deltaTime;
            text.color = color;
            yield return Wait.EndOfFrame;
        }

        InGameGUI.Instance.SetCustomText(string.Empty);
        text.color = originalText;
        yield return null;
    }

    /// <summary>
    /// Shows or hides particular tutorial text objects.
    /// </summary>
    /// <param name="step"> Tutorial step for which we want to show or hide the notification.</param>
    public void ToggleGuideObject(Step step, bool enabled)
    {
        if (guideObjects.ContainsKey(step))
        {
            guideObjects[step].SetActive(enabled);
        }
    }

    /// <summary>
    /// Sets the current step and shows the correct instruction on screen.
    /// </summary>
    /// <param name="newStep"></param>
    private void SetCurrentStep(Step newStep, bool updateText = true)
    {
        if (updateText)
        {
            SetTextForStep(newStep);
        }
        CurrentStep = newStep;
    }

    /// <summary>
    /// All tutorial guides are disabled at the start.
    /// </summary>
    public void HideGuides()
    {
        foreach (KeyValuePair<Step, GameObject> guideObject in guideObjects)
        {
            guideObject.Value.SetActive(false);
        }
    }

    private void InitializeStepTexts()
    {
        // Sized to the enum. Entries not set here, such as ShowText, stay null until the setters
        // fill them in.
        stepTexts = new string[System.Enum.GetNames(typeof(Step)).Length];
        stepTexts[(int)Step.ChangeLane]         = "CHANGE LANES";
        stepTexts[(int)Step.SwipeLeft]          = "SWIPE LEFT";
        stepTexts[(int)Step.SwipeRight]         = "SWIPE RIGHT";
        stepTexts[(int)Step.Jump]               = "JUMP";
        stepTexts[(int)Step.PowerUp]            = "DOUBLE TAP TO USE POWERUP";
        stepTexts[(int)Step.StartDraw]          = "SWIPE TO DRAW";
        stepTexts[(int)Step.CollectMythions]    = "COLLECT MYTHIONS";
        stepTexts[(int)Step.DrawTriangle]       = "THE SHIELD";
        stepTexts[(int)Step.DrawLeaf]           = "THE LEAF IN THE WIND";
        stepTexts[(int)Step.DrawClearPath]      = "CLEAR PATH";
        stepTexts[(int)Step.DrawHunt]           = "THE HUNT";
        stepTexts[(int)Step.DrawSpiral]         = string.Empty;
        stepTexts[(int)Step.End]                = "WAKE UP, EVE...";
        stepTexts[(int)Step.StepComplete]       = "GOOD JOB!";
        stepTexts[(int)Step.Wait]               = string.Empty;
    }

    // Drawing a symbol example, not used
    private void DrawPowerSymbolExample(Step symbolPower)
    {
        // Any step other than DrawSpiral leaves both arrays empty, and the method returns early
        // below.
        Vector3[] vertexOne = new Vector3[0];
        Vector3[] vertexTwo = new Vector3[0];
        if (symbolPower == Step.DrawSpiral)
        {
            vertexOne = spiralVectors;
            vertexTwo = spiralVectors;
            drawSpeed = 80f;
        }

        if (vertexOne.Length == 0 || vertexTwo.Length == 0)
        {
            return;
        }

        GameObject shapeObject = GameObject.Find("ShapeExample");
        GameObject lineObject = GameObject.Find("LineExample");
        if (shapeObject == null)
        {
            shapeObject = new GameObject("ShapeExample");
            shapeObject.AddComponent<TrailRenderer>();
            shapeObject.GetComponent<TrailRenderer>().startWidth = 0.05f;
            shapeObject.GetComponent<TrailRenderer>().endWidth = 0.5f;
            shapeObject.GetComponent<TrailRenderer>().material = drawMaterial;
            shapeObject.layer = LayerMask.NameToLayer("GestureTrail");
            shapeObject.transform.position = vertexOne[0];
        }

        // Relies on exact equality with the target point. MoveTowards lands exactly on the target
        // once it is within reach.
        if (shapeObject.transform.position.Equals(vertexOne[destinationPoint]))
        {
            if (destinationPoint < vertexOne.Length - 1)
            {
                destinationPoint++;
            }
            else if (lineObject == null)
            {
                lineObject = new GameObject("LineExample");
                lineObject.AddComponent<TrailRenderer>();
                lineObject.GetComponent<TrailRenderer>().startWidth = 0.05f;
                lineObject.GetComponent<TrailRenderer>().endWidth = 0.5f;
                lineObject.GetComponent<TrailRenderer>().material = drawMaterial;
                lineObject.layer = LayerMask.NameToLayer("GestureTrail");
                lineObject.transform.position = vertexTwo[0];
                destinationPoint = 1;
            }
        }

        if (lineObject == null)
        {
            shapeObject.transform.position = Vector3.MoveTowards(shapeObject.transform.position, vertexOne[destinationPoint], drawSpeed * Time.deltaTime);
        }

        // For the spiral the second trail is created but never moved.
        if (lineObject != null && symbolPower != Step.DrawSpiral)
        {
            lineObject.transform.position = Vector3.MoveTowards(lineObject.transform.position, vertexTwo[destinationPoint], drawSpeed * Time.deltaTime);
        }
    }
}
