/*
 * Runs a call-and-response minigame: a god calls out random unlocked symbols one at a time, then
 * the player must redraw them in the same order before a timer runs out. Begin prepares the
 * camera, HUD and the first word, and Update calls StartFlow once the intro wait is over. From
 * then on StateHandler sends each frame to the idle, talking or listening handler according to
 * actionState. Draws arrive through the inherited symbolDrawn field and move through currentWord
 * by its currentIndex. Finished words count down wordsLeft until FinishCommunal, and End restores
 * the HUD and bullet time.
 */
using Soldevia;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An Encounter with autodetected symbols. It detects a combination of symbols as defined in the
/// difficulty and requests them using a special bubbletalk controlled by the GOD. The idle and talk
/// times are defined in the CommunalDifficulty.
/// </summary>
public class CommunalEncounter : Encounter
{
    //Gain is given per word 
    private const int MythionsPerWord = 10;

    /// <summary>
    /// Seconds that must pass after Begin, with the god also at its intro target, before Update
    /// calls StartFlow.
    /// </summary>
    private const float BeginIdleTime = 0.8f;
    /// <summary>
    /// Upper limit for the speak animation speed worked out in CalculateAnimationSpeed.
    /// </summary>
    private const float MaxAnimationSpeed = 2.5f;
    /// <summary>
    /// Number of wrong draws allowed before KillPlayer is called; KillPlayer sets hitpointsLeft
    /// back to this value.
    /// </summary>
    private static readonly int MaxHitpoints = 3;
    /// <summary>
    /// Passed to KillPlayer; false means a failed word is retried by rewinding the draw timer
    /// instead of calling OnWordFinished(false).
    /// </summary>
    private static readonly bool AdvanceOnFail = false;
    /// <summary>
    /// When false, SetDifficulty forces symbolCount to 1, so each word holds a single symbol.
    /// </summary>
    private static readonly bool UseSymbolSets = true;
    /// <summary>
    /// While true, KillPlayer always takes the player-death branch; the mythion penalty branch runs
    /// only when this is false and the god is not BakuGod.
    /// </summary>
    private static readonly bool DieWhenZeroHitpoints = true;

    private CommunalDifficulty difficulty;
    private ActionStates actionState = ActionStates.None;
    /// <summary>
    /// Words still to be completed; Begin sets it from difficulty.length, and FinishCommunal sets
    /// it to zero.
    /// </summary>
    private int wordsLeft;
    private int hitpointsLeft = MaxHitpoints;
    /// <summary>
    /// Seconds spent in the current action state at the moment KillPlayer ran; RestoreDrawTime uses
    /// it to rewind the listen timer.
    /// </summary>
    private float stateTimeOnDeath = 0f;

    /// <summary>
    /// Maps a symbol to the child object name of its icon inside a slot; ShowSymbolInSlot draws no
    /// icon for a symbol missing from this map.
    /// </summary>
    private static readonly Dictionary<SymbolDetection.Power, string> iconNameByPower = new Dictionary<SymbolDetection.Power, string>
    {
        {SymbolDetection.Power.LOLLIPOP, "Leaf"},
        {SymbolDetection.Power.SPIRAL, "Spiral"},
        {SymbolDetection.Power.TRIANGLE_DEFENCE, "Shield"}
    };

    //Declared fields--------------------
    /// <summary>
    /// The set of symbols that the player has to draw.
    /// </summary>
    private Word currentWord;

    /// <summary>
    /// The symbols available to the communal, defined by the player prefs.
    /// </summary>
    private List<SymbolDetection.Power> unlockedSymbols;

    /// <summary>
    /// The last two symbols used, used to make sure the same symbol is not used
    /// twice or more in a row.
    /// </summary>
    private SymbolDetection.Power[] lastSymbols;

    /// <summary>
    /// The object that holds the slots for the previous symbols
    /// when trying to draw them.
    /// </summary>
    private static readonly Transform symbolParent = InGameGUISwitcher.Instance.GetHUD(InGameGUISwitcher.HUD.Encounter).transform.FindChild("CommunalSymbols");

    /// <summary>
    /// The dictionary between symbols and renderer tutorials.
    /// </summary>
    private Dictionary<SymbolDetection.Power, Tutorial.Step> symbolGuides;

    /// <summary>
    /// Allow or disallow visibility of symbol guides.
    /// </summary>
    public bool showSymbolGuides = false;

    /// <summary>
    /// Screen positions indexed by the integer value of each god type; the array is sized by the
    /// number of god type names.
    /// </summary>
    private Vector2[] bubblePositions;
    /// <summary>
    /// Total listening time for a word, e.g. 3 symbols × 6 seconds listenDuration = 18 seconds;
    /// Begin also sets the bullet time duration to this value.
    /// </summary>
    private float WordDrawTime { get { return currentWord.length * difficulty.listenDuration; } }

    /// <summary>
    /// ScoreInfinity HUD state saved by Begin before it hides that HUD, so End can restore it.
    /// </summary>
    private bool wasScoreEnabled;
    /// <summary>
    /// Computed once in Begin and applied to the animator on each Speak; TalkStateUpdate sets the
    /// speed back to 1 before listening.
    /// </summary>
    private float talkAnimationSpeed;

    /// <summary>
    /// Registers a god type, its spawn, hover and camera offsets, and lighting per track theme;
    /// InitGod later looks up these entries by the track's theme.
    /// </summary>
    private void Awake()
    {
        base.Awake();

        //Init infos
        GodInfo info;
        //Amaterasu
        info = new GodInfo();
        info.godType = EnemyBarrack.GodTypes.Amaterasu;
        info.spawnOffset = new Vector3(0, 4.5f, -300f);
        info.hoverOffset = new Vector3(0, 4.5f, 0);
        info.hoverDistance = 60f;
        info.camPositionOffset = new Vector3(3f, -4f, 0f);
        info.camLookOffset = new Vector3(0f, 10f, 25f);
        info.skybox = EffectManager.CustomSkybox.Amaterasu;
        info.fog = EffectManager.CustomFog.Amaterasu;
        info.ambientLightSettings = new EffectManager.LightSettings(new Color32(255, 255, 129, 255), 1.0f);
        info.outdoorLightSettings = new EffectManager.LightSettings(new Color32(255, 255, 181, 255), 2.2f);
        godInfos.Add(Theme.ThemeType.JapanTemple, info);

        //Inari
        info.godType = EnemyBarrack.GodTypes.Inari;
        info.spawnOffset = new Vector3(-60f, 4.5f, 0f);
        info.hoverOffset = new Vector3(-11f, 4.5f, -5f);
        info.hoverDistance = 12f;
        info.camPositionOffset = new Vector3(19f, -7f, 12.5f);
        info.camLookOffset = new Vector3(0f, 20f, -7f);
        info.skybox = EffectManager.CustomSkybox.Inari;
        info.fog = EffectManager.CustomFog.Inari;
        info.ambientLightSettings = new EffectManager.LightSettings(new Color32(70, 170, 130, 255), 1.0f);
        info.outdoorLightSettings = new EffectManager.LightSettings(new Color32(230, 195, 250, 255), 1.8f);
        godInfos.Add(Theme.ThemeType.JapanNature, info);

        //Kashima
        info.godType = EnemyBarrack.GodTypes.Kashima;
        info.spawnOffset = new Vector3(0f, 4.5f, 0f);
        info.hoverOffset = new Vector3(0, 4.5f, 0);
        info.hoverDistance = 70f;
        info.camPositionOffset = new Vector3(3f, 7f, -4f);
        info.camLookOffset = new Vector3(0f, 0f, 0);
        info.ambientLightSettings = EffectManager.Instance.defaultAmbientLightSettings;
        info.outdoorLightSettings = EffectManager.Instance.defaultOutdoorLightSettings;
        godInfos.Add(Theme.ThemeType.JapanWater, info);

        //Tsukuyomi
        info.godType = EnemyBarrack.GodTypes.Tsukuyomi;
        info.spawnOffset = new Vector3(0f, 100f, 0f);
        info.hoverOffset = new Vector3(0f, 0f, 0f);
        info.hoverDistance = 25f;
        info.camPositionOffset = new Vector3(3f, -7f, 10f);
        info.camLookOffset = new Vector3(0f, 18f, 25f);
        info.skybox = EffectManager.CustomSkybox.Tsukuyomi;
        info.fog = EffectManager.CustomFog.Tsukuyomi;
        info.ambientLightSettings = new EffectManager.LightSettings(new Color32(135, 197, 255, 255), 1.0f);
        info.outdoorLightSettings = new EffectManager.LightSettings(new Color32(170, 195, 255, 255), 1.5f);
        godInfos.Add(Theme.ThemeType.JapanGarden, info);

        //BakuGod
        info.godType = EnemyBarrack.GodTypes.BakuGod;
        info.spawnOffset = new Vector3(0f, 12f, 0);
        info.hoverOffset = new Vector3(0, 12f, 0);
        info.hoverDistance = 40f;
        info.camPositionOffset = new Vector3(3f, -4f, 0);
        info.camLookOffset = new Vector3(0, 25f, 25f);
        info.ambientLightSettings = new EffectManager.LightSettings(new Color32(100, 135, 205, 255), 1);
        info.outdoorLightSettings = new EffectManager.LightSettings(new Color32(150, 200, 220, 255), 1.5f);
        godInfos.Add(Theme.ThemeType.JapanDream, info);

        // Without a difficulty already set, a default one is used: length 2, plus the field
        // defaults of 0.5 s idle, 0.5 s talk, 6 s listen and 3 symbols per word; SetDifficulty
        // then sets piecesLeft to Max(2, 3) = 3.
        if (difficulty == null)
        {
            difficulty = new CommunalDifficulty
            {
                length = 2
            };

            SetDifficulty(difficulty);
        }

        bubblePositions = new Vector2[System.Enum.GetNames(typeof(EnemyBarrack.GodTypes)).Length];
        bubblePositions[(int)EnemyBarrack.GodTypes.Inari] = new Vector2(-200f, 250f);
        bubblePositions[(int)EnemyBarrack.GodTypes.Kashima] = new Vector2(0, 550f);
        bubblePositions[(int)EnemyBarrack.GodTypes.Amaterasu] = new Vector2(-200f, 250f);
        bubblePositions[(int)EnemyBarrack.GodTypes.Tsukuyomi] = new Vector2(-200, 250f);
        bubblePositions[(int)EnemyBarrack.GodTypes.BakuGod] = new Vector2(-200f, 250f);

        // ShowSymbolGuide reads this map with the indexer, so guides can be shown only for these
        // three symbols.
        symbolGuides = new Dictionary<SymbolDetection.Power, Tutorial.Step> {
            { SymbolDetection.Power.TRIANGLE_DEFENCE, Tutorial.Step.DrawTriangle },
            { SymbolDetection.Power.SPIRAL, Tutorial.Step.DrawSpiral },
            { SymbolDetection.Power.LOLLIPOP, Tutorial.Step.DrawLeaf }
        };

        // Gives wordsLeft a positive value before Begin runs, so the piece top-up in Update can
        // already apply.
        wordsLeft = 1;
    }

    protected override void Update()
    {
        base.Update();

        // The flow starts only in the Transition state, after Begin has set beginTime, once
        // BeginIdleTime has passed and the god has reached its intro target.
        if (state == States.Transition && beginTime > 0f && (GameTime.time - beginTime > BeginIdleTime && godScript.ReachedIntroTargetLocation))
        {
            StartFlow();
        }
        else if (state != States.Ended && state != States.Finished && piecesLeft < 2 && (wordsLeft > 0 || state == default(States)))
        {
            // Adds at most one piece per frame, keeping piecesLeft at 2 while the encounter is
            // running and words remain; e.g. 0 pieces becomes 2 after two frames.
            piecesLeft++;
        }
    }

    public override void Begin()
    {
        base.Begin();

        PlayerMovement.Instance.currentRunningLane = 0;
        // Number of words for this encounter, taken from the difficulty.
        wordsLeft = difficulty.length;

        cameraFollow.SetFollowOffset(CameraFollow.DefaultFollowOffset + godInfo.camPositionOffset);
        cameraFollow.SetLookOffset(godInfo.camLookOffset);
        cameraFollow.SetRotationSpeed(2f);

        // Slots stay hidden until InitSymbolSlots is called for the first spoken symbol.
        symbolParent.gameObject.SetActive(false);

        // If no symbol is unlocked, this calls End(false), but the rest of Begin still runs.
        CheckPossibleSymbols();
        // Two-entry history that RandomSymbol uses to limit repeats; it is started fresh on each
        // Begin.
        lastSymbols = new SymbolDetection.Power[2];
        currentWord = new Word(difficulty.symbolCount);

        // Sets bullet time to the whole word's draw time, e.g. 18 seconds for 3 symbols at 6
        // seconds each.
        PlayerController.Instance.bulletTime.SetDuration(WordDrawTime);
        InGameGUI.Instance.HideSymbols();

        wasScoreEnabled = InGameGUISwitcher.Instance.GetHUDEnabled(InGameGUISwitcher.HUD.ScoreInfinity);
        InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.ScoreInfinity, false);

        // Starting point for the BeginIdleTime wait checked in Update.
        beginTime = GameTime.time;

        // Hides the draw-mode blocker so drawing is possible during the encounter; End shows it
        // again.
        var disabler = InGameGUISwitcher.Instance.GetHUD(InGameGUISwitcher.HUD.Draw).transform.Find("DrawMode/DrawModeDisable");

        if (disabler != null)
        {
            disabler.gameObject.SetActive(false);
        }

        AudioManager.Instance.AddBackgroundMusicToPlay("CommunalEncounter", true);
        godScript.animator.speed = 1f;
        talkAnimationSpeed = CalculateAnimationSpeed();
    }

    /// <summary>
    /// Speeds up the speak animation so that it fits within the talk duration,
    /// capped at MaxAnimationSpeed.
    /// </summary>
    private float CalculateAnimationSpeed()
    {
        RuntimeAnimatorController animationController = godScript.animator.runtimeAnimatorController;
        float speed = 1f;

        // Only the first clip whose lowercase name contains "speak" is used; with no such clip the
        // speed stays 1. Example: a 1.5 s clip with talkDuration 0.5 gives 3, which is capped to
        // 2.5. A clip already shorter than talkDuration keeps speed 1. With a talkDuration of 0
        // the division gives infinity, which the cap turns into 2.5.
        foreach (var clip in animationController.animationClips)
        {
            if (clip.name.ToLower().Contains("speak"))
            {
                if (clip.length > difficulty.talkDuration)
                {
                    speed = clip.length / difficulty.talkDuration;
                    if (speed > MaxAnimationSpeed)
                    {
                        speed = MaxAnimationSpeed;
                    }
                }
                break;
            }
        }

        return speed;
    }

    protected override void Unfreeze()
    {
        base.Unfreeze();
        // Rewinds the listen timer after the base unfreeze, using the time stored when the player
        // was killed.
        RestoreDrawTime();
    }

    public override GameObject InitGod(TrackHandler track)
    {
        // The theme must be one of the five registered in Awake, otherwise the dictionary lookup
        // throws KeyNotFoundException.
        return InitGod(LevelDecoder.TrackType.COMMUNAL, track, godInfos[track.TrackTheme]);
    }

    public override void SetDifficulty(Encounter.Difficulty diff)
    {
        // The difficulty must be a CommunalDifficulty; any other type makes the `as` cast give
        // null, and the next lines then dereference it.
        difficulty = diff as CommunalDifficulty;

        if (!UseSymbolSets)
        {
            difficulty.symbolCount = 1;
        }

        // Never fewer than 3 pieces: length 2 gives 3 and length 5 gives 5.
        piecesLeft = Mathf.Max(difficulty.length, 3);
    }

    public bool IsListening()
    {
        return actionState == ActionStates.Listening;
    }

    /// <summary>
    /// Action states only advance while the encounter is Active. Any change of action state during
    /// this call stamps lastActionStateChangeTime, which KillPlayer uses to measure time spent in
    /// the state.
    /// </summary>
    protected override void StateHandler(float timeInState)
    {
        var oldState = actionState;

        if (state == States.Active)
        {
            if (actionState == ActionStates.Talking)
            {
                TalkStateUpdate(timeInState);
            }
            else if (actionState == ActionStates.Listening)
            {
                ListenStateHandler(timeInState);
            }
            else if (actionState == ActionStates.Idle)
            {
                IdleStateUpdate(timeInState);
            }
        }

        if (oldState != actionState)
        {
            lastActionStateChangeTime = GameTime.time;
        }
    }

    private void IdleStateUpdate(float timeInState)
    {
        // A new set starts only after idleDuration has passed and only when the word is empty, as
        // OnWordFinished leaves it after Reset.
        if (timeInState > difficulty.idleDuration && currentWord.symbols.Count == 0)
        {
            StartNewSet();
        }
    }

    private void StartNewSet()
    {
        // Reset zeroes the length, so it has to be set again before Speak checks the symbol count
        // against it.
        currentWord.Reset();
        currentWord.length = difficulty.symbolCount;

        Speak();
    }

    /// <summary>
    /// With no symbol given, a random one is drawn; CLEAR_PATH is drawn again until another symbol
    /// comes up.
    /// </summary>
    private void Speak(SymbolDetection.Power symbol = SymbolDetection.Power.NONE)
    {
        godScript.animator.SetTrigger("speak");
        godScript.animator.speed = talkAnimationSpeed;

        if (symbol == SymbolDetection.Power.NONE)
        {
            symbol = RandomSymbol();

            while (symbol == SymbolDetection.Power.CLEAR_PATH)
            {
                symbol = RandomSymbol();
            }
        }

        // Slots are set up only for the first symbol of a word, so symbols spoken later keep the
        // earlier slots.
        if (currentWord.symbols.Count == 0)
        {
            InitSymbolSlots(currentWord.length);
        }

        currentWord.symbols.Add(symbol);

        //Show what the player needs to draw
        PlayerController.Instance.bulletTime.SetWantedSymbol(symbol);
    }

    /// <summary>
    /// Keeps the god talking for the talk duration of each symbol,
    /// and starts listening once all symbols of the word are shown.
    /// </summary>
    private void TalkStateUpdate(float timeInState)
    {
        // Each symbol is spoken for talkDuration; a 3-symbol word passes through this check three
        // times before listening starts.
        if (timeInState > difficulty.talkDuration)
        {
            if (currentWord.symbols.Count == currentWord.length)
            {
                godScript.animator.speed = 1f;
                StartListening();
            }
            else
            {
                // While talking, currentIndex follows the symbol being spoken, so ShowSymbol
                // places it in the matching slot; StartListening sets it back to 0.
                currentWord.NextSymbol();

                Speak();
                ResetTimeInState();
            }
        }
    }

    /// <summary>
    /// All guides are hidden first, so at most the guide for the current symbol is visible.
    /// </summary>
    private void ShowSymbolGuide()
    {
        Tutorial.Instance.HideGuides();

        if (showSymbolGuides)
        {
            Tutorial.Instance.ToggleGuideObject(symbolGuides[currentWord.CurrentSymbol], true);
        }
    }

    /// <summary>
    /// Handler between received draws and progression within a Word,
    /// checking whether words were drawn correctly or not
    /// </summary>
    /// <param name="timeInState">Time in state.</param>
    private void ListenStateHandler(float timeInState)
    {
        // In any test mode other than the default, the current symbol counts as drawn on every
        // call.
        if (GameSettings.TestMode != default(GameSettings.TEST_MODE))
        {
            OnDrawSuccess();
        }

        // symbolDrawn holds the player's latest draw. A match with the current symbol is a success
        // and any other non-NONE draw is a failure. NONE means no draw yet.
        if (symbolDrawn == currentWord.CurrentSymbol && currentWord.CurrentSymbol != SymbolDetection.Power.NONE)
        {
            OnDrawSuccess();
        }
        else if (symbolDrawn != SymbolDetection.Power.NONE)
        {
            OnDrawFail();
        }

        // Fraction of draw time left, e.g. 9 s into an 18 s word gives 0.5.
        InGameGUI.UpdateDrawTimer(1 - (timeInState / WordDrawTime));

        //Fail word when player runs out of time
        if (timeInState > WordDrawTime && currentWord.symbols.Count > 0)
        {
            // With AdvanceOnFail false, the word is not ended; the timer is rewound and the player
            // retries it.
            KillPlayer(AdvanceOnFail);
        }
    }

    /// <summary>
    /// Moves to the Talking state and shows the newest spoken symbol in the slot at currentIndex.
    /// It does nothing while the word has no list, which is the case before Begin creates it.
    /// </summary>
    public void ShowSymbol()
    {
        if (currentWord.symbols == null)
        {
            return;
        }

        actionState = ActionStates.Talking;
        lastActionStateChangeTime = GameTime.time;

        ShowSymbolInSlot(currentWord.currentIndex, currentWord.NewestSymbol, true);
        symbolDrawn = SymbolDetection.Power.NONE;
    }

    private void StartListening()
    {
        // The player redraws from the first symbol, whatever index talking ended on.
        currentWord.currentIndex = 0;

        actionState = ActionStates.Listening;
        // Resets the slots, clearing the god's icons so only the player's draws appear from here
        // on.
        InitSymbolSlots(currentWord.length);
        ShowSymbolGuide();
        InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.HUD, false);
        InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.PauseButton, false);
        InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.Draw, true);
    }

    /// <summary>
    /// Slots below amount are shown empty and the rest are hidden, e.g. 5 slot children with amount
    /// 3 show slots 0–2 and hide 3–4.
    /// </summary>
    private void InitSymbolSlots(int amount)
    {
        symbolParent.gameObject.SetActive(true);

        for (int i = 0; i < symbolParent.childCount; i++)
        {
            Transform child = symbolParent.GetChild(i);

            if (i >= amount)
            {
                child.gameObject.SetActive(false);
            }
            else
            {
                child.gameObject.SetActive(true);
                ClearSymbolSlot(i);
            }
        }
    }

    private void ShowSymbolInSlot(int slot, SymbolDetection.Power symbol, bool fromGod)
    {
        // A god symbol clears every slot up to and including its own, so only the latest spoken
        // symbol is visible. A player draw clears only its own slot, so earlier correct draws stay
        // shown.
        if (fromGod)
        {
            for (int i = 0; i <= slot; i++)
            {
                ClearSymbolSlot(i);
            }
        }
        else
        {
            ClearSymbolSlot(slot);
        }

        if (!iconNameByPower.ContainsKey(symbol))
        {
            return;
        }

        var instance = symbolParent.GetChild(slot);
        instance.gameObject.SetActive(true);

        var icon = instance.FindChild(iconNameByPower[symbol]);
        // The toggle is on for the player's draws and off for the god's symbols.
        icon.GetComponent<Toggle>().isOn = !fromGod;
        icon.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides every child of the slot except the one named "BackGround", leaving an empty frame.
    /// </summary>
    private void ClearSymbolSlot(int index)
    {
        var symbol = symbolParent.GetChild(index);

        foreach (Transform child in symbol)
        {
            if (child.name != "BackGround")
            {
                child.gameObject.SetActive(false);
            }
        }
    }

    private void OnDrawSuccess()
    {
        PlayerController.Instance.bulletTime.Clear(true);
        PlayYesSound();
        ShowSymbolInSlot(currentWord.currentIndex, currentWord.CurrentSymbol, false);

        // Past the last symbol CurrentSymbol returns NONE, which is how the next check detects a
        // finished word.
        currentWord.NextSymbol();
        symbolDrawn = SymbolDetection.Power.NONE;

        //Word finished
        if (currentWord.CurrentSymbol == SymbolDetection.Power.NONE)
        {
            OnWordFinished(true);
        }
        else
        {
            ShowSymbolGuide();
        }
    }

    private void OnDrawFail()
    {
        symbolDrawn = SymbolDetection.Power.NONE;

        // With MaxHitpoints 3, the third wrong draw calls KillPlayer, which then gives the player
        // 3 hitpoints again.
        hitpointsLeft--;
        PlayerController.Instance.bulletTime.Clear(false);
        PlayNoSound();

        if (hitpointsLeft <= 0)
        {
            KillPlayer(AdvanceOnFail);
        }
    }

    private void OnWordFinished(bool success)
    {
        // Real-time currency updates are switched off while the reward is added and switched on
        // again afterwards.
        InGameGUI.realTimeCurrencyUpdate = false;
        if (success)
        {
            godScript.animator.SetTrigger("drawCorrect");
            //Ding for each symbol in a set
            Camera.main.GetComponent<PlayerRunStats>().MythionCollected(MythionsPerWord * difficulty.symbolCount);
        }
        else
        {
            godScript.animator.SetTrigger("drawIncorrect");
        }
        InGameGUI.realTimeCurrencyUpdate = true;

        PlayerController.Instance.bulletTime.DestroyTrailObjects();

        ClearGUI();

        // With length 2, the first finished word drops wordsLeft to 1 and returns to Idle; the
        // second finishes the encounter.
        if (wordsLeft > 1)
        {
            wordsLeft--;
            actionState = ActionStates.Idle;
            symbolDrawn = SymbolDetection.Power.NONE;
            // Emptying the word lets IdleStateUpdate start the next set.
            currentWord.Reset();
        }
        else
        {
            FinishCommunal(true);
        }
    }

    private void RestoreDrawTime()
    {
        // Rewinds to whichever is earlier: the death time or the start of the current symbol's
        // share. Example: index 1 and listenDuration 6 give 6; a death at 14 s sets the timer to
        // 6, leaving 12 of 18 s, while a death at 4 s keeps 4.
        var timeOffset = currentWord.currentIndex * difficulty.listenDuration;
        SetTimeInState(Mathf.Min(stateTimeOnDeath, timeOffset));
    }

    public void KillPlayer(bool advanceEncounter)
    {
        if (DieWhenZeroHitpoints || godScript.godType == EnemyBarrack.GodTypes.BakuGod)
        {
            // Measured before Die, from the last action state change, so the listen time lost can
            // be restored later.
            stateTimeOnDeath = GameTime.time - lastActionStateChangeTime;
            PlayerController.Instance.Die(PlayerController.LiveState.Enemy);
            PlayerController.Instance.bulletTime.Clear(false);
        }
        else
        {
            Camera.main.GetComponent<PlayerRunStats>().RemoveCollectedMythions(MythionsPerWord);
        }

        // Hitpoints are refilled on every call, whichever branch ran.
        hitpointsLeft = MaxHitpoints;

        if (advanceEncounter)
        {
            OnWordFinished(false);
        }
        else
        {
            RestoreDrawTime();
        }
    }

    protected override void StartFlow()
    {
        base.StartFlow();

        // Speaks the first symbol of the first word, then sets Idle; IdleStateUpdate does not
        // start another set while this word has symbols.
        StartNewSet();
        actionState = ActionStates.Idle;
    }

    private void ClearGUI()
    {
        Tutorial.Instance.HideGuides();
        InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.HUD, true);
        InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.PauseButton, true);
        InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.Draw, false);
    }

    /// <summary>
    /// Chooses a random symbols. Coded to never show the same symbol twice or more in a row, unless
    /// there's only one symbol available.
    /// </summary>
    private SymbolDetection.Power RandomSymbol()
    {
        // A symbol is removed only when it fills both history entries, so it can come up twice in
        // a row but not three times. The Contains check and the Count check keep at least one
        // candidate. Every draw is recorded, including CLEAR_PATH draws that Speak rejects.
        var symbols = new List<SymbolDetection.Power>(unlockedSymbols);
        if (symbols.Count > 1 && lastSymbols[0] == lastSymbols[1] && symbols.Contains(lastSymbols[0]))
        {
            symbols.Remove(lastSymbols[0]);
        }

        var symbol = symbols[EncounterRandom.Next(0, symbols.Count)];

        AddNewSymbolUsed(symbol);

        return symbol;
    }

    private void CheckPossibleSymbols()
    {
        unlockedSymbols = new List<SymbolDetection.Power>();

        // Checks enum values 1 to N−1 by casting the index, so value 0 is never offered and the
        // enum values are taken to run without gaps.
        for (int i = 1; i < System.Enum.GetNames(typeof(SymbolDetection.Power)).Length; i++)
        {
            if (Soldevia.PlayerPrefs.IsSymbolUnlocked((SymbolDetection.Power)i))
            {
                unlockedSymbols.Add((SymbolDetection.Power)i);
            }
        }

        if (unlockedSymbols.Count == 0)
        {
            Debug.LogWarning("No symbols are unlocked. Ending communal.");
            End(false);
        }
    }

    /// <summary>
    /// Shifts the newest entry into the second slot and stores the new one in front, e.g. [Spiral,
    /// Leaf] plus Shield gives [Shield, Spiral].
    /// </summary>
    private void AddNewSymbolUsed(SymbolDetection.Power symbol)
    {
        System.Array.Copy(lastSymbols, 0, lastSymbols, 1, 1);
        lastSymbols[0] = symbol;
    }

    /// <summary>
    /// Value type held in a field; its methods are called on that field, so their changes stay in
    /// currentWord.
    /// </summary>
    private struct Word
    {
        public int length;
        public List<SymbolDetection.Power> symbols;
        public int currentIndex;

        public Word(int length)
        {
            this.length = length;
            symbols = new List<SymbolDetection.Power>();
            currentIndex = 0;
        }

        /// <summary>
        /// Returns NONE once the index passes the last symbol, e.g. index 3 in a 3-symbol word.
        /// </summary>
        public SymbolDetection.Power CurrentSymbol
        {
            get
            {
                if (currentIndex >= symbols.Count)
                {
                    return SymbolDetection.Power.NONE;
                }

                return symbols[currentIndex];
            }
        }

        public SymbolDetection.Power NewestSymbol
        {
            get
            {
                if (symbols == null || symbols.Count == 0)
                {
                    return SymbolDetection.Power.NONE;
                }

                return symbols[symbols.Count - 1];
            }
        }

        /// <summary>
        /// Also zeroes length, which StartNewSet then sets from the difficulty.
        /// </summary>
        public void Reset()
        {
            length = 0;
            currentIndex = 0;
            if (symbols != null)
            {
                symbols.Clear();
            }
        }

        public void NextSymbol()
        {
            currentIndex++;
        }
    }

    private void FinishCommunal(bool win)
    {
        if (win)
        {
            godScript.animator.SetTrigger("win");
        }
        else
        {
            godScript.animator.SetTrigger("lose");
        }
        godScript.animator.SetTrigger("exit");

        ClearGUI();
        InGameGUI.Instance.ShowUnlockedSymbols();
        // Zeroing pieces and words, together with the Finished state, stops the piece top-up in
        // Update.
        piecesLeft = 0;
        wordsLeft = 0;
        state = States.Finished;
        actionState = ActionStates.None;
    }

    public override void End(bool delayDestructor = true)
    {
        // Clearing the action state stops StateHandler from running any idle, talk or listen
        // handler.
        actionState = ActionStates.None;

        var disabler = InGameGUISwitcher.Instance.GetHUD(InGameGUISwitcher.HUD.Draw).transform.Find("DrawMode/DrawModeDisable");

        if (disabler != null)
        {
            disabler.gameObject.SetActive(true);
        }

        InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.ScoreInfinity, wasScoreEnabled);

        // Bullet time goes back to the game-wide duration and no longer asks for a particular
        // symbol.
        PlayerController.Instance.bulletTime.SetDuration(GameSettings.BULLETTIME_DURATION);
        PlayerController.Instance.bulletTime.SetWantedSymbol(SymbolDetection.Power.NONE);

        PieceRules.Instance.lastEncounterTrackNumber = CurrentTrack.TrackNumber;

        base.End(false);
    }

    private void OnDisable()
    {
        // Turns guides off and hides the symbol slots whenever this component is disabled.
        showSymbolGuides = false;

        if (symbolParent != null && symbolParent.gameObject != null)
        {
            symbolParent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Touching the god has no effect in this encounter.
    /// </summary>
    public override void CollidedWithPlayer()
    { }

    #region Sounds

    private void PlayYesSound()
    {
        AudioClipSettings clip = null;

        // Kashima has no case, so no confirmation sound plays for that god.
        switch (godScript.godType)
        {
            case EnemyBarrack.GodTypes.Amaterasu:
                clip = AudioClipSettingsBank.Instance.AmaterasuYes;
                break;
            case EnemyBarrack.GodTypes.BakuGod:
                clip = AudioClipSettingsBank.Instance.BakuYes;
                break;
            case EnemyBarrack.GodTypes.Inari:
                clip = AudioClipSettingsBank.Instance.InariYes;
                break;
            case EnemyBarrack.GodTypes.Tsukuyomi:
                clip = AudioClipSettingsBank.Instance.TsukuyomiYes;
                break;
        }

        if (clip != null)
        {
            AudioManager.Instance.Play(clip);
        }
    }

    private void PlayNoSound()
    {
        AudioClipSettings clip = null;

        switch (godScript.godType)
        {
            case EnemyBarrack.GodTypes.Amaterasu:
                clip = AudioClipSettingsBank.Instance.AmaterasuNo;
                break;
            case EnemyBarrack.GodTypes.BakuGod:
                clip = AudioClipSettingsBank.Instance.BakuNo;
                break;
            case EnemyBarrack.GodTypes.Inari:
                clip = AudioClipSettingsBank.Instance.InariNo;
                break;
            case EnemyBarrack.GodTypes.Tsukuyomi:
                clip = AudioClipSettingsBank.Instance.TsukuyomiNo;
                break;
        }

        if (clip != null)
        {
            AudioManager.Instance.Play(clip);
        }
    }

    #endregion Sounds

    //Nested types----------------------------
    public class CommunalDifficulty : Difficulty
    {
        /// <summary>
        /// Seconds the god waits before starting a new set.
        /// </summary>
        public float idleDuration = 0.5f;
        /// <summary>
        /// Seconds each symbol is spoken; also the target length for the speak animation.
        /// </summary>
        public float talkDuration = 0.5f;
        /// <summary>
        /// Seconds the player gets per symbol, multiplied by the word length to give WordDrawTime.
        /// </summary>
        public float listenDuration = 6;
        /// <summary>
        /// Symbols per word; it also scales the mythion reward, e.g. 3 × 10 = 30.
        /// </summary>
        public int symbolCount = 3;
    }

    /// <summary>
    /// None is the state before the flow starts and after the encounter finishes or ends; the other
    /// three are the handlers StateHandler dispatches to.
    /// </summary>
    private enum ActionStates
    {
        None,
        Idle,
        Talking,
        Listening,
    }

}
