/*
 * Plays through purchases and rewards and checks the currency and preferences they change. The
 * cases are charms bought or refused with a bundle offered, a customization item worn, and symbol
 * upgrades up to the maximum. They also cover store bundles paid only when the store pays, a
 * finished story level with its challenge, a chapter's story piece, the daily reward, the cheat
 * menu, and a global quest rewarded in the library. Helpers open the shop and find a row by item
 * id; each price is read as the drop from a balance the test sets.
 */
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Prefs = Soldevia.PlayerPrefs;

/// <summary>Rewards, the shop, quests, symbol upgrades, purchases, cheats.</summary>
public class RewardShopTests : GameTest
{
    /// <summary>A player past every tutorial, back in the main menu for the first time today.</summary>
    void ReturnToMainMenuNextDay()
    {
        // Starts from a player past every tutorial, then clears only the daily reward guide so it
        // shows again.
        ReturningPlayer();
        Prefs.SetUIGuideTextShown((int)UIGuideHandler.GuideTexts.DailyReward, false);
        Prefs.PlayerOpenedShop = Prefs.PlayerOpenedCustomization = true;
        Prefs.UnlockLevel(1, 1, 1);
        // The last reward is dated yesterday, so today's is still to collect.
        Prefs.SetDailyRewardCollected(System.DateTime.Now.AddDays(-1));
        // The main menu is reached through the loading screen, and each scene is waited for in
        // turn.
        LoadingScreen.enterToLoadingScreen("MainMenu", null);
        RunUntilScene("LoadingScreen");
        RunUntilScene("MainMenu");
    }

    /// <summary>The main menu's shop, open on its charms tab.</summary>
    static ItemsMenu OpenItemsMenu()
    {
        // Two frames let the shop build its rows before they are searched.
        MenuManager.Instance.EnableMenu(Soldevia.Menu.Type.Items);
        Host.RunFrames(2);
        return (ItemsMenu)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Items);
    }

    /// <summary>The row of the charm in the shop's charms list.</summary>
    static Transform CharmRow(ItemsMenu items, Item.ID id)
    {
        ScrollRectList list = items.transform.Find("tabContent0").GetComponent<ScrollRectList>();
        // Matches rows by numeric item id; First throws if the charm is not in the list.
        return list.ScrollItems.First(row => ((Item)row.item).id == (int)id).container;
    }

    [Fact]
    public void BoughtCharmIsPaidCountedAndEquipped()
    {
        if (Relaunch()) return;
        StartGame();
        // Starting from 500, a balance of 400 after the press means this charm costs 100.
        Prefs.Mythions = 500;
        ItemsMenu items = OpenItemsMenu();
        Transform row = CharmRow(items, Item.ID.FLASHFREEZE);

        row.Find("ItemBuyButton").GetComponent<Button>().onClick.Invoke();
        // Switching the equip toggle on makes the charm the active power-up.
        row.Find("ItemEquipToggle").GetComponent<Toggle>().isOn = true;
        Host.RunFrames(2);

        Assert.Equal(400, Prefs.Mythions);
        // The count key uses the charm's numeric id; one charm has been bought.
        Assert.Equal(1, UnityEngine.PlayerPrefs.GetInt("PowerUp_2Count"));
        Assert.Equal((int)Item.ID.FLASHFREEZE, Prefs.GetActivePowerUp().id);
        AssertNoExceptions();
    }

    [Fact]
    public void CharmDearerThanTheMythionsIsRefused()
    {
        if (Relaunch()) return;
        StartGame();
        Prefs.Mythions = 150;
        ItemsMenu items = OpenItemsMenu();

        // 150 held and 50 missing, as the message says, means this charm costs 200.
        CharmRow(items, Item.ID.GHOSTFORM).Find("ItemBuyButton").GetComponent<Button>().onClick.Invoke();
        Host.RunFrames(2);

        Assert.Equal(150, Prefs.Mythions);
        Assert.Equal(0, UnityEngine.PlayerPrefs.GetInt("PowerUp_3Count"));
        // The smallest bundle that covers the shortfall is offered; the store answers its Buy unpaid.
        Assert.Equal(1, Popup.PopupCount);
        // The offer names the 500 bundle's product id, with the price shown as ?.
        Assert.Equal("You are missing 50 Mythions.\nBuy mythions_500 for ?", Popup.PopupStack.Last().transform.Find("MessageDescription").GetComponent<Text>().text);
        // Accepting attempts the purchase; unpaid, it leaves the balance at 150.
        PressPopup("AcceptMessageButton");
        Host.RunFrames(2);
        Assert.Equal(150, Prefs.Mythions);
        AssertNoExceptions();
    }

    [Fact]
    public void BoughtCustomizationItemIsPaidOwnedAndWorn()
    {
        if (Relaunch()) return;
        StartGame();
        Prefs.Mythions = 1000;
        // The fitting room is entered from the shop.
        OpenItemsMenu();
        MenuManager.Instance.EnableMenu(Soldevia.Menu.Type.FittingRoom);
        Host.RunFrames(2);
        FittingRoom room = (FittingRoom)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.FittingRoom);
        // The head tab is open; the warrior helmet's row is chosen, then its buy button pressed.
        ScrollRectList heads = room.transform.Find("tabContent1").GetComponent<ScrollRectList>();
        // Turning the row's toggle on selects the helmet; the buy button sits in a bottom panel
        // found by name.
        heads.ScrollItems.First(row => ((Item)row.item).id == (int)CustomizationItem.ID.CHAIN_HEAD).container.GetComponent<Toggle>().isOn = true;
        GameObject.Find("customizationItemBottom").transform.Find("ItemBuyButton").GetComponent<Button>().onClick.Invoke();
        Host.RunFrames(2);

        // 1000 − 400 = 600 is the helmet's price.
        Assert.Equal(400, Prefs.Mythions);
        Assert.Equal(1, UnityEngine.PlayerPrefs.GetInt("Customization_16Count"));
        // The head slot stores the active item's number, and the player's head mesh switches to
        // the chain helmet.
        Assert.Equal(16, UnityEngine.PlayerPrefs.GetInt("Customization_Head_Active"));
        Assert.Equal("eve_head_chain", PlayerController.Instance.transform.Find("Eve/eve_head").GetComponent<SkinnedMeshRenderer>().sharedMesh.name);
        AssertNoExceptions();
    }

    [Fact]
    public void SymbolUpgradeCostsItsPriceTimesTheLevelUpToItsMaximum()
    {
        if (Relaunch()) return;
        StartGame();
        Prefs.Mythions = 5500;
        Prefs.SetSymbolLevel(SymbolDetection.Power.TRIANGLE_DEFENCE, 2);
        // The library's second opening reuses the rows of the first.
        MenuManager.Instance.EnableMenu(Soldevia.Menu.Type.Library);
        Host.RunFrames(2);
        // Closing and reopening makes the buy button below one from the reused rows.
        MenuManager.Instance.CloseEnabledMenu();
        MenuManager.Instance.EnableMenu(Soldevia.Menu.Type.Library);
        Host.RunFrames(2);
        LibraryMenu library = (LibraryMenu)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Library);
        // SwitchMenu(1) shows the symbols list, whose rows follow the order of the symbols list.
        library.SwitchMenu(1);
        int row = Lists.Instance.symbolsList.FindIndex(s => s.SymbolPower == SymbolDetection.Power.TRIANGLE_DEFENCE);
        Transform buy = library.transform.Find("SymbolsScrollRectBackground/SymbolsScrollRectPanel").GetChild(row).Find("ItemBuyButton");

        // At level 2, this first press costs 5500 − 3500 = 2000, and the next price shown is 3000.
        // That matches 1000 times the current level.
        buy.GetComponent<Button>().onClick.Invoke();
        Host.RunFrames(2);
        Assert.Equal(3500, Prefs.Mythions);
        Assert.Equal(3, Prefs.GetSymbolLevel(SymbolDetection.Power.TRIANGLE_DEFENCE));
        Assert.Equal("3000", buy.Find("ItemPrice").GetComponent<Text>().text);

        buy.GetComponent<Button>().onClick.Invoke();
        Host.RunFrames(2);
        Assert.Equal(500, Prefs.Mythions);
        Assert.Equal(4, Prefs.GetSymbolLevel(SymbolDetection.Power.TRIANGLE_DEFENCE));
        // At level 4 the price reads LVL MAX and the button is disabled.
        Assert.Equal("LVL MAX", buy.Find("ItemPrice").GetComponent<Text>().text);
        Assert.False(buy.GetComponent<Button>().interactable);
        AssertNoExceptions();
    }

    [Fact]
    public void InAppPurchaseGrantsNothingUntilTheStoreIsPaid()
    {
        if (Relaunch()) return;
        StartGame();
        Prefs.Mythions = 50;
        ItemsMenu items = OpenItemsMenu();
        // Turning the third tab's toggle on shows the currency list.
        items.transform.Find("tabToggles2").GetComponent<Toggle>().isOn = true;
        // The currency tab lists the free video first, then the store's bundles.
        ScrollRectList currencies = items.transform.Find("tabContent2").GetComponent<ScrollRectList>();
        // Each row carries its product id as its item: the free video first, then the bundles.
        Assert.Equal(new[] { "freecurrency", "mythions_500", "mythions_2500", "mythions_10000", "storyfragments_10", "storyfragments_50", "storyfragments_200" },
            currencies.ScrollItems.Select(row => (string)row.item));
        Button buy = currencies.ScrollItems[1].container.Find("ItemBuyButton").GetComponent<Button>();

        // With no payment queued, the buy grants nothing.
        buy.onClick.Invoke();
        Host.RunFrames(2);
        Assert.Equal(50, Prefs.Mythions);

        // A payment for the 500 bundle is queued, so this buy succeeds: 50 + 500 = 550.
        OnePF.OpenIAB.StandInPayNext("mythions_500");
        buy.onClick.Invoke();
        Host.RunFrames(2);
        Assert.Equal(550, Prefs.Mythions);
        AssertNoExceptions();
    }

    [Fact]
    public async Task FinishedStoryLevelBanksCurrencyUnlocksAndRewardsItsChallenge()
    {
        if (Relaunch()) return;
        // Before the level, neither the jump piece nor the smashables of the first theme are
        // unlocked.
        Assert.False(Prefs.IsTrackPieceUnlocked(LevelDecoder.TrackType.JUMP, Theme.ThemeType.JapanNature));
        Assert.False(Prefs.IsSmashableUnlocked(Theme.ThemeType.JapanNature));
        PlayStoryLevel(2, 1);
        int mythions = Prefs.Mythions, fragments = Prefs.StoryFragments;

        // She runs in her lane past the smashables and Tenglings beside it to the end piece, picking up its five mythions and a story fragment.
        Assert.True(RunClosingCards(() => PlayerRunStats.levelCompleted, 2000), "level 2-1 not completed");
        // The run ends on track 7, the end piece, with the runner stopped.
        Assert.Equal(7, PlayerController.Instance.CurrentTrack.TrackNumber);
        Assert.True(PlayerController.Instance.CurrentTrack.IsEndPiece);
        Assert.Equal(0, PlayerMovement.Instance.Speed);
        Host.RunFrames(30);
        // Thirty frames later, the five mythions are banked.
        Assert.Equal(mythions + 5, Prefs.Mythions);
        // The run's fragment and the level's first challenge, running through it, which is recorded and the next made active.
        Assert.Equal(fragments + 1 + LevelQuests.ChallengeRewards[1], Prefs.StoryFragments);
        Assert.True(LevelData.levelQuests[0][1][0].IsQuestCompleted((int)Quests.QuestID.CompleteLevel));
        Assert.Equal((int)Quests.QuestID.TiredFeet, LevelData.GetActiveChallenge(0, 1, 0).ID);
        Assert.True(RewardSystem.GetInstance().challengeCompleted);
        Assert.Equal(2, Prefs.GetUnlockedLevels(1, 2));
        // The finished level unlocks both the jump piece and the smashables that the first checks
        // found locked.
        Assert.True(Prefs.IsTrackPieceUnlocked(LevelDecoder.TrackType.JUMP, Theme.ThemeType.JapanNature));
        Assert.True(Prefs.IsSmashableUnlocked(Theme.ThemeType.JapanNature));
        // The level intro menu is open, and the reward animator is on the mythion reward.
        Assert.True(MenuManager.Instance.IsMenuEnabled(Soldevia.Menu.Type.LevelIntro));
        Assert.True(RewardSystem.GetInstance().RewardAnimator.GetBool("RewardMytheons"));
        // The player's progress is saved to the cloud.
        Parse.ParseObject saved = (await Parse.ParseObject.GetQuery(Soldevia.AnonymousClass.name).FindAsync()).Single();
        Assert.Equal(2, SimpleJSON.JSON.Parse(saved.Get<string>(Soldevia.AnonymousClass.data))["UnlockedLevels"][1][2].AsInt);

        // The reward ends in the challenge's fragments; once collected the level intro's buttons come
        // back and the level the run unlocked plays its unlock.
        Transform intro = MenuManager.Instance.GetMenu(Soldevia.Menu.Type.LevelIntro).transform;
        // The back button stays hidden until the reward is collected.
        Assert.False(intro.Find("ControlButtons/BackButton").gameObject.activeSelf);
        CollectRewardFragments();
        Assert.True(Host.RunUntil(() => intro.Find("ControlButtons/BackButton").gameObject.activeSelf, 600), "no way back");
        Assert.True(intro.Find("ControlButtons/NextLevelButton").gameObject.activeSelf);
        // Collecting clears the challenge flag and the reward HUD.
        Assert.False(RewardSystem.GetInstance().challengeCompleted);
        Assert.False(InGameGUISwitcher.Instance.GetHUDEnabled(InGameGUISwitcher.HUD.Reward));
        Transform level2 = intro.Find("LevelSelectButtons/LevelButton2");
        // The second level button plays its unlock animation and becomes selectable.
        Assert.True(level2.Find("GraphicLocked").GetComponent<Animator>().GetBool("UnlockLevel"));
        Assert.True(level2.GetComponent<Toggle>().interactable);
        // Collecting adds no fragments beyond those already counted at the finish.
        Assert.Equal(fragments + 1 + LevelQuests.ChallengeRewards[1], Prefs.StoryFragments);
        AssertNoExceptions();
    }

    [Fact]
    public void FinishingAChaptersLastLevelUnlocksItsStoryPiece()
    {
        if (Relaunch()) return;
        PlayStoryLevel(1, 3);
        // Chapter 1's first piece stays locked until its last level, 1-3, is completed.
        Assert.Equal(Prefs.StoryPieceStatus.Locked, Prefs.GetStoryPieceStatus(1, 1));

        // Up to 2400 frames are allowed for the level to finish.
        Assert.True(Host.RunUntil(() => PlayerRunStats.levelCompleted, 2400), "level 1-3 not completed");
        Host.RunFrames(5);

        // Only the chapter's first piece unlocks, and three levels now count as unlocked.
        Assert.Equal(Prefs.StoryPieceStatus.Unlocked, Prefs.GetStoryPieceStatus(1, 1));
        Assert.Equal(Prefs.StoryPieceStatus.Locked, Prefs.GetStoryPieceStatus(1, 2));
        Assert.Equal(3, Prefs.GetUnlockedLevels(1, 1));
        AssertNoExceptions();
    }

    [Fact]
    public void DailyRewardIsGivenOnceADay()
    {
        if (Relaunch()) return;
        StartGame();
        ReturnToMainMenuNextDay();
        // The balances are taken before the reward so its exact amount can be measured.
        int mythions = Prefs.Mythions, fragments = Prefs.StoryFragments;
        // George's daily reward guide shows; a tap closes it.
        Host.RunFrames(120);
        // The tap closes the guide, and the reward is then granted.
        Tap();
        Host.RunFrames(10);

        // The gains equal the daily constants, and today is stored as the collection date.
        Assert.Equal(mythions + GameSettings.DAILY_REWARD_MYTHIONS, Prefs.Mythions);
        Assert.Equal(fragments + GameSettings.DAILY_REWARD_STORYFRAGMENTS, Prefs.StoryFragments);
        Assert.Equal(System.DateTime.Today, Prefs.GetDailyRewardCollected().Date);

        // Back in the main menu the same day: nothing more.
        Camera.main.GetComponent<MainMenu>().CheckDailyReward();
        Host.RunFrames(60);
        Tap();
        Host.RunFrames(10);
        Assert.Equal(mythions + GameSettings.DAILY_REWARD_MYTHIONS, Prefs.Mythions);
        AssertNoExceptions();
    }

    /// <summary>The control under the group whose label child reads label.</summary>
    static T Labelled<T>(Transform group, string labelChild, string label) where T : Component
    {
        // Only direct children are checked, and the first with a matching label wins; a child
        // without that label child throws.
        foreach (Transform child in group)
            if (child.Find(labelChild).GetComponent<Text>().text == label) return child.GetComponent<T>();
        // When nothing matches, the test fails with the missing label in the message.
        throw new Xunit.Sdk.XunitException("no " + label);
    }

    [Fact]
    public void CheatMenuButtonsAndTogglesChangeTheProgress()
    {
        if (Relaunch()) return;
        StartGame();
        // An element is marked introduced so the reset cheat has something to clear.
        Prefs.SetElementIntroduced("Kappa");
        MenuManager.Instance.EnableMenu(Soldevia.Menu.Type.Cheats);
        Host.RunFrames(2);
        Transform menu = MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Cheats).transform;
        // Presses a cheat button found by its visible label.
        System.Action<string> press = label => Labelled<Button>(menu.Find("ButtonGroup"), "Text", label).onClick.Invoke();
        int mythions = Prefs.Mythions, fragments = Prefs.StoryFragments;

        press("Give mythions");
        press("Give story fragments");
        press("Give power ups");
        press("Unlock symbols");
        press("All infinity unlocks");
        press("Unlock Story Pieces");
        press("Unlock all levels");
        press("Reset introductions");
        // Assigning isOn raises each toggle's change event, which stores the cheat flags checked
        // below.
        Labelled<Toggle>(menu.Find("CheckBoxSection/ToggleGroup"), "Label", "Immortality").isOn = true;
        Labelled<Toggle>(menu.Find("CheckBoxSection/ToggleGroup"), "Label", "FPS display").isOn = true;

        Assert.True(Prefs.Mythions > mythions);
        Assert.True(Prefs.StoryFragments > fragments);
        // Every power-up except the free one now has a count above zero.
        Assert.All(Lists.Instance.powerUpsList.Where(i => i.id != (int)Item.ID.FREE_POWERUP), i => Assert.True(i.Count > 0));
        Assert.True(Prefs.IsSymbolUnlocked(SymbolDetection.Power.CLEAR_PATH));
        Assert.True(Prefs.IsThemeUnlocked(Theme.ThemeType.JapanDream) && Prefs.IsSmashableUnlocked(Theme.ThemeType.JapanDream));
        Assert.Equal(Prefs.StoryPieceStatus.Unlocked, Prefs.GetStoryPieceStatus(1, 7));
        Assert.Equal(6, Prefs.GetUnlockedLevels(1, 7));
        Assert.False(Prefs.IsElementIntroduced("Kappa"));
        Assert.True(Prefs.ImmortalityCheat && Prefs.ShowFPS);

        // A new player: currency, unlocks and the level challenges' progress start over.
        LevelData.levelQuests[0][0][0].NextQuest(true);
        // Resetting the preferences clears currency and unlocks, and it also clears the level
        // challenge progress.
        press("Reset playerprefs");
        Assert.Equal(0, Prefs.Mythions);
        Assert.Equal(0, Prefs.GetUnlockedLevels(1, 7));
        Assert.False(Prefs.IsSymbolUnlocked(SymbolDetection.Power.CLEAR_PATH));
        Assert.False(LevelData.levelQuests[0][0][0].IsQuestCompleted((int)Quests.QuestID.CompleteLevel));
        AssertNoExceptions();
    }

    [Fact]
    public void GlobalQuestCompletedInTheLibraryIsRewarded()
    {
        if (Relaunch()) return;
        // Jumping, running and mythions were handed out in an earlier session, 97 of the 100 jumps made then.
        Prefs.SetActiveQuest("Quest_Global_", 1, (int)Quests.QuestID.Jump);
        Prefs.SetActiveQuest("Quest_Global_", 2, (int)Quests.QuestID.RunMeters);
        Prefs.SetActiveQuest("Quest_Global_", 3, (int)Quests.QuestID.CollectMythions);
        Prefs.SetQuestProgress("Quest_Global_", (int)Quests.QuestID.Jump, 97);
        PlayStoryLevel(1, 1);
        // Three jumps, each once the distance passes another 100 units and the runner is not
        // already jumping, bring the jump count to 97 + 3 = 100.
        for (int i = 1; i <= 3; i++)
        {
            Assert.True(Host.RunUntil(() => PlayerMovement.Instance.Distance > 100 * i && !PlayerMovement.Instance.Jumping, 600));
            TouchScreen(0, 300);
        }
        Assert.True(Host.RunUntil(() => PlayerRunStats.levelCompleted, 2000), "level 1-1 not completed");
        // The run's distance, cut to whole units, is the running quest's progress shown later.
        int run = (int)PlayerMovement.Instance.Distance;
        LoadingScreen.enterToLoadingScreen("MainMenu");
        RunUntilScene("MainMenu");

        // The last social quest was handed out yesterday. The quests tab shows the jumps quest
        // completed, and its reward is collected.
        Prefs.SetQuestLastActivated("Quest_Social_", System.DateTime.Now.AddDays(-1).Day);
        int mythions = Prefs.Mythions;
        MenuManager.Instance.EnableMenu(Soldevia.Menu.Type.Library);
        Host.RunFrames(2);
        LibraryMenu library = (LibraryMenu)MenuManager.Instance.GetMenu(Soldevia.Menu.Type.Library);
        // SwitchMenu(0) shows the quests tab, and the popup accepted here carries the completed
        // quest's reward.
        library.SwitchMenu(0);
        Host.RunFrames(2);
        PressPopup("AcceptMessageButton");
        Host.RunFrames(2);
        // Mythions rise by exactly the jump quest's reward amount.
        Assert.Equal(mythions + GlobalQuests.GetInstance().GetQuestById((int)Quests.QuestID.Jump).RewardAmount, Prefs.Mythions);

        // The running and mythion quests slide up, showing the meters of the run and the mythion
        // picked up in her lane; the freed last slot waits out its cooldown.
        Quest running = GlobalQuests.GetInstance().GetQuestFromSlot(1), mythionQuest = GlobalQuests.GetInstance().GetQuestFromSlot(2);
        Assert.Equal((int)Quests.QuestID.RunMeters, running.ID);
        Assert.Equal(running.Title, library.transform.Find("QuestsMenu/Quest0/Title").GetComponent<Text>().text);
        // Progress reads as current, a dash, then target: the run's distance for running and 1
        // collected for mythions.
        Assert.Equal(run + " - " + running.TargetProgress, library.transform.Find("QuestsMenu/Quest0/Progress").GetComponent<Text>().text);
        Assert.Equal((int)Quests.QuestID.CollectMythions, mythionQuest.ID);
        Assert.Equal("1 - " + mythionQuest.TargetProgress, library.transform.Find("QuestsMenu/Quest1/Progress").GetComponent<Text>().text);
        Assert.Equal(0, GlobalQuests.GetInstance().GetQuestFromSlot(3).ID);
        // The fourth row shows the social quest in that list's first slot.
        Assert.Equal(SocialQuests.GetInstance().GetQuestFromSlot(1).Title, library.transform.Find("QuestsMenu/Quest3/Title").GetComponent<Text>().text);
        AssertNoExceptions();
    }
}
