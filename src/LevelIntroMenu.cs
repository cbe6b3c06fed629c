/*
 * Drives the level-intro screen for one chapter. It lays out a row of level-select toggles, locks
 * those past the player's unlocked count, and shows the chosen level's name, story text, speaker
 * portrait, challenge panel and background art. Awake finds the child elements once. Each OnEnable
 * re-reads the chapter and unlock progress from prefs, rebuilds the toggles, highlights a default
 * level and refreshes the control buttons. ShowLevelInfo parses the selected level's data and
 * stores loadedLevelIndex, which the replay, forward, next-level, next-chapter and play actions
 * then read.
 */
using Soldevia;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Image = UnityEngine.UI.Image;

public class LevelIntroMenu : Menu
{

	#region PROPERTIES

	/// <summary>
	/// Set once all five control buttons have been found; after that OnEnable only rewires
	/// listeners instead of searching the hierarchy again.
	/// </summary>
	bool buttonsFound;

	Button backButton;
	Button replayButton;
	Button forwardButton;
	Button nextLevelButton;

	/// <summary>
	/// Held as a Transform because it is only shown or hidden here; its visibility also decides
	/// whether the next-level button may show.
	/// </summary>
	Transform moveToNextChapterButton;

	Text levelName;
	Text levelDescription;

	public ChallengeElement challenge;

	/// <summary>
	/// Copied from PlayerRunStats.chapter in OnEnable. It indexes LevelData.levels directly, and
	/// LevelData.levelQuests as chapter - 1.
	/// </summary>
	int chapter;

	/// <summary>
	/// Zero-based index of the level whose data was last parsed; play, replay and completion checks
	/// add one to get the level number.
	/// </summary>
	int loadedLevelIndex;

	/// <summary>
	/// Read from prefs in OnEnable. Button indices below it are playable, and unlockedLevels - 1 is
	/// the newest unlocked level.
	/// </summary>
	int unlockedLevels;

	GameObject[] levelSelectButtons;

	[SerializeField]
	public Image speakerImage;

	public int LoadedLevelIndex
	{
		get
		{
			return loadedLevelIndex;
		}
	}

	#endregion

	#region STARTUP
	private void Awake()
	{
		// Awake runs once, so the next menu and the element lookups stay fixed for the menu's
		// lifetime.
		NextMenu = MenuManager.Instance.GetMenu(Type.Items);
		Initialize();
	}

	void Initialize()
	{
		FindElements();
	}

	/// <summary>
	/// Takes a bool so it matches the callback that FadeWhiteIn invokes after the fade.
	/// </summary>
	void GoToMainMenu(bool temp)
	{
		LoadingScreen.enterToLoadingScreen("MainMenu", null);
	}
	void FindElements()
	{
		// Find level name and description
		levelName = transform.FindChild("LevelDescriptionBg").FindChild("LevelNameText").GetComponent<Text>();
		levelDescription = transform.FindChild("LevelDescriptionBg").FindChild("LevelDescriptionText").GetComponent<Text>();

		challenge = transform.FindChild("Challenge").GetComponent<ChallengeElement>();

		// Find level select buttons
		Transform buttonsParent = transform.FindChild("LevelSelectButtons");
		// Every child of LevelSelectButtons is cached, active but locked; InitLevelSelectButtons
		// later hides those past the chapter's level count and unlocks the reachable ones.
		levelSelectButtons = new GameObject[buttonsParent.childCount];
		for (int i = 0; i < buttonsParent.childCount; ++i)
		{
			GameObject button = buttonsParent.GetChild(i).gameObject;
			button.SetActive(true);
			button.GetComponent<Toggle>().interactable = false;
			button.transform.FindChild("GraphicLocked").gameObject.SetActive(true);

			levelSelectButtons[i] = button;
		}
	}
	#endregion

	public void OnEnable()
	{
		Soldevia.PlayerPrefs.PlayerEnteredFirstGate = true;
		chapter = PlayerRunStats.chapter;

		unlockedLevels = Soldevia.PlayerPrefs.GetUnlockedLevels(1, chapter);


		// Zero-based index of the newest unlocked level: with 3 unlocked it is 2.
		int chapterStartLevelIndex = unlockedLevels - 1;

		InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.CurrencyCounters, true);
		//Play entrance animation
		challenge.animator.SetTrigger("ChangeLevel");

		// Art is picked by chapter and unlock count: chapter 2 with 3 unlocked loads
		// ChapterFlavorImage2_3. ShowLevelInfo later swaps it for the selected level.
		transform.FindChild("LevelIntroBg").GetComponent<Image>().sprite = ResourceManager.Instance.GetResource<Sprite>("ChapterFlavorImage" + chapter + "_" + unlockedLevels);

		InitLevelSelectButtons();

		//Default info
		int initialLevelButtonIndex = 0;

		// Default to the last played level if it comes before the newest unlocked one, otherwise
		// the newest. Level 2 with 4 unlocked gives index 1; level 6 with 4 unlocked gives 3.
		if (PlayerRunStats.level - 1 < chapterStartLevelIndex)
		{
			initialLevelButtonIndex = PlayerRunStats.level - 1;

		}
		else
		{
			initialLevelButtonIndex = chapterStartLevelIndex;

		}
		// SetLevelButtonGlow makes this button the EventSystem selection before turning it on, so
		// a ShowLevelInfo call for it passes the selected-object check.
		SetLevelButtonGlow(initialLevelButtonIndex);

		//Load buttons once
		if (!buttonsFound)
		{
			// The first enable finds the buttons, which also wires listeners. Later enables only
			// rewire them, because the back button's action depends on the active scene.
			GetControlButtons();
		}
		else
		{
			AddButtonListeners();
		}

		if (!Soldevia.PlayerPrefs.UIGuideTextShown((int)UIGuideHandler.GuideTexts.StartRun))
		{
			UIGuideHandler.Instance.StartGuideFlow(new int[] { (int)UIGuideHandler.GuideTexts.StartRun }, 1f);
		}

		EnableBackButton(true);
		// The next-chapter state is refreshed here only in the main menu scene; CheckReplayButton
		// then reads its visibility.
		if (SceneManager.GetActiveScene().buildIndex == GameSettings.Scenes.MainMenu)
		{
			CheckNextChapterButton();
		}
		CheckReplayButton();

		MenuManager.Instance.ShowSettingsMenuButton();
	}

	void LoadLevel(bool temp)
	{

		// Environment, difficulty and run stats are reset before the load; PlayerRunStats.level
		// has already been set by PlayLevel.
		EnvironmentState.Stall(false);
		Difficulty.Instance.Reset();
		PlayerRunStats.ResetRunStats();

		// The scene loads using the level name that ShowLevelInfo stored on Cloud.Instance.
		LoadingScreen.enterToLoadingScreen("Level", Soldevia.Cloud.Instance.levelName);
		Soldevia.PlayerPrefs.PlayerStartedFirstRun = true;
	}
	void PlayLevel()
	{
		// Converts the zero-based index to the one-based level number before the fade; LoadLevel
		// runs as the fade's callback.
		PlayerRunStats.level = loadedLevelIndex + 1;
		EffectManager.Instance.FadeWhiteIn(0.2f, true, this.LoadLevel);
	}

	// Called by level select buttons
	public void ShowLevelInfo(int levelIndex)
	{
		//Do nothing, because Toggle values may be set by code - since this is the case, we need to check whether the OnClick was pressed by the player.
		int pressedIndex = 0;
		// Finds which level button the EventSystem has selected. If none matches, pressedIndex
		// ends at Length, which the check below never accepts.
		for (pressedIndex = 0; pressedIndex < levelSelectButtons.Length; pressedIndex++)
		{
			if (EventSystem.current.currentSelectedGameObject == levelSelectButtons[pressedIndex])
			{
				break;
			}
		}

		//When the level is unlocked, the code changes above should find the correct index
		if (levelIndex < unlockedLevels && levelIndex == pressedIndex)
		{
			// Old level data is cleared before parsing the file under Levels/. SetLevelInfo reads
			// the parsed story data, so parsing must come first.
			LevelDecoder.Core.Clear();
			Soldevia.Cloud.Instance.levelName = LevelData.levels[chapter][levelIndex];
			LevelDecoder.Core.ParseLevelData("Levels/" + Soldevia.Cloud.Instance.levelName);
			SetLevelInfo(levelIndex);

			challenge.SetInfo(PlayerRunStats.chapter, levelIndex + 1);

			// Index 1 is the chapter's second level.
			if (levelIndex == 1)
			{
				Soldevia.PlayerPrefs.PlayerSelectedNextLevel = true;
			}

			//Play entrance animation
			challenge.animator.SetTrigger("ChangeLevel");
			transform.GetComponent<Animator>().SetTrigger("ResetBubble");

			CheckNextChapterButton();
			CheckReplayButton();

			transform.FindChild("LevelIntroBg").GetComponent<Image>().sprite = ResourceManager.Instance.GetResource<Sprite>("ChapterFlavorImage" + chapter + "_" + (levelIndex + 1));
		}
	}

	public void SetChallengeInfo(int levelIndex)
	{
		// Does nothing while challenge is unset.
		if (challenge != null)
		{
			challenge.SetInfo(PlayerRunStats.chapter, levelIndex + 1);
		}
	}

	public override void ShowPreviousMenu()
	{
		// When the previous menu is a level outro, PlayerRunStats.level is stepped back by one
		// before the base class shows that menu.
		if (PreviousMenu != null && PreviousMenu.type == Menu.Type.LevelOutro)
		{
			PlayerRunStats.level -= 1;
		}
		base.ShowPreviousMenu();
	}

	void SetLevelInfo(int levelIndex)
	{

		levelName.text = Soldevia.Cloud.Instance.levelName;

		// Shows the intro story while the level is uncompleted and the outro once it is done; the
		// completion check takes the one-based level number.
		SetStoryText(!Soldevia.PlayerPrefs.IsLevelCompleted(1, chapter, levelIndex + 1));

		loadedLevelIndex = levelIndex;

	}

	/// <summary>
	/// A story entry's speaker picks a sprite named SpeakerSprite plus the value's name under
	/// Textures/SpeakerImages.
	/// </summary>
	public enum Speaker
	{
		None,
		George,
		Amaterasu,
		Inari,
		Tsukuyomi,
		Adam,
		BakuGod,
		Namazin,
		TsukuyomiShadow
	}

	public void SetStoryText(bool intro)
	{
		// Story entry 0 holds the intro text and entry 1 the outro text.
		LevelDecoder.StoryData data = LevelDecoder.Loader.levelToLoad.storyData[intro ? 0 : 1];
		levelDescription.text = data.text;

		Sprite speakerSprite = null;
		string spriteName = "";
		// TsukuyomiShadow reuses the Tsukuyomi sprite and differs only by the black tint applied
		// below.
		if (data.speaker != Speaker.TsukuyomiShadow)
		{
			spriteName = "SpeakerSprite" + data.speaker.ToString();
		}
		else
		{
			spriteName = "SpeakerSpriteTsukuyomi";
		}

		speakerSprite = Resources.Load<Sprite>("Textures/SpeakerImages/" + spriteName);
		// A speaker sprite that fails to load falls back to SpeakerSpriteGeorge with a warning.
		if (speakerSprite == null)
		{
			Debug.LogWarning("Didn't find set speaker, using George instead.");
			speakerSprite = Resources.Load<Sprite>("Textures/SpeakerImages/SpeakerSpriteGeorge");
		}

		speakerImage.sprite = speakerSprite;

		if (data.speaker != Speaker.TsukuyomiShadow)
		{
			speakerImage.color = Color.white;
		}
		else
		{
			speakerImage.color = Color.black;
		}
	}

	/// <summary>
	/// Hides all five control buttons; each Enable call first makes sure the buttons have been
	/// found.
	/// </summary>
	public void DisableControlButtons()
	{
		EnableNextLevelButton(false);
		EnableReplayButton(false);
		EnableForwardButton(false);
		EnableBackButton(false);
		EnableNextChapterButton(false);
	}

	/// <summary>
	/// Clears each button's listeners before adding one, so repeated enables never stack duplicate
	/// handlers. Replay and forward both lead to OnPlayButtonPress.
	/// </summary>
	void AddButtonListeners()
	{
		//Add button operations
		replayButton.onClick.RemoveAllListeners();
		replayButton.onClick.AddListener(OnPlayButtonPress);

		forwardButton.onClick.RemoveAllListeners();
		forwardButton.onClick.AddListener(OnPlayButtonPress);

		backButton.onClick.RemoveAllListeners();

		//Only add callback if levelIntroMenu is in MainMenu. Otherwise, do something else...
		if (SceneManager.GetActiveScene().buildIndex == GameSettings.Scenes.MainMenu)
		{
			// In the main menu scene Back returns to the previous menu; in any other scene it
			// fades and loads the main menu.
			backButton.onClick.AddListener(() => ShowPreviousMenu());
		}
		else
		{
			backButton.onClick.AddListener(() => EffectManager.Instance.FadeWhiteIn(0.2f, true, this.GoToMainMenu));

		}

		nextLevelButton.onClick.RemoveAllListeners();
		nextLevelButton.onClick.AddListener(() => SelectNextLevel());
	}

	void GetControlButtons()
	{
		// A lookup runs only while its field is still null, so a lookup that failed is retried on
		// the next call. buttonsFound turns true only when all five exist.
		if (buttonsFound)
		{
			return;
		}

		if (nextLevelButton == null)
		{
			nextLevelButton = transform.Find("ControlButtons/NextLevelButton").GetComponent<Button>();
		}
		if (replayButton == null)
		{
			replayButton = transform.Find("ControlButtons/ReplayButton").GetComponent<Button>();
		}
		if (forwardButton == null)
		{
			forwardButton = transform.Find("ControlButtons/ForwardButton").GetComponent<Button>();
		}
		if (backButton == null)
		{
			backButton = transform.FindChild("ControlButtons").FindChild("BackButton").GetComponent<Button>();
			// Restyles the back button as Home: the Back graphic is hidden, the Home graphic shown
			// and the label set.
			backButton.transform.FindChild("Back").gameObject.SetActive(false);
			backButton.transform.FindChild("Home").gameObject.SetActive(true);
			backButton.transform.FindChild("Text 2").GetComponent<Text>().text = "HOME";
		}
		if (moveToNextChapterButton == null)
		{
			moveToNextChapterButton = transform.FindChild("ControlButtons").FindChild("MoveToNextChapter");
		}

		if (nextLevelButton != null && replayButton != null && forwardButton != null && backButton != null && moveToNextChapterButton != null)
		{
			buttonsFound = true;
		}
		else
		{
			Debug.LogWarning("Failed to find all buttons for level menu.");
		}

		// Wiring listeners here means the first OnEnable needs no separate AddButtonListeners
		// call.
		AddButtonListeners();
	}

	void OnPlayButtonPress()
	{
		// If the saved unlocked count for arguments (1, 2) is above zero, play goes to the next
		// menu, except chapter 7 with loaded index 5, which starts the level directly. Otherwise
		// the level starts directly.
		if (Soldevia.PlayerPrefs.GetUnlockedLevels(1, 2) > 0)
		{
			if (PlayerRunStats.chapter == 7 && loadedLevelIndex == 5)
			{
				PlayLevel();
			}
			else
			{
				ShowNextMenu();
			}
		}
		else
		{
			PlayLevel();
		}
	}

	public void EnableBackButton(bool enable)
	{
		GetControlButtons();
		backButton.gameObject.SetActive(enable);
	}

	public void EnableForwardButton(bool enable)
	{
		GetControlButtons();
		forwardButton.gameObject.SetActive(enable);
	}

	public void EnableReplayButton(bool enable)
	{
		GetControlButtons();
		replayButton.gameObject.SetActive(enable);
	}

	public void EnableNextLevelButton(bool enable)
	{
		GetControlButtons();
		// Next level shows only while both next chapter and forward are hidden, so set those two
		// before calling this.
		nextLevelButton.gameObject.SetActive(enable && !moveToNextChapterButton.gameObject.activeInHierarchy && !forwardButton.gameObject.activeInHierarchy);
	}

	public void EnableNextChapterButton(bool enable)
	{

		GetControlButtons();
		moveToNextChapterButton.gameObject.SetActive(enable);

		if (enable)
		{
			if (!Soldevia.PlayerPrefs.UIGuideTextShown((int)UIGuideHandler.GuideTexts.NextChapter))
			{
				UIGuideHandler.Instance.StartGuideFlow(new int[] { (int)UIGuideHandler.GuideTexts.NextChapter }, 0f);
			}
		}
	}

	public void CheckNextChapterButton()
	{
		GetControlButtons();

		if (moveToNextChapterButton != null)
		{
			// Shown only when the chapter's last level is completed and is also the one loaded:
			// with 6 levels, loadedLevelIndex must be 5.
			int totalLevels = LevelData.levels[PlayerRunStats.chapter].Length;
			bool allCompleted = Soldevia.PlayerPrefs.IsLevelCompleted(PlayerRunStats.mythology, PlayerRunStats.chapter, totalLevels);
			EnableNextChapterButton(allCompleted && ((loadedLevelIndex + 1) == totalLevels));
		}
	}

	public void CheckReplayButton()
	{
		GetControlButtons();
		// Replay shows for a completed loaded level; forward shows whenever replay is not visible.
		// Next level then needs forward and next chapter both hidden.
		replayButton.gameObject.SetActive(Soldevia.PlayerPrefs.IsLevelCompleted(PlayerRunStats.mythology, chapter, loadedLevelIndex + 1));

		forwardButton.gameObject.SetActive(!replayButton.gameObject.activeInHierarchy);

		nextLevelButton.gameObject.SetActive(!forwardButton.gameObject.activeInHierarchy && !moveToNextChapterButton.gameObject.activeInHierarchy);
	}

	public void MoveToNextChapter()
	{
		// Sets the static flag before leaving. The main menu scene closes the current menu
		// directly; the level scene fades, then loads the main menu.
		MainMenu.MoveToNextChapter = true;

		if (SceneManager.GetActiveScene().buildIndex == GameSettings.Scenes.MainMenu)
		{
			MenuManager.Instance.CloseEnabledMenu();
			MenuManager.Instance.ShowMenuSelectButtons();

		}
		else if (SceneManager.GetActiveScene().buildIndex == GameSettings.Scenes.Level)
		{
			EffectManager.Instance.FadeWhiteIn(0.2f, true, this.GoToMainMenu);
		}
	}

	void SelectNextLevel()
	{
		// If the loaded level is the last button, no index matches and every toggle ends up off.
		SetLevelButtonGlow(loadedLevelIndex + 1);
	}

	public void UnlockNextLevel()
	{
		// The newest unlocked button was kept locked by InitLevelSelectButtons and is animated
		// open here; the flag is cleared at the end so this runs once per unlock.
		if (!PlayerRunStats.levelRecentlyUnlocked)
		{
			return;
		}

		Transform parent = transform.FindChild("LevelSelectButtons");
		Transform lockedGraphic = parent.GetChild(unlockedLevels - 1).FindChild("GraphicLocked");

		// An already hidden lock graphic leaves nothing to animate, and the flag is left set.
		if (!lockedGraphic.gameObject.activeInHierarchy)
		{
			return;
		}

		lockedGraphic.GetComponent<Animator>().SetTrigger("UnlockLevel");
		parent.GetChild(unlockedLevels - 1).GetComponent<Toggle>().interactable = true;
		parent.GetChild(unlockedLevels - 1).GetComponent<Toggle>().isOn = false;

		//Show tutorial
		if (
			PlayerRunStats.chapter == 1
			&& PlayerRunStats.level == 1
			&& !Soldevia.PlayerPrefs.UIGuideTextShown((int)UIGuideHandler.GuideTexts.NextLevel)
		)
		{
			// Guide flows start with a 3f delay argument and fire only in chapter 1 after level 1
			// or level 4, if not yet shown.
			UIGuideHandler.Instance.StartGuideFlow(new int[] { (int)UIGuideHandler.GuideTexts.CompletedLevel, (int)UIGuideHandler.GuideTexts.NewChallenge, (int)UIGuideHandler.GuideTexts.NextLevel }, 3f);
		}

		if (
			PlayerRunStats.chapter == 1
			&& PlayerRunStats.level == 4
			&& !Soldevia.PlayerPrefs.UIGuideTextShown((int)UIGuideHandler.GuideTexts.SymbolPowers)
		)
		{
			UIGuideHandler.Instance.StartGuideFlow(new int[] { (int)UIGuideHandler.GuideTexts.SymbolPowers }, 3f);
		}
		PlayerRunStats.levelRecentlyUnlocked = false;
	}

	public void SetLevelButtonGlow(int levelIndex)
	{

		for (int i = 0; i < levelSelectButtons.Length; ++i)
		{

			// Every toggle is turned off and the selection set or cleared before isOn is applied,
			// so the chosen button is already selected when its toggle turns on.
			levelSelectButtons[i].GetComponent<Toggle>().isOn = false;

			if (i == levelIndex)
			{
				EventSystem.current.SetSelectedGameObject(levelSelectButtons[i]);
			}
			else if (EventSystem.current.currentSelectedGameObject == levelSelectButtons[i])
			{
				EventSystem.current.SetSelectedGameObject(null);
			}


			levelSelectButtons[i].GetComponent<Toggle>().isOn = (i == levelIndex);

		}
	}

	public void ToggleSpeakerImageAndBubble(bool enable)
	{
		speakerImage.gameObject.SetActive(enable);
		transform.FindChild("LevelDescriptionBg").gameObject.SetActive(enable);
	}

	void InitLevelSelectButtons()
	{
		int currentChapterTotalLevels = LevelData.levels[chapter].Length;

		//Toggle correct elements for level select buttons
		for (int i = 0; i < levelSelectButtons.Length; i++)
		{
			GameObject btn = levelSelectButtons[i];

			if (i >= currentChapterTotalLevels)
			{
				btn.SetActive(false);
			}
			else
			{
				btn.SetActive(true);

				bool levelUnlocked = i < unlockedLevels;

				//If last unlocked level was recently unlocked, lock it. The level will be later unlockable via animation.
				if (i == unlockedLevels - 1 && PlayerRunStats.levelRecentlyUnlocked)
				{
					levelUnlocked = false;
				}
				btn.GetComponent<Toggle>().interactable = levelUnlocked;
				btn.transform.FindChild("GraphicLocked").gameObject.SetActive(!levelUnlocked);
			}

			//Set challenge indicators
			UpdateChallengeIndicators(i);
		}

		// Turning the whole group off leaves no level highlighted until OnEnable calls
		// SetLevelButtonGlow.
		transform.FindChild("LevelSelectButtons").GetComponent<ToggleGroup>().SetAllTogglesOff();
	}

	public void UpdateChallengeIndicators(int levelButtonIndex)
	{
		// Quests are read with the first index fixed at 0 and chapter - 1 as the second.
		LevelQuests currentLevelQuests = LevelData.levelQuests[0][chapter - 1][levelButtonIndex];
		int completedQuests = currentLevelQuests.GetCompletedQuestsAmount();

		Color32 indicatorColor = new Color32();

		// The loop counts and indexes the children of ChallengeIndicators.
		for (int qIndex = 0; qIndex < levelSelectButtons[levelButtonIndex].transform.FindChild("ChallengeIndicators").childCount; qIndex++)
		{
			Image indicator = levelSelectButtons[levelButtonIndex].transform.FindChild("ChallengeIndicators").GetChild(qIndex).GetComponent<Image>();
			// One indicator shows per quest. The first completedQuests of them get the 246,255,90
			// color; the rest are white at alpha 135. With 3 quests and 1 done, indicator 0 is
			// colored and indicators 1 and 2 are translucent.
			indicator.gameObject.SetActive(qIndex < currentLevelQuests.TotalQuestCount);

			if (indicator.gameObject.activeInHierarchy)
			{
				if (qIndex < completedQuests)
				{
					indicatorColor = new Color32(246, 255, 90, 255);

				}
				else
				{
					indicatorColor = Color.white;
					indicatorColor.a = 135;

				}
				indicator.color = indicatorColor;
			}


		}
	}

	void ShowNextMenu()
	{
		// Stores the one-based level number before the base class opens the next menu.
		PlayerRunStats.level = loadedLevelIndex + 1;
		base.ShowNextMenu();
	}

}
