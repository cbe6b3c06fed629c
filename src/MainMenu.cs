using Soldevia;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using Parse;
using LevelDecoder;
using ParticlePlayground;

/// <summary>
/// Has to do with level selection etc on the main screen. When at main screen this script probably does stuff
/// </summary>
public class MainMenu : MonoBehaviour
{
    //List of all gates, one for each current story and one infinity gate
    [NonSerialized]
    public Gates gates;
    //Path of the level that will be loaded
    public string LevelToLoad { get; set; }
    //Main menu key is used by camera controller to determine how to behave
    [NonSerialized]
    public LevelType enterWorld;

    //Is the player at the main menu story select when he is able to start an intro by just tapping the screen
    [SerializeField]
    private bool isStartScreenShowing;
    //Reference to the social menu, populated in start
    private SocialMenu socialMenu;
    //Reference to the camera controller, populated in start
    private MenuCameraController cameraController;

    //If true, moves camera, player and george forward after the next chapter ie. as the next gate is fixed and is under the gate the player is currently standing on.
    public static bool MoveToNextChapter;

    /// <summary>
    /// Runs before Start so the scene switches away before Start uses Cloud.Instance.
    /// </summary>
    private void Awake()
    {
        //If we're missing the cloud gameobject, for example when testing at the main menu playmode directly in unity
        //Load Splash screen to fix this
        if (Cloud.Instance == null)
        {
            SceneManager.LoadScene("SplashScreen");
        }
    }

    /// <summary>
    /// Order matters: gates must be found and the current gate switched in before the camera,
    /// player and George are placed on it.
    /// </summary>
    private void Start()
    {
        //Send up to date Mythions and StoryFragment values
        AnalyticsManager.Instance.SendAnalytic("CurrentMythionAmount", "Mythions", Soldevia.PlayerPrefs.Mythions);
        AnalyticsManager.Instance.SendAnalytic("CurrentMythionAmount", "StoryFragments", Soldevia.PlayerPrefs.StoryFragments);

        EffectManager.Instance.FadeWhiteIn(0, false, null);

        //Listen to changes in the player prefs object's currency counters
        Soldevia.PlayerPrefs.currencyChangeHandler += OnCurrencyChange;

        //If this player has not run the game before, initialize the player prefs object
        if (Soldevia.PlayerPrefs.FirstRun == 0)
        {
            // FirstRun is checked again below to pick the intro, so initialization must not change
            // it to nonzero.
            Soldevia.PlayerPrefs.InitializePlayerPrefs();
        }

        isStartScreenShowing = false;

        enterWorld = LevelType.None;

        //Controls camera movement when swiping
        cameraController = GetComponent<MenuCameraController>();

		//Get the Gates MonoBehaviour that hosts all the gates
        gates = GameObject.FindGameObjectWithTag("Gates").GetComponent<Gates>();
		//Show the current gate
        SwitchGate(gates.CurrentGate);   
        //Initializing camera controller with the starting gate
        cameraController.Initialize(gates);
        //Move player and george to their initial positions
        PlayerMovement.Instance.SetMainMenuPosition(gates);
        GeorgeController.Instance.SetMainMenuPosition(gates);

        if (Ads.IsBannerAdEnabled())
            Ads.HideBanner();

        socialMenu = MenuManager.Instance.GetMenu(Menu.Type.Social) as SocialMenu;

        Soldevia.Social.Instance.SetFacebookButtonState(FB.IsLoggedIn);

        //Try to get shop etc working
        TryConnection();

        //Facebook initialization etc
        if (!FB.IsInitialized)
        {
            FB.Init(InitializeFacebookRelatedStuff);
        }
        else
        {
            InitializeFacebookRelatedStuff();
        }

        //Reset current level being played
        Cloud.Instance.ClearLevelData();

        //Unlock this skin for all players as it is a giveaway
        Soldevia.PlayerPrefs.UnlockTheme(Theme.ThemeType.JapanNature);
        
        // Runs before the intro check so gate 0 and chapter 1 are already fixed when the player
        // first arrives.
        CheckForInfinityGateFix();

        if (Soldevia.PlayerPrefs.FirstRun == 0)
        {
            //Starts the intro sequence, play around with the bools in prefs to try it out while testing
            StartIntroSequence();
        }
        else
        {
            //Target player ie. move camera to not focus on the gate
            cameraController.TargetPlayer(true);           
            //Set the appropriate booleans, change to settings menu: player can move around freely
            PlayerRunStats.introSequenceRunning = false;

            //Then check if the post intro epxosition hasnt been shown yet ie. first time arriving at main menu.            
            if (!Soldevia.PlayerPrefs.UIGuideTextShown((int)UIGuideHandler.GuideTexts.WelcomeEve))
            {
                AnalyticsManager.Instance.SendAnalytic("IntroFinished");
                //Sleep until tapped
                PlayerController.Instance.Animator.SetBool("sleep", true);
                //Target player ie. move camera to not focus on the gate
                cameraController.TargetPlayer(true);
                //Start post first intro expostion sequence, typically George talking for a while and then introing the Java level.
                cameraController.StartPostIntroSequenceExposition();
			}
			//The intro sequence has already been viewed but if the user is restarting the game in between intro sequence parts
			//we should try to start the sequence from the right point (killed in the middle of parts 3 or 4 etc.)
			else {
				UIGuideHandler.Instance.CheckIncompleteGuideFlow();
			}

            // Only on normal entries, never during the first-run intro.
            CheckStoryCompleteReward();

			//If story is completed, instantiate Adam outside of chapter8 collider
			if (Soldevia.PlayerPrefs.IsStoryCompleted (1)) {
				GameObject.Instantiate (ResourceManager.Instance.GetResource<GameObject> ("Enemies/Adam"));
			}
        }

		AudioManager.Instance.AddBackgroundMusicToPlay("SpiralwaysTheme", true);

        InGameGUI.Instance.CurrencyCounterMythions.text = Soldevia.PlayerPrefs.Mythions.ToString();
        InGameGUI.Instance.CurrencyCounterStoryFragments.text = Soldevia.PlayerPrefs.StoryFragments.ToString();

        //Start listening to input after stuff has loaded
        if (!Gestures.Instance.InputBlocked()) {
            Gestures.Instance.AddMainMenuListeners();
        }

        // Collected currency from the last run drives the reward particles, capped at 100 each;
        // e.g. 250 mythions shows 100 particles.
        PlaygroundParticlesC.SetParticleCount(RewardSystem.GetInstance().MythionParticles, Mathf.Min(100, PlayerRunStats.CollectedMythions));
        PlaygroundParticlesC.SetParticleCount(RewardSystem.GetInstance().StoryFragmentParticles, Mathf.Min(100, PlayerRunStats.collectedStoryFragments));
    }

    /// <summary>
    /// Shows the "StartJourney" screen; the next single tap then calls PlayIntroSequence through
    /// HandleSingleTap.
    /// </summary>
    private void StartIntroSequence() {
        InGameGUI.Instance.transform.FindChild("StartJourney").gameObject.SetActive(true);
        isStartScreenShowing = true;
        //Sleep player
        PlayerController.Instance.Animator.SetBool("sleep", true);
        //Introsequence is going, stop certain things from interrupting what it does
        PlayerRunStats.introSequenceRunning = true;
        //Target player = zoom to player, dont move
        cameraController.TargetPlayer(true);

        MenuManager.Instance.HideMenuSelectButtons();
        MenuManager.Instance.HideSettingsMenuButton();
    }

    private void OnDestroy() {
        //Clean up the interactions to our swipe/gesture detector from the appropriate player
        Gestures.Instance.RemoveMainMenuListeners(this);
    }

    public void PlayIntroSequence() {
        // Restores normal time in case an earlier screen paused it, since the fade needs time to
        // advance.
        Time.timeScale = 1;
        EffectManager.Instance.FadeWhiteIn(.5f, true, PlayIntroSequenceDelayed);
    }

    /// <summary>
    /// Prepares the endless level and opens the items menu; the level is loaded from there.
    /// </summary>
    private void PlayInfinity() {
        // needs to be set as infinity so private level can't be created in the infinity gate
        Soldevia.PlayerPrefs.DareCase = GameSettings.DARE_CREATABLE;

        LevelToLoad = "infinity";
        Cloud.Instance.ClearLevelData();
        Cloud.Instance.levelName = LevelToLoad;

        Difficulty.Instance.Reset();

        // clear and load the infinity level
        Core.Clear();
        Core.ParseLevelData("Levels/" + LevelToLoad);
        PlayerRunStats.chapter = 0;
        PlayerRunStats.level = 0;

        MenuManager.Instance.HideMenuSelectButtons();
        MenuManager.Instance.EnableMenu(Menu.Type.Items);
    }

    /// <summary>
    /// Called when the white fade completes; the bool argument is unused.
    /// </summary>
    private void PlayIntroSequenceDelayed(bool temp) {
        PlayerController.Instance.Animator.SetBool("sleep", false);
        //Make sure intro sequence doesnt happen twice consecutively if player restarts game in middle of it
        Soldevia.PlayerPrefs.IntroSequenceCompleted = false;
        Soldevia.PlayerPrefs.TutorialHide = 1;
        Soldevia.PlayerPrefs.TutorialStepIndex = 0;

        LevelToLoad = "endlessIntroNewInfinity";
        Cloud.Instance.ClearLevelData();
        Cloud.Instance.levelName = LevelToLoad;
        Core.Clear();
        Core.ParseLevelData("Levels/" + LevelToLoad);

        //Run the intro level
        PlayerRunStats.introSequenceRunning = true;

        LoadingScreen.enterToLoadingScreen("Level", LevelToLoad);
    }

    /// <summary>
    /// Invoked one second after MoveToNextChapter is seen, while input is blocked.
    /// </summary>
    private void MoveToNextChapterDelayed() {
        //The next gate has been unlocked and should be focused
        SwitchGate(gates.CurrentGate.NextGate);

		//If moving to chapter 2 and player has not collected enough fragments to open, give enough to open
		if (gates.CurrentGate.GateId == 2 && Soldevia.PlayerPrefs.GetUnlockedLevels (1, 2) == 0) {
			if (Soldevia.PlayerPrefs.StoryFragments < Gates.GateFixCosts [2]) {
				Soldevia.PlayerPrefs.AddStoryFragments (Gates.GateFixCosts [2] - Soldevia.PlayerPrefs.StoryFragments);
			}

			UIGuideHandler.Instance.StartGuideFlow (new int[] { (int)UIGuideHandler.GuideTexts.FixSecondGate }, 1.5F);
		}

        //If no popups or no guide running, allow input
        if (Popup.PopupCount == 0 || UIGuideHandler.Instance.uiGuideRunning == false)
        {
            Gestures.Instance.AllowInput();
        }
    }

    /// <summary>
    /// Polls flags set by cloud and social callbacks so their UI work runs on the main thread each
    /// frame.
    /// </summary>
    private void Update()
    {
        //Check if social menu needs updating
        if (socialMenu.updateDareObjects)
        {
            socialMenu.UpdateDares();
        }
        if (socialMenu.updateMessageObjects)
        {
            socialMenu.UpdateMessages();
        }

        //If challenge is active, remove from list ie. all playcount = 1 challenges
        //And enter the level the challenge is in
        if (Cloud.Instance.challengeData != null && Cloud.Instance.challengeSetActive)
        {
            // Entering a dare removes it from the list before the level loads.
            socialMenu.RemoveDare(Cloud.Instance.challengeData.ObjectId);

            //If a challenge was selected while in main menu, start loading screen to move to the level
            LoadingScreen.enterToLoadingScreen("Level", Cloud.Instance.levelName);
        }

        //Set menu if needed ie. at the play again screen this stuff can get messed up
        if (MenuManager.enabledMenu == null)
        {
            MenuManager.Instance.EnableMenu(Menu.Type.None, false);
        }

        //Pop ups and errors regarding sending or receiving dare
        if (Cloud.Instance.dareSentStatus == Cloud.DareSendingStatus.Sent ||
            Cloud.Instance.dareSentStatus == Cloud.DareSendingStatus.DailyDareSent ||
                    Cloud.Instance.dareSentStatus == Cloud.DareSendingStatus.Failed)
        {
            string message = "Dare sent!";
            string submessage = "Dare sent to friend!"; 
            if(Cloud.Instance.dareSentStatus == Cloud.DareSendingStatus.DailyDareSent)
            {
                submessage = "Daily Dare submit sent. You will be rewarded when your Daily Dare submit gets chosen";
            }
            else if (Cloud.Instance.dareSentStatus == Cloud.DareSendingStatus.Failed) {
                message = "Dare sending failed!";
                submessage = "Oh no! Something went wrong, your dare wasn't sent";
            }

            new Popup(message, submessage, "OK");
            // Reset to Idle so the popup shows once per send result.
            Cloud.Instance.dareSentStatus = Cloud.DareSendingStatus.Idle;
        }

        //Story complete popup
        if (MoveToNextChapter)
        {
            Gestures.Instance.BlockInput();
            Invoke("MoveToNextChapterDelayed", 1f);
            // Cleared right away so only one delayed move is scheduled.
            MoveToNextChapter = false;
        }
    }

    /// <summary>
    /// Runs after Update so a Challenge set during this frame opens the items menu with the social
    /// menu as its back target.
    /// </summary>
    private void LateUpdate()
    {
        //Load challenge menu that was started
        if (enterWorld == LevelType.Challenge)
        {
            Soldevia.PlayerPrefs.TutorialHide = 1;
            Soldevia.PlayerPrefs.DareCase = GameSettings.DARE_RUNNING;
            MenuManager.Instance.HideMenuSelectButtons();
            MenuManager.Instance.EnableMenu(Menu.Type.Items);
            MenuManager.Instance.GetMenu(Menu.Type.Items).PreviousMenu = MenuManager.Instance.GetMenu(Menu.Type.Social);
            enterWorld = LevelType.None;
        }
    }

    private void CheckStoryCompleteReward()
    {
        // A story completion is shown as a popup whose OK grants the reward; currency counters are
        // frozen meanwhile so the gain animates with the reward.
        if (PlayerRunStats.storyRecentlyCompleted > 0)
        {
			InGameGUI.realTimeCurrencyUpdate = false;
            PlaygroundParticlesC.SetParticleCount(RewardSystem.GetInstance().StoryFragmentParticles, LevelQuests.StoryCompleteReward);
            new Popup("Congratulations!",
                    "You've completed the first story in the Spiralways! You can still compete with your friends in the Endless World! And stay posted for more content.",
                    "OK",
                    OnPressOkForStoryFragmentQuest);
            
        }        
    }

    private void OnPressOkForStoryFragmentQuest(int temp)
    {
        RewardSystem.GetInstance().GiveSingleReward(RewardSystem.RewardType.StoryFragment, LevelQuests.StoryCompleteReward);

        // Fixed quest index for the story-complete quest; advancing it marks that quest done.
        LevelQuests quest = LevelData.levelQuests[0][6][5];
        quest.NextQuest(true);
        InGameGUISwitcher.Instance.GetHUD(InGameGUISwitcher.HUD.Reward).GetComponent<RewareGuiFuncs>().ShowStoryFragmentReward();
    }


    /// <summary>
    /// Raised by the player prefs object, occurs when Mythions or StoryFragments have changed as the event is potentially Mythions or StoryFragment specific, 
    /// we dont know which number changed so we set both to the text object
    /// </summary>
    /// <param name="mythionCount"></param>
    /// <param name="storyFragmentCount"></param>
    private void OnCurrencyChange(int mythionCount, int storyFragmentCount)
    {
        // While frozen, counters keep old values and catch up on the next change after updates
        // resume.
        if (InGameGUI.realTimeCurrencyUpdate == false)
        {
            return;
        }

        if (InGameGUI.Instance.CurrencyCounterMythions != null)
        {
            int currentMythionsShown;
            // The trigger fires only when the shown number parses and differs, so setting the same
            // value never animates.
            if (int.TryParse(InGameGUI.Instance.CurrencyCounterMythions.text, out currentMythionsShown))
            {
                //To ensure that the currency animations dont play by accident
                if (currentMythionsShown != mythionCount)
                {
                    InGameGUI.Instance.transform.FindChild("CurrencyCounters").GetComponent<Animator>().SetTrigger("mythionChange");
                }
            }
            InGameGUI.Instance.CurrencyCounterMythions.text = mythionCount.ToString();
        }

        if (InGameGUI.Instance.CurrencyCounterStoryFragments != null)
        {
            int currentStoryFragmentsShown;
            if (int.TryParse(InGameGUI.Instance.CurrencyCounterStoryFragments.text, out currentStoryFragmentsShown))
            {
                //To ensure that the currency animations dont play by accident
                if (currentStoryFragmentsShown != storyFragmentCount)
                {
                    InGameGUI.Instance.transform.FindChild("CurrencyCounters").GetComponent<Animator>().SetTrigger("storyFragmentChange");
                }
            }
            InGameGUI.Instance.CurrencyCounterStoryFragments.text = storyFragmentCount.ToString();
        }
    }

    private void OnApplicationQuit()
    {
        //Show the start screen the next time the player runs the game
        Soldevia.PlayerPrefs.ShowStartScreen = 1;
        
        //Save the currently shown gate/chapter
        Soldevia.PlayerPrefs.SetLastGate(PlayerRunStats.chapter);
    }

    /// <summary>
    /// The first tap on the start screen only starts the intro; later taps act only with no menu,
    /// guide or popup open.
    /// </summary>
    public void HandleSingleTap()
    {
        //If showing start screen, switch to level screen
        if (isStartScreenShowing)
        {
            isStartScreenShowing = false;
            PlayIntroSequence();
        }
        //Check if menus are open, do not witch level select most open when e.g. looking at Unity stats.
        else if(MenuManager.Instance.IsMenuEnabled(Menu.Type.None)
            && UIGuide.UIGuideActive == false
            && Popup.PopupCount == 0)
        {
            //will be set to challenge only if a challenge was selected from challenge menu
            enterWorld = gates.CurrentGate.GateType;

			// enterWorld was just set from the gate type, which is Infinite or Story, so this is
			// always entered.
			if (enterWorld != LevelType.Challenge) {
				enterWorld = gates.CurrentGate.GateType;

				//Moving to infinity
				if (enterWorld == LevelType.Infinite) {
					if (Soldevia.PlayerPrefs.IsInfinityUnlocked()) {
						PlayInfinity ();
					} else {
						UIGuideHandler.Instance.StartGuideFlow (new int[]{ (int)UIGuideHandler.GuideTexts.InfinityLocked }, 0F);
					}
				}
				//Moving to a story level
				else if (enterWorld == LevelType.Story) {   
					//If the chapter is unlocked
					if (Soldevia.PlayerPrefs.GetUnlockedLevels (1, gates.CurrentGate.GateId) > 0) {
						OpenLevelSelect (gates.CurrentGate);
					}
					//Otherwise try and fix the gate (if the chapter is not unlocked)
					else {
						AttemptToFixGate (gates.CurrentGate);
					}
				}
			}


        }
    }

    private void OpenLevelSelect(Gate gate)
    {
        //Start the level using GameController instead since using levelselect
        PlayerRunStats.mythology = 1;
        PlayerRunStats.chapter = gate.GateId;
        // PlayerRunStats.level is one-based, the selected index zero-based.
        PlayerRunStats.level = gate.SelectedLevelIndex + 1;
        LevelToLoad = gate.SelectedLevel;
        Cloud.Instance.ClearLevelData();
        Cloud.Instance.levelName = LevelToLoad;

        MenuManager.Instance.EnableMenu(Menu.Type.LevelIntro);
        MenuManager.enabledMenu.PreviousMenu = MenuManager.Instance.GetMenu(Menu.Type.None);
    }

    /// <summary>
    /// Gate 1 is fixed directly with no prompt; other gates need the previous chapter unlocked,
    /// else nothing happens.
    /// </summary>
    private void AttemptToFixGate(Gate gate)
    {
        if (gate.GateId == 1)
        {
            gate.FixGate(0);
        }
        //See if the previous gate has been completed before offering a new one
        else if (Soldevia.PlayerPrefs.GetUnlockedLevels(1, gate.GateId - 1) > 0)
        {
            //If we have enough story tragments just ask if we want to fix the gate
            if (Soldevia.PlayerPrefs.StoryFragments >= gate.FixCost)
            {
                new Popup("Fix the gate?",
                            "Fixing this gate costs " + gate.FixCost + " Story Fragments", "Fix gate", gate.FixGate, "Not now", "Textures/George2");
            }
            //Otherwise just ask if we should open the shop
            else
            {
                // Shortfall used to pick the smallest bundle covering it, e.g. cost 20 with 12
                // owned needs 8.
                int missingFragments = gate.FixCost - Soldevia.PlayerPrefs.StoryFragments;

                OnePF.SkuDetails storyFragmentBundle = ProductManager.Instance.GetSmallestBundle(missingFragments, RewardSystem.RewardType.StoryFragment);

                //If story fragments are for some reason sold out in the shop return
                {
                    // No bundle, typically when shop products were not received, means purchase
                    // cannot be offered.
                    if (storyFragmentBundle == null)
                    {
                        new Popup("Oh no!", "You are missing story fragments. Connect to internet in order to buy more at the shop.", "OK", "Textures/George2");
                        return;
                    }

                    new Popup("Oh no!",
                        "You are missing " + missingFragments + " Story Fragments.\n" + "Buy " + storyFragmentBundle.Description + " for " + storyFragmentBundle.Price + "?", "Buy", ProductManager.Instance.Purchase, storyFragmentBundle.Sku, "No thanks", "Textures/George2");
                }
            }
        }
    }

    //Handle swipes ie. player is swiping the screen
    public void HandleSwipe(Swipe.Direction swipeDirection)
    {
        //Only if standing at main menu etc.
        if (MenuManager.Instance.IsMenuEnabled(Menu.Type.None)
                && UIGuide.UIGuideActive == false
                && isStartScreenShowing == false && Popup.PopupCount == 0)
        {
            //Swipe right, move a gate forward or a gate backward depending on your direction
            if (swipeDirection == Swipe.Direction.RIGHT) 
            {
				//Check if player is close enough to the gate
                if (Vector3.Distance(PlayerController.Instance.playerTransform.position, PlayerMovement.Instance.mainMenuPosition.transform.position) < 18f)
                {
                    SwitchGate(gates.CurrentGate.PrevGate);
                }
            }
            //Swipe left
            else if (swipeDirection == Swipe.Direction.LEFT)
            {
                if (Vector3.Distance(PlayerController.Instance.playerTransform.position, PlayerMovement.Instance.mainMenuPosition.transform.position) < 18f)
                {
                    SwitchGate(gates.CurrentGate.NextGate);
                }     
            }
        }
    }

    /// <summary>
    /// Only repoints targets; camera, player and George move toward them on their own. A null gate
    /// is ignored.
    /// </summary>
    public void SwitchGate(Gate newGate) {

        if (newGate == null)
        {
            return;
        }

        gates.CurrentGate = newGate;
        enterWorld = LevelType.None;

        //Update player and george positions and the camera
        PlayerMovement.Instance.mainMenuPosition = gates.CurrentGate.WalkPoint;
        cameraController.cameraPoint = gates.CurrentGate.CameraPoint;
        cameraController.cameraTarget = gates.CurrentGate.CamTarget.gameObject;
        GeorgeController.Instance.mainMenuPosition = gates.CurrentGate.GeorgePoint;

        // Keeps the chapter in step with the shown gate, so quitting saves this gate.
        PlayerRunStats.chapter = newGate.GateId;
	}

	//Recursive method that updates dare and message lists every once in a while
    private void CheckMessagesAndDares()
    {
        //Only if at main menu
        if (SceneManager.GetActiveScene().buildIndex != GameSettings.Scenes.MainMenu)
        {
            return;
        }

        //Only do this if logged in
        if (FB.IsLoggedIn)
        {
            Cloud.Instance.GetAvailableChallenges();
            Cloud.Instance.GetMessages();
        }

        //Always get daily dare
        if (socialMenu.dailyDare == null)
        {
            Cloud.Instance.GetDailyDare();
        }

        Invoke("CheckMessagesAndDares", 10f);
    }

    /// <summary>
    /// Retries every 5 seconds while billing is supported and no products are held or in flight;
    /// stops once any request is running.
    /// </summary>
    private void TryConnection()
    {
        //Keep requesting the shop products until they have been received
        if (ProductManager.Instance.billingSupported && ProductManager.skuDetails == null && ProductManager.skuResult == null && !ProductManager.gettingProducts)
        {
            Cloud.Instance.GetProductsForShop();
            Invoke("TryConnection", 5);
        }
    }

    /// <summary>
    /// Facebook init callback; also starts the dare and message polling whether or not the player
    /// is logged in.
    /// </summary>
    private void InitializeFacebookRelatedStuff()
    {
        CheckMessagesAndDares();

        var guiObject = InGameGUI.Instance.gameObject;
        if (guiObject == null) 
        {
            return;
        }

        if (FB.IsLoggedIn)
        {
            Soldevia.Social.Instance.GetFacebookNameFromId(Facebook.Unity.AccessToken.CurrentAccessToken.UserId);
            Soldevia.Social.Instance.GetFacebookFriends(Soldevia.Social.Instance.FacebookFriendsFetched);
            Soldevia.Social.Instance.GetUserLocation(Soldevia.Social.Instance.PlayerFacebookProfile);

            Cloud.Instance.GetExistingNonConsumableParseObject();
            Cloud.Instance.UpdatePushWooshData(Pushwoosh.Instance.HWID, Pushwoosh.Instance.PushToken);            
        }

        //Update the facebook button
        Soldevia.Social.Instance.SetFacebookButtonState(FB.IsLoggedIn);
    }

    /// <summary>
    /// Checks if daily reward has been collected
    /// </summary>
    public void CheckDailyReward()
    {
        // Compares calendar dates in local time, so the reward guide shows once the date changes,
        // not 24 hours later.
        DateTime lastLoginLocal = Soldevia.PlayerPrefs.GetDailyRewardCollected();
        DateTime now = DateTime.Now.Date;

        //Have you logged in today?
        if (now == lastLoginLocal.Date)
        {
            return;
        }

		UIGuideHandler.Instance.StartGuideFlow (new int[]{ (int)UIGuideHandler.GuideTexts.DailyReward }, 0.5f);
    }

    /// <summary>
    /// Both unlocks go through FixGate: gate 0 costs 0, and chapter 1 receives exactly its cost
    /// first so the fix spends it and leaves the balance unchanged.
    /// </summary>
    private void CheckForInfinityGateFix() {
        //Unlock infinity gate if this player has not yet unlocked it
        if (Soldevia.PlayerPrefs.IsInfinityUnlocked() == false) {
            GameObject.Find("Gates").transform.GetChild(0).GetComponent<Gate>().FixGate(0);
            Soldevia.PlayerPrefs.UnlockInfinity();
        }

        //Give 5 SF to the player if they don't have the first chapter unlocked
        if (Soldevia.PlayerPrefs.GetUnlockedLevels(1, 1) == 0) {
            Soldevia.PlayerPrefs.AddStoryFragments(Gates.GateFixCosts[1]);
            GameObject.Find("Gates").transform.GetChild(1).GetComponent<Gate>().FixGate(0);
        }

        Cloud.Instance.UpdateNonConsumablesToCloud();
    }
}
