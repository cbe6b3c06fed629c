/*
 * Runs the continue screen shown when the player dies: a free continue may be granted outright,
 * otherwise the player can pay story fragments, watch a video ad, or let a five-second timer
 * decline. ShowRejuvenationGUI prepares and opens the menu, OnEnable resets the decision state
 * through Init, and Update advances the timer and, once the run is declined, leaves the level
 * according to its type. Rejuvenate handles every outcome: declining ends the run once and banks
 * its rewards, while a continue charges the cost if needed and resumes the player. videoWatched is
 * the static flag through which a finished ad reaches Update.
 */
using System;
using Facebook.Unity;
using LevelDecoder;
using Soldevia;
using OnePF;
using UnityEngine;
using UnityEngine.UI;
using PlayerPrefs = Soldevia.PlayerPrefs;
using Social = Soldevia.Social;
using Image = UnityEngine.UI.Image;

public class RejuvenateMenu : Menu {

    public enum RejuvenateType {
        No,
        StoryFragments,
        Video,
        Free,
    }

    /// <summary>
    /// Only cleared in this class; when Update finds it true it closes the menu and continues with
    /// the Video type.
    /// </summary>
    public static bool videoWatched;
    
    public bool WaitRejuvenateDecision { get { return waitRejuvenateDecision; } }
    /// <summary>
    /// True while the player can still choose; set false only when the run is declined, which sends
    /// Update into its exit branch.
    /// </summary>
    bool waitRejuvenateDecision;
    
    /// <summary>
    /// Seconds of counted time before the menu declines on its own.
    /// </summary>
    float decisionWaitTime = 5f;
    float waitedForDecision;
    bool runDeclined;
    
    bool firstDeath;
    
    Text rejuvenateCostText;
    /// <summary>
    /// These properties find their child object on first use and reuse it afterwards.
    /// </summary>
    Text RejuvenateCostText {
        get {
            if (rejuvenateCostText == null) {
                rejuvenateCostText = transform.Find("ButtonParent/RejuvenateButton/ButtonContent/Text").GetComponent<Text>();   
            }
            return rejuvenateCostText;
        }
    }
    
    Text youHaveCount;
    Text YouHaveCount {
        get {
            if (youHaveCount == null) {
                youHaveCount = transform.Find("YouHaveParent/Text 1").GetComponent<Text>();
            }
            return youHaveCount;
        } 
    }

    Image decisionTimer;
    Image DecisionTimer {
        get {
            if (decisionTimer == null) {
                decisionTimer = transform.FindChild("DecisionTimer").GetComponent<Image>();
            }
            return decisionTimer;
        }
    }

    GameObject videoButton;
    GameObject VideoButton {
        get {
            if (videoButton == null) {
                videoButton = transform.transform.Find("ButtonParent/VideoButton").gameObject;
            }
            return videoButton;
        }
    }

    void Start() {
        firstDeath = true;
    }

    void OnEnable() {
        Init();
    }

    void Update() {
        InGameGUI.Instance.HidePowerUpButton();

        // The timer only counts while no popup is open and no ad is playing, so the purchase popup
        // or a video does not eat into the wait.
        if (Popup.PopupCount == 0 && !Ads.ShowingAd) {
            waitedForDecision += Time.deltaTime;
        }
        if (videoWatched) {
            videoWatched = false;
            MenuManager.Instance.CloseMenu(Type.Rejuvenate);
            Rejuvenate((int)RejuvenateType.Video);
            InGameGUI.Instance.UpdatePowerUpCountUI();
        }
        else {
            // The fill falls from 1 to 0 over the wait, e.g. after 2 seconds 1 - 2/5 leaves 0.6.
            DecisionTimer.fillAmount = 1 - waitedForDecision / decisionWaitTime;

            // runDeclined keeps the timeout from declining more than once.
            if (!runDeclined && waitedForDecision > decisionWaitTime) {
                Rejuvenate((int)RejuvenateType.No);
            }

            // After a decline, story levels end through LevelEndHandler, the intro level goes to
            // the main menu and other levels show the dead screen.
            if (!WaitRejuvenateDecision) {
                if (Loader.levelToLoad.meta.type == LevelType.Story) {
                    new LevelEndHandler().Execute(false);
                }
                else if (Cloud.Instance.levelName == "endlessIntroNewInfinity") {
                    InGameGUI.Instance.GoToMainMenu();
                    // Back to waiting, timer restarted, so the main menu transition runs only once.
                    Init();
                }
                else {
                    InGameGUI.Instance.ShowDeadGUI();
                }
            }
        }
    }

    /// <summary>
    /// A free continue skips the menu; otherwise the cost, the current fragment count and a full
    /// timer are set before the menu is enabled.
    /// </summary>
    public void ShowRejuvenationGUI() {
        if (FreeRejuvenation()) {
            Rejuvenate((int)RejuvenateType.Free);
        }
        else {
            AudioManager.Instance.MuteAllSoundFx();

            RejuvenateCostText.text = PlayerPrefs.RejuvenateCost.ToString();

            YouHaveCount.text = PlayerRunStats.GetCurrentStoryFragments().ToString();

            DecisionTimer.fillAmount = 1;
            waitedForDecision = 0;

            // The video button is offered on the first death with an ad available, and later only
            // when RandomInt(0, 2) returns 0; firstDeath is cleared only when the button is shown.
            if (Ads.IsVideoAdAvailable() && (firstDeath || MathFunc.RandomInt(0, 2) == 0)) {
                VideoButton.SetActive(true);
                firstDeath = false;
            }
            else {
                VideoButton.SetActive(false);
            }

            MenuManager.Instance.EnableMenu(Type.Rejuvenate, true);
        }
    }

    public void WatchVideoToRejuvenate() {
        Ads.ShowVideoAd();
        AnalyticsManager.Instance.SendAnalytic("AdWatchedContinue");
    }

    /// <summary>
    /// Takes a RejuvenateType as an int. No ends the run: it stops the environment, gives
    /// end-of-level rewards except in challenge and intro levels, banks mythions and fragments,
    /// saves a new high score, ends any encounter, sends the score and clears
    /// waitRejuvenateDecision for Update. Other types continue the run.
    /// </summary>
    public void Rejuvenate(int rejuvenateType) {

        if (rejuvenateType == (int) RejuvenateType.No) {
            if (runDeclined) {
                return;
            }
            runDeclined = true;
            EnvironmentState.Instance.Stop(true);
            InGameGUI.realTimeCurrencyUpdate = false;

            if (Loader.levelToLoad.meta.type == LevelType.Story) {
                (MenuManager.Instance.GetMenu(Type.LevelIntro) as LevelIntroMenu).DisableControlButtons();
            }

            if (Loader.levelToLoad.meta.type != LevelType.Challenge && Cloud.Instance.levelName != "endlessIntroNewInfinity") {
                RewardSystem.GetInstance().GiveEndOfLevelRewards();
            }           

            Soldevia.PlayerPrefs.AddMythions(PlayerRunStats.CollectedMythions);
            Soldevia.PlayerPrefs.AddStoryFragments(PlayerRunStats.collectedStoryFragments);

            if (PlayerRunStats.GetScore() > PlayerPrefs.InfinityRunHighScore) {
                PlayerPrefs.InfinityRunHighScore = PlayerRunStats.GetScore();

                if (FB.IsLoggedIn) {
                    Social.Instance.UpdateOwnScore();
                }
            }

            if (EnvironmentState.CurrentEncounter != null) {
                EnvironmentState.CurrentEncounter.End(false);
                EnvironmentState.CurrentEncounter = null;
            }
            Encounter.inProgress = false;

            // Send analytic: user is dead
            InGameGUI.Instance.SaveDebugData();
            InGameGUI.Instance.SendScore();

            waitRejuvenateDecision = false;
        }
        else {
                InGameGUI.Instance.UpdatePowerUpCountUI();
                // Video and Free continues cost nothing, so only StoryFragments is charged.
                bool didReju = rejuvenateType == (int) RejuvenateType.Video || rejuvenateType == (int) RejuvenateType.Free;

                if (!didReju) {
                    int rejuvenateCost = PlayerPrefs.RejuvenateCost;
                    int currentStoryFragments = PlayerRunStats.GetCurrentStoryFragments();
                    int storyFragments = PlayerPrefs.StoryFragments;
                    int collectedStoryFragments = PlayerRunStats.GetCollectedStoryFragments();

                    // Stored fragments pay if they cover the whole cost, then fragments collected
                    // this run; otherwise all stored fragments are used and the rest comes from
                    // collected ones. E.g. cost 10, stored 4, collected 8: stored goes to 0 and
                    // collected from 8 to 2.
                    if (currentStoryFragments >= rejuvenateCost) {
                        if (storyFragments >= rejuvenateCost) {
                            PlayerPrefs.DeleteStoryFragments(rejuvenateCost);
                            PlayerRunStats.startStoryFragments -= rejuvenateCost;
                        }
                        else if (collectedStoryFragments >= rejuvenateCost) {
                            PlayerRunStats.collectedStoryFragments -= rejuvenateCost;
                        }
                        else {
                            int collectedUsedForCost = rejuvenateCost;
                            collectedUsedForCost -= storyFragments;
                            PlayerPrefs.DeleteStoryFragments(storyFragments);
                            PlayerRunStats.startStoryFragments = PlayerPrefs.StoryFragments;
                            PlayerRunStats.collectedStoryFragments -= collectedUsedForCost;
                        }

                        if (Loader.levelToLoad.meta.type.Equals(LevelType.Infinite)) {
                            AnalyticsManager.Instance.SendAnalytic("StoryFragmentContinueInfinity");
                        }
                        else if (Loader.levelToLoad.meta.type.Equals(LevelType.Story)) {
                            AnalyticsManager.Instance.SendAnalytic("StoryFragmentContinueStoryLevel");
                        }
                        
                        // Each paid continue raises the price of the next, and the label shows the
                        // new price.
                        PlayerPrefs.IncreaseRejuvenateCost();
                        RejuvenateCostText.text = PlayerPrefs.RejuvenateCost.ToString();
                        didReju = true;
                    }
                    else {
                        // Short of fragments, the player is offered the smallest bundle for the
                        // shortfall, e.g. cost 10 with 7 held asks for 3; a null bundle is
                        // reported as no connection. Both popups return without continuing.
                        int fragmentsMissing = rejuvenateCost - currentStoryFragments;
                        SkuDetails bundle = ProductManager.Instance.GetSmallestBundle(fragmentsMissing, RewardSystem.RewardType.StoryFragment);
                        if (bundle == null) {
                            if (Popup.PopupCount == 0) {
                                new Popup("No internet connection", "Check your internet connection and try again", "OK");
                            }
                            return;
                        }
                        new Popup("Oh no!", "You are missing " + fragmentsMissing + " Story Fragments.\nBuy " + bundle.Description + " for " + bundle.Price + "?", 
                                    "Buy", ProductManager.Instance.Purchase, bundle.Sku, "No thanks", "Textures/George2");
                        return;
                    }
                }

                // A free continue waits 3 seconds before resuming instead of 2.
                if (didReju) {

                    MenuManager.Instance.CloseEnabledMenu();
                    PlayerController.Instance.StartRejuvenation();

                    float time = 2f;
                    if (rejuvenateType == (int) RejuvenateType.Free) {
                        time += 1f;
                    }

                    InGameGUI.Instance.ResumeRejuvenatePlayer(time);
                }
        }
    }

    /// <summary>
    /// Lets the next showing offer the video button again whenever an ad is available.
    /// </summary>
    public void ResetFirstDeath() {
        firstDeath = true;
    }

    /// <summary>
    /// Regalia 6 gives a 1 in 10 chance and 18 a 1 in 25 chance of a free continue, since
    /// Random.Range excludes its upper bound. On the intro level the continue is also free while
    /// the track is not generated at random, or while the player is still within the pieces loaded
    /// from file.
    /// </summary>
    bool FreeRejuvenation() {
        if ((PlayerController.Instance.Customization.CustomRegalia == 6 && UnityEngine.Random.Range(0, 10) == 0) ||
            (PlayerController.Instance.Customization.CustomRegalia == 18 && UnityEngine.Random.Range(0, 25) == 0)) {
            return true;
        }
        if (Cloud.Instance.levelName == "endlessIntroNewInfinity") {
            if (!EnvironmentState.Instance.GeneratingAtRandom() || (EnvironmentState.Instance.GeneratingAtRandom() && PlayerMovement.Instance.Distance <= EnvironmentState.Instance.TrackExpander.PiecesFromFileEndedAt)) {
                return true;
            }
        }

        return false;
    }

    void WatchAd() {
        Ads.ShowVideoAd();
    }

    /// <summary>
    /// Resets the decision timer and flags each time the menu is enabled.
    /// </summary>
    void Init() {
        waitedForDecision = 0;
        waitRejuvenateDecision = true;
        runDeclined = false;
        videoWatched = false;
    }    
}
