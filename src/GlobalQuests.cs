/*
 * Builds a single shared set of thirteen global quests, each with a title, description, target
 * count, reward type and amount, and active flag. The private constructor fills the quest array
 * once, and every quest uses the "Quest_Global_" prefix. Callers reach it only through
 * GetInstance, which creates the set lazily on first use and then, on every call, asks each quest
 * to re-check its event listening. Activate exists just to trigger that call.
 */
using UnityEngine;
using System.Linq;

public class GlobalQuests : Quests {

	/// <summary>
	/// Holds the lazily created shared set; stays null until the first GetInstance call.
	/// </summary>
	private static GlobalQuests instance;
	
	private GlobalQuests() {
		prefix = "Quest_Global_";

		// At most three quests are meant to be active at once.
		activeSlotsAtOnce = 3;
		// Must run after prefix is set and before any quest is built, because each quest's active
		// flag is looked up in this list by its id.
		activeQuestIDs = GetActiveQuestIDs ();

		// One data variable is refilled field by field for every quest, so any field not
		// reassigned below keeps its earlier value.
		QuestData data = new QuestData ();

		// The array size must match the highest index used below plus one; ids 0 to 12 fill all
		// thirteen slots.
		quests = new Quest[13];

		data.title = "Check back later";
		data.description = "Check back later for new quest";
		// The target is set very high and the reward to zero, so this entry gives nothing.
		data.targetNumber = 10000000;
		data.id = 0;
		data.active = activeQuestIDs.Contains (data.id);
		data.rewardType = RewardSystem.RewardType.StoryFragment;
		data.rewardAmount = 0;
		// Set only here; because data is reused, every later quest keeps this prefix.
		data.prefix = prefix;
		
		quests [0] = new Quest (data);

		data.title = "Bouncy";
		data.description = "Jump 100 times.";
		data.targetNumber = 100;
		data.id = 1;
		data.active = activeQuestIDs.Contains (data.id);
		data.rewardType = RewardSystem.RewardType.Mythion;
		data.rewardAmount = 100;
		quests [1] = new Quest (data);

		data.title = "Why Would Anyone Do That?";
		data.description = "Die 20 times.";
		data.targetNumber = 20;
		data.id = 2;
		data.active = activeQuestIDs.Contains (data.id);
		data.rewardType = RewardSystem.RewardType.Mythion;
		data.rewardAmount = 1000;
		quests [2] = new Quest (data);

		data.title = "The Collector";
		data.description = "Collect a total of 1000 mythions.";
        data.targetNumber = 1000;
		data.id = 3;
		data.active = activeQuestIDs.Contains (data.id);
		data.rewardType = RewardSystem.RewardType.Mythion;
		data.rewardAmount = 1000;
		quests [3] = new Quest (data);

		data.title = "The Runner";
		data.description = "Run total of 100 000 meters.";
        data.targetNumber = 100000;
		data.id = 4;
		data.active = activeQuestIDs.Contains (data.id);
		data.rewardType = RewardSystem.RewardType.Mythion;
		data.rewardAmount = 1000;
		quests [4] = new Quest (data);
		
		data.title = "The Adventurer";
		data.description = "Use an adventure symbol power 30 times.";
		data.targetNumber = 30;
		data.id = 5;
		data.active = activeQuestIDs.Contains (data.id);
		data.rewardType = RewardSystem.RewardType.Mythion;
		data.rewardAmount = 1000;
		quests [5] = new Quest (data);

		data.title = "The Knockout";
		data.description = "Knock out 30 enemies using symbol powers.";
		data.targetNumber = 30;
		data.id = 6;
		data.active = activeQuestIDs.Contains (data.id);
		data.rewardType = RewardSystem.RewardType.Mythion;
		data.rewardAmount = 1000;
		quests [6] = new Quest (data);

		data.title = "The Shield Mastery";
		data.description = "Use The Shield 30 times.";
		data.targetNumber = 30;
		data.id = 7;
		data.active = activeQuestIDs.Contains (data.id);
		data.rewardType = RewardSystem.RewardType.Mythion;
		data.rewardAmount = 1000;
		quests [7] = new Quest (data);

		data.title = "The Leaf in the Wind Mastery";
		data.description = "Use The Leaf in the Wind 30 times.";
		data.targetNumber = 30;
		data.id = 8;
		data.active = activeQuestIDs.Contains (data.id);
		data.rewardType = RewardSystem.RewardType.Mythion;
		data.rewardAmount = 1000;
		quests [8] = new Quest (data);

		data.title = "The Great Spiral Mastery";
		data.description = "Use The Great Spiral 30 times.";
		data.targetNumber = 30;
		data.id = 9;
		data.active = activeQuestIDs.Contains (data.id);
		data.rewardType = RewardSystem.RewardType.Mythion;
		data.rewardAmount = 1000;
		quests [9] = new Quest (data);

		data.title = "A Little Pick Me Up";
		data.description = "Collect 30 minor power-ups in levels.";
		data.targetNumber = 30;
		data.id = 10;
		data.active = activeQuestIDs.Contains (data.id);
		data.rewardType = RewardSystem.RewardType.Mythion;
		data.rewardAmount = 1000;
		quests [10] = new Quest (data);

		data.title = "A Large Pick Me Up";
		data.description = "Use 20 major power-ups.";
		data.targetNumber = 20;
		data.id = 11;
		data.active = activeQuestIDs.Contains (data.id);
		data.rewardType = RewardSystem.RewardType.Mythion;
		data.rewardAmount = 1000;
		quests [11] = new Quest (data);


        data.title = "By The Power Of...!";
        data.description = "Use the Great Spiral power 20 times.";
        data.targetNumber = 20;
        data.id = 12;
        data.active = activeQuestIDs.Contains(data.id);
        data.rewardType = RewardSystem.RewardType.Mythion;
        data.rewardAmount = 1000;
        quests[12] = new Quest(data);
	}

	/// <summary>
	/// Creates the set on first call, then calls CheckEventListen on every quest each time, even
	/// when the set already exists.
	/// </summary>
	public static GlobalQuests GetInstance() {

		if (instance == null) {
			instance = new GlobalQuests ();
		}

		foreach (Quest quest in instance.quests) {
			quest.CheckEventListen ();
		}

		return instance;
	}

	public static void Activate () {
		GetInstance ();
	}

}
