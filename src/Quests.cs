using UnityEngine;
using System;
using System.Linq;
using Soldevia;
using PlayerPrefs = Soldevia.PlayerPrefs;

/// <summary>
/// This class handles the quest (daily quest and social quest) activation, progression and completion. 
/// There are three slots of which the last one activates certain time after the previous two are completed.
/// There can be 1 or more quests active at once, quests are distinguished by the prefix in PlayerPrefs.
/// </summary>
public abstract class Quests {
    /// <summary>
    /// regular prefix is 'Quest_Daily' other quest types may have their own prefix
    /// </summary>
    public string prefix;
    /// <summary>
    /// currently active quests indexed 0, [1]:cooldown 1, [2]:cooldown 2, [3]:cooldown 3
    /// See PlayerPrefs.GetActiveQuest(prefix, position)
    /// </summary>
    protected int[] activeQuestIDs; // array of active quests, 
    /// <summary>
    /// how many quest slots are active simultaneously
    /// </summary>
    protected int activeSlotsAtOnce;
    /// <summary>
    /// minutes of cooldown after completing all three quest slots
    /// </summary>
    public int minMinutesSinceLastQuest = 5;
    /// <summary>
    /// All quests completed
    /// </summary>
    protected int[] completedQuestIDs;
    /// <summary>
    /// Holds all the quests regardless of them being active or not. Each type of quest has their own prefix and own list of quests. <see cref="quests"/>
    /// </summary>
    protected Quest[] quests;   

    /// <summary>
    /// Snapshot of one quest's settings, filled field by field and passed to the Quest constructor;
    /// being a struct, one instance can be reused for each quest.
    /// </summary>
    public struct QuestData
    {
        public bool active;
        public int targetNumber;
        public int id;
        public string title;
        public string description;
        public string prefix;
        public RewardSystem.RewardType rewardType;
        public int rewardAmount;
    }

    /// <summary>
    /// Returns the active quest IDs stored in playerprefs
    /// </summary>
    public int[] GetActiveQuestIDs()
    {
        // Length comes from activeSlotsAtOnce, so that field must be set before this is called;
        // with 1 slot this reads only slot 1.
        int[] activeQuestIDs = new int[activeSlotsAtOnce];
        // slots start from 1
        for (int i = 1; i <= activeQuestIDs.Length; i++)
        {
            // Array index is one below the slot number: index 0 holds slot 1.
            activeQuestIDs[i - 1] = PlayerPrefs.GetActiveQuest(prefix, i);
        }

        return activeQuestIDs;
    }

    /// <summary>
    /// set quest as active and save to playerprefs
    /// </summary>
    protected void SetQuestActive(int id)
    {
        int index = 0;
        foreach (int questID in activeQuestIDs)
        {
            // An ID of 0 marks a free slot, so only the first free slot gets the new ID; if none
            // is free the ID is dropped but the slots are still saved.
            if (questID.Equals(0))
            {
                activeQuestIDs[index] = id;
                Quest quest = GetQuestById(id);
                quest.Active = true;
                break;
            }
            index++;
        }
        SaveActiveQuestIDs();
    }

    /// <summary>
    /// Saves active quests to playerprefs. In the run process completed quest are stored in slots 1 and 2, while cooldown for them is stored in slots 2 and 3.
    /// i.e. Completed quests in slot 1 and 2, cooldowns in slot 2 and 3. When cooldown ends the quests are in slots 1 and 2 again. This is different with social 
    /// quests however. All quests are in slot 1 and no cooldown.
    /// </summary>
    protected void SaveActiveQuestIDs()
    {
        // Slot numbers in PlayerPrefs start at 1, one above the array index.
        int index = 1;

        foreach (int questID in activeQuestIDs)
        {
            PlayerPrefs.SetActiveQuest(prefix, index, questID);
            index++;
        }

        // Only social quests record the day of the month, which CheckFreeQuestSlots compares to
        // decide whether the slot is refilled that day.
        if (this.GetType() == typeof(SocialQuests))
        {
            int day = DateTime.Now.Day;
            PlayerPrefs.SetQuestLastActivated(prefix, day);
        }
    }

    /// <summary>
    /// Gets the completed quest IDs from playerprefs
    /// </summary>
    protected int[] GetCompletedQuestIDs()
    {
        return PlayerPrefs.GetCompletedQuests(prefix);
    }

    /// <summary>
    /// adds questID to the list of completed quests and saves to playerprefs.
    /// </summary>
    protected void SetQuestCompleted(int questID)
    {
        // Grows the array by one on every completion, so a quest completed twice appears twice in
        // the saved list.
        int[] temp = new int[completedQuestIDs.Length + 1];
        for (int i = 0; i < completedQuestIDs.Length; i++)
        {
            temp[i] = completedQuestIDs[i];
        }
        temp[temp.Length - 1] = questID;
        completedQuestIDs = temp;
        PlayerPrefs.SetCompletedQuests(prefix, completedQuestIDs);
        GetQuestById(questID).Active = false;
    }

    /// <summary>
    /// The ID for all the quests in the game
    /// </summary>
    public enum QuestID
    {
        Jump = 1,
        Die = 2,
        CollectMythions = 3,
        RunMeters = 4,
        AdventureSymbol = 5,
        KnockoutEnemies = 6,
        ShieldMastery = 7,
        LeafMastery = 8,
        SpiralMastery = 9,
        MinorPowerUp = 10,
        MajorPowerUp = 11,
        GreatSpiral = 12,
        InviteFriend = 13,
        ShareScore = 14,
        ShareStory = 15,
        GradeGame = 16,
        TwitterTime = 17,
        CompleteLevel = 18,
        GathererOfStories = 19,
        BreakingThrough = 20,
        PowerLevelIncreased = 21,
        PathOfPeace = 22,
        TiredFeet = 23,
        SingleMinded = 24,
        NoBoosters = 25,
        Pauper = 26,
        UtilityBelt = 27,
        ZigZag = 28,
        Bouncy = 29,
        JuniorGatherer = 30,
        MasterGatherer = 31,
        TheShield = 32,
        TheLeaf = 33,
        TheSpiral = 34,
        Flashfreeze = 35,
        WingedLeap = 36,
        Ghostform = 37,
        MythionMagnet = 38,
        CollectTokens = 39,
    }
    /// <summary>
    /// Gets the quest object by its ID
    /// </summary>
    public Quest GetQuestById(int id)
    {
        // Returns null when no quest has this ID; callers that dereference the result need the ID
        // to exist.
        Quest quest = null;
        foreach (Quest q in quests)
        {
            if (q == null)
            {
                continue;
            }
            if (q.ID.Equals(id))
            {
                quest = q;
                break;
            }
        }
        return quest;
    }
    /// <summary>
    /// returns the element index of the quest
    /// </summary>
    public int GetQuestIndexById(int id)
    {
        // Unlike GetQuestById, a null entry here throws rather than being skipped.
        for (int i = 0; i < quests.Length; i++)
        {
            if (quests[i].ID.Equals(id))
            {
                return i;
            }
        }
        return -1;
    }
    /// <summary>
    /// gets the total quest count for that particular quest type
    /// </summary>
    public int GetQuestCount()
    {
        return quests.Length;
    }
    /// <summary>
    /// gets the quest from the the active slot
    /// </summary>
    public Quest GetQuestFromSlot(int slot)
    {
        Quest quest = null;
        // Slots are 1-based; out-of-range slots give null instead of throwing.
        if (slot >= 1 && slot <= activeQuestIDs.Length)
            quest = GetQuestById(activeQuestIDs[slot - 1]);
        return quest;
    }
    /// <summary>
    /// returns the quest slot by quest ID
    /// </summary>
    public int GetSlotByQuestID(int questID)
    {
        // If the ID is absent the result is activeQuestIDs.Length + 1, one past the last slot.
        int element = 1;
        foreach (int id in activeQuestIDs)
        {
            if (id == questID)
            {
                break;
            }
            element++;
        }

        return element;
    }
    /// <summary>
    /// is there a single free slot out of activesLotsAtOnce
    /// </summary>
    public void CheckFreeQuestSlots()
    {
        if (this.GetType() == typeof(SocialQuests))
        {
            // Social quests refresh at most once per calendar day; comparing only the day of the
            // month means the same day number in the next month also counts as the same day.
            if (PlayerPrefs.GetQuestLastActivated(prefix) == System.DateTime.Now.Day)
            {                
                return;
            }
            else
            {
                // reset first slot
                activeQuestIDs[0] = 0;
            }
        }
        

        // Cooldowns are stored per 1-based slot, kept in step with the loop.
        int questSlotPrefsElement = 1;
        
        foreach (int id in activeQuestIDs)
        {            
            // only activate if there is no active quest, same day is may for 2nd quest to activate.
            if (id.Equals(0))
            {
                string questCooldown = PlayerPrefs.GetQuestCooldown(prefix, questSlotPrefsElement);

                // check the cooldown only was quest completed
                DateTime lastCompletion = DateTime.MinValue; // if no cooldown then any timespan diff will be bigger than minimum cooldown.
                DateTime now = DateTime.Now;
                // An empty cooldown string means the slot never had a completion, so it activates
                // at once.
                if (questCooldown.Length > 0)
                {
                    lastCompletion = DateTime.FromBinary(Convert.ToInt64(questCooldown));
                }
                TimeSpan ts = now.Subtract(lastCompletion);
                // Example: with the default of 5, a quest completed 3 minutes ago keeps the slot
                // empty for about 2 more minutes.
                if (ts.TotalMinutes < minMinutesSinceLastQuest && questCooldown.Length != 0)
                {
                    questSlotPrefsElement++;
                    continue;
                }
                ActivateNewQuest();
            }
            questSlotPrefsElement++;
        }
    }

    /// <summary>
    /// Chooses a not yet active random quest and sets it as active. Empty slots are ~0
    /// </summary>
    protected void ActivateNewQuest()
    {
        // The range skips quests[0] and assumes IDs between quests[1] and the last entry are
        // contiguous; with social quests that is 13 to 17 inclusive.
        int newQuestID = UnityEngine.Random.Range(quests[1].ID, quests[quests.Length-1].ID + 1);
        // Retries until an unused ID is drawn; if every ID in the range is already active this
        // never ends.
        while (activeQuestIDs.Contains(newQuestID))
        {
            newQuestID = UnityEngine.Random.Range(quests[1].ID, quests[quests.Length-1].ID + 1);
        }
        SetQuestActive(newQuestID);
    }
    /// <summary>
    /// Checks if any active quests are completed. 
    /// If completed quest is found, other quests are slid to left and quest cooldown is assigned to last quest (which means all are now in cooldown)
    /// Method ActivateNewQuest will fill the empty slots over time.
    /// </summary>
    public void CheckCompletedQuests()
    {
        // Iterates over a copy because the shifting below changes activeQuestIDs during the loop.
        int[] temp = new int[activeQuestIDs.Length];
        activeQuestIDs.CopyTo(temp, 0);
        int slotElement = 1;
        foreach (int questID in temp)
        {
            // check if completed, progress is saved seperately on each call
            GetQuestById(questID).CheckCompletion();
            // ID 0 is the placeholder quest, whose huge target keeps it from completing, and it is
            // skipped here as well.
            if (questID != 0 && GetQuestById(questID).Completed)
            {
                GetQuestById(questID).ResetProgress();
                for (int i = 1; i <= 2; i++)
                {
                    // only save cooldown
                    string cooldown = PlayerPrefs.GetQuestCooldown(prefix, i + 1);
                    PlayerPrefs.SetQuestCooldown(prefix, slotElement, cooldown);
                }
                // Slot 3 always receives the newest completion time, so the refill of the last
                // slot waits for the cooldown.
                PlayerPrefs.SetQuestCooldown(prefix, 3, DateTime.Now.ToBinary().ToString());
                // slide quests to the left upon completion
                for (int i = GetSlotByQuestID(questID) - 1; i < activeQuestIDs.Length - 1; i++)
                {
                    activeQuestIDs[i] = activeQuestIDs[i + 1];
                }
                // The freed last slot is left as 0 so CheckFreeQuestSlots refills it once its
                // cooldown ends.
                activeQuestIDs[activeQuestIDs.Length - 1] = 0; // make last quest cooldown

                SaveActiveQuestIDs();
            }
            slotElement++;
        }
    }

    /// <summary>
    /// gets the amount of completed quests
    /// </summary>
    public int GetCompletedQuestsAmount()
    {
        return completedQuestIDs.Length;
    }
}
