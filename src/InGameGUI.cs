using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

/// <summary>
/// The noninteractive GUI elements in game, such as the currency text etc.
/// </summary>
public class InGameGUI : MonoBehaviour
{
    public static InGameGUI Instance;

    #region SERIALIZED FIELDS
    [SerializeField]
    private Text mythions;
    [SerializeField]
    private Text storyFragments;

    private Text score;
    [SerializeField]
    private Text targetScore;
    [SerializeField]
    private Text finalScore;

    [SerializeField]
    private Image mythometer;

    [SerializeField]
    private Text deadMenuCollectedMytheons;
    [SerializeField]
    private Text hudCollectedMytheons;

    [SerializeField]
    private Text hudCollectedStoryFragments;
    [SerializeField]
    private Text collectedStoryFragments;

    [SerializeField]
    private Text tutorial;

    [SerializeField]
    private FPSCounter fpsCounter;

    [SerializeField]
    private DistanceMeter distanceMeter;

    [SerializeField]
    private GameObject safeholdHeader;
    #endregion

    #region PUBLIC FIELDS
    [HideInInspector]
    public bool paused = false;
    #endregion

    #region PROPERTIES

    public static bool realTimeCurrencyUpdate = true;

    public Text CurrencyCounterMythions
    {
        get
        {
            return mythions;
        }
    }

    public Text CurrencyCounterStoryFragments
    {
        get
        {
            return storyFragments;
        }
    }

    public Button PowerUpButton
    {
        get
        {
            if (powerUpButton == null)
            {
                powerUpButton = AliveHUD.FindChild("UsePowerUpButton").GetComponent<Button>();
            }
            return powerUpButton;
        }
    }

    public Transform ShieldSymbol
    {
        get
        {
            if (shieldSymbol == null)
            {
                shieldSymbol = AliveHUD.FindChild("ShieldSymbol");
            }
            return shieldSymbol;
        }
    }

    private Image ShieldSymbolMeter
    {
        get
        {
            if (shieldSymbolMeter == null)
            {
                shieldSymbolMeter = ShieldSymbol.FindChild("ShieldActive").GetComponent<Image>();
            }
            return shieldSymbolMeter;
        }
    }

    public Transform LeafSymbol
    {
        get
        {
            if (leafSymbol == null)
            {
                leafSymbol = AliveHUD.FindChild("LeafSymbol");
            }
            return leafSymbol;
        }
    }

    private Image LeafSymbolMeter
    {
        get
        {
            if (leafSymbolMeter == null)
            {
                leafSymbolMeter = LeafSymbol.FindChild("LeafActive").GetComponent<Image>();
            }
            return leafSymbolMeter;
        }
    }

    private Image PowerUpCooldown
    {
        get
        {
            if (powerUpCooldown == null)
            {
                powerUpCooldown = AliveHUD.FindChild("UsePowerUpButton").FindChild("Cooldown").GetComponent<Image>();
            }
            return powerUpCooldown;
        }
    }

    private Transform AliveHUD
    {
        get
        {
            if (aliveHUD == null)
            {
                aliveHUD = InGameGUISwitcher.Instance.GetHUD(InGameGUISwitcher.HUD.Alive).transform.FindChild("HUD");
            }
            return aliveHUD;
        }
    }

    #endregion

    #region PRIVATE FIELDS
    private GameObject continueTutorial;
    private bool dareFinished = false;
    private bool dareWon = false;
    private bool dareWasDaily = false;
    private bool collectableWarningShown = false;
    private bool rejuCountdownStarted = false;

    private Button powerUpButton;

    private Transform shieldSymbol;
    private Image shieldSymbolMeter;

    private Transform leafSymbol;
    private Image leafSymbolMeter;
    private Image powerUpCooldown;

    private float resumeTime = 1.5f;

    private Transform aliveHUD;
    #endregion

    #region UNITY EVENTS
    /// <summary>
    /// Runs once.
    /// Called also before Start.
    /// Called after variables are deserialized.
    /// </summary>
    void Awake()
    {
        // Only the first instance becomes the static Instance; later ones stay alive but are not
        // reachable through it.
        if (Instance == null)
        {
            Instance = this;
        }
    }

    /// <summary>
    /// Runs once.
    /// Follows Awake() and precedes Update().
    /// </summary>
    void Start()
    {
        // Currencies are read directly here because the change events only fire on later changes.
        ShowFPS(Soldevia.PlayerPrefs.ShowFPS);

        // Currencies are usually updated by their change event. This does not work on the first run, thus we set the currency here.
        mythions.text = PlayerRunStats.GetCurrentMythions().ToString();
        storyFragments.text = PlayerRunStats.GetCurrentStoryFragments().ToString();

        // Init also runs from OnLevelWasLoaded, so this handles the case where the object starts
        // inside the level scene.
        if (SceneManager.GetActiveScene().buildIndex == GameSettings.Scenes.Level)
        {
            Init();
        }
    }

    /// <summary>
    /// Runs on reactivating a disabled GameObject.
    /// </summary>
    void OnEnable()
    {
        // Register events.
        PlayerRunStats.runCurrencyChangeHandler += OnRunCurrencyChange;
        Soldevia.PlayerPrefs.currencyChangeHandler += OnTotalCurrencyChange;
        PlayerRunStats.mythometerUpdateEvent += OnMythometerLevelChange;
        PlayerRunStats.powerUpCooldownUpdateEvent += OnPowerUpCooldownChange;
    }

    /// <summary>
    /// Runs on deactivating an active GameObject.
    /// </summary>
    void OnDisable()
    {
        // Unregister events.
        PlayerRunStats.runCurrencyChangeHandler -= OnRunCurrencyChange;
        Soldevia.PlayerPrefs.currencyChangeHandler -= OnTotalCurrencyChange;
        PlayerRunStats.mythometerUpdateEvent -= OnMythometerLevelChange;
        PlayerRunStats.powerUpCooldownUpdateEvent -= OnPowerUpCooldownChange;
    }

    /// <summary>
    /// Runs when the game scene has loaded.
    /// </summary>
    public void Init()
    {
        // No ads in run.
        Ads.HideBanner();

        paused = false;

        dareFinished = false;

        collectableWarningShown = false;

        rejuCountdownStarted = false;

        hudCollectedMytheons.text = "0";
        hudCollectedStoryFragments.text = "0";

        targetScore.text = String.Empty;

        ShowMythionCounter(true);

        ((RejuvenateMenu)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Rejuvenate)).ResetFirstDeath();

        if (LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Story)
        {
            ShowStoryfragmentCounter(false);

            // For this chapter and level the distance meter is turned off instead of set to the
            // level length.
            if (PlayerRunStats.chapter == 7 && PlayerRunStats.level == 6)
            {
                distanceMeter.Disable();
            }
            else
            {
                distanceMeter.SetDefaultTopImageSprite();
                distanceMeter.Enable(DistanceMeter.Mode.LevelLength, LevelDecoder.Loader.levelToLoad.meta.length);
            }
        }
        else
        {
            ShowStoryfragmentCounter(true);
            if (LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Challenge)    // DARE
            {
                InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.ScoreDare, true);
                InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.ScoreInfinity, false);
                targetScore.text = EnvironmentState.Instance.dareHandler.ScoreToBeat.ToString();
                // The score text is re-resolved for each level type, so UpdateScore writes to the
                // dare score or the infinity score. In Story and Custom runs it is left as it was,
                // which is fine because UpdateScore only writes in Infinity and Challenge runs.
                score = distanceMeter.transform.FindChild("Handle/ScoreDare/Score").GetComponent<Text>();

                // The dare sender's id comes from the challenge data, which has to be loaded
                // before Init runs in a dare.
                string challengeFromId = Soldevia.Cloud.Instance.challengeData.Get<string>("ChallengeFromId");

                // Get profile picture for the friend who sent the challenge
                // If the profile picture doesn't exist in the array, download it
                Soldevia.FacebookProfile fbProfile = Soldevia.Social.Instance.GetFacebookProfileById(challengeFromId);

                // A cached picture is used directly; otherwise a coroutine downloads it into the
                // meter's top image.
                if (fbProfile != null && fbProfile.ProfilePicture != null)
                {
                    SetDareImage(fbProfile.ProfilePicture);
                }
                else
                {
                    StartCoroutine(Soldevia.Social.Instance.GetFacebookPicture(challengeFromId, distanceMeter.transform.Find("TopImageMask/TopImage").gameObject));
                }

                distanceMeter.Enable(DistanceMeter.Mode.DareScore, EnvironmentState.Instance.dareHandler.ScoreToBeat);
            }
            else if (LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Infinite)
            {
                InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.ScoreDare, false);
                // do not show own score in intro
                InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.ScoreInfinity, true && !PlayerRunStats.introSequenceRunning);
                score = InGameGUISwitcher.Instance.GetHUD(InGameGUISwitcher.HUD.ScoreInfinity).transform.FindChild("OwnScore").GetComponent<Text>();

                distanceMeter.Disable();
            }
            else // CUSTOM
            {
                InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.ScoreInfinity, false);
                InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.ScoreDare, false);
                distanceMeter.Enable(DistanceMeter.Mode.LevelLength, LevelDecoder.Loader.levelToLoad.meta.length);
            }

            if (LevelDecoder.Loader.levelToLoad.meta.type != LevelDecoder.LevelType.Custom)
            {
                SetScoreHighlightColor(new Color(1.0f, 1.0f, 1.0f));
            }
        }

        SetShieldSymbolMeterValue(1);
        SetLeafSymbolMeterValue(1);

        ShowUnlockedSymbols();

        // Count started levels for the rate me popup.
        if (Soldevia.PlayerPrefs.GameRated != 1)
        {
            Soldevia.PlayerPrefs.LevelsStarted++;
        }

        // Track analytics.
        if (LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Infinite)
        {
            AnalyticsManager.Instance.SendAnalytic("InfinityRunStarted");
        }
        else if (LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Story)
        {
            // Example: chapter 2, level 5 gives the label "C2L5".
            string level = "C" + PlayerRunStats.chapter + "L" + PlayerRunStats.level;

            AnalyticsManager.Instance.SendAnalytic("StoryLevelStarted", "Level", level);
        }
        else if (LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Challenge)
        {
            AnalyticsManager.Instance.SendAnalytic("DareStarted");
        }

        // In run settings listeners.
        SettingsMenu settings = (SettingsMenu)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Settings);
        settings.SetRestoreButtonDuringRun();
    }

    /// <summary>
    /// Runs after new Scene has been completely loaded.
    /// </summary>
    /// <param name="scene"></param>
    void OnLevelWasLoaded(int scene)
    {
        // Cancels a pending ResetCustomText from SetCustomText so it cannot clear text in the new
        // scene.
        CancelInvoke();

        // Reset the game.
        if (scene == GameSettings.Scenes.Level)
        {
            safeholdHeader.SetActive(false);

            // With challenge data present Init is skipped here; dare levels are set up by another
            // call.
            if (Soldevia.Cloud.Instance.challengeData == null)
            {
                Init();
            }
        }
        else if (scene == GameSettings.Scenes.MainMenu)
        {
            safeholdHeader.SetActive(true);

            // As the chapter progression is not linear anymore (gates), the rate me popup would trigger erroneously,
            // esp. at the start of a new chapter, thus this should trigger only if we are not at a chapter start.
            if (LoadingScreen.previousScene != GameSettings.Scenes.SplashScreen && !UIGuideHandler.Instance.uiGuideRunning && !MainMenu.MoveToNextChapter)
            {
                RateMePopUp();
            }
        }

        if (PlayerRunStats.introSequenceRunning)
        {
            distanceMeter.Disable();
        }

        // Currency texts follow change events again after every scene load.
        realTimeCurrencyUpdate = true;
    }

    /// <summary>
    /// Runs every frame.
    /// </summary>
    void Update()
    {
        // The reward system is updated every frame in every scene, before the level-only early
        // return.
        RewardSystem.GetInstance().Update();

        // Do not update gui if we're not in the game.
        if (SceneManager.GetActiveScene().buildIndex != GameSettings.Scenes.Level)
            return;

        // Update texts.
        UpdateScore();

        // Update death gui if the menu is visible
        if (MenuManager.Instance.IsMenuEnabled(Soldevia.Menu.Type.Dead))
        {
            UpdateDeathGUI();
        }
    }
    #endregion

    #region GUI METHODS

    // Show the rate me popup
    void RateMePopUp()
    {
        // Shows the popup once at least 7 levels have been started and the game is not rated, then
        // resets the count so it comes back only after 7 more starts.
        if (Soldevia.PlayerPrefs.GameRated != 1 && Soldevia.PlayerPrefs.LevelsStarted >= 7)
        {
            Soldevia.PlayerPrefs.LevelsStarted = 0;
            Popup.ShowRateMePopup();
        }
    }

    /// <summary>
    /// Event method from Soldevia.Player.
    /// Runs only when the player actually gained and saved a new value.
    /// </summary>
    /// <param name="mythionCount">New value</param>
    private void OnTotalCurrencyChange(int mythionCount, int storyFragmentCount)
    {
        if (realTimeCurrencyUpdate)
        {
            UpdateCurrencyTexts();
        }
    }

    /// <summary>
    /// Fetches the currency values from Soldevia.Player and updates the texts.
    /// </summary>
    private void UpdateCurrencyTexts()
    {
        UpdateMythionCurrencyText();
        UpdateStoryFragmentCurrencyText();
    }

    /// <summary>
    /// Shows/hides the fps counter.
    /// </summary>
    /// <param name="show">Show the counter?</param>
    public void ShowFPS(bool show)
    {
        if (fpsCounter != null)
        {
            fpsCounter.gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// Makes those symbols and the corresponding powerup visible that are unlocked but not the one that are still locked.
    /// </summary>
    public void ShowUnlockedSymbols()
    {
        ShieldSymbol.gameObject.SetActive(Soldevia.PlayerPrefs.IsSymbolUnlocked(SymbolDetection.Power.TRIANGLE_DEFENCE));
        LeafSymbol.gameObject.SetActive(Soldevia.PlayerPrefs.IsSymbolUnlocked(SymbolDetection.Power.LOLLIPOP));
        
        // Locked symbols are not used at the moment as we don't have the necessary artwork for locked symbols.
        ToggleSymbolsAndPowerUpLockedInUI(false);
    }

    /// <summary>
    /// Hide symbols that are shown when a symbol is unlocked in the selection menu (used in tutorial outro)
    /// </summary>
    public void HideSymbols()
    {
        ShieldSymbol.gameObject.SetActive(false);
        LeafSymbol.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows/hides the mythion currency count.
    /// </summary>
    /// <param name="show">Show the texts?</param>
    public void ShowMythionCounter(bool show)
    {
        hudCollectedMytheons.transform.parent.gameObject.SetActive(show);
    }

    /// <summary>
    /// Shows/hides the story fragment currency count.
    /// </summary>
    /// <param name="show">Show the texts?</param>
    public void ShowStoryfragmentCounter(bool show)
    {
        hudCollectedStoryFragments.transform.parent.gameObject.SetActive(show && !PlayerRunStats.introSequenceRunning);
    }

    /// <summary>
    /// Hides/shows the locked graphics for the symbols and power up
    /// </summary>
    /// <param name="show"></param>
    public void ToggleSymbolsAndPowerUpLockedInUI(bool show)
    {
        ShieldSymbol.Find("ShieldActive/GraphicLocked").gameObject.SetActive(show);
        LeafSymbol.Find("LeafActive/GraphicLocked").gameObject.SetActive(show);
        PowerUpButton.transform.FindChild("GraphicLocked").gameObject.SetActive(show);
    }

    /// <summary>
    /// Only one click handler is kept; the bool the action returns is ignored.
    /// </summary>
    public void SetPowerUpButtonListener(Func<bool> action)
    {
        PowerUpButton.onClick.RemoveAllListeners();
        PowerUpButton.onClick.AddListener(() => { action(); });
    }

    public void ShowPowerUpButton()
    {
        PowerUpButton.gameObject.SetActive(true);
    }

    public void HidePowerUpButton()
    {
        PowerUpButton.gameObject.SetActive(false);
    }

    public void SetDareImage(Sprite s)
    {
        distanceMeter.SetTopImageSprite(s);
    }

    /// <summary>
    /// Sets the text of the custom textbox in the middle of the top of the screen.
    /// </summary>
    /// Used also to show the tutirals in the tutorial level 
    /// <param name="text">The new string.</param>
    /// <param name="disableInvokeTime">If not 0, will invoke a method to set the field to empty after that time.</param>
    public void SetCustomText(string text, float disableInvokeTime = 0)
    {
        // If tutorial text is null nothing happens, including the timed reset.
        if (tutorial != null)
        {
            tutorial.text = text;
            if (text == null)
            {
                text = String.Empty;
            }

            // With a time above 0 the text clears after that many seconds; OnLevelWasLoaded
            // cancels a pending clear.
            if (disableInvokeTime > 0)
            {
                Invoke("ResetCustomText", disableInvokeTime);
            }
        }
    }

    /// <summary>
    /// Resets the custom text (/the intro line).
    /// </summary>
    public void ResetCustomText()
    {
        SetCustomText(String.Empty, 0);
    }

    /// <summary>
    ///  Returns the text of the custom textbox in the middle of the top of the screen.
    /// </summary>
    public string GetCustomText()
    {
        return tutorial.text;
    }

    /// <summary>
    /// Shows the distance meter.
    /// </summary>
    public void ShowDistanceMeter()
    {
        if (distanceMeter.enabled)
        {
            distanceMeter.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Hides the distance meter.
    /// </summary>
    public void HideDistanceMeter()
    {
        if (distanceMeter.enabled)
        {
            distanceMeter.gameObject.SetActive(false);
        }
    }

    public void SetThoughtBubbleText(string text, float disableInvokeTime = 0)
    {
        if (tutorial != null)
        {
            tutorial.transform.parent.Find("TutorialEveBubble/TutorialeveBubbleText").GetComponent<Text>().text = text;
            // The bubble only shows for non-empty text; a null text throws here.
            tutorial.transform.parent.FindChild("TutorialEveBubble").gameObject.SetActive(text.Length > 0);
        }
    }

    public void SetOutroBubbleText(string bubbleText, string bubbleName, bool showTapToContinue)
    {
        Transform outroUI = transform.FindChild("OutroUi");

        if (bubbleText == null)
        {
            bubbleText = String.Empty;
        }

        outroUI.FindChild("MessageDescription").GetComponent<Text>().text = bubbleText;

        // ORDER CRUCIAL: MAKE SURE BUBBLES ARE INACTIVATED BEFOR THE UI ITSELF IS ACTIVATED
        // ALL BUBBLES SHOULD BE DEACTIVATED BEFORE EVERY RUN ANYWAY
        //
        // Deactivate all bubbles
        foreach (Transform bubble in outroUI.FindChild("Bubbles"))
        {
            bubble.gameObject.SetActive(false);
        }

        // The panel shows only when both the text and the bubble name are non-empty; bubbleName
        // must name a child of "Bubbles" or the lookup fails.
        if (bubbleText.Length > 0 && bubbleName.Length > 0)
        {
            // Activate the outro panel
            outroUI.gameObject.SetActive(true);

            // Activate the corresponding bubble
            outroUI.FindChild("Bubbles/" + bubbleName).gameObject.SetActive(true);
        }
        else
        {
            // Disable bubbles and outro panel panel
            outroUI.gameObject.SetActive(false);
        }

        // Show the "Tap to continue" label
        outroUI.FindChild("TapToContinue").gameObject.SetActive(showTapToContinue);
    }

    public void UpdateMythionCurrencyText()
    {
        if (mythions != null)
        {
            // The shown text must hold a plain integer, since it was written by ToString; the
            // animation triggers only when the saved value is different.
            int mythionsInUI = int.Parse(mythions.text);
            int mythionsSaved = Soldevia.PlayerPrefs.Mythions;

            if (mythionsInUI != mythionsSaved)
            {
                transform.FindChild("CurrencyCounters").GetComponent<Animator>().SetTrigger("mythionChange");
            }
            mythions.text = mythionsSaved.ToString();
        }
    }

    public void UpdateStoryFragmentCurrencyText()
    {
        if (storyFragments != null)
        {
            int storyFragmentsInUI = int.Parse(storyFragments.text);
            int storyFragmentsSaved = Soldevia.PlayerPrefs.StoryFragments;

            if (storyFragmentsInUI != storyFragmentsSaved)
            {
                transform.FindChild("CurrencyCounters").GetComponent<Animator>().SetTrigger("storyFragmentChange");
            }
            storyFragments.text = storyFragmentsSaved.ToString();
        }
    }

    /// <summary>
    /// Event method from PlayerRunStats.
    /// Executed when a player gained and saved a new value for currency.
    /// </summary>
    /// <param name="mythionCount">The absolute amount of mythions to display.</param>
    /// <param name="storyFragmentCount">The absolute amount of storyfragments to display.</param>
    private void OnRunCurrencyChange(int mythionCount, int storyFragmentCount)
    {
        if (realTimeCurrencyUpdate)
        {
            UpdateRunMythionText();
            UpdateRunStoryFragmentText();
        }
    }

    /// <summary>
    /// Fetches the current amount of run mythions from PlayerRunStats and updates the text.
    /// </summary>
    public void UpdateRunMythionText()
    {
        if (hudCollectedMytheons != null)
        {
            hudCollectedMytheons.text = PlayerRunStats.CollectedMythions.ToString();
        }
    }

    /// <summary>
    /// Fetches the current amount of run story fragments from PlayerRunStats and updates the text.
    /// </summary>
    public void UpdateRunStoryFragmentText()
    {
        if (hudCollectedStoryFragments != null)
        {
            hudCollectedStoryFragments.text = PlayerRunStats.collectedStoryFragments.ToString();
        }
    }

    public void SetSymbolMeterValue(SymbolDetection.Power power, float value)
    {
        if (power == SymbolDetection.Power.TRIANGLE_DEFENCE)
        {
            // The ready effect and sound play only when the meter goes to full from below, the
            // symbol is visible and unlocked, so repeated full values stay silent.
            if (value == 1.0f && ShieldSymbolMeter.fillAmount != value && !ShieldSymbol.Find("ShieldActive/GraphicLocked").gameObject.activeInHierarchy
                && ShieldSymbol.gameObject.activeInHierarchy)
            {
                ShieldSymbol.FindChild("Effect").GetComponent<Animator>().SetTrigger("ready");
                AudioManager.Instance.Play(AudioClipSettingsBank.Instance.SymbolCooldownReady, null, false);
            }
            SetShieldSymbolMeterValue(value);
        }
        else if (power == SymbolDetection.Power.LOLLIPOP)
        {
            if (value == 1.0f && LeafSymbolMeter.fillAmount != value && !LeafSymbol.Find("LeafActive/GraphicLocked").gameObject.activeInHierarchy
                && LeafSymbol.gameObject.activeInHierarchy)
            {
                LeafSymbol.FindChild("Effect").GetComponent<Animator>().SetTrigger("ready");
                AudioManager.Instance.Play(AudioClipSettingsBank.Instance.SymbolCooldownReady, null, false);
            }
            SetLeafSymbolMeterValue(value);
        }

    }

    private void OnMythometerLevelChange(float value)
    {
        SetMythometerLevel(value);
    }

    private void OnPowerUpCooldownChange(float value)
    {
        SetPowerUpCooldown(value);
    }

    /// <summary>
    /// Updates the score text.
    /// </summary>
    void UpdateScore()
    {
        // Don't change (who the score+ consequence belongs to) while in encounter/encounter queue.
        if (Encounter.inProgress)
            return;

        if (LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Infinite || LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Challenge)
        {
            // A score of 0 shows an empty text, not "0".
            score.text = PlayerRunStats.GetScore() == 0 ? String.Empty : PlayerRunStats.GetScore().ToString();
        }
    }

    public void SetScoreHighlightColor(Color color)
    {
    }

    /// <summary>
    /// Runs on player death.
    /// </summary>
    public void PlayerDied()
    {
        // The world is stalled before the rejuvenate menu opens so nothing moves while the player
        // decides.
        EnvironmentState.Stall(true);
        // Show rejuvenate gui
        ((RejuvenateMenu)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Rejuvenate)).ShowRejuvenationGUI();
    }

    /// <summary>
    /// Runs when the player dies, as a result of not having any rejuvenations left.
    /// Shows the Game Over GUI.
    /// </summary>
    public void ShowDeadGUI()
    {
        // Disable bullet time
        PlayerController.Instance.bulletTime.Clear(false);

        InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.Draw, false);

        // Choose which death blurb will be displayed
        PlayerController.Instance.deathBlurbs.DisplayDeathText();

        // Play death theme
        AudioManager.Instance.AddBackgroundMusicToPlay("SpiralwaysTheme", true);

        // Mute audio fx
        AudioManager.Instance.MuteAllSoundFx();

        // End dare if the player has the dare running
        if (Soldevia.PlayerPrefs.DareCase == GameSettings.DARE_RUNNING && !dareFinished)
        {
            FinishDare();
        }

        // Show dead ui
        InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.CurrencyCounters, true);
        InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.Alive, false);

        MenuManager.Instance.EnableMenu(Soldevia.Menu.Type.Dead, true);
        // Overriding the menu selection algorithm by hand. Not all game flows are yet supported with the automatic menu selection algorithm.
        MenuManager.enabledMenu.PreviousMenu = MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Dead);

        ((MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Dead)).transform.Find("Score/DareButton")).GetComponent<PlayerDareButton>().ToggleDareButton();

        ((MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Dead)).transform.Find("Score/SubmitDareButton")).GetComponent<DailyDareButton>().ToggleDareButton();

        finalScore.text = PlayerRunStats.GetScore().ToString();
        deadMenuCollectedMytheons.text = PlayerRunStats.GetCollectedMythions().ToString();
        collectedStoryFragments.text = PlayerRunStats.GetCollectedStoryFragments().ToString();

        if (LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Infinite)
        {
            AnalyticsManager.Instance.SendAnalytic("InfinityRunScore", "Score", PlayerRunStats.GetScore());
            AnalyticsManager.Instance.SendAnalytic("InfinityMythionGain", "Mythions", PlayerRunStats.GetCollectedMythions());
            AnalyticsManager.Instance.SendAnalytic("InfinityStoryFragmentGain", "StoryFragments", PlayerRunStats.GetCollectedStoryFragments());
            AnalyticsManager.Instance.SendAnalytic("InfinityDeathTheme", "Theme", EnvironmentState.Instance.CurrentTheme.Type.ToString());
            AnalyticsManager.Instance.SendAnalytic("InfinityDeathDifficulty", "Difficulty", Difficulty.Instance.Level);
        }
        else if (LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Story)
        {
            AnalyticsManager.Instance.SendAnalytic("StoryLevelDeaths");
        }
    }

    /// <summary>
    /// Updates the death GUI, for example to let the player know whether a dare is sent or not to a friend.
    /// </summary>
    private void UpdateDeathGUI()
    {
        // Each finished send status shows one popup, then goes back to Idle so the popup is not
        // shown again next frame.
        if (Soldevia.Cloud.Instance.dareSentStatus == Soldevia.Cloud.DareSendingStatus.Sent || Soldevia.Cloud.Instance.dareSentStatus == Soldevia.Cloud.DareSendingStatus.DailyDareSent
            || Soldevia.Cloud.Instance.dareSentStatus == Soldevia.Cloud.DareSendingStatus.Failed)
        {
            string title = Soldevia.Cloud.Instance.dareSentStatus != Soldevia.Cloud.DareSendingStatus.Failed ? "Dare sent!" : "Dare sending failed!";
            string message = "Dare sent to friend!";

            if (Soldevia.Cloud.Instance.dareSentStatus == Soldevia.Cloud.DareSendingStatus.DailyDareSent)
                message = "Daily Dare submit sent. You will be rewarded when your daily dare submit gets chosen" ;
            else if (Soldevia.Cloud.Instance.dareSentStatus == Soldevia.Cloud.DareSendingStatus.Failed)
                message = "Oh no! Something went wrong, your dare wasn't sent";

            new Popup(title, message, "OK",
                      (string)null, (Action<int>)null);
            Soldevia.Cloud.Instance.dareSentStatus = Soldevia.Cloud.DareSendingStatus.Idle;
        }
    }

    /// <summary>
    /// Fills the leaf symbol background with a value
    /// </summary>
    /// <param name="state">Background color on or off</param>
    public void SetActiveLeafSymbol(bool state)
    {
        GameObject go = LeafSymbol.FindChild("LeafActive").gameObject;
        go.SetActive(true);
        Color col = go.GetComponent<Image>().color;

        // A false state leaves the alpha as it is; it does not fade the background.
        if (state)
        {
            col.a = 1.0f;
        }

        go.GetComponent<Image>().color = col;
    }

    /// <summary>
    /// Fills the shield symbol background with a value
    /// </summary>
    /// <param name="state">Background color on or off</param>
    public void SetActiveShieldSymbol(bool state)
    {
        GameObject go = ShieldSymbol.FindChild("ShieldActive").gameObject;
        go.SetActive(true);
        Color col = go.GetComponent<Image>().color;

        if (state)
        {
            col.a = 1.0f;
        }

        go.GetComponent<Image>().color = col;
    }

    /// <summary>
    /// Sets the cooldown fade of the power up.
    /// </summary>
    /// <param name="percentage"></param>
    public void SetPowerUpCooldown(float percentage)
    {
        // A negative cooldown is clamped to 0 and written back to the stored cooldown so both
        // agree.
        if (percentage < 0.0f)
        {
            percentage = 0.0f;
            PlayerRunStats.PowerUpCooldown = 0.0f;
        }

        PowerUpCooldown.fillAmount = percentage;
    }

    public void CloseDareSummary(int randomNumber)
    {
        // The reward needs a score strictly greater than the target; matching it gives no reward.
        // The result is taken from FinishDare, since run stats and level data may be reset before
        // the popup closes.
        if (dareWon)
        {
            if (!dareWasDaily)
            {
                RewardSystem.GetInstance().GiveSingleReward(RewardSystem.RewardType.Mythion, GameSettings.DARE_MYTHION_REWARD);
            }
            else
            {
                RewardSystem.GetInstance().GiveSingleReward(RewardSystem.RewardType.Mythion, GameSettings.DAILY_DARE_MYTHION_REWARD);
                RewardSystem.GetInstance().GiveSingleReward(RewardSystem.RewardType.StoryFragment, GameSettings.DAILY_DARE_STORYFRAGMENT_REWARD);
            }
        }

        // Clear data only after dare popup.
        Soldevia.Cloud.Instance.ClearLevelData();
        // Hide popup again
        (MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Dead).transform.FindChild("DareSummary")).gameObject.SetActive(false);

        RewardSystem.GetInstance().GiveEndOfLevelRewards();
    }

    /// <summary>
    /// Updates the fill amount of the draw timer
    /// </summary>
    /// <param name="timeLeft">Normalized time left [0, 1]</param>
    public static void UpdateDrawTimer(float timeLeft)
    {
        Transform draw = InGameGUISwitcher.Instance.GetHUD(InGameGUISwitcher.HUD.Draw).transform;
        Image timer = draw.FindChild("DrawMode").FindChild("DrawModeCounter").GetComponent<Image>();

        timer.fillAmount = timeLeft;
    }

    /// <summary>
    /// UI callback to restart the current run.
    /// </summary>
    public void Retry()
    {
        // If the user hasn't died yet and tries to retry the run, ask if he wants to lose his collection.
        if (PlayerController.IsAlive == PlayerController.LiveState.Alive && paused)
        {
            string description;

            
            if (!collectableWarningShown)
            {
                if (LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Infinite)
                {
                    description = "You will lose all collected mythions and story fragments. Restart the current run?";
                }
                else if (LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Challenge)
                {
                    description = "You will lose all collected mythions and story fragments. Finish dare and restart the current run?";
                }
                else if (LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Story)
                {
                    description = "You will lose all collected mythions. Restart the current run?";
                }
                else
                {
                    description = "Restart the current run?";
                }
                collectableWarningShown = true;
            }
            else
            {
                description = "Restart the current run?";
            }

            Action<int> declinePopUpCallback = DeclinePopupCallback;
            new Popup("Restart?", description, "Yes",
                        RetryConfirm, "No", null, declinePopUpCallback);

        }
        else             // If the user is dead or has never died, just retry.
        {
            // Dead or not paused: restart at once. An Infinity run also resets its cloud level
            // data and difficulty and reloads the infinity level.
            EnvironmentState.Instance.Stop(true);

            if (LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Infinite)
            {
                Soldevia.Cloud.Instance.ClearLevelData();
                Soldevia.Cloud.Instance.levelName = "infinity";
                Difficulty.Instance.Reset();

                LevelDecoder.Core.ParseLevelData("Levels/infinity");
            }

            LevelDecoder.Saver.Init(true);
            // If UI guide 11 has not been shown, the level reloads after a white fade; otherwise
            // the items menu opens for a new run.
            if (!Soldevia.PlayerPrefs.UIGuideTextShown((int)UIGuideHandler.GuideTexts.PowerUps))
            {
                EffectManager.Instance.FadeWhiteIn(0.2f, true, RetryDelayed);
            }
            else
            {
                // In case Infinity run
                MenuManager.Instance.CloseMenu(Soldevia.Menu.Type.Pause);
                MenuManager.Instance.EnableMenu(Soldevia.Menu.Type.Items, true);
                InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.Alive, false);
            }
        }
    }

    /// <summary>
    /// Same as the immediate branch of Retry without the Infinity reload.
    /// </summary>
    void RetryConfirm(int temp)
    {
        EnvironmentState.Instance.Stop(true);

        LevelDecoder.Saver.Init(true);
        if (!Soldevia.PlayerPrefs.UIGuideTextShown((int)UIGuideHandler.GuideTexts.PowerUps))
        {
            EffectManager.Instance.FadeWhiteIn(0.2f, true, RetryDelayed);
        }
        else
        {
            // In case Infinity run
            MenuManager.Instance.CloseMenu(Soldevia.Menu.Type.Pause);
            MenuManager.Instance.EnableMenu(Soldevia.Menu.Type.Items, true);
            InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.Alive, false);
        }
    }

    /// <summary>
    /// Callback for the white flash to finish.
    /// </summary>
    void RetryDelayed(bool temp)
    {
        transform.FindChild("ItemsMenu").GetComponent<ItemsMenu>().LoadLevelDelayed(temp);
    }

    /// <summary>
    /// Gives some time for the player to react after he rejuvenated.
    /// </summary>
    public void ResumeRejuvenatePlayer(float rejuvenationResumeTime)
    {
        // Pause(false) reads this flag to tell a paused rejuvenate countdown from a normal resume.
        rejuCountdownStarted = true;
        StartCoroutine(ResumeWithFunction(rejuvenationResumeTime, RejuvenatePlayer, "Rejuvenating"));
    }

    /// <summary>
    /// Lets the game proceed on before the player dies.
    /// </summary>
    /// <returns>Always returns true</returns>
    bool RejuvenatePlayer()
    {
        // Clearing the flag first keeps a later pause from restarting the rejuvenate countdown a
        // second time.
        rejuCountdownStarted = false;
        EnvironmentState.Stall(false);
        PlayerController.Instance.FinishRejuvenating();
        AudioManager.Instance.UnmuteAllSoundFx();
        InGameGUISwitcher.Instance.EnablePauseButton(true);
        return true;
    }

    /// <summary>
    /// Continues from tutorial to the first chapter.
    /// </summary>
    public void ContinueTutorial()
    {
        LoadingScreen.enterToLoadingScreen("Level", null);
    }

    /// <summary>
    /// Returns to the main menu.
    /// UI - Callback for the main menu button in the pause menu.
    /// </summary>
    public void GoToMainMenu()
    {
        // If the user hasn't died yet and tries to retry the run, ask if he wants to lose his collection.
        if (PlayerController.IsAlive == PlayerController.LiveState.Alive && paused)
        {
            string description = String.Empty;
            if (!collectableWarningShown)
            {
                if (LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Infinite)
                {
                    description = "You will lose all collected mythions and story fragments. Return to the Spiral safehold?";
                }
                else if (LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Challenge)
                {
                    description = "Finish dare and return to the Spiral Safehold?";
                }
                else if (LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Story)
                {
                    description = "You will lose all collected mythions. Return to the Spiral Safehold?";
                }
                else
                {
                    description = "Return to the Spiral Safehold?";
                }
                Action<int> declinePopUpCallback = DeclinePopupCallback;
                new Popup("Quit?", description, "Yes",
                            GoToMainMenuConfirm, "No", null, declinePopUpCallback);
                // Set that the player has seen the warning.
                collectableWarningShown = true;
            }
            else
            {
                // When the warning was already seen, the app quits at once without the fade or
                // resetting timeScale.
                GoToMainMenuDelayed(true);
            }

        }
        else                    // If the user is dead or has never died, just return to main menu.
        {
            // timeScale goes back to 1 so the fade and the scene load are not slowed or stopped.
            Time.timeScale = 1;
            EffectManager.Instance.FadeWhiteIn(0.2f, true, GoToMainMenuDelayed);
        }
    }

    void DeclinePopupCallback(int temp)
    {
        // Reset the flag.
        collectableWarningShown = false;
    }

    void GoToMainMenuConfirm(int temp)
    {
        Time.timeScale = 1;
        EffectManager.Instance.FadeWhiteIn(0.2f, true, GoToMainMenuDelayed);
        // Analytics.
        if (LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Infinite)
        {
            AnalyticsManager.Instance.SendAnalytic("PauseMenuQuitInfinity");
        }
        else if (LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Story)
        {
            AnalyticsManager.Instance.SendAnalytic("PauseMenuQuitStoryLevel");
        }
    }

    /// <summary>
    /// Callback for the white flash to finish.
    /// </summary>
    void GoToMainMenuDelayed(bool temp)
    {
        // Finishing the dare here shows the summary popup and queues the result before the scene
        // changes.
        if (Soldevia.PlayerPrefs.DareCase == GameSettings.DARE_RUNNING && !dareFinished)
        {
            FinishDare();
        }

        MenuManager.Instance.CloseMenu(Soldevia.Menu.Type.Pause);

        TrackEventDb.DisableTutorial();

        // Unstall before Stop so the next scene does not start stalled.
        EnvironmentState.Stall(false);
        EnvironmentState.Instance.Stop(true);
        PlayerRunStats.ResetRunStats();
        Difficulty.Instance.Reset();

        // Turn off bannner in the Spiral Safehold
        Ads.HideBanner();

        LoadingScreen.enterToLoadingScreen("MainMenu", null);
    }

    /// <summary>
    /// Pauses the game.
    /// </summary>
    public void Pause()
    {
        if (!paused)
        {
            Pause(true);
        }
        else
        {
            Pause(false);
        }
    }

    /// <summary>
    /// Toggle target for Pause(): true hides the Alive HUD and stalls the run, false closes the
    /// menu and starts a resume countdown. The paused flag is set first so Retry, GoToMainMenu and
    /// OnApplicationPause read the new state.
    /// </summary>
    void Pause(bool pause)
    {
        paused = pause;

        if (pause)
        {
            // A forced collection while the player is looking at the pause menu keeps a collection
            // pause from landing mid-run.
            GC.Collect();

            InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.Alive, false);

            ((MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Pause)).transform.Find("Pause/RetryButton")).gameObject.SetActive(Soldevia.Cloud.Instance.levelName != "endlessIntroNewInfinity");
            MenuManager.Instance.EnableMenu(Soldevia.Menu.Type.Pause, true);

            // Stop the game (turns bullet time off if needed) while the menu loads
            if (!PlayerController.Instance.bulletTime.IsActive)
            {
                EnvironmentState.Stall(true);
            }

            Gestures.Instance.AllowInput();
            Gestures.Instance.RemovePlayerListeners();

            AudioManager.Instance.MuteAllSoundFx();
            AudioManager.Instance.SetAudioListenerVolume(0.3f);

            // Show challenge in pause menu if challenge is available to this chapter and level.
            Transform challenge = (MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Pause)).transform.FindChild(Soldevia.Menu.Type.Pause.ToString()).FindChild("Challenge");
            // Chapter 0 has no challenges; chapter and level are 1-based, so the lookup subtracts
            // 1. A challenge with ID 0 counts as none.
            if (PlayerRunStats.chapter > 0 && Soldevia.PlayerPrefs.DareCase != GameSettings.DARE_RUNNING)
            {
                Quest challengeToDisplay = LevelData.GetActiveChallenge(0, PlayerRunStats.chapter - 1, PlayerRunStats.level - 1);
                if (challengeToDisplay != null)
                {
                    if (challengeToDisplay.ID != 0)
                    {
                        challenge.gameObject.SetActive(true);
                        challenge.GetComponent<ChallengeElement>().SetInfo(PlayerRunStats.chapter, PlayerRunStats.level);
                    }
                    else
                    {
                        challenge.gameObject.SetActive(false);
                    }
                }
                else
                {
                    challenge.gameObject.SetActive(false);
                }
            }
            else
            {
            	challenge.gameObject.SetActive(false);
                
            }
        }
        else
        {
            MenuManager.Instance.CloseMenu(Soldevia.Menu.Type.Pause);
            InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.Alive, true);
            // Resume the game (turn bullet time back on where needed)
            if (!PlayerController.Instance.bulletTime.IsActive)
            {
                // If the player paused during the rejuvenate countdown, that countdown restarts
                // from resumeTime so RejuvenatePlayer still runs and clears the stall and the
                // flag.
                if (rejuCountdownStarted)
                {
                    PlayerController.Instance.ResumeParticleSystems();
                    ResumeRejuvenatePlayer(resumeTime);
                    AudioManager.Instance.SetAudioListenerVolume(1.0f);
                }
                else
                {
                    StartCoroutine(ResumeWithFunction(resumeTime, ResumeGame, "Resuming in"));
                }
            }
            else
            {
                // A negative duration skips the countdown text and the Stall(false) inside
                // ResumeWithFunction; only input is re-allowed and ResumeGame runs.
                StartCoroutine(ResumeWithFunction(-1, ResumeGame, "Resuming in"));
            }
        }
    }

    /// <summary>
    /// Runs when the app is sent to the background or brought back. It only auto-pauses during an
    /// ordinary run, never over another open menu, an introduction, an outro or the level-end flow.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        // Do not continue if we're not in the game.
        if (SceneManager.GetActiveScene().buildIndex != GameSettings.Scenes.Level)
        {
            return;
        }

        // Need to make sure that pause menu is not enabled when other menus are.
        if (pause && MenuManager.enabledMenu != null && MenuManager.enabledMenu.type != Soldevia.Menu.Type.Pause)
        {
            return;
        }

        if (IntroduceElement.Instance.IntroductionInProgress)
        {
            return;
        }

        if (OutroConversation.OutroInProgress)
        {
            return;
        }

        // Don't pause the game, if the level end flow is shown
        if (LevelEndPiece.FlowInProgress)
        {
            return;
        }

        if (pause)
        {
            if (!paused)
            {
                Pause(true);
            }
        }
        else
        {
            // On returning to the app the game unpauses by itself only during the intro sequence;
            // otherwise it stays paused until the player resumes.
            if (paused && PlayerRunStats.introSequenceRunning)
            {
                Pause(false);
            }
        }
    }

    /// <summary>
    /// Countdown callback for a normal resume; undoes the input and audio changes made by
    /// Pause(true). Returns true so it fits Func&lt;bool&gt;.
    /// </summary>
    bool ResumeGame()
    {
        Gestures.Instance.AddPlayerListeners();

        AudioManager.Instance.UnmuteAllSoundFx();
        AudioManager.Instance.SetAudioListenerVolume(1.0f);

        return true;
    }

    /// <summary>
    /// Waits for a few seconds and calls a bool function after that.
    /// </summary>
    /// <param name="seconds">How long to wait (uses Time.deltaTime)</param>
    /// <param name="callback">Callback function</param>
    /// <param name="additionalText">If defined, this will be added to the countdown text</param>
    /// <returns></returns>
    IEnumerator ResumeWithFunction(float seconds, Func<bool> callback, string additionalText = null)
    {
        // Input stays blocked for the whole countdown so a swipe cannot move the player before the
        // environment is unstalled.
        Gestures.Instance.BlockInput();

        // Only a non-negative duration shows the Resuming HUD and unstalls the environment; a
        // negative value jumps straight to the callback.
        if (seconds >= 0)
        {
            GameObject resuming = InGameGUISwitcher.Instance.GetHUD(InGameGUISwitcher.HUD.Resuming);
            Text resumeText = resuming.transform.FindChild("Text").GetComponent<Text>();
            if (additionalText != null && additionalText != String.Empty)
            {
                resumeText.text = additionalText + "\n" + Mathf.CeilToInt(seconds).ToString();
            }
            else
            {
                resumeText.text = Mathf.CeilToInt(seconds).ToString();
            }
            resuming.SetActive(true);
            while (seconds > 0)
            {
                // Update the text (ceil timer to make sure we show "1" when one second is left)
                if (additionalText != null && additionalText != String.Empty)
                {
                    resumeText.text = additionalText + "\n" + Mathf.CeilToInt(seconds).ToString();
                }
                else
                {
                    resumeText.text = Mathf.CeilToInt(seconds).ToString();
                }

                seconds -= Time.deltaTime;

                yield return Wait.EndOfFrame;

                // End of countdown if pause menu has been activated
                if (MenuManager.Instance.IsMenuEnabled(Soldevia.Menu.Type.Pause))
                {
                    yield break;
                }
            }
            // Hide Resuming
            resuming.SetActive(false);
            EnvironmentState.Stall(false);
        }

        Gestures.Instance.AllowInput();

        // Input is re-allowed before the callback so listeners added by ResumeGame work at once.
        callback();

        yield return null;
    }

    // Sets the mytho meter (map) level, with values from 0 to 1
    public void SetMythometerLevel(float mythlevel)
    {
        if (mythometer != null)
        {
            mythlevel = Mathf.Clamp(mythlevel, 0, 1);
            mythometer.fillAmount = mythlevel;
        }
    }

    /// <summary>
    /// Sets the leaf symbol meter value that shows the cool down, with values from 0-1
    /// </summary>
    /// <param name="value">Value between 0-1 how full the bar is</param>
    public void SetLeafSymbolMeterValue(float value)
    {
        if (LeafSymbolMeter != null)
        {
            value = Mathf.Clamp(value, 0, 1);
            LeafSymbolMeter.fillAmount = value;
        }
    }

    /// <summary>
    /// Sets the shield symbol meter value that shows the cool down, with values from 0-1
    /// </summary>
    /// <param name="value">Value between 0-1 how full the bar is</param>
    public void SetShieldSymbolMeterValue(float value)
    {
        if (ShieldSymbolMeter != null)
        {
            value = Mathf.Clamp(value, 0, 1);
            ShieldSymbolMeter.fillAmount = value;
        }
    }

    /// <summary>
    /// Updates the power up count UI.
    /// </summary>
    public void UpdatePowerUpCountUI()
    {
        Item powerUp = Soldevia.PlayerPrefs.GetActivePowerUp();

        if (powerUp == null)
        {
            HidePowerUpButton();
        }
        else
        {
            ShowPowerUpButton();
            PowerUpButton.transform.FindChild("Cooldown").GetComponent<Image>().sprite = powerUp.Icon;
            PowerUpButton.transform.FindChild("Text").GetComponent<Text>().text = Soldevia.PlayerPrefs.GetItemCount(powerUp).ToString();
            // With zero items left the button stays visible but cannot be pressed.
            if (Soldevia.PlayerPrefs.GetItemCount(powerUp) <= 0)
            {
                PowerUpButton.interactable = false;
            }
            else
            {
                PowerUpButton.interactable = true;
            }
        }
    }

    /// <summary>
    /// Saves the essential data from the current run to a local file for analytic purposes.
    /// </summary>
    public void SaveDebugData()
    {
        GameSettings.DebugData debugData;
        debugData = new GameSettings.DebugData();
        debugData.score = PlayerRunStats.GetScore();
        debugData.mythions = PlayerRunStats.GetCollectedMythions();
        debugData.storyFragments = PlayerRunStats.GetCollectedStoryFragments();
        debugData.collectedPowerUps = PlayerRunStats.collectedPowerUps;
        debugData.runNumber = Soldevia.PlayerPrefs.GetDebugRunNumber();
        debugData.rejuvenationTimes = PlayerRunStats.rejuvenationTimes;
        debugData.drawnShapes = PlayerRunStats.GetDrawnShapesAsString();
        debugData.totalSymbolsUsed = PlayerRunStats.GetTotalDrawnSymbolsAsString();
        debugData.deathReason = PlayerController.IsAlive;
        debugData.deathBy = DeathBlurbs.DeadWay;
        debugData.laneChanges = PlayerRunStats.GetSwipeCountAsString();
        debugData.spawnedObstacles = PlayerRunStats.GetSpawnedObstaclesAsString();
        debugData.spawnedEnemies = PlayerRunStats.GetSpawnedEnemiesAsString();
        debugData.destroyedEnemies = PlayerRunStats.EnemiesDestroyed;
        debugData.jumps = PlayerRunStats.Jumps;
        debugData.usedLevels = PlayerRunStats.GetUsedLevelsAsString();
        debugData.activePowerUp = Soldevia.PlayerPrefs.GetActivePowerUp() != null ? Soldevia.PlayerPrefs.GetActivePowerUp().Name : "None";
        debugData.powerUpUseAmount = PlayerRunStats.PowerUpUseAmount;
        // Whole seconds since the level loaded, rounded down, e.g. 93.8 becomes 93.
        debugData.secondsPlayed = Mathf.FloorToInt(Time.timeSinceLevelLoad);
        debugData.totalSpawnedCollectables = PlayerRunStats.GetTotalSpawnedCollectables();
        debugData.mythionPercentage = PlayerRunStats.GetCollectedMythionPercentage();
        debugData.chapter = PlayerRunStats.chapter;
        debugData.level = PlayerRunStats.level;

        // The run number goes up after it is read, so each saved record gets its own number.
        Soldevia.PlayerPrefs.IncDebugRunNumber();

        DataHandler dataHandler = new DataHandler();
        dataHandler.SaveDebugData(debugData);
    }

    /// <summary>
    /// Check if the current score is a new high score and send it
    /// to parse if that is the case.
    /// </summary>
    public void SendScore()
    {
        Soldevia.Cloud.Instance.CheckHighScore(PlayerRunStats.GetScore());
    }

    /// <summary>
    /// Ends the active dare.
    /// </summary>
    private void FinishDare()
    {
        int score = PlayerRunStats.GetScore();
        dareWon = score > LevelDecoder.Loader.levelToLoad.meta.scoreToBeat;
        dareWasDaily = Soldevia.Cloud.Instance.dailyDare;
        // The challenge that the user provided
        string dareMessage = String.Empty;

        // Message shown to the user
        string message = String.Empty;
        string okText = "OK";

        if (dareWon)
        {
            if (Soldevia.Cloud.Instance.dailyDare)
            {
                message = "You beat the Daily Dare created by " + LevelDecoder.Loader.levelToLoad.meta.playerName + " and won " + GameSettings.DAILY_DARE_STORYFRAGMENT_REWARD + " Story Fragments and " + GameSettings.DAILY_DARE_MYTHION_REWARD + " mythions!";
            }
            else
            {
                message = "You beat your friend's " + LevelDecoder.Loader.levelToLoad.meta.playerName + " dare and won " + GameSettings.DARE_MYTHION_REWARD + " mythions!";
            }
            okText = "Collect reward";
        }
        else
        {
            if (Soldevia.Cloud.Instance.dailyDare)
            {
                message = "You couldn't beat the daily dare created by " + LevelDecoder.Loader.levelToLoad.meta.playerName + ".";
            }
            else
            {
                message = "You couldn't beat your friend's " + LevelDecoder.Loader.levelToLoad.meta.playerName + " dare.";
            }
        }

        new Popup("Summary", message, okText, CloseDareSummary, null, null, null);

        // Friend dares are always queued and sent whether they were won or lost; daily dares are
        // not sent from here.
        if (!Soldevia.Cloud.Instance.dailyDare)
        {
            // Send finished challenge, regardless of whether it could be uploaded.
            Soldevia.FinishedChallenge f = new Soldevia.FinishedChallenge();
            f.challengeObjectId = Soldevia.Cloud.Instance.challengeData.ObjectId;
            f.score = score;
            f.scoreToBeat = LevelDecoder.Loader.levelToLoad.meta.scoreToBeat;
            f.ChallengeFromId = LevelDecoder.Loader.levelToLoad.meta.playerId;
            f.ChallengeToId = Facebook.Unity.AccessToken.CurrentAccessToken.UserId;
            f.dareMessage = dareMessage;
            Soldevia.Cloud.Instance.UnsentChallenges.Add(f);

            Soldevia.Cloud.Instance.SendUnsentChallenges();
        }

        // Set last so a second call from death or quit does not show the summary or queue the
        // result again.
        dareFinished = true;
    }
    #endregion
}
