/*
 * Runs the menu tutorial and tip sequence. CheckIncompleteGuideFlow reads progress flags from
 * Soldevia.PlayerPrefs in a fixed order and, for the first unfinished stage, either queues guide
 * text IDs through StartGuideFlow or shows a tap-finger hint on a UI element. StartGuideFlow
 * blocks gesture input, keeps only unseen IDs and schedules ShowNextGuide. ShowNextGuide marks the
 * finished guide as shown, pops the next ID, builds a UIGuide and attaches a finger hint or a
 * tap-to-close listener. A guideChangeFunc callback can hold the flow for a camera move or reward
 * before it re-invokes ShowNextGuide, and EndGuideFlow restores input once the queue is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Lives on the main camera object: the Instance getter looks it up there and adds it there when it
/// is missing.
/// </summary>
public class UIGuideHandler : MonoBehaviour
{
    /// <summary>
    /// All the texts to be used in tips and tutorial are listed here.
    /// </summary>
    public enum GuideTexts
    {
        /// <summary>
        /// Each member's integer value is both its index into guideTexts and the ID passed to the
        /// Soldevia.PlayerPrefs shown-flag calls, so inserting or reordering members changes which
        /// text and which recorded flag every later member maps to.
        /// </summary>
        WelcomeEve,
        StoryFragments,
        FixGate,
        EnterGate,
        SelectLevel,
        Challenges,
        StartRun,
        CompletedLevel,
        PreviousLevel,
        PreviousLevelSelected,
        Mythions,
        PowerUps,
        PowerUpsUnlocked,
        BuyAndEquipPowerUp,
        CustomizationTab,
        CustomizationInform,
        NotEnoughMythions,
        InfinityLocked,
        InfinityUnlocked,
        FixSecondGate,
        ContinueToSecondChapter,
        UsePowerUp,
        DareFriend,
        StoryPieceShown,
        StoryPieceCollect,
        NextChapter,
        NewChallenge,
        NextLevel,
        NextLevelSelected,
        SymbolPowers,
        DailyReward,
        FirstGate
    };

    /// <summary>
    /// Cache filled lazily by the Instance getter.
    /// </summary>
    private static UIGuideHandler instance;

    /// <summary>
    /// A small helper delegate for actions run when the guide changes.
    /// </summary>
    private delegate void GuideEvent();
    /// <summary>
    /// When set, the next ShowNextGuide call only runs this callback, clears it and returns without
    /// advancing. The callback must itself re-invoke ShowNextGuide, as GiveMissingMythions,
    /// DriveCameraToSecondGate and FixInfinityGate do. It is assigned just before a guide is
    /// displayed, so it fires when that guide finishes, not when it starts.
    /// </summary>
    private GuideEvent guideChangeFunc;

    /// <summary>
    /// Array of all the texts that are used in tips and tutorial.
    /// </summary>
    public string[] guideTexts;

    /// <summary>
    /// A queue of tips and tutorial texts to be shown next.
    /// </summary>
    private List<int> guideTextsToShow;

    /// <summary>
    /// Is the tutorial and tip shown right now.
    /// </summary>
    [HideInInspector]
    public bool uiGuideRunning;

    /// <summary>
    /// The tutorial or tip being shown currently.
    /// </summary>
    private UIGuide currentGuideShowing;

    /// <summary>
    /// Cached in Start; ShowNextGuide compares its cameraTarget, and the camera-drive callbacks set
    /// cameraTarget and targetFov, so those paths need Start to have run first.
    /// </summary>
    private MenuCameraController mcc;

    /// <summary>
    /// The prefabs of the tap and swipe finger used to indicate a tip or tutorial related to an input or an element. 
    /// </summary>
    private GameObject tapFinger;

    /// <summary>
    /// What kind of swipe the tutorial currently show.
    /// </summary>
    private Swipe.Direction wantedSwipeDirecton;

    /// <summary>
    /// Property for getting the current instance of the guide handler. 
    /// </summary>
    public static UIGuideHandler Instance
    {
        get
        {
            // Camera.main must exist here. The component is found on the main camera or added to
            // it.
            if (instance == null)
            {
                instance = Camera.main.GetComponent<UIGuideHandler>();
                if (instance == null)
                {
                    instance = Camera.main.gameObject.AddComponent<UIGuideHandler>();
                    // A freshly added component has not run Start yet, so the texts are filled at
                    // once to make guideTexts usable within the same frame. Start fills them again
                    // later with the same values.
                    instance.InitializeGuideTexts();
                }
            }

            return instance;
        }
    }

    /// <summary>
    /// Property for getting the location of the tap finger.
    /// </summary>
    public Vector3 TapFingerPosition
    {
        get
        {
            // Falls back to Vector3.zero when no finger object exists.
            if (tapFinger != null)
            {
                return tapFinger.transform.position;
            }

            return Vector3.zero;
        }
    }

    /// <summary>
    /// Initialization.
    /// </summary>
    void Start()
    {
        // Rebuilds guideTexts even if the Instance getter already filled it. It then caches the
        // camera controller used by ShowNextGuide and the camera-drive steps.
        InitializeGuideTexts();
        mcc = Camera.main.GetComponent<MenuCameraController>();
    }

    void Update() { }

    /// <summary>
    /// First tips and tutorial texts loaded in.
    /// </summary>
    public void InitializeGuideTexts()
    {
        // Sized to the enum member count, so every GuideTexts value has a slot. A slot left
        // unassigned would stay null rather than empty.
        guideTexts = new string[System.Enum.GetValues(typeof(GuideTexts)).Length];
        
        guideTexts[(int) GuideTexts.WelcomeEve] = "\"Eve! You’re back! I’m so happy! I’m George. I’m your biggest fan! I’ve been waiting for you to return for so long...\"";
        guideTexts[(int) GuideTexts.StoryFragments] = "\"I see you’re still a little confused. The Endless World can be like that! Come here, everything will make sense soon, I promise.\"";
        guideTexts[(int) GuideTexts.FixGate] = "\"And I see you brought some Story Fragments! That’s great! We can use those to fix the Spiralways! Try using them on that gate over there!\"";
        // EnterGate, StartRun, NextLevel and FirstGate get empty text. ShowNextGuide checks for
        // string.Empty to call ToggleSpeakerImageAndBubble(true), and each of these four has a
        // finger or swipe hint in CheckFingerDuringCurrentGuide.
        guideTexts[(int)GuideTexts.EnterGate] = "";

        guideTexts[(int)GuideTexts.SelectLevel] = "\"From the top you can choose a location to visit. At first you can only visit the first location here but more will open as you play.\"";
        guideTexts[(int)GuideTexts.Challenges] = "\"See the challenge at the bottom? By finishing a location and completing the described challenge you are awarded with Story Fragments!\"";
        guideTexts[(int)GuideTexts.StartRun] = "";
        guideTexts[(int)GuideTexts.CompletedLevel] = "\"Nice! You completed a challenge and got more Story Fragments!\"";
        guideTexts[(int)GuideTexts.PreviousLevel] = "\"You can always go back to a previous location you have played by selecting it from the top. Try it now!\"";
        guideTexts[(int)GuideTexts.PreviousLevelSelected] = "\"Great! See how there's a new challenge for this location? You can choose to complete it or continue unlocking more locations by completing the last unlocked level.\"";
        
        guideTexts[(int)GuideTexts.Mythions] = "\"Remember those blue Mythions you collected earlier? They can be used here to buy all sorts of cool stuff!\"";
        guideTexts[(int)GuideTexts.PowerUps] = "\"Here are the charms. They give you short boosts and disappear after use. You can only have one type of charm with you at any time.\"";
        guideTexts[(int)GuideTexts.PowerUpsUnlocked] = "\"Remember those charms? There's more than just one. Be sure to check them out the next time you visit the shop.\"";
        guideTexts[(int)GuideTexts.UsePowerUp] = "\"You can use the charm during a run by double tapping the screen or by tapping the charms icon once.\"";
        guideTexts[(int)GuideTexts.BuyAndEquipPowerUp] = "\"Buy the Mythion Magnet charm by tapping the green button. Then select it to bring it with you by tapping the charms icon.\"";
        guideTexts[(int)GuideTexts.CustomizationTab] = "\"Hmm, maybe we should also get you some new clothes. Not that you don’t look great right now. Because you do! Tap the Customize button from the bottom.\"";
        guideTexts[(int)GuideTexts.CustomizationInform] = "\"When you wear these clothes they help you in your journey! They’re also yours forever and ever after you buy them!\"";
        guideTexts[(int)GuideTexts.NotEnoughMythions] = "\"Hmm, looks like you're low on Mythions. Let me see if I can't find any laying around here somewhere... Ah! Here we go!\"";
        guideTexts[(int)GuideTexts.InfinityLocked] = "\"You need to complete all the locations from the first chapter before I can fix this gate for you.\"";
        guideTexts[(int)GuideTexts.InfinityUnlocked] = "\"Awesome! The Endless World gate is now fixed. It holds all the locations that you have discovered during your journey.\"";
        guideTexts[(int)GuideTexts.FixSecondGate] = "\"Hey! You’ve got some Story Fragments! Let’s fix the next gate!\"";
        guideTexts[(int)GuideTexts.ContinueToSecondChapter] = "\"Remember that you can always return to the Endless World to compete with friends and collect stuff! Also, you can complete old levels again for extra prizes!\"";
        
        guideTexts[(int)GuideTexts.DareFriend] = "\"You can dare you friend to try and beat your score. If your friend doesn't beat your score, you will be rewarded with mythions! How awesome is that!\"";
        guideTexts[(int)GuideTexts.StoryPieceShown] = "\"Look what I found! A story piece! Maybe it will jog your memory a bit more.\"";
        guideTexts[(int)GuideTexts.StoryPieceCollect] = "\"Tap the story piece to collect it. You can read it from the Story tab in the Spiral Safehold.\"";
        guideTexts[(int)GuideTexts.NextChapter] = "\"Looks like we're ready to go check out the next gate. Tap the Next Chapter button on the bottom.\"";
        guideTexts[(int)GuideTexts.NewChallenge] = "\"Look! See how there's now a new challenge for this location? You can choose to play this location again to complete it.\"";
        guideTexts[(int)GuideTexts.NextLevel] = "";
        guideTexts[(int)GuideTexts.NextLevelSelected] = "\"Super! Now you know how to enter the locations on your own!\"";
        guideTexts[(int)GuideTexts.SymbolPowers] = "\"You seem to be getting the hang of using the symbol power. Which is nice! Remember that you can activate it anytime during a run by swiping down and drawing the Shield symbol.\"";
        guideTexts[(int)GuideTexts.DailyReward] = "\"Hey! Look what I found! Maybe you can use it!\"";
        guideTexts[(int)GuideTexts.FirstGate] = "";
    }

    /// <summary>
    /// Collects the proper tutorial stuff to be run in a flow. First shown details or newly unlocked things are looked for.
    /// </summary>
    public void CheckIncompleteGuideFlow()
    {
        // Stages are tested in order and the first match returns, so later stages are reached only
        // when earlier ones are done. Because StartGuideFlow drops IDs already shown, a partly
        // seen intro resumes mid-way. For example, if WelcomeEve and StoryFragments were shown,
        // only FirstGate and EnterGate are queued.
        if (!Soldevia.PlayerPrefs.UIGuideTextShown((int) GuideTexts.EnterGate))
        {
            StartGuideFlow(new int[] { (int) GuideTexts.WelcomeEve, (int) GuideTexts.StoryFragments, (int) GuideTexts.FirstGate, (int)GuideTexts.EnterGate}, 0.0f);
            return;
        }
        else if (Soldevia.PlayerPrefs.GetUnlockedLevels(1, 1) == 0)
        {
            // The intro text is seen but GetUnlockedLevels(1, 1) is 0, so only a targetless finger
            // appears. ShowTapFinger without targets places it at Vector3.zero with its button
            // hidden.
            StartCoroutine(ShowTapFinger());
            return;
        }
        else if (!Soldevia.PlayerPrefs.UIGuideTextShown((int)GuideTexts.EnterGate))
        {
            Instance.StartGuideFlow(new int[] { (int)GuideTexts.EnterGate }, 0.0f);
            return;
        }
        else if (!Soldevia.PlayerPrefs.PlayerEnteredFirstGate)
        {
            // Same targetless finger while PlayerEnteredFirstGate is still false.
            StartCoroutine(ShowTapFinger());
            return;
        }
        else if (!Soldevia.PlayerPrefs.UIGuideTextShown((int)GuideTexts.StartRun))
        {
            // PlayerRunStats is set to mythology 1, chapter 1, level 1 before the LevelIntro menu
            // is enabled. The next three branches repeat the same setup.
            PlayerRunStats.mythology = 1;
            PlayerRunStats.chapter = 1;
            PlayerRunStats.level = 1;
            MenuManager.Instance.EnableMenu(MenuManager.Instance.GetMenu(Soldevia.Menu.Type.LevelIntro), true);
            // The StartRun step gets its finger on ControlButtons/ForwardButton from
            // CheckFingerDuringCurrentGuide.
            StartGuideFlow(new int[] { (int)GuideTexts.StartRun }, 0.0f);
            return;
        }
        else if (!Soldevia.PlayerPrefs.PlayerStartedFirstRun)
        {
            PlayerRunStats.mythology = 1;
            PlayerRunStats.chapter = 1;
            PlayerRunStats.level = 1;
            MenuManager.Instance.EnableMenu(MenuManager.Instance.GetMenu(Soldevia.Menu.Type.LevelIntro), true);
            // StartRun was already shown but no run was started, so the finger alone points at the
            // same ForwardButton, with no text.
            StartCoroutine(ShowTapFinger(new GameObject[] { MenuManager.Instance.GetMenu(Soldevia.Menu.Type.LevelIntro).transform.Find("ControlButtons/ForwardButton").gameObject }));
            return;
        }
        else if (Soldevia.PlayerPrefs.IsLevelCompleted(1, 1, 1) && !Soldevia.PlayerPrefs.UIGuideTextShown((int)GuideTexts.NextLevel))
        {
            PlayerRunStats.mythology = 1;
            PlayerRunStats.chapter = 1;
            PlayerRunStats.level = 1;
            MenuManager.Instance.EnableMenu(MenuManager.Instance.GetMenu(Soldevia.Menu.Type.LevelIntro), true);
            // Three texts are queued. NextLevel comes last, is placed at y -300 in ShowNextGuide
            // and gets its finger on ControlButtons/NextLevelButton.
            Instance.StartGuideFlow(new int[] { (int)GuideTexts.CompletedLevel, (int)GuideTexts.NewChallenge, (int)GuideTexts.NextLevel }, 0.0f);
            return;
        }
        else if (Soldevia.PlayerPrefs.IsLevelCompleted(1, 1, 1) && Soldevia.PlayerPrefs.UIGuideTextShown((int)GuideTexts.NextLevel) && !Soldevia.PlayerPrefs.PlayerSelectedNextLevel)
        {
            PlayerRunStats.mythology = 1;
            PlayerRunStats.chapter = 1;
            PlayerRunStats.level = 1;
            MenuManager.Instance.EnableMenu(MenuManager.Instance.GetMenu(Soldevia.Menu.Type.LevelIntro), true);
            // NextLevel was shown but the next level was never selected, so the finger goes
            // straight to LevelSelectButtons/LevelButton2.
            StartCoroutine(ShowTapFinger(new GameObject[] { MenuManager.Instance.GetMenu(Soldevia.Menu.Type.LevelIntro).transform.Find("LevelSelectButtons/LevelButton2").gameObject }));
            return;
        }
        else if (Soldevia.PlayerPrefs.IsLevelCompleted(1, 1, 3) && Soldevia.PlayerPrefs.GetUnlockedLevels(1, 2) == 0 && !Soldevia.PlayerPrefs.UIGuideTextShown((int)GuideTexts.FixSecondGate) && !MainMenu.MoveToNextChapter)
        {
            // Tops the balance up to exactly GateFixCosts[2] by adding the difference. For
            // example, with a cost of 30 and 12 held, 18 are added; a balance already at or above
            // the cost is left alone.
            if (Soldevia.PlayerPrefs.StoryFragments < Gates.GateFixCosts[2])
            {
                Soldevia.PlayerPrefs.AddStoryFragments(Gates.GateFixCosts[2] - Soldevia.PlayerPrefs.StoryFragments);
            }

            // Gate child index 2 becomes the current gate. The main menu switches to it, and both
            // controllers are placed for it through SetMainMenuPosition before the text appears.
            Gates gates = GameObject.FindGameObjectWithTag("Gates").GetComponent<Gates>();
            gates.CurrentGate = GameObject.FindGameObjectWithTag("Gates").transform.GetChild(2).GetComponent<Gate>();
            Camera.main.GetComponent<MainMenu>().SwitchGate(gates.CurrentGate);
            PlayerMovement.Instance.SetMainMenuPosition(gates);
            GeorgeController.Instance.SetMainMenuPosition(gates);

            // When Infinity is still locked, ShowNextGuide attaches DriveCameraToInfinity, which
            // runs after this text closes.
            Instance.StartGuideFlow(new int[] { (int)GuideTexts.FixSecondGate }, 0.0f);
            return;
        }
        else if (Soldevia.PlayerPrefs.GetUnlockedLevels(1, 2) > 0 && !Soldevia.PlayerPrefs.UIGuideTextShown((int)GuideTexts.ContinueToSecondChapter))
        {
            // Unlike the branches above, this one does not return, so the shop checks below still
            // run. A second StartGuideFlow call there finds uiGuideRunning true and appends its
            // IDs through AddToGuideFlow.
            StartGuideFlow(new int[] { (int)GuideTexts.ContinueToSecondChapter }, 0.0f);
        }

        //This is an edge case for someone who entered the shop before seeing the Mythion UI guide
        if (Soldevia.PlayerPrefs.PlayerOpenedShop)
        {
            // With less than the Mythion Magnet price, the queue starts with NotEnoughMythions,
            // whose guideChangeFunc grants Mythions. This happens only if neither it nor
            // UsePowerUp was shown; otherwise control falls through to the checks below.
            if (Soldevia.PlayerPrefs.Mythions < Lists.Instance.GetItemByID((int)Item.ID.MYTHION_MAGNET, Item.Type.PowerUp).Price)
            {
                if(!Soldevia.PlayerPrefs.UIGuideTextShown((int)GuideTexts.NotEnoughMythions) && !Soldevia.PlayerPrefs.UIGuideTextShown((int)GuideTexts.UsePowerUp))
                {
                    MenuManager.Instance.EnableMenu(MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Items), true);
                    StartGuideFlow(new int[] { (int)GuideTexts.NotEnoughMythions, (int)GuideTexts.Mythions, (int)GuideTexts.PowerUps, (int)GuideTexts.BuyAndEquipPowerUp }, 0.0f);
                    return;
                }
            }
            else 
            {
                // The player can afford the magnet, so the same queue is used without the
                // NotEnoughMythions step.
                if(!Soldevia.PlayerPrefs.UIGuideTextShown((int)GuideTexts.BuyAndEquipPowerUp))
                {
                    MenuManager.Instance.EnableMenu(MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Items), true);
                    StartGuideFlow(new int[] { (int)GuideTexts.Mythions, (int)GuideTexts.PowerUps, (int)GuideTexts.BuyAndEquipPowerUp }, 0.0f);
                    return;
                }
            }
        }

        // None of the item or customization stages apply until the shop has been opened.
        if (!Soldevia.PlayerPrefs.PlayerOpenedShop)
        {
            return;
        }

        if (!Soldevia.PlayerPrefs.UIGuideTextShown((int)GuideTexts.UsePowerUp))
        {
            // The magnet is not owned, so a chained finger appears after a 1 s delay: first on the
            // buy button of panel child 1, then on its equip toggle once the first is tapped.
            if (Soldevia.PlayerPrefs.GetItemCount(Lists.Instance.GetItemByID((int)Item.ID.MYTHION_MAGNET, Item.Type.PowerUp)) == 0)
            {
                MenuManager.Instance.EnableMenu(MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Items), true);
                StartCoroutine(ShowTapFinger(new GameObject[] { MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Items).transform.Find("PowerUpItemsScrollRectBackground/PowerUpItemsScrollRectPanel").GetChild(1).FindChild("ItemBuyButton").gameObject, MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Items).transform.Find("PowerUpItemsScrollRectBackground/PowerUpItemsScrollRectPanel").GetChild(1).FindChild("ItemEquipToggle").gameObject }, 1.0f));
                return;
            }
            else if (Soldevia.PlayerPrefs.GetActivePowerUp() == null)
            {
                // The magnet is owned but no power-up is active, so only the equip toggle is
                // pointed at.
                MenuManager.Instance.EnableMenu(MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Items), true);
                StartCoroutine(ShowTapFinger(new GameObject[] { MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Items).transform.Find("PowerUpItemsScrollRectBackground/PowerUpItemsScrollRectPanel").GetChild(1).FindChild("ItemEquipToggle").gameObject }, 1.0f));
                return;
            }
        }

        // Reached when the magnet is owned and active, or when UsePowerUp was already shown.
        // StartGuideFlow skips whichever of the two IDs is already marked.
        if (!Soldevia.PlayerPrefs.UIGuideTextShown((int)GuideTexts.CustomizationTab))
        {
            MenuManager.Instance.EnableMenu(MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Items), true);
            StartGuideFlow(new int[] { (int)GuideTexts.UsePowerUp, (int)GuideTexts.CustomizationTab }, 0.0f);
        }
        else if (Soldevia.PlayerPrefs.UIGuideTextShown((int)GuideTexts.CustomizationTab) && !Soldevia.PlayerPrefs.PlayerOpenedCustomization)
        {
            MenuManager.Instance.EnableMenu(MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Items), true);
            // The customization text was seen but the tab was never opened, so the finger points
            // at TabContainer/CustomsTab.
            StartCoroutine(ShowTapFinger(new GameObject[] { MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Items).transform.Find("TabContainer/CustomsTab").gameObject }));
        }
        else if(!Soldevia.PlayerPrefs.UIGuideTextShown((int)GuideTexts.CustomizationInform) && Soldevia.PlayerPrefs.PlayerOpenedCustomization)
        {
            MenuManager.Instance.EnableMenu(MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Items), true);
            // SimulateTabPress(1) switches the items menu to tab index 1 before the inform text is
            // shown.
            MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Items).GetComponent<ItemsMenu>().SimulateTabPress(1);
            StartGuideFlow(new int[] { (int)GuideTexts.CustomizationInform }, 0.0f);
        }
        else if(!MainMenu.MoveToNextChapter)
        {
            // The daily reward check runs only when no customization stage matched and
            // MainMenu.MoveToNextChapter is false.
            Camera.main.GetComponent<MainMenu>().CheckDailyReward();
        }  
    }

    /// <summary>
    /// Start a tips and tutorially flow of multiple texts and related things.
    /// </summary>
    /// <param name="guideTextsToShow">The IDs of the tutorials and tips to be shown</param>
    /// <param name="delay">Duration of pause before starting the guiding flow</param>
    public void StartGuideFlow(int[] guideTextsToShow, float delay = 0f)
    {
        // A running flow is extended instead of restarted. In that case the delay argument is
        // ignored and the displayed guide stays on screen.
        if (uiGuideRunning)
        {
            AddToGuideFlow(guideTextsToShow);
            return;
        }

        // Input stays blocked for the whole flow; EndGuideFlow is where it is allowed again.
        Gestures.Instance.BlockInput();
        uiGuideRunning = true;
        // Replaces the previous queue. Duplicates inside the argument are kept here, whereas
        // AddToGuideFlow drops IDs already queued.
        this.guideTextsToShow = new List<int>();

        foreach (int guideTextId in guideTextsToShow)
        {
            if (Soldevia.PlayerPrefs.UIGuideTextShown(guideTextId))
            {
                continue;
            }

            this.guideTextsToShow.Add(guideTextId);
        }

        // Invoked by method name, so renaming ShowNextGuide breaks this call silently. If every ID
        // was already shown, the list is empty and ShowNextGuide ends the flow at once, which
        // re-enables input.
        Invoke("ShowNextGuide", delay);
    }

    /// <summary>
    /// Add a new set of tutorials and tips to the flow.
    /// </summary>
    /// <param name="guideTextsToAdd"></param>
    public void AddToGuideFlow(int[] guideTextsToAdd)
    {
        // A null queue means no flow was ever started, so the IDs are discarded rather than
        // starting one.
        if (guideTextsToShow == null)
        {
            return;
        }

        foreach (int guideTextId in guideTextsToAdd)
        {
            // IDs already marked shown or already waiting are skipped. The guide currently on
            // screen has already left the list, so this check does not cover it.
            if (Soldevia.PlayerPrefs.UIGuideTextShown(guideTextId) || guideTextsToShow.Contains(guideTextId))
            {
                continue;
            }

            guideTextsToShow.Add(guideTextId);
        }
    }

    /// <summary>
    /// Move to the next tutorial or tip in the flow.
    /// </summary>
    public void ShowNextGuide()
    {
        // A pending callback consumes this call. The finished guide is marked shown only on the
        // later call that the callback schedules.
        if (guideChangeFunc != null)
        {
            guideChangeFunc();
            guideChangeFunc = null;
            return;
        }

        // Analytics are sent for the guide that just finished, identified by currentGuideShowing,
        // before it is marked shown.
        if (currentGuideShowing != null)
        {
            if (currentGuideShowing.guideText == GuideTexts.FixGate)
            {
                AnalyticsManager.Instance.SendAnalytic("TutorialFirstGateFixed");
            }
            else if (currentGuideShowing.guideText == GuideTexts.EnterGate)
            {
                AnalyticsManager.Instance.SendAnalytic("TutorialFirstGateEntered");
            }
            else if (currentGuideShowing.guideText == GuideTexts.StartRun)
            {
                AnalyticsManager.Instance.SendAnalytic("TutorialFirstLevelStarted");
            }
            else if (currentGuideShowing.guideText == GuideTexts.NextLevelSelected)
            {
                AnalyticsManager.Instance.SendAnalytic("TutorialSecondLevelSelected");
            }
            else if (currentGuideShowing.guideText == GuideTexts.UsePowerUp)
            {
                AnalyticsManager.Instance.SendAnalytic("TutorialWingedLeapEquipped");
            }
            else if (currentGuideShowing.guideText == GuideTexts.CustomizationTab)
            {
                AnalyticsManager.Instance.SendAnalytic("TutorialCustomizeShopEntered");
            }
        }

        // InfinityLocked and DailyReward are never recorded as shown, so later flows can queue
        // them again.
        if (currentGuideShowing != null && currentGuideShowing.guideText != GuideTexts.InfinityLocked && currentGuideShowing.guideText != GuideTexts.DailyReward)
        {
            Soldevia.PlayerPrefs.SetUIGuideTextShown((int)currentGuideShowing.guideText, true);
        }

        // Assumes StartGuideFlow has created the list; the flow ends here once nothing is left.
        if (guideTextsToShow.Count == 0)
        {
            EndGuideFlow();
            return;
        }

        // FixSecondGate with Infinity still locked arms DriveCameraToInfinity. The pause after
        // that text is then 1.8 s of camera travel plus 2.0 s in FixInfinityGate, 3.8 s in all,
        // before the next guide.
        if(guideTextsToShow[0] == (int)GuideTexts.FixSecondGate && !Soldevia.PlayerPrefs.IsInfinityUnlocked())
        {
            guideChangeFunc = DriveCameraToInfinity;
        }

        // Applies only while the camera targets gate 0's CamTarget, which is the target
        // DriveCameraToInfinity sets. The camera is then sent to gate 2 before the next text.
        if (guideTextsToShow[0] == (int)GuideTexts.ContinueToSecondChapter && mcc.cameraTarget == GameObject.Find("Gates").transform.GetChild(0).FindChild("CamTarget").gameObject)
        {
            guideChangeFunc = DriveCameraToSecondGate;
        }

        // GiveMissingMythions will run when the NotEnoughMythions text is closed.
        if(guideTextsToShow[0] == (int)GuideTexts.NotEnoughMythions)
        {
            guideChangeFunc = GiveMissingMythions;
        }

        // The head of the queue is taken and removed; callbacks armed above were chosen from this
        // same head.
        int guideTextId = guideTextsToShow[0];
        guideTextsToShow.RemoveAt(0);

        // Every guide uses the MIDDLE anchor; the offset is applied just below.
        currentGuideShowing = new UIGuide(guideTextId, UIGuide.UIGuideAnchor.MIDDLE);
       
        // An empty text entry is the only case where the speaker image and bubble are switched on
        // at this point.
        if(guideTexts[guideTextId] == string.Empty)
        {
            ((LevelIntroMenu)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.LevelIntro)).ToggleSpeakerImageAndBubble(true);
        }

        // The BuyAndEquipPowerUp text is moved 550 units down and NextLevel 300 units down; every
        // other guide sits at the anchor.
        if (currentGuideShowing.guideText == GuideTexts.BuyAndEquipPowerUp)
        {
            currentGuideShowing.SetPosition(new Vector2(0.0f, -550.0f));
        }
        else if (currentGuideShowing.guideText == GuideTexts.NextLevel)
        {
            currentGuideShowing.SetPosition(new Vector2(0.0f, -300.0f));
        }
        else
        {
            currentGuideShowing.SetPosition(Vector2.zero);
        }

        // Guides with a finger or swipe hint lose their background and are not closed by a plain
        // tap. Others get a single-tap close listener added 0.5 s later, so a tap within that
        // first half second does not close them.
        if (!CheckFingerDuringCurrentGuide())
        {
            Invoke("AddCloseGuideListener", 0.5f);
        }
        else
        {
            currentGuideShowing.ToggleBackground(false);
        }
    }

    /// <summary>
    /// Some tutorials and tips may use a UI element of the game by tapping it or swiping.
    /// </summary>
    private bool CheckFingerDuringCurrentGuide()
    {
        // Starting the hint coroutines is part of this check, so every call starts a fresh hint.
        // The return value is true for each listed case and false only through default.
        switch (currentGuideShowing.guideText)
        {
            case GuideTexts.FirstGate:
                // FirstGate sends the controller to the next gate and shows a left swipe hint
                // instead of a tap.
                GeorgeController.Instance.MoveToNextGate(GameObject.FindGameObjectWithTag("Gates").GetComponent<Gates>());
                StartCoroutine(ShowSwipe(Swipe.Direction.LEFT));
                return true;
            case GuideTexts.FixGate:
            case GuideTexts.EnterGate:
                // FixGate and EnterGate, like FixSecondGate below, get a targetless finger at the
                // origin with its button hidden.
                StartCoroutine(ShowTapFinger());
                break;
            case GuideTexts.StartRun:
                StartCoroutine(ShowTapFinger(new GameObject[] { MenuManager.Instance.GetMenu(Soldevia.Menu.Type.LevelIntro).transform.Find("ControlButtons/ForwardButton").gameObject }));
                break;
            case GuideTexts.PreviousLevel:
                StartCoroutine(ShowTapFinger(new GameObject[] { MenuManager.Instance.GetMenu(Soldevia.Menu.Type.LevelIntro).transform.Find("LevelSelectButtons/LevelButton1").gameObject }));
                break;
            case GuideTexts.NextLevel:
                StartCoroutine(ShowTapFinger(new GameObject[] { MenuManager.Instance.GetMenu(Soldevia.Menu.Type.LevelIntro).transform.Find("ControlButtons/NextLevelButton").gameObject }));
                break;
            case GuideTexts.FixSecondGate:
                StartCoroutine(ShowTapFinger());
                break;
            case GuideTexts.BuyAndEquipPowerUp:
                // Chained finger: the buy button first, then the equip toggle of the same panel
                // child.
                StartCoroutine(ShowTapFinger(new GameObject[] { MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Items).transform.Find("PowerUpItemsScrollRectBackground/PowerUpItemsScrollRectPanel").GetChild(1).FindChild("ItemBuyButton").gameObject, MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Items).transform.Find("PowerUpItemsScrollRectBackground/PowerUpItemsScrollRectPanel").GetChild(1).FindChild("ItemEquipToggle").gameObject }));
                break;
            case GuideTexts.CustomizationTab:
                StartCoroutine(ShowTapFinger(new GameObject[] { MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Items).transform.Find("TabContainer/CustomsTab").gameObject }));
                break;
            case GuideTexts.NextChapter:
                StartCoroutine(ShowTapFinger(new GameObject[] { MenuManager.Instance.GetMenu(Soldevia.Menu.Type.LevelIntro).transform.Find("ControlButtons/MoveToNextChapter").gameObject }));
                break;
            default:
                return false;
        }

        return true;
    }

    public bool TapFingerShowing()
    {
        // Reports false when there is no finger, when it is inactive, or when its Animator has
        // swipeLeft set, so a swipe hint never counts as a tap finger.
        if (tapFinger == null || !tapFinger.activeInHierarchy || (tapFinger.activeInHierarchy && tapFinger.GetComponentInChildren<Animator>().GetBool("swipeLeft")))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Show the tap finger and tell what it should be tapped.
    /// </summary>
    /// <param name="objectsToTap">The UI element or elements to be tapped</param>
    /// <returns></returns>
    public IEnumerator ShowTapFinger(GameObject[] objectsToTap = null, float delay = 0.0f)
    {
        // An existing finger found by name under InGameGUI is destroyed. Destroy only takes effect
        // at the end of the frame, so the field is cleared to force a new instance.
        Transform tapFingerTransform = InGameGUI.Instance.transform.FindChild("TapFinger");

        if (tapFingerTransform != null)
        {
            Destroy(tapFingerTransform.gameObject);
            tapFinger = null;
        }

        // A finger kept in the field but not found by name under InGameGUI is reused instead of
        // being rebuilt.
        if (tapFinger == null)
        {
            tapFinger = Instantiate(ResourceManager.Instance.GetResource<GameObject>("Prefabs/TapFinger"));
            tapFinger.transform.SetParent(InGameGUI.Instance.transform);
            tapFinger.transform.localScale = Vector3.one;
            // Strips the "(Clone)" suffix Unity adds to instances, so the FindChild("TapFinger")
            // lookups in this method and ShowSwipe find it by the prefab's name.
            tapFinger.name = tapFinger.name.Substring(0, tapFinger.name.IndexOf("("));
            tapFinger.SetActive(false);

            // The focus mask is hidden for StartRun and NextLevel, but only when the finger is
            // newly created.
            if (currentGuideShowing != null && (currentGuideShowing.guideText == GuideTexts.StartRun || currentGuideShowing.guideText == GuideTexts.NextLevel))
            {
                tapFinger.transform.FindChild("FocusMask").gameObject.SetActive(false);
            }
        }

        if (tapFinger == null)
        {
            yield break;
        }

        // Input is blocked while the finger hint is up; HideTapFinger or EndGuideFlow re-enables
        // it.
        Gestures.Instance.BlockInput();

        // The wait counts down frame time. For example, a 1.0 s delay at 60 frames per second
        // waits about 60 frames before the finger appears.
        while (delay > 0.0f)
        {
            delay -= Time.deltaTime;
            yield return null;
        }
        
        //Since the last sibling can be changed by for example a level success grading we must do this after any delay is introduced
        tapFinger.transform.SetAsLastSibling();

        if(currentGuideShowing != null)
        {
            GameObject guideObject = currentGuideShowing.GetGameObject();
            if (guideObject != null)
            {
                guideObject.transform.SetAsLastSibling();
            }
        }

        if (objectsToTap != null)
        {
            // The finger is placed over the first target only; the remaining targets are handled
            // through the chain below.
            tapFinger.transform.position = objectsToTap[0].transform.position;

            tapFinger.transform.FindChild("Button").gameObject.SetActive(true);
            // Listeners left from an earlier step are cleared, so one tap never runs two steps.
            tapFinger.transform.FindChild("Button").GetComponent<Button>().onClick.RemoveAllListeners();

            if (objectsToTap[0].GetComponent<Button>() != null)
            {
                // The finger's button invokes the target button's own click event, so tapping the
                // finger does what tapping the target would.
                tapFinger.transform.FindChild("Button").GetComponent<Button>().onClick.AddListener(() => { objectsToTap[0].GetComponent<Button>().onClick.Invoke(); });
            }
            else if (objectsToTap[0].GetComponent<Toggle>() != null)
            {
                // For a Toggle, it is selected in the EventSystem and then switched on. Setting
                // isOn only raises the toggle's change event if the value actually changes.
                tapFinger.transform.FindChild("Button").GetComponent<Button>().onClick.AddListener(() => { EventSystem.current.SetSelectedGameObject(objectsToTap[0]); objectsToTap[0].GetComponent<Toggle>().isOn = true; });
            }

            // Listeners run in the order added, so the target's action fires before the chain
            // moves on. With [buy, equip], tapping runs the buy click and shows a finger on equip,
            // and tapping that turns the toggle on and calls HideTapFinger.
            if (objectsToTap.Length > 1)
            {
                GameObject[] nextObjectsToTap = new GameObject[objectsToTap.Length - 1];

                for (int i = 0; i < nextObjectsToTap.Length; i++)
                {
                    nextObjectsToTap[i] = objectsToTap[i + 1];
                }

                // The rest of the chain is shown with no delay.
                tapFinger.transform.FindChild("Button").GetComponent<Button>().onClick.AddListener(() => { StartCoroutine(ShowTapFinger(nextObjectsToTap)); });
            }
            else
            {
                tapFinger.transform.FindChild("Button").GetComponent<Button>().onClick.AddListener(() => { HideTapFinger(); });
            }
        }
        else
        {
            // Without targets the finger sits at the origin with its button disabled, so it is
            // only a visual hint that cannot be tapped.
            tapFinger.transform.position = Vector3.zero;
            tapFinger.transform.FindChild("Button").GetComponent<Button>().onClick.RemoveAllListeners();
            tapFinger.transform.FindChild("Button").gameObject.SetActive(false);
        }

        tapFinger.SetActive(true);

        // The finger is activated and its tap animation started.
        tapFinger.GetComponentInChildren<Animator>().SetBool("tap", true);
    }

    /// <summary>
    /// Hide the tap finger.
    /// </summary>
    public void HideTapFinger()
    {
        // While a flow runs, input stays blocked for the remaining guides; it is released here
        // only outside a flow.
        if (!uiGuideRunning)
        {
            Gestures.Instance.AllowInput();
        }

        if (tapFinger == null)
        {
            return;
        }

        if (currentGuideShowing != null)
        {
            // Tapping the last finger in a chain also closes the guide it belongs to.
            currentGuideShowing.CloseGuide();
        }

        // The finger is deactivated, not destroyed, and the next Show call replaces it.
        tapFinger.SetActive(false);
    }

    /// <summary>
    /// Show the swipe finger and tell what it should be swiped.
    /// </summary>
    /// <param name="swipeDirection">What kind of swipe it should be</param>
    /// <returns></returns>
    public IEnumerator ShowSwipe(Swipe.Direction swipeDirection)
    {
        // Same replacement as in ShowTapFinger. Here the focus mask is hidden on every new
        // instance and there is no delay.
        Transform tapFingerTransform = InGameGUI.Instance.transform.FindChild("TapFinger");

        if (tapFingerTransform != null)
        {
            Destroy(tapFingerTransform.gameObject);
            tapFinger = null;
        }

        if (tapFinger == null)
        {
            tapFinger = Instantiate(ResourceManager.Instance.GetResource<GameObject>("Prefabs/TapFinger"));
            tapFinger.transform.SetParent(InGameGUI.Instance.transform);
            tapFinger.transform.localScale = Vector3.one;
            tapFinger.name = tapFinger.name.Substring(0, tapFinger.name.IndexOf("("));
            tapFinger.SetActive(false);
            tapFinger.transform.FindChild("FocusMask").gameObject.SetActive(false); 
        }

        //Since the last sibling can be changed by for example a level success grading we must do this after any delay is introduced
        tapFinger.transform.SetAsLastSibling();

        Gestures.Instance.BlockInput();

        // Stored so HandleSwipe can ignore swipes in other directions.
        wantedSwipeDirecton = swipeDirection;

        tapFinger.SetActive(true);
        // Sets the swipeLeft animator bool, which also makes TapFingerShowing report false.
        tapFinger.GetComponentInChildren<Animator>().SetBool("swipeLeft", true);

        // HandleSwipe stays subscribed until a matching swipe arrives.
        Gestures.Instance.swipe.AddListener(new Gesture.SwipeDelegate(HandleSwipe));

        yield return null;
    }

    /// <summary>
    /// Change to a new guide and perform a swipe related to the tutorial.
    /// </summary>
    /// <param name="direction"></param>
    private void HandleSwipe(Swipe.Direction direction)
    {
        // A non-matching swipe is ignored and the listener stays in place.
        if (direction != wantedSwipeDirecton)
        {
            return;
        }

        if (!uiGuideRunning)
        {
            Gestures.Instance.AllowInput();
        }

        // A matching swipe closes the guide that asked for it.
        if (currentGuideShowing != null)
        {
            currentGuideShowing.CloseGuide();
        }

        Gestures.Instance.swipe.RemoveListener(new Gesture.SwipeDelegate(HandleSwipe));
        // The swipe is forwarded to MainMenu.HandleSwipe, then replayed through ForceSwipe below.
        Camera.main.GetComponent<MainMenu>().HandleSwipe(direction);

        Transform swipeFinger = InGameGUI.Instance.transform.FindChild("SwipeFinger");

        if (swipeFinger != null)
        {
            Destroy(swipeFinger.gameObject);
        }

        Gestures.Instance.swipe.ForceSwipe(direction);
    }

    /// <summary>
    /// Setup a listener to close the guide at tap.
    /// </summary>
    private void AddCloseGuideListener()
    {
        // Invoked by name with a 0.5 s delay. It subscribes whichever guide is current at that
        // moment, and renaming the method breaks that Invoke call.
        Gestures.Instance.tap.AddSingleTapListener(currentGuideShowing.CloseGuide);
    }

    /// <summary>
    /// End the flow of tips and tutorial. All events are canceled and object are hidden.
    /// </summary>
    private void EndGuideFlow()
    {
        // The running flag is cleared first, so later HideTapFinger or HandleSwipe calls re-enable
        // input on their own.
        uiGuideRunning = false;
        ((LevelIntroMenu)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.LevelIntro)).ToggleSpeakerImageAndBubble(true);
        Gestures.Instance.AllowInput();

        // A flow whose last guide was DailyReward grants Mythions and Story Fragments from the
        // GameSettings amounts. It then records System.DateTime.Now, local time, as the collection
        // moment.
        if (currentGuideShowing != null && currentGuideShowing.guideText == GuideTexts.DailyReward)
        {
            RewardSystem.GetInstance().GiveSingleReward(RewardSystem.RewardType.Mythion, GameSettings.DAILY_REWARD_MYTHIONS); 
            RewardSystem.GetInstance().GiveSingleReward(RewardSystem.RewardType.StoryFragment, GameSettings.DAILY_REWARD_STORYFRAGMENTS);
            Soldevia.PlayerPrefs.SetDailyRewardCollected(System.DateTime.Now);
        }

        // Cleared so the next flow starts with nothing left to mark or report.
        currentGuideShowing = null;
    }

    /// <summary>
    /// Add the Mythions player has missing from a required Power Up charm.
    /// </summary>
    private void GiveMissingMythions()
    {
        // Grants the magnet's full price rather than the shortfall. For example, with a price of
        // 500 and 120 held, the player ends up with 620.
        RewardSystem.GetInstance().GiveSingleReward(RewardSystem.RewardType.Mythion, Lists.Instance.GetItemByID((int)Item.ID.MYTHION_MAGNET, Item.Type.PowerUp).Price);
        // The next guide follows 2 s later through the same by-name Invoke.
        Invoke("ShowNextGuide", 2.0f);
    }

    /// <summary>
    /// Show a scene leading to the final chapter of the world by driving the camera towards it.
    /// </summary>
    private void DriveCameraToInfinity()
    {
        // The camera is aimed at gate child 0's CamTarget with FOV 70. ShowNextGuide later checks
        // this exact target to decide on DriveCameraToSecondGate.
        mcc.cameraTarget = GameObject.Find("Gates").transform.GetChild(0).FindChild("CamTarget").gameObject;
        mcc.targetFov = 70.0f;
        Invoke("FixInfinityGate", 1.8f);
    }

    /// <summary>
    /// Show a scene leading the player back to the starting point.
    /// </summary>
    private void DriveCameraToSecondGate()
    {
        // The camera moves to gate child 2, the gate chosen in CheckIncompleteGuideFlow, at FOV
        // 100. The flow resumes after 1.8 s.
        mcc.cameraTarget = GameObject.Find("Gates").transform.GetChild(2).FindChild("CamTarget").gameObject;
        mcc.targetFov = 100.0f;
        Invoke("ShowNextGuide", 1.8f);
    }

    /// <summary>
    /// Fix The Infinity gate for the player.
    /// </summary>
    private void FixInfinityGate()
    {
        // Gate child 0 is fixed visually with FixGate(0) and Infinity is unlocked in
        // Soldevia.PlayerPrefs before the flow resumes 2 s later.
        GameObject.Find("Gates").transform.GetChild(0).GetComponent<Gate>().FixGate(0);
        Soldevia.PlayerPrefs.UnlockInfinity();
        Invoke("ShowNextGuide", 2.0f);
    }
}
