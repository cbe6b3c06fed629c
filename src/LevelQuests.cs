/*
 * Builds and runs the challenge list for one level on top of the inherited Quests storage. The
 * constructor derives a storage prefix from the mythology, chapter and level numbers and loads the
 * completed and active IDs. It then builds all twenty-two candidate Quest objects from one shared
 * QuestData and the targets table, and copies the selected ones into quests slots 1 to 5, behind
 * the story quest in slot 0. Only activeQuestIDs[0] is used, so one challenge is active at a time,
 * and challenges unlock in selection order. CheckCompletedQuests runs the predicate mapped to the
 * active ID against PlayerRunStats, and NextQuest pays the reward and activates the next
 * challenge.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

public class LevelQuests : Quests
{
    /// <summary>
    /// Reward for each completed challenge, indexed in NextQuest by the completed count: with three
    /// challenges completed the reward is ChallengeRewards[3] = 6. The six entries match the six
    /// quests slots, so indices 0 to 5 are valid.
    /// </summary>
    public static new int[] ChallengeRewards = new int[] { 0, 2, 4, 6, 8, 10 };
    /// <summary>
    /// Declared with new, so it hides the Quests member of the same name for code that names
    /// LevelQuests.
    /// </summary>
    public static new int StoryCompleteReward = 20;

    /// <summary>
    /// Number of selected IDs that matched a candidate quest, counted in the constructor. It is
    /// compared with the completed count to decide whether another challenge is left to activate.
    /// </summary>
    public int TotalQuestCount { get; private set; }

    private int mythology;
    private int chapter;
    private int level;
    /// <summary>
    /// All twenty-two candidate challenges in a fixed order, built whether or not they are
    /// selected; the constructor picks from them by ID.
    /// </summary>
    private Quest[] possibleQuests;

    /// <summary>
    /// Maps a quest ID to the predicate that decides the quest is completed. CheckCompletedQuests
    /// invokes the entry for the active ID, so every ID that can become active needs an entry here,
    /// or the lookup throws KeyNotFoundException. The story quest's ID 0 equals Quest.NO_QUEST, and
    /// CheckCompletedQuests returns on that value before the lookup.
    /// </summary>
    private Dictionary<int, Func<bool>> questCompleteCheckFunctions;
    /// <summary>
    /// Failure predicates exist only for the five challenges that ask the player to avoid
    /// something. While a failure predicate holds, the matching completion predicate is false.
    /// </summary>
    private Dictionary<int, Func<bool>> questFailedCheckFunctions;

    /// <summary>
    /// Preconditions: targets must contain every QuestID read below, selected or not, because the
    /// Dictionary indexer throws KeyNotFoundException on a missing key. selectedLevelQuests may
    /// match at most five candidates.
    /// </summary>
    public LevelQuests(string levelCompleteQuestName, int mythology, int chapter, int level, QuestID[] selectedLevelQuests, Dictionary<QuestID, int> targets)
    {
        this.mythology = mythology;
        this.chapter = chapter;
        this.level = level;

        // For example: LevelQuests_M1G3L2_
        prefix = "LevelQuests_M" + this.mythology.ToString() + "G" + this.chapter.ToString() + "L" + this.level.ToString() + "_";

        // Only index 0 of activeQuestIDs is read or written in this class.
        activeSlotsAtOnce = 1;

        // Both arrays are loaded before any quest is built, because each QuestData.active below
        // comes from activeQuestIDs, and the completed count chooses the next challenge at the
        // end.
        completedQuestIDs = GetCompletedQuestIDs();
        activeQuestIDs = GetActiveQuestIDs();

        // Add functions to check possible level quest completions
        questCompleteCheckFunctions = new Dictionary<int, Func<bool>>();
        // Add throws ArgumentException on a repeated key, so each QuestID can be registered only
        // once.
        questCompleteCheckFunctions.Add((int)QuestID.CompleteLevel, CheckLevelComplete);
        questCompleteCheckFunctions.Add((int)QuestID.GathererOfStories, CheckGathererOfStories);
        questCompleteCheckFunctions.Add((int)QuestID.BreakingThrough, CheckBreakingThrough);
        questCompleteCheckFunctions.Add((int)QuestID.PowerLevelIncreased, CheckPowerLevelIncreased);
        questCompleteCheckFunctions.Add((int)QuestID.PathOfPeace, CheckPathOfPeace);
        questCompleteCheckFunctions.Add((int)QuestID.TiredFeet, CheckTiredFeet);
        questCompleteCheckFunctions.Add((int)QuestID.SingleMinded, CheckSingleMinded);
        questCompleteCheckFunctions.Add((int)QuestID.NoBoosters, CheckNoBoosters);
        questCompleteCheckFunctions.Add((int)QuestID.Pauper, CheckPauper);
        questCompleteCheckFunctions.Add((int)QuestID.UtilityBelt, CheckUtilityBelt);
        questCompleteCheckFunctions.Add((int)QuestID.ZigZag, CheckZigZag);
        questCompleteCheckFunctions.Add((int)QuestID.Bouncy, CheckBouncy);
        // JuniorGatherer and MasterGatherer reuse CheckGathererOfStories. That predicate compares
        // against the active quest's own TargetProgress, so each challenge keeps its own
        // percentage.
        questCompleteCheckFunctions.Add((int)QuestID.JuniorGatherer, CheckGathererOfStories);
        questCompleteCheckFunctions.Add((int)QuestID.MasterGatherer, CheckGathererOfStories);
        questCompleteCheckFunctions.Add((int)QuestID.TheShield, CheckTheShield);
        questCompleteCheckFunctions.Add((int)QuestID.TheLeaf, CheckTheLeaf);
        questCompleteCheckFunctions.Add((int)QuestID.TheSpiral, CheckTheSpiral);
        questCompleteCheckFunctions.Add((int)QuestID.Flashfreeze, CheckFlashfreeze);
        questCompleteCheckFunctions.Add((int)QuestID.WingedLeap, CheckWingedLeap);
        questCompleteCheckFunctions.Add((int)QuestID.Ghostform, CheckGhostform);
        questCompleteCheckFunctions.Add((int)QuestID.MythionMagnet, CheckMythionMagnet);
        questCompleteCheckFunctions.Add((int)QuestID.CollectTokens, CheckCollectTokens);

        // Add functions to check possible level quest failures
        questFailedCheckFunctions = new Dictionary<int, Func<bool>>();
        questFailedCheckFunctions.Add((int)QuestID.PathOfPeace, CheckFailedPathOfPeace);
        questFailedCheckFunctions.Add((int)QuestID.TiredFeet, CheckFailedTiredFeet);
        questFailedCheckFunctions.Add((int)QuestID.SingleMinded, CheckFailedSingleMinded);
        questFailedCheckFunctions.Add((int)QuestID.NoBoosters, CheckFailedNoBoosters);
        questFailedCheckFunctions.Add((int)QuestID.Pauper, CheckFailedPauper);

        // Make sure the possibleQuests size matches the number of possible different level quests
        possibleQuests = new Quest[22];

        // Create all possible quest instances and store them
        QuestData questData;
        // One QuestData is refilled for every quest, which works because the Quest constructor
        // copies each field into its own properties. prefix is set only for the story quest and
        // carries over to all the candidates that follow.
        questData = new QuestData();
        int questIndex = 1; //Start at 1 because 0th quest is the story quest gatherer

        // Slot 0 holds the story quest and slots 1 to 5 hold the selected challenges in selection
        // order; slots left unfilled stay null.
        quests = new Quest[6];

        //Quest for story
        questData.title = "";
        questData.description = "All the challenges for this location completed!";
        questData.targetNumber = 10000000;
        // ID 0 is the same value as Quest.NO_QUEST.
        questData.id = 0;
        questData.active = activeQuestIDs.Contains(questData.id);
        questData.rewardType = RewardSystem.RewardType.StoryFragment;
        questData.rewardAmount = 0;
        questData.prefix = prefix;

        quests[0] = new Quest(questData);

        //Level quest 1
        questData.title = levelCompleteQuestName;
        questData.description = "Run through the location";
        questData.targetNumber = targets[QuestID.CompleteLevel];
        questData.id = (int)QuestID.CompleteLevel;
        questData.active = activeQuestIDs.Contains(questData.id);
        questData.rewardType = RewardSystem.RewardType.StoryFragment;
        questData.rewardAmount = 5;

        // Candidate positions are fixed by this code: slot 0 is CompleteLevel, slot 1 is
        // GathererOfStories, and so on. Matching later goes by ID, so these positions do not
        // affect the unlock order.
        possibleQuests[0] = new Quest(questData);

        //Level quest 2
        questData.title = targets[QuestID.GathererOfStories] > 50 ? "Master" : "Junior Gatherer";
        questData.description = "Collect at least " + targets[QuestID.GathererOfStories] + "% of the Mythions.";
        questData.targetNumber = targets[QuestID.GathererOfStories];
        questData.id = (int)QuestID.GathererOfStories;
        questData.active = activeQuestIDs.Contains(questData.id);
        questData.rewardType = RewardSystem.RewardType.StoryFragment;
        questData.rewardAmount = 5;

        possibleQuests[1] = new Quest(questData);

        //Level quest 3
        questData.title = "Breaking Through";
        questData.description = "Knock out at least " + targets[QuestID.BreakingThrough] + " enemies during a single run.";
        questData.targetNumber = targets[QuestID.BreakingThrough];
        questData.id = (int)QuestID.BreakingThrough;
        questData.active = activeQuestIDs.Contains(questData.id);
        questData.rewardType = RewardSystem.RewardType.StoryFragment;
        questData.rewardAmount = 5;

        possibleQuests[2] = new Quest(questData);

        //Level quest 4
        questData.title = "Power Level Increased!";
        questData.description = "Collect " + targets[QuestID.PowerLevelIncreased] + " minor charms during a single run.";
        questData.targetNumber = targets[QuestID.PowerLevelIncreased];
        questData.id = (int)QuestID.PowerLevelIncreased;
        questData.active = activeQuestIDs.Contains(questData.id);
        questData.rewardType = RewardSystem.RewardType.StoryFragment;
        questData.rewardAmount = 5;

        possibleQuests[3] = new Quest(questData);

        //Level quest 5
        questData.title = "Path of Peace";
        questData.description = "Run through the location without knocking out any enemies.";
        questData.targetNumber = targets[QuestID.PathOfPeace];
        questData.id = (int)QuestID.PathOfPeace;
        questData.active = activeQuestIDs.Contains(questData.id);
        questData.rewardType = RewardSystem.RewardType.StoryFragment;
        questData.rewardAmount = 5;

        possibleQuests[4] = new Quest(questData);

        //Level quest 6
        questData.title = "Tired Feet";
        questData.description = "Run through the location without jumping more than " + targets[QuestID.TiredFeet] + " times.";
        questData.targetNumber = targets[QuestID.TiredFeet];
        questData.id = (int)QuestID.TiredFeet;
        questData.active = activeQuestIDs.Contains(questData.id);
        questData.rewardType = RewardSystem.RewardType.StoryFragment;
        questData.rewardAmount = 5;

        possibleQuests[5] = new Quest(questData);

        //Level quest 7
        questData.title = "Single Minded";
        questData.description = "Run through the location without changing lanes more than " + targets[QuestID.SingleMinded] + " times.";
        questData.targetNumber = targets[QuestID.SingleMinded];
        questData.id = (int)QuestID.SingleMinded;
        questData.active = activeQuestIDs.Contains(questData.id);
        questData.rewardType = RewardSystem.RewardType.StoryFragment;
        questData.rewardAmount = 5;

        possibleQuests[6] = new Quest(questData);

        //Level quest 8
        questData.title = "We Don't Need No Stinking Boosters!";
        questData.description = "Run through the location without using any charms.";
        questData.targetNumber = targets[QuestID.NoBoosters];
        questData.id = (int)QuestID.NoBoosters;
        questData.active = activeQuestIDs.Contains(questData.id);
        questData.rewardType = RewardSystem.RewardType.StoryFragment;
        questData.rewardAmount = 5;

        possibleQuests[7] = new Quest(questData);

        //Level quest 9
        questData.title = "Pauper";
        questData.description = "Run through the location without collecting any Mythions.";
        questData.targetNumber = targets[QuestID.Pauper];
        questData.id = (int)QuestID.Pauper;
        questData.active = activeQuestIDs.Contains(questData.id);
        questData.rewardType = RewardSystem.RewardType.StoryFragment;
        questData.rewardAmount = 5;

        possibleQuests[8] = new Quest(questData);

        //Level quest 10
        questData.title = "This Is My Utility Belt";
        questData.description = "Use an adventure power symbol " + targets[QuestID.UtilityBelt] + " times in a single run.";
        questData.targetNumber = targets[QuestID.UtilityBelt];
        questData.id = (int)QuestID.UtilityBelt;
        questData.active = activeQuestIDs.Contains(questData.id);
        questData.rewardType = RewardSystem.RewardType.StoryFragment;
        questData.rewardAmount = 5;

        possibleQuests[9] = new Quest(questData);

        //Level quest 11
        questData.title = "Zig Zag";
        questData.description = "Run through the location while changing lanes at least " + targets[QuestID.ZigZag] + " times during a single run.";
        questData.targetNumber = targets[QuestID.ZigZag];
        questData.id = (int)QuestID.ZigZag;
        questData.active = activeQuestIDs.Contains(questData.id);
        questData.rewardType = RewardSystem.RewardType.StoryFragment;
        questData.rewardAmount = 5;

        possibleQuests[10] = new Quest(questData);

        //Level quest 12
        questData.title = "Bouncy";
        questData.description = "Run through the location while jumping at least " + targets[QuestID.Bouncy] + " times during a single run.";
        questData.targetNumber = targets[QuestID.Bouncy];
        questData.id = (int)QuestID.Bouncy;
        questData.active = activeQuestIDs.Contains(questData.id);
        questData.rewardType = RewardSystem.RewardType.StoryFragment;
        questData.rewardAmount = 5;

        possibleQuests[11] = new Quest(questData);

        //Level quest 13
        questData.title = "Junior Gatherer";
        questData.description = "Collect at least " + targets[QuestID.JuniorGatherer] + "% of the Mythions.";
        questData.targetNumber = targets[QuestID.JuniorGatherer];
        questData.id = (int)QuestID.JuniorGatherer;
        questData.active = activeQuestIDs.Contains(questData.id);
        questData.rewardType = RewardSystem.RewardType.StoryFragment;
        questData.rewardAmount = 5;

        possibleQuests[12] = new Quest(questData);

        //Level quest 14
        questData.title = "Master Gatherer";
        int gatheringPercentageMasterGatherer = targets[QuestID.MasterGatherer];
        // The words "at least " are dropped only when the target is 100 or more. A target of 100
        // gives "Collect 100% of the Mythions.", and 80 gives "Collect at least 80% of the
        // Mythions.".
        questData.description = "Collect " + (gatheringPercentageMasterGatherer < 100 ? "at least " : string.Empty) + gatheringPercentageMasterGatherer + "% of the Mythions.";
        questData.targetNumber = targets[QuestID.MasterGatherer];
        questData.id = (int)QuestID.MasterGatherer;
        questData.active = activeQuestIDs.Contains(questData.id);
        questData.rewardType = RewardSystem.RewardType.StoryFragment;
        questData.rewardAmount = 5;

        possibleQuests[13] = new Quest(questData);

        //Level quest 15: The Shield
        questData.title = "The Shield";
        questData.description = "Use the Shield symbol power at least " + targets[QuestID.TheShield] + " times during a single run.";
        questData.targetNumber = targets[QuestID.TheShield];
        questData.id = (int)QuestID.TheShield;
        questData.active = activeQuestIDs.Contains(questData.id);
        questData.rewardType = RewardSystem.RewardType.StoryFragment;
        questData.rewardAmount = 5;

        possibleQuests[14] = new Quest(questData);

        //Level quest 16: The Leaf in the Wind
        questData.title = "The Leaf In The Wind";
        questData.description = "Use the Leaf in the Wind symbol power at least " + targets[QuestID.TheLeaf] + " times during a single run.";
        questData.targetNumber = targets[QuestID.TheLeaf];
        questData.id = (int)QuestID.TheLeaf;
        questData.active = activeQuestIDs.Contains(questData.id);
        questData.rewardType = RewardSystem.RewardType.StoryFragment;
        questData.rewardAmount = 5;

        possibleQuests[15] = new Quest(questData);

        //Level quest 17: The Great Spiral
        questData.title = "The Great Spiral";
        questData.description = "Use the Great Spiral symbol power " + targets[QuestID.TheSpiral] + " times during a single run.";
        questData.targetNumber = targets[QuestID.TheSpiral];
        questData.id = (int)QuestID.TheSpiral;
        questData.active = activeQuestIDs.Contains(questData.id);
        questData.rewardType = RewardSystem.RewardType.StoryFragment;
        questData.rewardAmount = 5;

        possibleQuests[16] = new Quest(questData);

        //Level quest 18: The Flashfreeze
        questData.title = "The Flashfreeze";
        questData.description = "Use the Flashfreeze charm at least " + targets[QuestID.Flashfreeze] + " times during a single run.";
        questData.targetNumber = targets[QuestID.Flashfreeze];
        questData.id = (int)QuestID.Flashfreeze;
        questData.active = activeQuestIDs.Contains(questData.id);
        questData.rewardType = RewardSystem.RewardType.StoryFragment;
        questData.rewardAmount = 5;

        possibleQuests[17] = new Quest(questData);

        //Level quest 19: The Ghostform
        questData.title = "The Ghostform";
        questData.description = "Use the Ghostform charm at least " + targets[QuestID.Ghostform] + " times during a single run.";
        questData.targetNumber = targets[QuestID.Ghostform];
        questData.id = (int)QuestID.Ghostform;
        questData.active = activeQuestIDs.Contains(questData.id);
        questData.rewardType = RewardSystem.RewardType.StoryFragment;
        questData.rewardAmount = 5;

        possibleQuests[18] = new Quest(questData);

        //Level quest 20: The Winged Leap
        questData.title = "The Winged Leap";
        questData.description = "Use the Winged Leap charm at least " + targets[QuestID.WingedLeap] + " times during a single run.";
        questData.targetNumber = targets[QuestID.WingedLeap];
        questData.id = (int)QuestID.WingedLeap;
        questData.active = activeQuestIDs.Contains(questData.id);
        questData.rewardType = RewardSystem.RewardType.StoryFragment;
        questData.rewardAmount = 5;

        possibleQuests[19] = new Quest(questData);

        //Level quest 21: The Mythion Magnet
        questData.title = "The Mythion Magnet";
        questData.description = "Use the Mythion Magnet charm at least " + targets[QuestID.MythionMagnet] + " times during a single run.";
        questData.targetNumber = targets[QuestID.MythionMagnet];
        questData.id = (int)QuestID.MythionMagnet;
        questData.active = activeQuestIDs.Contains(questData.id);
        questData.rewardType = RewardSystem.RewardType.StoryFragment;
        questData.rewardAmount = 5;

        possibleQuests[20] = new Quest(questData);

        // Level quest 22: Collect Tokens
        questData.title = "The Artifact Collector";
        questData.description = "Collect " + targets[QuestID.CollectTokens] + " artifacts from the location.";
        questData.targetNumber = targets[QuestID.CollectTokens];
        questData.id = (int)QuestID.CollectTokens;
        questData.active = activeQuestIDs.Contains(questData.id);
        questData.rewardType = RewardSystem.RewardType.StoryFragment;
        questData.rewardAmount = 5;

        possibleQuests[21] = new Quest(questData);

        // Counts only the selected IDs that find a candidate quest.
        TotalQuestCount = 0;

        // Get the active quests
        for (int i = 0; i < selectedLevelQuests.Length; ++i)
        {
            // Each selected ID is compared with every candidate. An ID with no candidate is
            // skipped and gets neither a slot nor a count. An ID listed twice fills two slots and
            // counts twice.
            for (int j = 0; j < possibleQuests.Length; ++j)
            {
                if ((int)selectedLevelQuests[i] == possibleQuests[j].ID)
                {
                    TotalQuestCount++;
                    // questIndex starts at 1, so the first match lands after the story quest. A
                    // sixth match would index past the six-slot array and throw
                    // IndexOutOfRangeException.
                    quests[questIndex++] = possibleQuests[j];
                }
            }
        }

        // Activates the challenge after the completed ones. For example, with two of four
        // completed, quests[3] becomes active. When all are completed, nothing is activated here.
        if (completedQuestIDs.Length < TotalQuestCount)
            ActivateNewQuest();
    }


    /// <summary>
    /// Tests the single active challenge against the current run stats. It returns at once when the
    /// slot holds NO_QUEST, which also covers the story quest's ID 0. Otherwise the mapped
    /// predicate decides, and a true result sends the analytic event and advances through NextQuest
    /// with the reward paid.
    /// </summary>
    public void CheckCompletedQuests()
    {
        if (activeQuestIDs[0] == Quest.NO_QUEST)
            return;

        bool state = questCompleteCheckFunctions[activeQuestIDs[0]].Invoke();

        if (state)
        {
            AnalyticsManager.Instance.SendAnalytic("ChallengeCompleted", "chapter", "level", PlayerRunStats.chapter, PlayerRunStats.level);
            NextQuest(false);
        }
    }

    /// <summary>
    /// Passing true marks the active challenge completed and advances without paying a reward or
    /// setting challengeCompleted. Passing false, as CheckCompletedQuests does, also pays the
    /// reward.
    /// </summary>
    public void NextQuest(bool onlySetQuest = false)
    {
        // This call must come before the reward lines, which read completedQuestIDs.Length as it
        // stands after it. It must also come before the slot is cleared, because it takes the ID
        // from that slot.
        SetQuestCompleted(activeQuestIDs[0]);

        if (!onlySetQuest)
        {
            // One ChallengeRewards entry sets both the paid amount and the particle count, so the
            // fragments shown match the reward. For example, a count of 2 pays 4 and shows 4
            // particles.
            GetQuestById(activeQuestIDs[0]).RewardAmount = ChallengeRewards[completedQuestIDs.Length];
            ParticlePlayground.PlaygroundParticlesC.SetParticleCount(RewardSystem.GetInstance().StoryFragmentParticles, ChallengeRewards[completedQuestIDs.Length]);
            // GiveReward pays RewardType and RewardAmount through RewardSystem, so RewardAmount
            // has to be set first, as the line above does.
            GetQuestById(activeQuestIDs[0]).GiveReward(0);

            RewardSystem.GetInstance().challengeCompleted = true;
        }

        // The slot is cleared only after GetQuestById has used the ID. Clearing it earlier would
        // make the lookups above search for NO_QUEST.
        activeQuestIDs[0] = Quest.NO_QUEST;

        // If challenges remain, the next one in selection order becomes active. Otherwise the slot
        // is set to NO_QUEST, so CheckCompletedQuests returns early from then on.
        if (completedQuestIDs.Length < TotalQuestCount)
            ActivateNewQuest();
        else
            SetQuestActive(Quest.NO_QUEST);
    }

    public bool IsQuestCompleted(int ID)
    {
        return completedQuestIDs.Contains(ID);
    }

    /// <summary>
    /// Index 0 returns the story quest. An out-of-range index returns null, and so does an in-range
    /// slot past TotalQuestCount, because those slots were never filled.
    /// </summary>
    public Quest GetQuestByIndex(int index)
    {
        if (index < 0 || index >= quests.Length)
            return null;

        return quests[index];
    }

    /// <summary>
    /// Picks the challenge by position, not by ID: with n completed it activates quests[n + 1], so
    /// challenges unlock in the order they were selected. Callers first check
    /// completedQuestIDs.Length &lt; TotalQuestCount, which keeps n + 1 inside the filled slots.
    /// </summary>
    protected void ActivateNewQuest()
    {
        SetQuestActive(quests[completedQuestIDs.Length + 1].ID);
    }

    /// <summary>
    /// Makes the same choice as the end of NextQuest, but the current challenge is dropped without
    /// being marked completed or rewarded.
    /// </summary>
    public void ActivateNewQuestManually()
    {
        activeQuestIDs[0] = Quest.NO_QUEST;

        if (completedQuestIDs.Length < TotalQuestCount)
            ActivateNewQuest();
        else
            SetQuestActive(Quest.NO_QUEST);
    }

    /// <summary>
    /// Reloads the cached completed IDs. The reward index, IsQuestCompleted and the choice of the
    /// next challenge all read this cache, so they see old data until it is refreshed.
    /// </summary>
    public void UpdateCompletedQuests()
    {
        completedQuestIDs = GetCompletedQuestIDs();
    }


    #region Challenge Checks

    /// <summary>
    /// Always true, so a CompleteLevel challenge completes on the first CheckCompletedQuests call
    /// while it is active.
    /// </summary>
    private bool CheckLevelComplete()
    {
        return true;
    }

    /// <summary>
    /// Computes the floored percentage of spawned Mythions collected, out of the first entry of
    /// totalSpawnedCollectables. For example, 37 of 50 gives 74, which passes a target of 70. The
    /// scene needs an object tagged LevelConstructor that carries a CollectableSpawner; otherwise a
    /// NullReferenceException is thrown.
    /// </summary>
    private bool CheckGathererOfStories()
    {
        GameObject mythionParent = GameObject.FindGameObjectWithTag("LevelConstructor");
        CollectableSpawner cs = mythionParent.GetComponent<CollectableSpawner>();

        int totalCollectables = cs.totalSpawnedCollectables[0];
        int percentage = Mathf.FloorToInt(((float)PlayerRunStats.spawnedMythionsCollected / (float)totalCollectables) * 100);

        return percentage >= GetQuestById(activeQuestIDs[0]).TargetProgress;
    }

    private bool CheckBreakingThrough()
    {
        return PlayerRunStats.EnemiesDestroyed >= GetQuestById(activeQuestIDs[0]).TargetProgress;
    }

    /// <summary>
    /// Sums every entry of collectedPowerUps. For example, {2, 1, 0} gives 3, which meets a target
    /// of 3.
    /// </summary>
    private bool CheckPowerLevelIncreased()
    {
        int powerUpCount = 0;

        foreach (int i in PlayerRunStats.collectedPowerUps)
            powerUpCount += i;

        return powerUpCount >= GetQuestById(activeQuestIDs[0]).TargetProgress;
    }

    /// <summary>
    /// Completes only on an exact match with the target, so knocking out more enemies than the
    /// target can never complete it; CheckFailedPathOfPeace reports that case.
    /// </summary>
    private bool CheckPathOfPeace()
    {
        return PlayerRunStats.EnemiesDestroyed == GetQuestById(activeQuestIDs[0]).TargetProgress;
    }

    private bool CheckFailedPathOfPeace()
    {
        return PlayerRunStats.EnemiesDestroyed > GetQuestById(activeQuestIDs[0]).TargetProgress;
    }

    /// <summary>
    /// Completion and failure are exact complements on Jumps: with a target of 5, five jumps
    /// complete the challenge and six fail it. CheckBouncy reads the same counter with the opposite
    /// bound.
    /// </summary>
    private bool CheckTiredFeet()
    {
        return PlayerRunStats.Jumps <= GetQuestById(activeQuestIDs[0]).TargetProgress;
    }

    private bool CheckFailedTiredFeet()
    {
        return PlayerRunStats.Jumps > GetQuestById(activeQuestIDs[0]).TargetProgress;
    }

    /// <summary>
    /// Uses the same counter as CheckZigZag but bounded from above. With a target of 3, three lane
    /// changes complete this challenge and four fail it.
    /// </summary>
    private bool CheckSingleMinded()
    {
        return PlayerRunStats.LaneChanges <= GetQuestById(activeQuestIDs[0]).TargetProgress;
    }

    private bool CheckFailedSingleMinded()
    {
        return PlayerRunStats.LaneChanges > GetQuestById(activeQuestIDs[0]).TargetProgress;
    }

    /// <summary>
    /// Requires both that the collected charm total equals the target and that no charm was used in
    /// the run. A total below the target with no use counts as neither completed nor failed.
    /// </summary>
    private bool CheckNoBoosters()
    {
        int powerUpCount = 0;

        foreach (int i in PlayerRunStats.collectedPowerUps)
            powerUpCount += i;

        return powerUpCount == GetQuestById(activeQuestIDs[0]).TargetProgress && PlayerRunStats.PowerUpUseAmount == 0;
    }

    /// <summary>
    /// Fails as soon as the collected total passes the target or any charm is used, for example a
    /// single use with nothing collected.
    /// </summary>
    private bool CheckFailedNoBoosters()
    {
        int powerUpCount = 0;

        foreach (int i in PlayerRunStats.collectedPowerUps)
            powerUpCount += i;

        return powerUpCount > GetQuestById(activeQuestIDs[0]).TargetProgress || PlayerRunStats.PowerUpUseAmount > 0;
    }

    /// <summary>
    /// Besides an exact Mythion count, this requires activeChallengeFailed to be false, so a run
    /// already marked failed cannot complete the challenge.
    /// </summary>
    private bool CheckPauper()
    {
        return PlayerRunStats.CollectedMythions == GetQuestById(activeQuestIDs[0]).TargetProgress && !PlayerRunStats.activeChallengeFailed;
    }

    private bool CheckFailedPauper()
    {
        return PlayerRunStats.CollectedMythions > GetQuestById(activeQuestIDs[0]).TargetProgress;
    }

    /// <summary>
    /// Sums the entries of drawnShapes[2]; the challenge completes once that total reaches the
    /// target.
    /// </summary>
    private bool CheckUtilityBelt()
    {
        int symbolPowerUseAmount = 0;

        foreach (int i in PlayerRunStats.drawnShapes[2])
            symbolPowerUseAmount += i;

        return symbolPowerUseAmount >= GetQuestById(activeQuestIDs[0]).TargetProgress;
    }

    private bool CheckZigZag()
    {
        return PlayerRunStats.LaneChanges >= GetQuestById(activeQuestIDs[0]).TargetProgress;
    }

    private bool CheckBouncy()
    {
        return PlayerRunStats.Jumps >= GetQuestById(activeQuestIDs[0]).TargetProgress;
    }

    /// <summary>
    /// Each symbol-power challenge reads one fixed slot of activatedSymbolPowers: slot 1 here, slot
    /// 2 in CheckTheLeaf and slot 3 in CheckTheSpiral.
    /// </summary>
    private bool CheckTheShield()
    {
        int shieldCount = PlayerRunStats.activatedSymbolPowers[1];

        return shieldCount >= GetQuestById(activeQuestIDs[0]).TargetProgress;
    }

    private bool CheckTheLeaf()
    {
        int leafCount = PlayerRunStats.activatedSymbolPowers[2];

        return leafCount >= GetQuestById(activeQuestIDs[0]).TargetProgress;
    }

    private bool CheckTheSpiral()
    {
        int spiralCount = PlayerRunStats.activatedSymbolPowers[3];

        return spiralCount >= GetQuestById(activeQuestIDs[0]).TargetProgress;
    }

    /// <summary>
    /// PowerUpUseAmount is a single total for the run, so this check also requires the power-up
    /// returned by GetActivePowerUp to be Flashfreeze. The Ghostform, Winged Leap and Mythion
    /// Magnet checks below follow the same pattern, each with its own item ID.
    /// </summary>
    private bool CheckFlashfreeze()
    {
        return PlayerRunStats.PowerUpUseAmount >= GetQuestById(activeQuestIDs[0]).TargetProgress && Soldevia.PlayerPrefs.GetActivePowerUp().id == (int)Item.ID.FLASHFREEZE;
    }

    private bool CheckGhostform()
    {
        return PlayerRunStats.PowerUpUseAmount >= GetQuestById(activeQuestIDs[0]).TargetProgress && Soldevia.PlayerPrefs.GetActivePowerUp().id == (int)Item.ID.GHOSTFORM;
    }

    private bool CheckWingedLeap()
    {
        return PlayerRunStats.PowerUpUseAmount >= GetQuestById(activeQuestIDs[0]).TargetProgress && Soldevia.PlayerPrefs.GetActivePowerUp().id == (int)Item.ID.WINGEDLEAP;
    }

    private bool CheckMythionMagnet()
    {
        return PlayerRunStats.PowerUpUseAmount >= GetQuestById(activeQuestIDs[0]).TargetProgress && Soldevia.PlayerPrefs.GetActivePowerUp().id == (int)Item.ID.MYTHION_MAGNET;
    }

    /// <summary>
    /// Completes once the run's collectedTokens count reaches or passes the target.
    /// </summary>
    private bool CheckCollectTokens()
    {
        return PlayerRunStats.collectedTokens >= GetQuestById(activeQuestIDs[0]).TargetProgress;
    }

    #endregion
}
