using UnityEngine;
using System.Linq;

/// <summary>
/// Social quests use a single slot and a daily refresh instead of the three-slot cooldown flow.
/// </summary>
public class SocialQuests : Quests {
    // singleton pattern
    private static SocialQuests instance;
    private SocialQuests()
    {
        prefix = "Quest_Social_";
        
        // Must be set before GetActiveQuestIDs, which sizes its array from this value.
        activeSlotsAtOnce = 1;
        activeQuestIDs = GetActiveQuestIDs();
        Quests.QuestData quest = new Quests.QuestData();
        // Entry 0 is the placeholder; ActivateNewQuest draws only from quests[1] to the last, so
        // IDs 13 to 17 must stay contiguous and in order.
        quests = new Quest[6];
        
        /** Build quest objects*/
        quest.title = "Check back later";
        quest.description = "Check back later for new quest";
        // Unreachable target so the placeholder never completes or rewards.
        quest.targetNumber = 10000000;  // huge number which is impossible to achive
        quest.id = 0;        
        quest.active = activeQuestIDs.Contains(0);
        // Prefix is set once; later quests reuse the same struct and keep it.
        quest.prefix = prefix;
        quest.rewardType = RewardSystem.RewardType.StoryFragment;        
        quest.rewardAmount = 0;
        quests[0] = new Quest(quest);

        quest.title = "More the Merrier!";
        quest.description = "Invite a friend to play Spiralways!";
        quest.targetNumber = 1;
        quest.id = 13;
        quest.active = activeQuestIDs.Contains(13);
        quest.rewardType = RewardSystem.RewardType.StoryFragment;
        quest.rewardAmount = 1;
        quests[1] = new Quest(quest);

        quest.title = "Beat This!";
        quest.description = "Share an infinite run score with your friends!";
        quest.targetNumber = 1;
        quest.id = 14;
        quest.active = activeQuestIDs.Contains(14);
        quest.rewardType = RewardSystem.RewardType.StoryFragment;
        quest.rewardAmount = 1;
        quests[2] = new Quest(quest);

        quest.title = "Storytime";
        quest.description = "Share this little story with your friends!";
        quest.targetNumber = 1;
        quest.id = 15;
        quest.active = activeQuestIDs.Contains(15);
        quest.rewardType = RewardSystem.RewardType.StoryFragment;
        quest.rewardAmount = 1;
        quests[3] = new Quest(quest);

        quest.title = "Grade Me!";
        quest.description = "Tell us what you think of Spiralways!";
        quest.targetNumber = 1;
        quest.id = 16;
        quest.active = activeQuestIDs.Contains(16);
        quest.rewardType = RewardSystem.RewardType.StoryFragment;
        quest.rewardAmount = 1;
        quests[4] = new Quest(quest);

        quest.title = "Twittertime";
        quest.description = "Tweet a little story to your friends!";
        quest.targetNumber = 1;
        quest.id = 17;
        quest.active = activeQuestIDs.Contains(17);
        quest.rewardType = RewardSystem.RewardType.StoryFragment;
        quest.rewardAmount = 1;
        quests[5] = new Quest(quest);
    }
    
    public static SocialQuests GetInstance()
    {
        if (instance == null)
        {
            // Lazy creation; the constructor reads saved active quests from PlayerPrefs.
            instance = new SocialQuests();            
        }

        // generally this should be done somewhere else, but since GetInstance can only get assigned after Spiralways caching database is constructed
        // doing cache DB initialization may lead to weird recursion since initialization also checks if settings menu return to main is on (private variable in settings (requires initialization)
        // might be a hacky method but it works for now
        
        foreach (Quest quest in instance.quests)
        {
            // Runs on every GetInstance call, not only on creation, so each call repeats event
            // registration for every quest.
            quest.CheckEventListen();
        }
        return instance;
    }

    /// <summary>
    /// Calling this only forces creation and event hookup.
    /// </summary>
    public static void Activate()
    {
        GetInstance();
    }
}
