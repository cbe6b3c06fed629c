using System.Collections.Generic;
using UnityEngine;
using LevelDecoder;

/// <summary>
/// Holds lists of all levels data
/// </summary>
public static class LevelData
{
	/// <summary>
	/// The paths for each level, grouped by chapter. This defines the order of levels
	/// </summary>
	public static string[][] levels = new string[][]
	{
		new string[] { "infinity" },
		new string[] { "Story/1-1", "Story/1-2", "Story/1-3" },
		new string[] { "Story/2-1", "Story/2-2", "Story/2-3", "Story/2-4", "Story/2-5", "Story/2-6" },
		new string[] { "Story/3-1", "Story/3-2", "Story/3-3", "Story/3-4", "Story/3-5", "Story/3-6" },
		new string[] { "Story/4-1", "Story/4-2", "Story/4-3", "Story/4-4", "Story/4-5", "Story/4-6" },
		new string[] { "Story/5-1", "Story/5-2", "Story/5-3", "Story/5-4", "Story/5-5", "Story/5-6" },
		new string[] { "Story/6-1", "Story/6-2", "Story/6-3", "Story/6-4", "Story/6-5", "Story/6-6" },
		new string[] { "Story/7-1", "Story/7-2", "Story/7-3", "Story/7-4", "Story/7-5", "Story/7-6" },
	};

	/// <summary>
	/// Holds challenges for each level
	/// </summary>
	public static List<List<List<LevelQuests>>> levelQuests = new List<List<List<LevelQuests>>>(); //Mythology//Chapter//Level

	/// <summary>
	/// Gets the challenges set-up for all levels, imported from the design spreadsheet
	/// </summary>
	public static void GetLevelChallenges()
	{
		// Only one mythology bucket is created, so every level below must use mythologyIndex 1,
		// which the code shifts to index 0. A second mythology would need its own Add here before
		// any level can target it.
		levelQuests.Clear();
		levelQuests.Add(new List<List<LevelQuests>>());

		// Seven chapter lists are made, matching chapters 1 to 7 below. A level with chapterIndex
		// 8 or higher would index past the end and throw. This count must grow with any new
		// chapter.
		levelQuests[0].Add(new List<LevelQuests>());
		levelQuests[0].Add(new List<LevelQuests>());
		levelQuests[0].Add(new List<LevelQuests>());
		levelQuests[0].Add(new List<LevelQuests>());
		levelQuests[0].Add(new List<LevelQuests>());
		levelQuests[0].Add(new List<LevelQuests>());
		levelQuests[0].Add(new List<LevelQuests>());

		//Get the Quests for each level manually here, as it is easier than matching spreadsheet indexes to array indexes (subject to change)
		#region Define Quests
		System.Collections.Generic.Dictionary<Quests.QuestID, int> defaultQuestAmounts = new System.Collections.Generic.Dictionary<Quests.QuestID, int>();
		// Every quest id gets a starting amount of 0 so the indexer writes below only overwrite
		// keys and never need an Add. Adding a second Add for an id already present would throw on
		// a duplicate key.
		defaultQuestAmounts.Add(Quests.QuestID.CompleteLevel, 0);
		defaultQuestAmounts.Add(Quests.QuestID.GathererOfStories, 0);
		defaultQuestAmounts.Add(Quests.QuestID.BreakingThrough, 0);
		defaultQuestAmounts.Add(Quests.QuestID.PowerLevelIncreased, 0);
		defaultQuestAmounts.Add(Quests.QuestID.PathOfPeace, 0);
		defaultQuestAmounts.Add(Quests.QuestID.TiredFeet, 0);
		defaultQuestAmounts.Add(Quests.QuestID.SingleMinded, 0);
		defaultQuestAmounts.Add(Quests.QuestID.NoBoosters, 0);
		defaultQuestAmounts.Add(Quests.QuestID.Pauper, 0);
		defaultQuestAmounts.Add(Quests.QuestID.UtilityBelt, 0);
		defaultQuestAmounts.Add(Quests.QuestID.ZigZag, 0);
		defaultQuestAmounts.Add(Quests.QuestID.Bouncy, 0);
		defaultQuestAmounts.Add(Quests.QuestID.JuniorGatherer, 0);
		defaultQuestAmounts.Add(Quests.QuestID.MasterGatherer, 0);
		defaultQuestAmounts.Add(Quests.QuestID.TheShield, 0);
		defaultQuestAmounts.Add(Quests.QuestID.TheLeaf, 0);
		defaultQuestAmounts.Add(Quests.QuestID.TheSpiral, 0);
		defaultQuestAmounts.Add(Quests.QuestID.Flashfreeze, 0);
		defaultQuestAmounts.Add(Quests.QuestID.Ghostform, 0);
		defaultQuestAmounts.Add(Quests.QuestID.WingedLeap, 0);
		defaultQuestAmounts.Add(Quests.QuestID.MythionMagnet, 0);
		defaultQuestAmounts.Add(Quests.QuestID.CollectTokens, 0);
		//Story 1-1
		int mythologyIndex = 1;
		int chapterIndex = 1;
		int levelIndex = 1;
		// One five-slot array is refilled and passed in for every level below. Only slots 0 to 3
		// are ever written, so slot 4 keeps its default enum value throughout. Whether each level
		// sees its own quests depends on LevelQuests copying the array, because the slots are
		// overwritten before the next level is added.
		Quests.QuestID[] levelQuestsArray = new Quests.QuestID[5];
		//Quest #0
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;
		// The same dictionary is passed to every level and never cleared, so amounts carry
		// forward. A level inherits any amount set by an earlier level for a quest it does not set
		// itself. Set each amount explicitly rather than relying on the starting 0.
		defaultQuestAmounts[Quests.QuestID.CompleteLevel] = 1;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.CollectTokens;
		defaultQuestAmounts[Quests.QuestID.CollectTokens] = 3;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.TheShield;
		defaultQuestAmounts[Quests.QuestID.TheShield] = 3;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		// MasterGatherer sits in slot 3 on every story level except the last. Its target is 75 for
		// chapter 1 and 100 from chapter 2 on.
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 75;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"First Leg of the Journey",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 1-2
		mythologyIndex = 1;
		// The list index comes from chapterIndex - 1, and the level's position in that list comes
		// from the order of the Add calls, not from levelIndex. Keep these blocks in level order.
		// For example, moving the 1-2 block above 1-1 would put it at position 0.
		chapterIndex = 1;
		levelIndex = 2;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.TiredFeet;
		// Only the amount for a quest listed in this level's slots matters for this level. Other
		// keys still hold values left by earlier levels.
		defaultQuestAmounts[Quests.QuestID.TiredFeet] = 2;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.SingleMinded;
		defaultQuestAmounts[Quests.QuestID.SingleMinded] = 7;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 75;
		
		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"A Little Pick-You-Up",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 1-3
		mythologyIndex = 1;
		chapterIndex = 1;
		levelIndex = 3;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.TheShield;
		defaultQuestAmounts[Quests.QuestID.TheShield] = 5;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.CollectTokens;
		defaultQuestAmounts[Quests.QuestID.CollectTokens] = 3;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 75;
		
		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"That’s Dashing!",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 1-4
		mythologyIndex = 1;
		chapterIndex = 1;
		levelIndex = 4;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.BreakingThrough;
		defaultQuestAmounts[Quests.QuestID.BreakingThrough] = 2;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.TheShield;
		defaultQuestAmounts[Quests.QuestID.TheShield] = 4;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 75;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"Practice Makes Perfect",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 1-5
		mythologyIndex = 1;
		chapterIndex = 1;
		levelIndex = 5;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.TiredFeet;
		defaultQuestAmounts[Quests.QuestID.TiredFeet] = 3;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.Flashfreeze;
		defaultQuestAmounts[Quests.QuestID.Flashfreeze] = 3;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 75;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"Find Your Way",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 1-6
		mythologyIndex = 1;
		chapterIndex = 1;
		levelIndex = 6;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.TheShield;
		defaultQuestAmounts[Quests.QuestID.TheShield] = 3;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.MythionMagnet;
		defaultQuestAmounts[Quests.QuestID.MythionMagnet] = 3;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 75;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"Fragmented Stories",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 2-1
		mythologyIndex = 1;
		chapterIndex = 2;
		levelIndex = 1;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.TiredFeet;
		defaultQuestAmounts[Quests.QuestID.TiredFeet] = 10;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.BreakingThrough;
		defaultQuestAmounts[Quests.QuestID.BreakingThrough] = 3;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 100;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"Search the Countryside",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 2-2
		mythologyIndex = 1;
		chapterIndex = 2;
		levelIndex = 2;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.TheShield;
		defaultQuestAmounts[Quests.QuestID.TheShield] = 9;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.WingedLeap;
		defaultQuestAmounts[Quests.QuestID.WingedLeap] = 5;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 100;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"Rice Grain in the Furrow",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 2-3
		mythologyIndex = 1;
		chapterIndex = 2;
		levelIndex = 3;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.CollectTokens;
		defaultQuestAmounts[Quests.QuestID.CollectTokens] = 4;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.SingleMinded;
		defaultQuestAmounts[Quests.QuestID.SingleMinded] = 5;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 100;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"Field Studies",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 2-4
		mythologyIndex = 1;
		chapterIndex = 2;
		levelIndex = 4;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.TiredFeet;
		defaultQuestAmounts[Quests.QuestID.TiredFeet] = 5;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.Ghostform;
		defaultQuestAmounts[Quests.QuestID.Ghostform] = 4;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 100;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"Harvest of Memory",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 2-5
		mythologyIndex = 1;
		chapterIndex = 2;
		levelIndex = 5;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.TheShield;
		defaultQuestAmounts[Quests.QuestID.TheShield] = 7;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.CollectTokens;
		defaultQuestAmounts[Quests.QuestID.CollectTokens] = 4;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 100;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"Paths of the Past",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 2-6
		mythologyIndex = 1;
		chapterIndex = 2;
		levelIndex = 6;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.SingleMinded;
		defaultQuestAmounts[Quests.QuestID.SingleMinded] = 7;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.CollectTokens;
		defaultQuestAmounts[Quests.QuestID.CollectTokens] = 4;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 100;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"Rushing to Daybreak",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 3-1
		mythologyIndex = 1;
		chapterIndex = 3;
		levelIndex = 1;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.BreakingThrough;
		defaultQuestAmounts[Quests.QuestID.BreakingThrough] = 4;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.MythionMagnet;
		defaultQuestAmounts[Quests.QuestID.MythionMagnet] = 4;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 100;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"A Temple Palace",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 3-2
		mythologyIndex = 1;
		chapterIndex = 3;
		levelIndex = 2;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.TheShield;
		defaultQuestAmounts[Quests.QuestID.TheShield] = 8;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.BreakingThrough;
		defaultQuestAmounts[Quests.QuestID.BreakingThrough] = 3;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 100;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"A Burning Inquiry",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 3-3
		mythologyIndex = 1;
		chapterIndex = 3;
		levelIndex = 3;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.SingleMinded;
		defaultQuestAmounts[Quests.QuestID.SingleMinded] = 6;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.CollectTokens;
		defaultQuestAmounts[Quests.QuestID.CollectTokens] = 5;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 100;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"Trial by Fire",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 3-4
		mythologyIndex = 1;
		chapterIndex = 3;
		levelIndex = 4;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.TiredFeet;
		defaultQuestAmounts[Quests.QuestID.TiredFeet] = 5;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.Flashfreeze;
		defaultQuestAmounts[Quests.QuestID.Flashfreeze] = 5;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 100;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"A Burning Inquiry",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 3-5
		mythologyIndex = 1;
		chapterIndex = 3;
		levelIndex = 5;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.TheShield;
		defaultQuestAmounts[Quests.QuestID.TheShield] = 7;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.BreakingThrough;
		defaultQuestAmounts[Quests.QuestID.BreakingThrough] = 4;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 100;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"Light of Reflection",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 3-6
		mythologyIndex = 1;
		chapterIndex = 3;
		levelIndex = 6;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.CollectTokens;
		defaultQuestAmounts[Quests.QuestID.CollectTokens] = 5;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.TiredFeet;
		defaultQuestAmounts[Quests.QuestID.TiredFeet] = 1;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 100;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"A Briny Direction",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 4-1
		mythologyIndex = 1;
		chapterIndex = 4;
		levelIndex = 1;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.TiredFeet;
		defaultQuestAmounts[Quests.QuestID.TiredFeet] = 4;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.CollectTokens;
		defaultQuestAmounts[Quests.QuestID.CollectTokens] = 6;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 100;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"A Wavy Path",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 4-2
		mythologyIndex = 1;
		chapterIndex = 4;
		levelIndex = 2;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.BreakingThrough;
		defaultQuestAmounts[Quests.QuestID.BreakingThrough] = 9;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.WingedLeap;
		defaultQuestAmounts[Quests.QuestID.WingedLeap] = 5;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 100;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"The Deadliest Catch",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 4-3
		mythologyIndex = 1;
		chapterIndex = 4;
		levelIndex = 3;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.SingleMinded;
		defaultQuestAmounts[Quests.QuestID.SingleMinded] = 14;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.CollectTokens;
		defaultQuestAmounts[Quests.QuestID.CollectTokens] = 6;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 100;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"Treasure Hunt",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 4-4
		mythologyIndex = 1;
		chapterIndex = 4;
		levelIndex = 4;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.BreakingThrough;
		defaultQuestAmounts[Quests.QuestID.BreakingThrough] = 4;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.SingleMinded;
		defaultQuestAmounts[Quests.QuestID.SingleMinded] = 18;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 100;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"Your Symbol is on Another Island",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 4-5
		mythologyIndex = 1;
		chapterIndex = 4;
		levelIndex = 5;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.CollectTokens;
		defaultQuestAmounts[Quests.QuestID.CollectTokens] = 6;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.Ghostform;
		defaultQuestAmounts[Quests.QuestID.Ghostform] = 7;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 100;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"The Search Continues",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 4-6
		mythologyIndex = 1;
		chapterIndex = 4;
		levelIndex = 6;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.SingleMinded;
		defaultQuestAmounts[Quests.QuestID.SingleMinded] = 25;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.TheShield;
		defaultQuestAmounts[Quests.QuestID.TheShield] = 8;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 100;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"Reclaiming the Leaf",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 5-1
		mythologyIndex = 1;
		chapterIndex = 5;
		levelIndex = 1;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.CollectTokens;
		defaultQuestAmounts[Quests.QuestID.CollectTokens] = 6;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.TiredFeet;
		defaultQuestAmounts[Quests.QuestID.TiredFeet] = 3;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 100;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"Back to the Light",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 5-2
		mythologyIndex = 1;
		chapterIndex = 5;
		levelIndex = 2;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.TheLeaf;
		defaultQuestAmounts[Quests.QuestID.TheLeaf] = 14;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.BreakingThrough;
		defaultQuestAmounts[Quests.QuestID.BreakingThrough] = 7;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 100;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"A Shadowy Stranger",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 5-3
		mythologyIndex = 1;
		chapterIndex = 5;
		levelIndex = 3;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.CollectTokens;
		defaultQuestAmounts[Quests.QuestID.CollectTokens] = 6;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.MythionMagnet;
		defaultQuestAmounts[Quests.QuestID.MythionMagnet] = 6;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 100;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"Fleeing the Dark",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 5-4
		mythologyIndex = 1;
		chapterIndex = 5;
		levelIndex = 4;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.TheShield;
		defaultQuestAmounts[Quests.QuestID.TheShield] = 9;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.TheLeaf;
		defaultQuestAmounts[Quests.QuestID.TheLeaf] = 9;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 100;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"Some Light to the Shadow",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 5-5
		mythologyIndex = 1;
		chapterIndex = 5;
		levelIndex = 5;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.CollectTokens;
		defaultQuestAmounts[Quests.QuestID.CollectTokens] = 6;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.Pauper;
		// Pauper's target is 0, the same as its starting value. The assignment only keeps this
		// block explicit.
		defaultQuestAmounts[Quests.QuestID.Pauper] = 0;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 100;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"Devising a Strategy",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 5-6
		mythologyIndex = 1;
		chapterIndex = 5;
		levelIndex = 6;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.TiredFeet;
		defaultQuestAmounts[Quests.QuestID.TiredFeet] = 5;
		
		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.Flashfreeze;
		defaultQuestAmounts[Quests.QuestID.Flashfreeze] = 4;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 100;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"Onwards to Glory",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 6-1
		mythologyIndex = 1;
		chapterIndex = 6;
		levelIndex = 1;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.TiredFeet;
		defaultQuestAmounts[Quests.QuestID.TiredFeet] = 2;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.WingedLeap;
		defaultQuestAmounts[Quests.QuestID.WingedLeap] = 9;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 100;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"A Timely Warning",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 6-2
		mythologyIndex = 1;
		chapterIndex = 6;
		levelIndex = 2;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.CollectTokens;
		defaultQuestAmounts[Quests.QuestID.CollectTokens] = 6;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.TiredFeet;
		defaultQuestAmounts[Quests.QuestID.TiredFeet] = 4;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 100;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"The Maw of the Ocean",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 6-3
		mythologyIndex = 1;
		chapterIndex = 6;
		levelIndex = 3;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.TheShield;
		defaultQuestAmounts[Quests.QuestID.TheShield] = 11;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.SingleMinded;
		defaultQuestAmounts[Quests.QuestID.SingleMinded] = 34;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 100;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"A Fishy Lunch?",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 6-4
		mythologyIndex = 1;
		chapterIndex = 6;
		levelIndex = 4;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.BreakingThrough;
		defaultQuestAmounts[Quests.QuestID.BreakingThrough] = 4;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.Ghostform;
		defaultQuestAmounts[Quests.QuestID.Ghostform] = 5;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 100;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"Meeting the Moon God",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 6-5
		mythologyIndex = 1;
		chapterIndex = 6;
		levelIndex = 5;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.SingleMinded;
		defaultQuestAmounts[Quests.QuestID.SingleMinded] = 20;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.CollectTokens;
		defaultQuestAmounts[Quests.QuestID.CollectTokens] = 6;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 100;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"The Moon Remembers",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 6-6
		mythologyIndex = 1;
		chapterIndex = 6;
		levelIndex = 6;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.TheShield;
		defaultQuestAmounts[Quests.QuestID.TheShield] = 15;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.TiredFeet;
		defaultQuestAmounts[Quests.QuestID.TiredFeet] = 6;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 100;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"The Secret of Dreams",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 7-1
		mythologyIndex = 1;
		chapterIndex = 7;
		levelIndex = 1;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.BreakingThrough;
		defaultQuestAmounts[Quests.QuestID.BreakingThrough] = 3;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.TheLeaf;
		defaultQuestAmounts[Quests.QuestID.TheLeaf] = 10;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 100;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"The Sakura Dreaming",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 7-2
		mythologyIndex = 1;
		chapterIndex = 7;
		levelIndex = 2;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.CollectTokens;
		defaultQuestAmounts[Quests.QuestID.CollectTokens] = 6;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.MythionMagnet;
		defaultQuestAmounts[Quests.QuestID.MythionMagnet] = 8;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 100;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"The Temple Dreaming",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 7-3
		mythologyIndex = 1;
		chapterIndex = 7;
		levelIndex = 3;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.TheShield;
		defaultQuestAmounts[Quests.QuestID.TheShield] = 12;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.TheLeaf;
		defaultQuestAmounts[Quests.QuestID.TheLeaf] = 14;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 100;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"The Forest Dreaming",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 7-4
		mythologyIndex = 1;
		chapterIndex = 7;
		levelIndex = 4;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.BreakingThrough;
		defaultQuestAmounts[Quests.QuestID.BreakingThrough] = 5;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.Flashfreeze;
		defaultQuestAmounts[Quests.QuestID.Flashfreeze] = 8;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 100;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"The Ocean Dreaming",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 7-5
		mythologyIndex = 1;
		chapterIndex = 7;
		levelIndex = 5;

		//Core Quest
		levelQuestsArray[0] = Quests.QuestID.CompleteLevel;

		//Quest #1
		levelQuestsArray[1] = Quests.QuestID.TheShield;
		defaultQuestAmounts[Quests.QuestID.TheShield] = 16;

		//Quest #2
		levelQuestsArray[2] = Quests.QuestID.BreakingThrough;
		defaultQuestAmounts[Quests.QuestID.BreakingThrough] = 6;

		//Quest #3
		levelQuestsArray[3] = Quests.QuestID.MasterGatherer;
		defaultQuestAmounts[Quests.QuestID.MasterGatherer] = 100;

		//Add the quest to the main list
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"The Deep Dreaming",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				levelQuestsArray,
				defaultQuestAmounts
			)
		);

		//Story 7-6
		mythologyIndex = 1;
		chapterIndex = 7;
		// This final level gets a one-element array holding only CompleteLevel, so it has no side
		// challenges. The shared dictionary still carries every amount set by earlier levels.
		levelIndex = 6;

		//Add the quest to the main list, with only the core quest
		levelQuests[mythologyIndex - 1][chapterIndex - 1].Add
		(
			new LevelQuests
			(
				"The Reunion",
				mythologyIndex,
				chapterIndex,
				levelIndex,
				new Quests.QuestID[] { Quests.QuestID.CompleteLevel },
				defaultQuestAmounts
			)
		);
		#endregion

	}

	/// <summary>
	/// Gets the active challenge, or a random one if none active
	/// </summary>
	public static Quest GetActiveChallenge(int mythology, int chapter, int level)
	{
		//Get the active quest
		//Get from the relevant level
		//Must be within bounds
		if (mythology < 0 || chapter < 0 || level < 0 || mythology >= LevelData.levelQuests.Count || chapter >= LevelData.levelQuests[mythology].Count || level >= LevelData.levelQuests[mythology][chapter].Count)
		{
			// Indices here are 0-based, unlike the 1-based values used in GetLevelChallenges. For
			// chapter 1, level 1, pass mythology 0, chapter 0, level 0. Out-of-range input returns
			// null instead of throwing, and so does calling this before GetLevelChallenges has
			// filled the list.
			return null;
		}
		// Only the first active id is used. GetActiveQuestIDs must return at least one element, or
		// the [0] index throws.
		LevelQuests thisQuests = LevelData.levelQuests[mythology][chapter][level];
		//Check the possible quest id's to see which are active
		int questId = thisQuests.GetActiveQuestIDs()[0];

		// If the active id does not resolve to a quest, a new one is activated and looked up once
		// more. A second null is returned as it stands.
		Quest newQuest = thisQuests.GetQuestById(questId);

		//Failsafe
		if (newQuest == null)
		{
			//Randomly activate a new quest, to replace the old one
			thisQuests.ActivateNewQuestManually();
			//Get the new ID
			questId = thisQuests.GetActiveQuestIDs()[0];

			//Get the new quest
			newQuest = thisQuests.GetQuestById(questId);
		}

		return newQuest;
	}
}
