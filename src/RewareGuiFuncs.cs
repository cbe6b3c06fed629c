/*
 * Runs the end-of-level reward panel: on enable it starts the currency reward animations and hides
 * the settings and dead-screen buttons. Parameterless methods start and stop the currency
 * particles and play a sound tier. EndRewarding chooses, by level type and challenge or story
 * state, whether to restore the level intro buttons, close the reward HUD or show the
 * story-fragment popup. WaitForInput yields until the popup's Collect button clears the static
 * waitInput. A second path runs when videoWatched is true, a flag this class only clears:
 * EmitStoryFragments grants fragments and resizes the particles, and Update emits them once
 * resizing has finished.
 */
using static Soldevia.Menu;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RewareGuiFuncs : MonoBehaviour
{

	public ParticleSystem mytheons;
	/// <summary>
	/// Set true while the doubling popup is open; only the popup's Collect button clears it, which
	/// lets WaitForInput's loop finish.
	/// </summary>
	public static bool waitInput;
	/// <summary>
	/// Cleared on enable, when the popup opens, and after Update handles it; this class never sets
	/// it true, yet Update and EmitStoryFragments grant the extra fragments only when it is true.
	/// </summary>
	public static bool videoWatched;

	private ChallengeElement challengeElement;
	/// <summary>
	/// Set by EmitStoryFragments after it requests a new particle count; Update waits until that
	/// count has finished changing, emits, then clears it.
	/// </summary>
	private bool waitParticleUpdate = false;

	/// <summary>
	/// Callback given to EmitStoryFragments and run by UpdateStoryFragmentCount; a later call
	/// replaces an earlier one.
	/// </summary>
	private System.Action sfRewardFinishCallback;

	void OnEnable()
	{
		videoWatched = false;
		// Currency animations run only when no story completion is pending and at least one
		// currency item was collected; the fragment particle count is then set to the number of
		// fragments collected.
		if (PlayerRunStats.storyRecentlyCompleted <= 0 && PlayerRunStats.CollectedMythions > 0)
		{
			RewardSystem.GetInstance().RewardAnimator.SetTrigger("RewardMytheons");
			RewardSystem.GetInstance().RewardAnimator.SetTrigger("CollectMytheons");

			if(PlayerRunStats.collectedStoryFragments > 0)
			{
				ParticlePlayground.PlaygroundParticlesC.SetParticleCount(RewardSystem.GetInstance().StoryFragmentParticles, PlayerRunStats.collectedStoryFragments);
			}
		}
		// These stay hidden while the panel is enabled; OnDisable shows them again.
		MenuManager.Instance.DisableSettingsMenuButton();
		MenuManager.Instance.HideDeadGUIButtons();
	}

	void Update()
	{
		// Emits only after SetParticleCount has settled; both flags are cleared first, so this
		// branch runs once per request.
		if (videoWatched && waitParticleUpdate && !RewardSystem.GetInstance().StoryFragmentParticles.IsSettingParticleCount())
		{
			waitParticleUpdate = false;
			videoWatched = false;
			RewardSystem.GetInstance().StoryFragmentParticles.Emit(false);
			RewardSystem.GetInstance().StoryFragmentParticles.Emit(true);
			// The 1.5 s delay lets the particles play before the currency text and HUD are
			// updated.
			Invoke("UpdateStoryFragmentCount", 1.5f);

			// Level numbers are 1-based, hence the -1 when refreshing the intro menu's challenge
			// indicators.
			if (LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Story)
			{
				((LevelIntroMenu)MenuManager.Instance.GetMenu(Type.LevelIntro)).UpdateChallengeIndicators(PlayerRunStats.level - 1);
			}
		}
	}

	void Startmytheons()
	{
		mytheons.Play();
	}

	void Stopmytheons()
	{
		mytheons.Stop();
		// The currency text is refreshed when the particles stop, not when they start.
		InGameGUI.Instance.UpdateMythionCurrencyText();
	}

	void StartRewarding()
	{
		// Picks a sound tier by collected count: 50 or more plays high, 25–49 mid, 1–24 low, and 0
		// plays nothing; for example 30 plays the mid clip.
		if (PlayerRunStats.CollectedMythions >= 50)
		{
			AudioManager.Instance.Play(AudioClipSettingsBank.Instance.MythionRewardLevelEndHigh);
		}
		else if (PlayerRunStats.CollectedMythions >= 25)
		{
			AudioManager.Instance.Play(AudioClipSettingsBank.Instance.MythionRewardLevelEndMid);
		}
		else if (PlayerRunStats.CollectedMythions > 0)
		{
			AudioManager.Instance.Play(AudioClipSettingsBank.Instance.MythionRewardLevelEndLow);
		}
	}

	void OnItemRewardStart()
	{
		// Starts the two-step story-piece guide only if it is not yet recorded as shown.
		if (!Soldevia.PlayerPrefs.UIGuideTextShown((int)UIGuideHandler.GuideTexts.StoryPieceShown))
		{
			UIGuideHandler.Instance.StartGuideFlow(new int[] { (int)UIGuideHandler.GuideTexts.StoryPieceShown, (int)UIGuideHandler.GuideTexts.StoryPieceCollect }, 0.5f);
		}
	}

	public void EndRewarding()
	{
		// A pending story completion skips everything below, leaving the buttons and HUD
		// untouched.
		if(PlayerRunStats.storyRecentlyCompleted > 0)
		{
			return;
		}
		
		// A completed challenge plays the challenge animation; otherwise a story level gets its
		// navigation buttons back and the reward HUD is closed.
		if (RewardSystem.GetInstance().challengeCompleted)
		{
			((LevelIntroMenu)MenuManager.Instance.GetMenu(Type.LevelIntro)).challenge.animator.SetTrigger("CompleteChallenge");
		}else if(LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Story)
		{
			((LevelIntroMenu)MenuManager.Instance.GetMenu(Type.LevelIntro)).EnableBackButton(true);
			((LevelIntroMenu)MenuManager.Instance.GetMenu(Type.LevelIntro)).CheckReplayButton();
			((LevelIntroMenu)MenuManager.Instance.GetMenu(Type.LevelIntro)).CheckNextChapterButton();
			((LevelIntroMenu)MenuManager.Instance.GetMenu(Type.LevelIntro)).EnableNextLevelButton(true);
			InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.Reward, false);
		}

		// Checked independently of the branch above: Infinite and Challenge levels close the HUD
		// when no fragments were collected, or show the fragment popup otherwise.
		if (LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Infinite || LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Challenge)
		{
			if(PlayerRunStats.collectedStoryFragments == 0)
			{
				InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.Reward, false);
				CheckDareUIGuide();
			}
			else
			{
				ShowStoryFragmentReward();
			}
		}
	}

	public void ShowStoryFragmentReward()
	{
		// Turns off the default animator and visuals, activates this object, and starts the popup
		// wait with today's doubling-ad count.
		ToggleDefaultRewardAnimator(false);
		gameObject.SetActive(true);
		StartCoroutine(WaitForInput(Soldevia.PlayerPrefs.DoublingAdShownForToday));
	}

	public void ToggleDefaultRewardAnimator(bool enabled)
	{
		GetComponent<Animator>().enabled = enabled;
		transform.FindChild("RewardMytheons").gameObject.SetActive(enabled);
		transform.FindChild("RewardBackGround").gameObject.SetActive(enabled);
		transform.FindChild("RewardShine").gameObject.SetActive(enabled);
	}

	/// <summary>
	/// If a challenge, story completion or fragment reward is pending, shows the popup and yields
	/// each frame until Collect clears waitInput, then clears the challenge flag and checks the
	/// dare guide; otherwise restores the intro buttons if that menu is open.
	/// </summary>
	IEnumerator WaitForInput(int doublingAdsShown)
	{
		if (RewardSystem.GetInstance().challengeCompleted ||
			PlayerRunStats.storyRecentlyCompleted > 0 ||
			PlayerRunStats.collectedStoryFragments > 0)
		{
			waitInput = true;
			videoWatched = false;
			ShowDoublingPopUp(doublingAdsShown);
			while (waitInput)
			{
				yield return null;
			}
			RewardSystem.GetInstance().challengeCompleted = false;
			CheckDareUIGuide();
		}
		else if (MenuManager.Instance.IsMenuEnabled(Type.LevelIntro))
		{

			((LevelIntroMenu)MenuManager.Instance.GetMenu(Type.LevelIntro)).EnableBackButton(true);
			((LevelIntroMenu)MenuManager.Instance.GetMenu(Type.LevelIntro)).CheckReplayButton();
			((LevelIntroMenu)MenuManager.Instance.GetMenu(Type.LevelIntro)).CheckNextChapterButton();
			((LevelIntroMenu)MenuManager.Instance.GetMenu(Type.LevelIntro)).EnableNextLevelButton(true);
		}
		// Reset only after the popup is answered, so ShowDoublingPopUp and the Collect handler
		// still see the pending story completion.
		PlayerRunStats.storyRecentlyCompleted = 0;
		yield return null;
	}

	private void ShowDoublingPopUp(int doublingAdsShown)
	{
		// Popup amount: with a story completion pending, twice the last ChallengeRewards entry; on
		// Infinite or Challenge levels, the fragments collected; on Story levels, ChallengeRewards
		// indexed by completed quests, e.g. 2 quests gives ChallengeRewards[2]; any other type
		// shows 0.
		int amount = 0;
		LevelQuests quest = null;
		if (PlayerRunStats.storyRecentlyCompleted > 0)
		{
			amount = LevelQuests.ChallengeRewards[LevelQuests.ChallengeRewards.Length - 1] * 2;
		}
		else if (LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Infinite || LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Challenge)
		{
			amount = PlayerRunStats.collectedStoryFragments;
		}
		else if (LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Story)
		{
			quest = LevelData.levelQuests[0][PlayerRunStats.chapter - 1][PlayerRunStats.level - 1];
			int questsAmout = quest.GetCompletedQuestsAmount();
			amount = LevelQuests.ChallengeRewards[questsAmout];
		}

		GameObject popupCollect = Instantiate(ResourceManager.Instance.GetResource<GameObject>("Prefabs/PopupCollectRewardFragment"));
		popupCollect.transform.Find("DoubleFragments/MessageTitle 1").GetComponent<Text>().text = "x " + amount;

		// Hide doubling fragments for the first level completion
		bool hideDoubling = false;
		// quest is set only on Story levels, so Double can be hidden only on chapter 1 level 1
		// with no pending story and fewer than 2 completed quests.
		if (quest != null && PlayerRunStats.storyRecentlyCompleted <= 0 && PlayerRunStats.chapter == 1 && PlayerRunStats.level == 1)
		{
			hideDoubling = quest.GetCompletedQuestsAmount() < 2;
		}

		// Double shows only with fewer than 2 doubling ads today, not hidden above, and a video ad
		// available.
		popupCollect.transform.Find("ButtonGroup/Double").gameObject.SetActive(doublingAdsShown < 2 && !hideDoubling && Ads.IsVideoAdAvailable());

		// Parented to the in-game GUI, then recentred at unit scale with middle anchors.
		popupCollect.transform.SetParent(InGameGUI.Instance.transform);
		popupCollect.GetComponent<RectTransform>().localScale = Vector3.one;
		popupCollect.GetComponent<RectTransform>().localPosition = Vector3.zero;
		popupCollect.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
		popupCollect.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);

		popupCollect.transform.Find("ButtonGroup/Collect").GetComponent<Button>().onClick.AddListener(() =>
		{
			// Cleared first so the waiting coroutine ends even if the reward call throws; finally
			// destroys the popup in every case.
			waitInput = false;

			try
			{
				// Story levels without a pending story reward through the challenge element; all
				// other cases emit fragments.
				if (PlayerRunStats.storyRecentlyCompleted <= 0 && LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Story)
				{
					GetChallengeElement().UpdateChallengeAndGiveReward();
				}else
				{
					EmitStoryFragments();
				}
			}
			catch { }
			finally
			{
				Destroy(popupCollect);
			}
		});

		// Double plays the ad and destroys the popup but leaves waitInput true, so WaitForInput
		// keeps waiting.
		popupCollect.transform.Find("ButtonGroup/Double").GetComponent<Button>().onClick.AddListener(() =>
		{
			WatchAd();
			Destroy(popupCollect);
		});

		popupCollect.SetActive(true);
	}

	private void WatchAd()
	{
		Ads.ShowVideoAd();
	}

	/// <summary>
	/// With videoWatched set, grants the amount (Story: ChallengeRewards for completed quests; else
	/// the collected count, or 0), logs it, and requests twice as many particles, e.g. 3 fragments
	/// asks for 6; Update emits them once ready.
	/// </summary>
	public void EmitStoryFragments(System.Action callback = null)
	{
		sfRewardFinishCallback = callback;
		if (videoWatched)
		{
			int amount = 0;
			if (LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Story)
			{
				LevelQuests quest = LevelData.levelQuests[0][PlayerRunStats.chapter - 1][PlayerRunStats.level - 1];
				int questsAmout = quest.GetCompletedQuestsAmount();
				amount = LevelQuests.ChallengeRewards[questsAmout];
			}
			else if (PlayerRunStats.collectedStoryFragments > 0)
			{
				amount = PlayerRunStats.collectedStoryFragments;
			}

			RewardSystem.GetInstance().GiveReward(RewardSystem.RewardType.StoryFragment, amount);
			AnalyticsManager.Instance.SendAnalytic("StoryFragmentRewarded", "StoryFragment", amount);
			waitParticleUpdate = true;
			ParticlePlayground.PlaygroundParticlesC.SetParticleCount(RewardSystem.GetInstance().StoryFragmentParticles, amount * 2);
		}
		else
		{
			RewardSystem.GetInstance().StoryFragmentParticles.Emit(false);
			RewardSystem.GetInstance().StoryFragmentParticles.Emit(true);
			Invoke("UpdateStoryFragmentCount", 1.5f);
		}
	}

	/// <summary>
	/// Refreshes the fragment text, closes the reward HUD, then runs the stored callback, which is
	/// not cleared afterwards.
	/// </summary>
	private void UpdateStoryFragmentCount()
	{
		InGameGUI.Instance.UpdateStoryFragmentCurrencyText();
		InGameGUISwitcher.Instance.ToggleHUD(InGameGUISwitcher.HUD.Reward, false);
		if (sfRewardFinishCallback != null)
		{
			sfRewardFinishCallback();
		}
	}

	/// <summary>
	/// Looks up the intro menu's Challenge child once and caches the component.
	/// </summary>
	private ChallengeElement GetChallengeElement()
	{
		if(challengeElement == null)
		{
			challengeElement = ((LevelIntroMenu)MenuManager.Instance.GetMenu(Type.LevelIntro)).transform.FindChild("Challenge").GetComponent<ChallengeElement>();
		}
		return challengeElement;
	}

	/// <summary>
	/// Restores the buttons hidden in OnEnable and the default visuals that ShowStoryFragmentReward
	/// turned off.
	/// </summary>
	void OnDisable()
	{
		MenuManager.Instance.EnableSettingsMenuButton();
		MenuManager.Instance.ShowDeadGUIButtons();
		ToggleDefaultRewardAnimator(true);
	}

	private void CheckDareUIGuide()
	{
		// The dare guide appears only on Infinite levels that score above the limit.
		if(PlayerRunStats.GetScore() > GameSettings.DARE_SCORE_LIMIT && LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Infinite)
		{
			UIGuideHandler.Instance.StartGuideFlow(new int[] { (int)UIGuideHandler.GuideTexts.DareFriend }, 1f);
		}
	}
}
