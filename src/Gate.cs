using System;
using UnityEngine;
using UnityEngine.UI;
using Soldevia;
using Parse;
using LevelDecoder;

/// <summary>
/// One gate in the main menu ring; GateId indexes Gates.GateFixCosts, Gates.ChapterChallenges and
/// LevelData.levels, so it must stay below the length of each.
/// </summary>
public class Gate : MonoBehaviour {

    //Level paths of this gate's chapter
    private string[] levels;
    //Parent of the progress bar objects
    private Transform levelButtons;
    //Starting local rotations of the progress bars, taken on the first GetLevels call
    private Quaternion[] barRotations;

    //A gate can be Story level or Infinity level
	public LevelType GateType { get; set; }
	//Path to the current level to load. ex.: "England_1_Intro"
    public string SelectedLevel { get; set; }
    //Index of selected level
    public int SelectedLevelIndex { get; set; }
    //Chapter id of the gate, 0 is the infinity gate
	public int GateId { get; set; }
	//The position the camera is when standing at this gate
	public Transform CameraPoint { get; set; }
	//The position, where you can see the thing behind the gate, where the player walks to when swiping through the gates
	public Transform WalkPoint { get; set; }
	//The point where George stands when swiping through the levels
    public Transform GeorgePoint { get; set; }
	//The next gate in the game, used when swiping through the gates in the main menu
	public Gate NextGate { get; set; }
	//The previous gate in the game, used when swiping through the gates in the main menu
	public Gate PrevGate { get; set; }
	//The target the camera will try and look at when at this gate (or retreating from this gate). CameraPoint + CameraTarget ~ from where to where does the camera have a view.
    public Transform CamTarget { get; set; }

    //Chapters are fixed with a certain amount of story tragments.    
    public int FixCost{ get { return Gates.GateFixCosts[GateId]; } }
    /// <summary>
    /// Number of challenges shown on a fixed story gate as "completed / ChapterChallenges"; for the
    /// infinity gate (id 0) it is 0.
    /// </summary>
    public int ChapterChallenges { get { return Gates.ChapterChallenges[GateId]; } }

	/// <summary>
	/// Looks up child anchors by exact name; a renamed child leaves the property null, and
	/// SwitchGate dereferences CamTarget.
	/// </summary>
	private void Awake() {
		CameraPoint = transform.FindChild("CameraPosition");
		WalkPoint = transform.FindChild("WalkPoint");
        GeorgePoint = transform.FindChild("GeorgePoint");
		CamTarget = transform.FindChild("CamTarget");
	}

    /// <summary>
    /// Refreshes selection, title texts, progress bars and the broken/fixed model from saved
    /// progress; GateId and GateType must be set before calling, as Gates.FindGates does.
    /// </summary>
    public void GetLevels()
    {
        levels = LevelData.levels[GateId];

        int levelUnlocked;
        //The infinity gate always has its single level selected
        if (GateType != LevelType.Infinite)
        {
            // The count of unlocked levels in this chapter; 0 means the gate is still broken.
            levelUnlocked = Soldevia.PlayerPrefs.GetUnlockedLevels(1, GateId);
        }
        else
        {
            levelUnlocked = 1;
        }

        // Unlocked count is one-based, the index zero-based: 3 unlocked levels select index 2, the
        // newest one.
        SelectedLevelIndex = levelUnlocked - 1;

        // With 0 unlocked the index is -1 and SelectedLevel keeps its previous value.
        if(SelectedLevelIndex >= 0)
        {
            SelectedLevel = levels[SelectedLevelIndex];
        }

        if (GateType == LevelType.Story)
        {
            Transform titleCanvas = transform.FindChild("TitleCanvas");

            if (titleCanvas != null)
            {
                titleCanvas.FindChild("ChapterText").GetComponent<Text>().text = "Chapter " + GateId.ToString();

                // Fixed gate: shows challenge progress instead of a repair cost.
                if (levelUnlocked > 0)
                {
                    titleCanvas.FindChild("FragmentsFixed").gameObject.SetActive(true);
                    titleCanvas.FindChild("FragmentsBroken").gameObject.SetActive(false);

                    titleCanvas.FindChild("TapText").GetComponent<Text>().text = "TAP TO ENTER";

                    titleCanvas.FindChild("FragmentsFixed").FindChild("Count").GetComponent<Text>().text = Soldevia.PlayerPrefs.CompletedChallengesForChapter(GateId) + " / " + ChapterChallenges;
                }
                else
                {
                    titleCanvas.FindChild("FragmentsFixed").gameObject.SetActive(false);
                    //Complete previous gate, unlock fixing option
                    if (Soldevia.PlayerPrefs.GetUnlockedLevels(1, GateId - 1) > 0 || GateId == 1)
                    {
                        titleCanvas.FindChild("FragmentsBroken").gameObject.SetActive(true);
                        titleCanvas.FindChild("TapText").GetComponent<Text>().text = "TAP TO FIX";
                        titleCanvas.FindChild("FragmentsBroken").FindChild("Count").GetComponent<Text>().text = FixCost.ToString();
                    }
                    else
                    {
                        // Neither fixable nor fixed: hide the cost and clear the tap prompt
                        // entirely.
                        titleCanvas.FindChild("FragmentsBroken").gameObject.SetActive(false);
                        titleCanvas.FindChild("TapText").GetComponent<Text>().text = string.Empty;
                        titleCanvas.FindChild("FragmentsBroken").FindChild("Count").GetComponent<Text>().text = string.Empty;
                    }
                }
            }

            //Progress bars
            levelButtons = this.transform.FindChild("LevelButtons");

            if (levelButtons != null)
            {
                // Bars at or past the unlocked count are turned 90 degrees edge-on to hide them;
                // e.g. 2 unlocked with 5 bars turns bars 2, 3 and 4.
                if (barRotations == null)
                {
                    barRotations = new Quaternion[levelButtons.childCount];
                    for (int i = 0; i < barRotations.Length; ++i)
                        barRotations[i] = levelButtons.GetChild(i).localRotation;
                }
                for(int i = 0; i < levelButtons.childCount; ++i)
                {
                    // Set from the starting rotation, so repeated calls to GetLevels give the same
                    // result; FixGate calls GetLevels on an already set up gate.
                    levelButtons.GetChild(i).localRotation = i >= levelUnlocked ? barRotations[i] * Quaternion.Euler(0, 90, 0) : barRotations[i];
                }
            }

            // Only ever switches a gate to fixed here; a broken look is never restored by this
            // method.
            if(levelUnlocked > 0)
            {
                ChangeGateAppearance(true);
            }
        }
        else if (GateType == LevelType.Infinite && Soldevia.PlayerPrefs.IsInfinityUnlocked())
        {
            ChangeGateAppearance(true);
        }
    }

	//The randomNumber parameter is for confirmation menu purposes, see MainMenu.AttemptToFixGate
    public void FixGate(int randomNumber)
    {
        // Does nothing when fragments are short; MainMenu.AttemptToFixGate offers the shop in that
        // case.
        if (Soldevia.PlayerPrefs.StoryFragments >= FixCost)
        {
            string gate = "Gate_" + GateId.ToString();
            AnalyticsManager.Instance.SendAnalytic("GateRepaired", "Gate", gate);
            AnalyticsManager.Instance.SendAnalytic("StoryFragmentSpent", "StoryFragment", FixCost);

            ChangeGateAppearance(true);
            // Unlocking the first level is what marks the chapter as fixed for every later check
            // (GetUnlockedLevels > 0).
            Soldevia.PlayerPrefs.UnlockLevel(1, GateId, 1);
            // Deducts after the unlock; with exactly FixCost fragments the balance ends at 0.
            Soldevia.PlayerPrefs.DeleteStoryFragments(FixCost);

			//Show unlock instructions for gate 2
			if (GateId == 2) {
				StartSecondGateUnlockGuide();
			}
            //Unlock leaf after fixing chapter 6
            else if (GateId == 6 && !Soldevia.PlayerPrefs.IsSymbolUnlocked(SymbolDetection.Power.LOLLIPOP))
            {
                Soldevia.PlayerPrefs.UnlockSymbol(SymbolDetection.Power.LOLLIPOP);
                new Popup("Symbol unlocked", "You've unlocked the Leaf symbol power. We recommend you play through the fifth chapter to learn how to use it", "OK");
            }

            AudioManager.Instance.Play(AudioClipSettingsBank.Instance.GateFix);
            // Refresh this gate and the next one, because the next gate's "TAP TO FIX" depends on
            // this chapter being unlocked.
            GetLevels();
            NextGate.GetLevels();
            // Sends the changed unlocks and fragment balance to the cloud after every successful
            // fix.
            Soldevia.Cloud.Instance.UpdateNonConsumablesToCloud();
        }
    }

	private void StartSecondGateUnlockGuide() {
		UIGuideHandler.Instance.StartGuideFlow(new int[] { (int)UIGuideHandler.GuideTexts.ContinueToSecondChapter }, 1F);
	}

    /// <summary>
    /// Expects both "Broken" and "Fixed" children; exactly one is active afterwards.
    /// </summary>
    private void ChangeGateAppearance(bool gateFixed)
    {
        transform.FindChild("Broken").gameObject.SetActive(!gateFixed);
        transform.FindChild("Fixed").gameObject.SetActive(gateFixed);
    }
}
