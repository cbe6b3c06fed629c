/*
 * Keeps one persistent instance that owns the in-game HUD panels and switches them on and off as
 * scenes load. The HUD enum's values index a GameObject array that FindGUIObjects fills from named
 * children, some nested under the Alive panel. ToggleHUD is the single place that writes both the
 * active state and the enabledHUDs flag, and it also shows or hides the distance meter.
 * OnLevelWasLoaded picks which panels are visible for the level, loading screen and main menu.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using Soldevia;

public class InGameGUISwitcher : MonoBehaviour
{
    /// <summary>
    /// Each value is an index into HUDs, and the array length is taken from the number of names
    /// here. A new value therefore gets a slot automatically but stays null until FindGUIObjects
    /// assigns it.
    /// </summary>
    public enum HUD
    {
        Alive = 0,
        HUD,
        Encounter,
        GodBubble,
        Introduction,
        CurrencyCounters,
        ScoreInfinity,
        ScoreDare,
        PauseButton,
        FadeToWhite,
        Draw,
        Resuming,
        Reward,
    }

    [HideInInspector]
    public static InGameGUISwitcher Instance;

    private static Dictionary<SymbolDetection.Power, string> SymbolIconByEnum;

    private static GameObject[] HUDs = null;
    /// <summary>
    /// Holds the last value passed to ToggleHUD for each index. It is only written when that
    /// index's object exists.
    /// </summary>
    public static bool[] enabledHUDs;

    /// <summary>
    /// Set the instance when the object is "created"
    /// </summary>
    private void Awake()
    {
        // The first instance survives scene loads, and any later copy destroys itself so only one
        // set of panels exists.
        if (Instance == null)
        {
			Instance = this;
			DontDestroyOnLoad(gameObject);
            FindGUIObjects();
        }
        else
        {
			Destroy(gameObject);
		}
	}

    /// <summary>
    /// Find the relevant references once that are destroyed after quitting the game
    /// </summary>
    void Start()
    {
        // Start also runs on a duplicate before its Destroy takes effect, so only the kept
        // instance continues.
        if (Instance != this)
        {
            return;
        }
        // Rebuilds the array and resets visibility on the surviving instance, then fills the
        // symbol word lookup.
        FindGUIObjects();
        // Assigning game symbol's string word with symbol power type enumeraors
        InGameGUISwitcher.SymbolIconByEnum = new Dictionary<SymbolDetection.Power, string>();
        InGameGUISwitcher.SymbolIconByEnum.Add(SymbolDetection.Power.LOLLIPOP, "LeafWord");
        InGameGUISwitcher.SymbolIconByEnum.Add(SymbolDetection.Power.TRIANGLE_DEFENCE, "ShieldWord");
        InGameGUISwitcher.SymbolIconByEnum.Add(SymbolDetection.Power.SPIRAL, "SpiralWord");
        InGameGUISwitcher.SymbolIconByEnum.Add(SymbolDetection.Power.ARROW_ATTACK, "HuntWord");
    }

    /// <summary>
    /// Initializes GUI elements
    /// </summary>
    private void FindGUIObjects()
    {
        // With 13 enum names the array has 13 slots. GodBubble is never assigned below, so its
        // slot stays null.
        HUDs = new GameObject[System.Enum.GetNames(typeof(HUD)).Length];

        HUDs[(int)HUD.Alive] = transform.FindChild("AliveGUI").gameObject;
        HUDs[(int)HUD.HUD] = HUDs[(int)HUD.Alive].transform.FindChild("HUD").gameObject;
        HUDs[(int)HUD.Encounter] = HUDs[(int)HUD.Alive].transform.FindChild("EncounterHUD").gameObject;
        HUDs[(int)HUD.Resuming] = HUDs[(int)HUD.Alive].transform.FindChild("Resuming").gameObject;
        HUDs[(int)HUD.Introduction] = HUDs[(int)HUD.Alive].transform.FindChild("IntroductionHUD").gameObject;
        HUDs[(int)HUD.CurrencyCounters] = transform.FindChild("CurrencyCounters").gameObject;
        HUDs[(int)HUD.ScoreInfinity] = HUDs[(int)HUD.Alive].transform.FindChild("ScoreInfinity").gameObject;
        HUDs[(int)HUD.ScoreDare] = HUDs[(int)HUD.Alive].transform.FindChild("ScoreDare").gameObject;
        HUDs[(int)HUD.PauseButton] = HUDs[(int)HUD.Alive].transform.FindChild("PauseButton").gameObject;
        HUDs[(int)HUD.FadeToWhite] = transform.FindChild("FadeToWhite").gameObject;
        HUDs[(int)HUD.Draw] = transform.FindChild("DrawUi").gameObject;
        HUDs[(int)HUD.Reward] = transform.FindChild("RewardGui").gameObject;

        enabledHUDs = new bool[HUDs.Length];
        // Every panel starts hidden. Null slots only skip the flag and SetActive steps inside
        // ToggleHUD.
        for (int i = 0; i < enabledHUDs.Length; i++)
        {
            ToggleHUD((HUD)i, false);
        }

        // Currency counters are the one panel left visible after setup.
        ToggleHUD(HUD.CurrencyCounters, true);
    }

    private void OnLevelWasLoaded(int scene)
    {
        if (scene == GameSettings.Scenes.Level)
        {
            ToggleHUD(HUD.Alive, true);
            // The main HUD stays hidden while the intro sequence is running.
            ToggleHUD(HUD.HUD, !PlayerRunStats.introSequenceRunning);

            // The pause button and the top frame appear only when FirstRun equals 1.
            this.EnablePauseButton(Soldevia.PlayerPrefs.FirstRun == 1);
            this.EnableTopHudFrame(Soldevia.PlayerPrefs.FirstRun == 1);
        }
        else if (scene == GameSettings.Scenes.LoadingScreen)
        {
            DisableAllHUDs();
        }
        else if (scene == GameSettings.Scenes.MainMenu)
        {
            ToggleHUD(HUD.CurrencyCounters, true);
        }
    }

    /// <summary>
    /// Disables all the GUI's - mainly for the asynccloadingsave
    /// </summary>
    private void DisableAllHUDs()
    {
        for (int i = 0; i < HUDs.Length; i++)
        {
            if (HUDs[i] != null)
            {
                ToggleHUD((HUD)i, false);
            }
        }
    }

    /// <summary>
    /// Gets a specific hud
    /// </summary>
    public GameObject GetHUD(HUD hud)
    {
        return HUDs[(int)hud];
    }
    
    /// <summary>
    /// Toggles a selected HUD on or off
    /// </summary>
    public void ToggleHUD(HUD hud, bool show)
    {
        // A missing object leaves both its flag and its active state untouched, but the distance
        // meter check below still runs.
        if (HUDs[(int)hud] != null)
        {
            enabledHUDs[(int)hud] = show;
            HUDs[(int)hud].SetActive(show);
        }

        // For example, ToggleHUD(HUD.HUD, true) during an encounter hides the meter. Turning
        // either panel off always hides it.
        if (hud == HUD.HUD || hud == HUD.Alive)
        {
            if (show && !Encounter.inProgress) InGameGUI.Instance.ShowDistanceMeter();
            else InGameGUI.Instance.HideDistanceMeter();
        }
    }

    /// <summary>
    /// Reads activeInHierarchy instead of enabledHUDs, so a child of Alive reports false while
    /// Alive is off, even if its own flag is true.
    /// </summary>
    public bool GetHUDEnabled(HUD hud)
    {
        return HUDs[(int)hud].activeInHierarchy;
    }

    /// <summary>
    /// Sets the introduction dialog texts for intro sequence
    /// </summary>
    public void SetIntroductionText(string name, string description)
    {
		// Each text sits in a child that shares the name of its parent child.
		HUDs[(int)HUD.Introduction].transform.FindChild("Name").FindChild("Name").GetComponent<Text>().text = name;
        HUDs[(int)HUD.Introduction].transform.FindChild("Description").FindChild("Description").GetComponent<Text>().text = description;
    }

    public void EnablePauseButton(bool enable)
    {
        ToggleHUD(HUD.PauseButton, enable);
    }

    public void EnableTopHudFrame(bool enable)
    {
        // The top frame is toggled directly and has no HUD slot or flag.
        GetHUD(HUD.Alive).transform.FindChild("HudFrameTop").gameObject.SetActive(enable);
    }
}
