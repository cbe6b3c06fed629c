/*
 * Keeps the game's progress, unlocks, currencies and settings in Unity's PlayerPrefs key-value
 * store, under string keys built from prefixes, ids and indexes. List values such as completed
 * quests, track pieces and guide ids are stored as arrays through PlayerPrefsX.
 * InitializePlayerPrefs wipes the store and seeds a new game. ConvertPlayerPrefsToJSON fills a
 * JSON template from the stored values, and LoadPlayerPrefsFromJSON wipes the store and rebuilds
 * it from that JSON, so the two must agree on paths and formats. AddNonConsumablesFromCloud merges
 * a Parse object into local state, pushes the result back to the cloud and loads the main menu.
 */
using UnityEngine;
using SimpleJSON;
using System.Linq;
using System.Collections.Generic;
using Parse;
using System;

namespace Soldevia {
    /// <summary>
    /// Inside the Soldevia namespace the bare name PlayerPrefs resolves to this class, so calls
    /// such as PlayerPrefs.IsThemeUnlocked reach its own members. Unity's store is always written
    /// out as UnityEngine.PlayerPrefs.
    /// </summary>
    public static class PlayerPrefs
    {
        /// <summary>
        /// Receives both currency totals after a change, read back from the store rather than taken
        /// from the amount passed in.
        /// </summary>
        public delegate void CurrencyChangeHandler(int mythions, int storyfragments);

        /// <summary>
        /// Raised by each of the six Add, Delete and Set currency methods at the end of this class,
        /// right after the new value is written.
        /// </summary>
        public static event CurrencyChangeHandler currencyChangeHandler;
        /// <summary>
        /// A public, writable prefix for debug counters; with the default value the run counter
        /// lives under "Debug_RunNumber".
        /// </summary>
        public static string DEBUG_KEY = "Debug_";
        /// <summary>
        /// Shared prefix for theme data: for JapanNature the keys are "Unlocked_JapanNature" for
        /// the flag, "Unlocked_JapanNature_pieces" for the piece array and
        /// "Unlocked_JapanNature_Smashable" for the smashable flag.
        /// </summary>
        private static string unlockedPrefix = "Unlocked_";

        /// <summary>
        /// Stored as its int value under "StoryPiece_M&lt;world&gt;G&lt;mythology&gt;". A missing
        /// key reads as 0, which is Locked, and the JSON export carries the same 0 to 2 numbers.
        /// </summary>
        public enum StoryPieceStatus
        {
            Locked = 0,
            Unlocked = 1,
            Read = 2
        }

        /// <summary>
        /// DeleteAll must run before the seeding calls, or it would erase them; it also erases
        /// settings, the debug run counter and every other key in the store.
        /// </summary>
        public static void InitializePlayerPrefs()
        {
            UnityEngine.PlayerPrefs.DeleteAll();

            // UnlockTheme sets the theme flag and also stores the five base pieces; for
            // JapanNature it adds ENTRANCE and EXIT as well.
            UnlockTheme(Theme.ThemeType.JapanNature);

            // SPIRAL is the symbol a fresh game starts with. IsAnySymbolUnlocked ignores it for
            // that reason.
            UnlockSymbol(SymbolDetection.Power.SPIRAL);

            // Stores the current time as the last daily reward collection. SetDailyRewardCollected
            // also calls Cloud.UpdatePushWooshData.
            SetDailyRewardCollected(DateTime.Now);

            LevelData.GetLevelChallenges();

            // Sends the device model and OS string to analytics each time a new game is set up.
            AnalyticsManager.Instance.SendAnalytic("Platform", "Model", SystemInfo.deviceModel);
            AnalyticsManager.Instance.SendAnalytic("OSVersion", "OS", SystemInfo.operatingSystem);
        }

        /// <summary>
        /// Merges cloud progress into local state. Categories whose key is missing keep their local
        /// values, with one exception: the five UI guide flags near the end are set from key
        /// presence, so a missing key clears them. Completed quests and unlocked levels only take
        /// the cloud data when it is at least as large (quests) or larger (levels).
        /// </summary>
        public static void AddNonConsumablesFromCloud(ParseObject nonConsumablesFromCloud)
        {
            // Load Customization items

            if(nonConsumablesFromCloud.ContainsKey("CustomizationItems"))
            {
                // List entries are untyped objects; each is turned into a string and parsed as an
                // int before use.
                List<object> customizationItems = nonConsumablesFromCloud.Get<List<object>>("CustomizationItems");
                foreach(object item in customizationItems)
                {
                    int itemId = 0;
                    // int.TryParse writes 0 on failure, so an unparsable entry and an id of 0 both
                    // end up skipped by the check below.
                    int.TryParse(item.ToString(), out itemId);

                    if(itemId == 0)
                    {
                        continue;
                    }

                    // Ownership is set to exactly 1 rather than added, so a merge that runs twice
                    // does not raise the count.
                    Item itemByID = Lists.Instance.GetItemByID(itemId, Item.Type.Customization);
                    // Overwrites any local count for that item with 1.
                    SetItemCount(itemByID, 1);
                }
            }

            // Load Level and Quest data.

            for(int worldIndex = 1; worldIndex <= 1; worldIndex++)
            {
                // The loops cover 1 world × 7 mythologies × 6 chapters, which is 42 level keys.
                // This is the same grid that ConvertPlayerPrefsToJSON and LoadPlayerPrefsFromJSON
                // walk.
                for(int mythologyIndex = 1; mythologyIndex <= 7; mythologyIndex++)
                {
                    // Levels and Quests
                    for(int chapterIndex = 1; chapterIndex <= 6; chapterIndex++)
                    {
                        // For world 1, mythology 3 and chapter 2 the cloud key is "M1G3L2". A
                        // missing key means no quest data for that level, and the local state is
                        // left alone.
                        string levelKey = "M" + worldIndex + "G" + mythologyIndex + "L" + chapterIndex;
                        if(!nonConsumablesFromCloud.ContainsKey(levelKey)) continue;

                        // If key is found, it means that we've finished this level at least once.
                        // Get completed quests
                        List<object> completedQuests = nonConsumablesFromCloud.Get<List<object>>(levelKey);
                        // The world part is fixed as M1 rather than taken from worldIndex. For
                        // mythology 3 and chapter 2 this gives "LevelQuests_M1G3L2_", and the
                        // completed array is stored under that prefix plus "Completed".
                        string prefix = "LevelQuests_M1G" + mythologyIndex + "L" + chapterIndex + "_";

                        // LevelData.levelQuests is indexed from zero, while the loop indexes start
                        // at one; hence the -1 on each index.
                        LevelQuests quests = LevelData.levelQuests[worldIndex-1][mythologyIndex-1][chapterIndex-1];
                        // The local list wins when the cloud list is shorter. With 1 quest in the
                        // cloud and 2 locally, the local 2 stay. With equal counts the cloud list
                        // overwrites. In both branches the quests object is refreshed and the next
                        // quest is activated.
                        if(completedQuests.Count < GetCompletedQuests(prefix).Length)
                        {
                            quests.UpdateCompletedQuests();
                            quests.ActivateNewQuestManually();

                            continue;
                        }

                        // Entries that fail to parse or are 0 stay as 0 in the array instead of
                        // being dropped, so the array always has the same length as the cloud
                        // list.
                        int[] completedQuestsInt = new int[completedQuests.Count];
                        for(int i = 0; i < completedQuests.Count; i++)
                        {
                            int completedQuestIndex = 0;
                            int.TryParse(completedQuests[i].ToString(), out completedQuestIndex);
                            if(completedQuestIndex == 0) continue;

                            completedQuestsInt[i] = completedQuestIndex;
                        }
                        
                        // The cloud quests are written before UpdateCompletedQuests and
                        // ActivateNewQuestManually run, the same order as the early branch above.
                        SetCompletedQuests(prefix, completedQuestsInt);

                        quests.UpdateCompletedQuests();
                        quests.ActivateNewQuestManually();
                    }

                    // Unlocked Levels
                    string unlockedLevelsKey = "M" + worldIndex + "G" + mythologyIndex;
                    // The cloud stores unlocked levels for mythology 3 under "M1G3". Only the
                    // length of the list is used, as the unlocked count; its contents are never
                    // read.
                    if(nonConsumablesFromCloud.ContainsKey(unlockedLevelsKey))
                    {
                        // If key is found, it means that it has been unlocked at least once.
                        List<object> unlockedLevels = nonConsumablesFromCloud.Get<List<object>>(unlockedLevelsKey);
                        // Unlocks can only go up. With 3 levels unlocked locally and 4 in the
                        // cloud, the count becomes 4; with 4 locally and 3 in the cloud it stays
                        // 4. The world and mythology indexes fill GetUnlockedLevels' mythology and
                        // chapter parameters, which builds the same "M1G3" key.
                        if(unlockedLevels.Count <= GetUnlockedLevels(worldIndex, mythologyIndex))
                            continue; // Player has more levels locally unlocked from cloud.
                        UnlockLevel(worldIndex, mythologyIndex, unlockedLevels.Count);
                    }

                    // Is Story Unlocked
                    string storyUnlockedKey = "M" + worldIndex + "G" + mythologyIndex + "_StoryPiece";
                    // The cloud key "M1G3_StoryPiece" differs from the local key
                    // "StoryPiece_M1G3". When it is present the piece is set to Read whatever the
                    // local status was.
                    if(nonConsumablesFromCloud.ContainsKey(storyUnlockedKey))
                    {
                        // If key is found, it means that we've got the piece but might not have read it on
                        // another device.
                        SetStoryPieceStatus(worldIndex, mythologyIndex, StoryPieceStatus.Read);
                    }
                }
            }
            
            // Goes over every ThemeType value, None included; the JSON export and load skip None.
            foreach (Theme.ThemeType theme in System.Enum.GetValues(typeof(Theme.ThemeType)))
            {
                // Unlocked pieces by theme.
                string unlockedTracksByThemeKey = theme.ToString() + "_UnlockedTracks";
                
                // Per-theme cloud key, for example "JapanNature_UnlockedTracks".
                if(! nonConsumablesFromCloud.ContainsKey(unlockedTracksByThemeKey))
                    continue;
                    
                List<object> unlockedPieces = nonConsumablesFromCloud.Get<List<object>>(unlockedTracksByThemeKey);
                // An empty list skips the theme entirely, including the smashable check below.
                if(unlockedPieces.Count == 0)
                {
                    continue; // No unlocked pieces for this theme so nothing else to do.
                }
                
                // UnlockTheme adds the base pieces first; the cloud pieces are then appended, and
                // UnlockTrackPiece ignores any already stored.
                UnlockTheme(theme);
                foreach(object piece in unlockedPieces)
                {
                    int trackTypeValue = 0;
                    int.TryParse(piece.ToString(), out trackTypeValue);
                    if(trackTypeValue == 0)
                        continue; // Uninteresting piece of data


                    // The int is cast to TrackType without checking that it is a defined value.
                    UnlockTrackPiece((LevelDecoder.TrackType)trackTypeValue, theme);
                }
                
                // Only the key's presence matters; its stored value is never read.
                if(nonConsumablesFromCloud.ContainsKey(theme.ToString() + "_SmashableUnlocked"))
                {
                    UnlockSmashable(theme);
                }
            }

            // SymbolPowers
            if(nonConsumablesFromCloud.ContainsKey("SymbolPowers"))
            {
                List<object> symbolPowers = nonConsumablesFromCloud.Get<List<object>>("SymbolPowers");
                foreach(object value in symbolPowers)
                {
                    int symbol = -1;
                    int.TryParse(value.ToString(), out symbol);

                    if(symbol == -1)
                        continue;

                    // UnlockSymbol itself ignores NONE, so a value that maps to NONE stores
                    // nothing.
                    UnlockSymbol((SymbolDetection.Power)symbol);
                }
            }
            
            // Infinity
            if(nonConsumablesFromCloud.ContainsKey("InfinityUnlocked"))
            {
                // When the value is false nothing is locked; a local unlock survives the merge.
                bool isInfinityUnlocked = nonConsumablesFromCloud.Get<bool>("InfinityUnlocked");
                if(isInfinityUnlocked)
                {
                    UnlockInfinity();
                }
            }
            
            // UIGuidesShown
            if(nonConsumablesFromCloud.ContainsKey("UIGuidesShown"))
            {
                List<object> uiGuidesShown = nonConsumablesFromCloud.Get<List<object>>("UIGuidesShown");
                foreach(object value in uiGuidesShown)
                {
                    int guide = -1;
                    int.TryParse(value.ToString(), out guide);

                    if(guide == -1)
                        continue;

                    // SetUIGuideTextShown with true adds the id only if it is not already in the
                    // array.
                    SetUIGuideTextShown(guide, true);
                }
            }
            
            // Unlike the categories above, these five flags are assigned from key presence. A flag
            // set locally becomes false when its key is absent from the cloud object.
            PlayerEnteredFirstGate = nonConsumablesFromCloud.ContainsKey("PlayerEnteredFirstGate");
            PlayerOpenedCustomization = nonConsumablesFromCloud.ContainsKey("PlayerOpenedCustomization");
            PlayerOpenedShop = nonConsumablesFromCloud.ContainsKey("PlayerOpenedShop");
            PlayerSelectedNextLevel = nonConsumablesFromCloud.ContainsKey("PlayerSelectedNextLevel");
            PlayerStartedFirstRun = nonConsumablesFromCloud.ContainsKey("PlayerStartedFirstRun");
            
            
                        
            if(nonConsumablesFromCloud.ContainsKey("ElementsIntroduced"))
            {
                List<object> elementVisualised = nonConsumablesFromCloud.Get<List<object>>("ElementsIntroduced");
                foreach(object value in elementVisualised)
                {
                    // Element names are kept as strings; SetElementIntroduced drops exact
                    // duplicates.
                    SetElementIntroduced(value.ToString());
                }
            }

            // Finished loading all the data, update with the new data
            Cloud.Instance.UpdateNonConsumablesToCloud();
            
            // Go to main menu and get vars updated
            LoadingScreen.enterToLoadingScreen("MainMenu");
        }

        /// <summary>
        /// Converets all the current playerprefs values to a JSON string
        /// </summary>
        /// <returns>The player prefs to JSON.</returns>
        public static string ConvertPlayerPrefsToJSON(){
            // One flag is shared by the comma-joined lists below and reset before each; it leaves
            // out the leading comma, so quests [2, 5] become "2,5".
            bool isFirst = true;

            // The TextAsset "PlayerPrefsTemplate" from Resources sets the shape of the output.
            // Every value below is written into a node of that parsed tree, so the template
            // decides the nesting.
            var fieldsAsJSON = ((TextAsset)Resources.Load("PlayerPrefsTemplate")).ToString();

            JSONNode saveData = SimpleJSON.JSON.Parse(fieldsAsJSON);

            // Numbers are stored as strings; LoadPlayerPrefsFromJSON reads them back with AsInt.
            saveData["Mythions"] = Mythions.ToString();
            saveData["StoryFragments"] = StoryFragments.ToString();

            // POWER UPS & CUSTOMIZATION ITEMS

            foreach(var val in Enum.GetValues(typeof(Item.ID))){
                // Each Item.ID value is looked up as a PowerUp. FREE_POWERUP is skipped here and
                // again in the loader, so it never round-trips.
                Item powerUp = Lists.Instance.GetItemByID((int)val, Item.Type.PowerUp);

                if(powerUp.id == (int)Item.ID.FREE_POWERUP) continue;

                saveData["PowerUps"][powerUp.id.ToString()] = GetItemCount(powerUp).ToString();
            }

            Item ActivePowerUp = GetActivePowerUp();
            // 0 stands for no active power-up; the loader skips activation for 0.
            saveData["PowerUpActive"] = (ActivePowerUp != null) ? ActivePowerUp.id.ToString() : "0";


            foreach(var val in Enum.GetValues(typeof(CustomizationItem.ID))){
                Item customizationItem = Lists.Instance.GetItemByID((int)val, Item.Type.Customization);

                // Every customization id is written, with a count of 0 for items the player does
                // not own.
                saveData["CustomizationItems"][customizationItem.id.ToString()] = GetItemCount(customizationItem).ToString();
            }

            // GetActiveCustomizationItemForSlot returns the temporary item when one is set, so a
            // temporary selection is what gets written here. The loader then stores it as the
            // permanent one.
            saveData["CustomizationItemsActive"]["Head"] = GetActiveCustomizationItemForSlot(Customization.Slot.Head).ToString();
            saveData["CustomizationItemsActive"]["Body"] = GetActiveCustomizationItemForSlot(Customization.Slot.Body).ToString();
            saveData["CustomizationItemsActive"]["Regalia"] = GetActiveCustomizationItemForSlot(Customization.Slot.Regalia).ToString();

            // LEVELS
            for(int worldIndex = 1; worldIndex <= 1; worldIndex++)
            {
                for(int mythologyIndex = 1; mythologyIndex <= 7; mythologyIndex++)
                {
                    for(int chapterIndex = 1; chapterIndex <= 6; chapterIndex++)
                    {
                        string prefix = "LevelQuests_M1G" + mythologyIndex + "L" + chapterIndex + "_";
                        int[] completedQuests = GetCompletedQuests(prefix);

                        isFirst = true;
                        string completedQuestsJSON = string.Empty;
                        foreach(int quest in completedQuests)
                        {
                            completedQuestsJSON += (! isFirst) ? "," : string.Empty;
                            isFirst = false;
                            completedQuestsJSON += quest;
                        }

                        // Level data is addressed by integer indexes starting at 1, with the same
                        // world, mythology and chapter values and the same "LevelQuests_M1G…L…_"
                        // prefixes as the merge.
                        saveData["Levels"][worldIndex][mythologyIndex][chapterIndex]["CompletedChallenges"] = completedQuestsJSON;
                        // Only quest slot 1 is exported as the active challenge.
                        saveData["Levels"][worldIndex][mythologyIndex][chapterIndex]["ActiveChallenge"] = GetActiveQuest(prefix, 1).ToString();
                    }

                    // GetUnlockedLevels caps the stored count at the size of the matching
                    // LevelData.levels entry.
                    saveData["UnlockedLevels"][worldIndex][mythologyIndex] = GetUnlockedLevels(worldIndex, mythologyIndex).ToString();

                    // Story status is exported as its enum number, 0 to 2.
                    saveData["StoryPieces"][worldIndex][mythologyIndex] = ((int)GetStoryPieceStatus(worldIndex, mythologyIndex)).ToString();
                }
            }

            // THEMES
            foreach(Theme.ThemeType theme in Enum.GetValues(typeof(Theme.ThemeType)))
            {
                if(theme == Theme.ThemeType.None) continue;

                // IsThemeUnlocked also returns true when GameSettings.UnlockAll is set, so the
                // export then writes "1" for every theme.
                saveData["Themes"][theme.ToString()]["Unlocked"] = (PlayerPrefs.IsThemeUnlocked(theme) ? "1" : "0");

                // The pieces are the stored int array in insertion order, joined below as "1,2,3".
                LevelDecoder.TrackType[] unlockedPieces = PlayerPrefs.GetAllUnlockedPieces(theme);
                isFirst = true;

                string unlockedPiecesJSON = string.Empty;
                foreach(var piece in unlockedPieces)
                {
                    unlockedPiecesJSON += (! isFirst) ? "," : string.Empty;
                    isFirst = false;
                    unlockedPiecesJSON += (int)piece;
                }

                saveData["Themes"][theme.ToString()]["Pieces"] = unlockedPiecesJSON;
                // IsSmashableUnlocked returns false for JapanWater, so its entry is "0" whatever
                // is stored.
                saveData["Themes"][theme.ToString()]["Smashable"] = (PlayerPrefs.IsSmashableUnlocked(theme) ? "1" : "0");
            }

            // SYMBOL POWERS 
            foreach(SymbolDetection.Power symbolPower in Enum.GetValues(typeof(SymbolDetection.Power)))
            {
                // Locked symbols get no write at all. The loader unlocks any symbol whose node is
                // not null.
                if(PlayerPrefs.IsSymbolUnlocked(symbolPower))
                    saveData["SymbolPowers"][symbolPower.ToString()] = "1";
            }


            // UI GUIDES SHOWN


            List<int> uiGuidesShown = new List<int>(PlayerPrefsX.GetIntArray("UIGuidesShown"));
            // Guide ids are read straight from the "UIGuidesShown" array and comma-joined the same
            // way as quests.
            isFirst = true;
            string uiGuidesShownJSON = string.Empty;
            foreach(int quest in uiGuidesShown)
            {
                uiGuidesShownJSON += (! isFirst) ? "," : string.Empty;
                isFirst = false;
                uiGuidesShownJSON += quest;
            }

            saveData["UIGuides"]["UIGuidesShown"] = uiGuidesShownJSON;


            // ELEMENT INTRODUCTIONS

            List<string> elementsIntroduced = new List<string>(PlayerPrefsX.GetStringArray("ElementsIntroduced"));

            // Element names are comma-joined; the loader splits them on commas.
            saveData["ElementsIntroduced"] = string.Join(",", elementsIntroduced.ToArray());
            
            // DARES
            saveData["DaresSeen"] = string.Join(",", PlayerPrefs.GetSeenDares());

            // MISC

            saveData["UIGuides"]["PlayerEnteredFirstGate"] = (PlayerPrefs.PlayerEnteredFirstGate ? "1" : "0");
            // The JSON keys for these flags live under "UIGuides", and each holds "1" or "0".
            saveData["UIGuides"]["PlayerOpenedCustomization"] = (PlayerPrefs.PlayerOpenedCustomization ? "1" : "0");
            saveData["UIGuides"]["PlayerOpenedShop"] = (PlayerPrefs.PlayerOpenedShop ? "1" : "0");
            saveData["UIGuides"]["PlayerSelectedNextLevel"] = (PlayerPrefs.PlayerSelectedNextLevel ? "1" : "0");
            // The JSON key is "PlayerStartedRun", not the property name; the loader reads the same
            // key.
            saveData["UIGuides"]["PlayerStartedRun"] = (PlayerPrefs.PlayerStartedFirstRun ? "1" : "0");

            // The last gate is exported as an int string, defaulting to "0" when unset.
            saveData["LastGate"] = GetLastGate().ToString();

            saveData["IntroSequenceCompleted"] = (PlayerPrefs.IntroSequenceCompleted ? "1" : "0");

            // Infinity
            saveData["Infinity"]["Highscore"] = InfinityRunHighScore.ToString();
            // Unlike themes, the infinity flag is not affected by UnlockAll.
            saveData["Infinity"]["Unlocked"] = (PlayerPrefs.IsInfinityUnlocked() ? "1" : "0");
            
            // FirstRun is an int counter, not a flag, so its full value is exported.
            saveData["FirstRun"] = FirstRun.ToString();
            
            // DateTime.ToString uses the current culture, and the loader reads the value back with
            // DateTime.Parse, which also uses the current culture.
            saveData["DailyRewardCollected"] = PlayerPrefs.GetDailyRewardCollected().ToString();
            
            // Free Ads.
            saveData["FreePowerUpWatched"] = PlayerPrefs.GetFreePowerUpAdShown();
            // The ad timestamps are copied as stored strings, with no conversion.
            saveData["FreeCurrencyWatched"] = PlayerPrefs.GetFreeCurrencyAdShown();
            
            // return the JSON string
            return saveData.ToString();
        }

        /// <summary>
        /// Replaces all local state with JSON in ConvertPlayerPrefsToJSON's layout. DeleteAll runs
        /// first, so every key the JSON does not carry goes back to its default, for example the
        /// debug counter, settings, rejuvenate cost and dare case.
        /// </summary>
        public static void LoadPlayerPrefsFromJSON(string jsonData){
            UnityEngine.PlayerPrefs.DeleteAll();

            JSONNode jsonNode = SimpleJSON.JSON.Parse(jsonData);

            // Mythions & Story Fragments
            SetMythions(jsonNode["Mythions"].AsInt);
            // SetMythions and SetStoryFragments each raise currencyChangeHandler, so listeners are
            // notified twice during a load.
            SetStoryFragments(jsonNode["StoryFragments"].AsInt);

            // POWER UPS & CUSTOMIZATION

            foreach(var val in Enum.GetValues(typeof(Item.ID))){
                Item powerUp = Lists.Instance.GetItemByID((int)val, Item.Type.PowerUp);

                if(powerUp.id == (int)Item.ID.FREE_POWERUP) continue;

                // Iterates the same ids and skips the same FREE_POWERUP as the export, so the
                // counts line up.
                SetItemCount(powerUp, jsonNode["PowerUps"][powerUp.id.ToString()].AsInt);

            }

            int activePowerUp = jsonNode["PowerUpActive"].AsInt;
            // 0 means no active power-up. Any other id is looked up and stored as the active one.
            if(activePowerUp != 0)
            {
                Item toActivate = Lists.Instance.GetItemByID(activePowerUp, Item.Type.PowerUp);
                SetActivePowerUp(toActivate);
            }


            foreach(var val in Enum.GetValues(typeof(CustomizationItem.ID))){
                Item item = Lists.Instance.GetItemByID((int)val, Item.Type.Customization);

                // Customization counts come back for every customization id, zeros included.
                SetItemCount(item, jsonNode["CustomizationItems"][item.id.ToString()].AsInt);
            }

            int head = jsonNode["CustomizationItemsActive"]["Head"].AsInt;
            // SetActiveCustomizationItem without the temp flag writes the permanent key for the
            // item's own Slot, so the slot used is the item's and not the JSON field name.
            if(head != 0){
                Item toActivate = Lists.Instance.GetItemByID(head, Item.Type.Customization); 
                SetActiveCustomizationItem((CustomizationItem)toActivate);
            }

            int body = jsonNode["CustomizationItemsActive"]["Body"].AsInt;
            if(body != 0){
                Item toActivate = Lists.Instance.GetItemByID(body, Item.Type.Customization); 
                SetActiveCustomizationItem((CustomizationItem)toActivate);
            }

            int regalia = jsonNode["CustomizationItemsActive"]["Regalia"].AsInt;
            if(regalia != 0){
                Item toActivate = Lists.Instance.GetItemByID(regalia, Item.Type.Customization); 
                SetActiveCustomizationItem((CustomizationItem)toActivate);
            }

            // LEVELS
            for(int worldIndex = 1; worldIndex <= 1; worldIndex++)
            {
                for(int mythologyIndex = 1; mythologyIndex <= 7; mythologyIndex++)
                {
                    for(int chapterIndex = 1; chapterIndex <= 6; chapterIndex++)
                    {
                        // Uses the same "LevelQuests_M1G<m>L<c>_" prefix scheme as the export,
                        // with the world part fixed as M1.
                        string prefix = "LevelQuests_M1G" + mythologyIndex + "L" + chapterIndex + "_";

                        string completed = jsonNode["Levels"][worldIndex][mythologyIndex][chapterIndex]["CompletedChallenges"];

                        // A missing node reads as null and skips the level; both its completed
                        // list and its active quest are then left at their defaults.
                        if(completed == null) continue;

                        // RemoveEmptyEntries turns "" into an empty array and "2,5" into
                        // {"2","5"}. Entries that fail to parse become 0 and stay in the array.
                        string[] strCompletedQuests = completed.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        int[] completedQuests = new int[strCompletedQuests.Length];
                        for (int i = 0; i < strCompletedQuests.Length; ++i) 
                        {
                            int value = 0;
                            int.TryParse(strCompletedQuests[i], out value);
                            completedQuests [i] = value;
                        }

                        SetCompletedQuests(prefix, completedQuests);
                        
                        // Only slot 1 is restored, matching the export.
                        SetActiveQuest(prefix, 1, jsonNode["Levels"][worldIndex][mythologyIndex][chapterIndex]["ActiveChallenge"].AsInt);
                    }

                    // Writes the unlocked count under "M<world>G<mythology>"; the value is stored
                    // as given, and the cap is applied only when it is read.
                    UnlockLevel(worldIndex, mythologyIndex, jsonNode["UnlockedLevels"][worldIndex][mythologyIndex].AsInt);

                    // The int is cast to StoryPieceStatus without checking its range.
                    SetStoryPieceStatus(worldIndex, mythologyIndex, (StoryPieceStatus)jsonNode["StoryPieces"][worldIndex][mythologyIndex].AsInt);
                }
            }

            // THEMES
            foreach(Theme.ThemeType theme in Enum.GetValues(typeof(Theme.ThemeType)))
            {
                if(theme == Theme.ThemeType.None) continue;

                // A theme flag of 1 also unlocks the base pieces, through UnlockTheme.
                if(jsonNode["Themes"][theme.ToString()]["Unlocked"].AsInt == 1)
                    UnlockTheme(theme);

                string unlockedPieces = jsonNode["Themes"][theme.ToString()]["Pieces"];

                // A missing "Pieces" node also skips this theme's smashable flag.
                if(unlockedPieces == null) continue;

                // Split keeps empty entries, so "" gives one empty entry. It fails to parse, stays
                // 0 and is skipped by the check below.
                string[] strCompletedQuests = unlockedPieces.Split(',');
                foreach(string piece in strCompletedQuests)
                {
                    int value = 0;
                    int.TryParse(piece, out value);
                    if(value != 0)
                        UnlockTrackPiece((LevelDecoder.TrackType)value, theme);
                }

                if(jsonNode["Themes"][theme.ToString()]["Smashable"].AsInt == 1)
                    UnlockSmashable(theme);
            }

            // SYMBOLS
            foreach(SymbolDetection.Power power in System.Enum.GetValues(typeof(SymbolDetection.Power)))
            {
                // Only the node's existence is tested; its value is never read.
                if(jsonNode["SymbolPowers"][power.ToString()] != null)
                    UnlockSymbol(power);
            }

            string uiGuidesShown = (string) jsonNode["UIGuides"]["UIGuidesShown"];
            string[] strGuidesShown = uiGuidesShown.Split(',');
            foreach(string guideShown in strGuidesShown)
            {
                int value = -1;
                // Failed parses are set to -1 by hand, so the empty entry that Split returns for
                // "" is skipped.
                if(! int.TryParse(guideShown, out value)) value = -1;
                if(value != -1)
                    SetUIGuideTextShown(value, true);
            }

            string elementsIntroduced = (string) jsonNode["ElementsIntroduced"];
            string[] strIntroductions = elementsIntroduced.Split(',');
            foreach(string introduction in strIntroductions)
            {
                SetElementIntroduced(introduction);
            }
            
            string dares = (string) jsonNode["DaresSeen"];
            // The export joins GetSeenDares with commas, so splitting on commas here returns the
            // single ids. Each is stored again through SetDareSeen with ';' separators.
            string[] strDares = dares.Split(',');
            foreach(string dare in strDares)
            {
                SetDareSeen(dare);
            }


            // Each flag is true only when its node reads as the int 1.
            PlayerPrefs.PlayerEnteredFirstGate = jsonNode["UIGuides"]["PlayerEnteredFirstGate"].AsInt == 1;
            PlayerPrefs.PlayerOpenedCustomization = jsonNode["UIGuides"]["PlayerOpenedCustomization"].AsInt == 1;
            PlayerPrefs.PlayerOpenedShop = jsonNode["UIGuides"]["PlayerOpenedShop"].AsInt == 1;
            PlayerPrefs.PlayerSelectedNextLevel = jsonNode["UIGuides"]["PlayerSelectedNextLevel"].AsInt == 1;
            PlayerPrefs.PlayerStartedFirstRun = jsonNode["UIGuides"]["PlayerStartedRun"].AsInt == 1;

            // Restores the last gate; a missing node reads through AsInt.
            SetLastGate(jsonNode["LastGate"].AsInt);

            IntroSequenceCompleted = jsonNode["IntroSequenceCompleted"].AsInt == 1;

            // Infinity Run
            InfinityRunHighScore = jsonNode["Infinity"]["Highscore"].AsInt;
            // Writes the infinity flag explicitly in both branches: 1 when the JSON says 1,
            // otherwise 0.
            if(jsonNode["Infinity"]["Unlocked"].AsInt == 1)
            {
                UnlockInfinity();   
            }else{
                LockInfinity();
            }
            
            // FirstRun is restored as an int counter.
            FirstRun = jsonNode["FirstRun"].AsInt;
            
            // DateTime.Parse throws FormatException when the string is not a date in the current
            // culture. SetDailyRewardCollected also triggers the cloud push-tag update.
            PlayerPrefs.SetDailyRewardCollected(System.DateTime.Parse(jsonNode["DailyRewardCollected"]));
            
            PlayerPrefs.SetFreePowerUpAdShown(jsonNode["FreePowerUpWatched"]);
            // The ad timestamps are stored back as raw strings.
            PlayerPrefs.SetFreeCurrencyAdShown(jsonNode["FreeCurrencyWatched"]);
        }

        public static int GetDebugRunNumber()
        {
            // Reads 1 when no run number has been stored yet.
            return UnityEngine.PlayerPrefs.GetInt(DEBUG_KEY + "RunNumber", 1);
        }

        public static void IncDebugRunNumber()
        {
            // Each call adds one to the stored value, or to the default 1, so the first call
            // stores 2.
            UnityEngine.PlayerPrefs.SetInt(DEBUG_KEY + "RunNumber", GetDebugRunNumber() + 1);
        }


        /// <summary>
        /// Returns number of unlocked chapters for the given world and mythology.
        /// </summary>
        public static int GetUnlockedLevels(int mythology, int chapter)
        {
            // Returns 0 for indexes below 1 and for a chapter index that is not less than
            // LevelData.levels.Length.
            if(mythology < 1 || chapter < 1 || chapter >= LevelData.levels.Length) return 0;

            // The key is "M<mythology>G<chapter>", the same key UnlockLevel writes.
            int levels = UnityEngine.PlayerPrefs.GetInt("M" + mythology + "G" + chapter, 0);
            int maxLevels = LevelData.levels[chapter].Length;

            // Caps the stored count at the number of entries in LevelData.levels[chapter]: 9
            // stored with 6 entries returns 6.
            return Mathf.Min(levels, maxLevels);
        }

        /// <summary>
        /// Returns if the given level has been completed.
        /// </summary>
        public static bool IsLevelCompleted(int mythology, int chapter, int level)
        {
            // Same bounds check as GetUnlockedLevels, plus level must be at least 1.
            if(mythology < 1 || chapter < 1 || chapter >= LevelData.levels.Length || level < 1) return false;

            // A level counts as completed when its completed-quest array has at least one entry.
            // The key uses the mythology argument, so it lines up with the fixed "M1" quest
            // prefixes only when mythology is 1.
            int[] completedQuests = PlayerPrefsX.GetIntArray("LevelQuests_M" + mythology + "G" + chapter + "L" + level + "_Completed");

            return (completedQuests.Length > 0);
        }

        public static void UnlockLevel(int mythology, int chapter, int level)
        {
            // Invalid indexes are ignored. Otherwise the count is overwritten, and can be lowered
            // as well as raised.
            if(mythology < 1 || chapter < 1 || chapter >= LevelData.levels.Length) return;

            UnityEngine.PlayerPrefs.SetInt("M" + mythology + "G" + chapter, level);
        }

        public static void SetLastGate(int gate)
        {
            // The last gate is a plain int stored under "LastGate".
            UnityEngine.PlayerPrefs.SetInt("LastGate", gate);
        }

        public static int GetLastGate()
        {
            // Reads 0 when no gate has been stored.
            return UnityEngine.PlayerPrefs.GetInt("LastGate", 0);
        }

        public static bool IsStoryCompleted(int storyId)
        {
            int[] completedStories = PlayerPrefsX.GetIntArray("CompletedStories");
            // Linear search over the stored int array.
            return completedStories.Contains(storyId);
        }

        public static void SetStoryCompleted(int storyId)
        {
            // Reads the array, adds the id if it is new and writes it back, so repeated calls
            // leave no duplicates.
            List<int> completedStories = new List<int>(PlayerPrefsX.GetIntArray("CompletedStories"));
			if(! completedStories.Contains(storyId)) completedStories.Add(storyId);
			PlayerPrefsX.SetIntArray("CompletedStories", completedStories.ToArray());
        }

        public static void ResetCompletedStories()
        {
            // Removing the key makes later reads return an empty array.
            UnityEngine.PlayerPrefs.DeleteKey("CompletedStories");
        }

        public static int GetItemCount(Item item)
        {
            // Items of type PowerUp use PowerUp.prefix and every other type uses Item.prefix. The
            // count key is then prefix + id + "Count".
            var pref = item.type == Item.Type.PowerUp ? PowerUp.prefix : Item.prefix;
            return GetItemCount(pref, item.id);
        }
        
        /// <summary>
        /// Call this method to get the amount of items of the given type and id.
        /// </summary>
        public static int GetItemCount(Item.Type type, int id)
        {
            // Same prefix choice as the Item overload, for callers that have only a type and id.
            var pref = type == Item.Type.PowerUp ? PowerUp.prefix : Item.prefix;
            return GetItemCount(pref, id);
        }

        public static bool AddItemCount(Item item, int amount)
        {
            var pref = item.type == Item.Type.PowerUp ? PowerUp.prefix : Item.prefix;
            AddItemCount(pref, item.id, amount);
            // Always returns true.
            return true;
        }
        
        /// <summary>
        /// Call this method to add some amount to the object with the given type and id. Amount can be negative to decrease the count.
        /// </summary>
        public static bool AddItemCount(Item.Type type, int itemId, int amount)
        {
            var pref = type == Item.Type.PowerUp ? PowerUp.prefix : Item.prefix;
            AddItemCount(pref, itemId, amount);
            // Always returns true; a negative amount lowers the count.
            return true;
        }
        
        /// <summary>
        /// Call this method to set the item count for the given item.
        /// </summary>
        public static bool SetItemCount(Item item, int amount)
        {
            var pref = item.type == Item.Type.PowerUp ? PowerUp.prefix : Item.prefix;
            // Overwrites the stored count instead of adding to it.
            SetItemCount(pref, item.id, amount);

            return true;
        }
        
        /// <summary>
        /// Call this method to decrease the item count for the given item.
        /// </summary>
        public static void DecreaseItemCount(Item item, int amount)
        {
            var pref = item.type == Item.Type.PowerUp ? PowerUp.prefix : Item.prefix;
            // Subtracts the amount from the stored count, using the same key as AddItemCount.
            DecreaseItemCount(pref, item.id, amount);
        }
        
        /// <summary>
        /// Sets the given power up as in use.
        /// </summary>
        public static void SetActivePowerUp(Item powerUp)
        {
            // null clears the selection by storing 0, which GetActivePowerUp reads back as no
            // power-up.
            if(powerUp == null)
            {
                SetPowerUpInUse(0);
                return;
            }
            
            SetPowerUpInUse(powerUp.id);
        }
        
        /// <summary>
        /// Gets the active power up id from the player prefs.
        /// </summary>
        public static Item GetActivePowerUp()
        {
            int powerupInUse = PlayerPrefs.GetPowerUpInUse();
            // 0 is the "none" value, whether the key is missing or was cleared by
            // SetActivePowerUp(null).
            if(powerupInUse == 0)
            {
                return null;
            }
            
            return Lists.Instance.GetItemByID(powerupInUse, Item.Type.PowerUp);
        }

        /* PRIVATE SECTION */

        // PowerUps

        private static int GetItemCount(string prefix, int itemID)
        {
            // The shared count key for all the overloads, for example prefix + 7 + "Count"; it
            // reads 0 when missing.
            return UnityEngine.PlayerPrefs.GetInt(prefix + itemID + "Count", 0);
        }

        private static void AddItemCount(string prefix, int itemID, int amount)
        {
            // Read-modify-write of the same key; amount is added as given.
            UnityEngine.PlayerPrefs.SetInt(prefix + itemID + "Count", GetItemCount(prefix, itemID) + amount);
        }

        private static void SetItemCount(string prefix, int itemID, int amount)
        {
            // Writes the amount directly over any stored count.
            UnityEngine.PlayerPrefs.SetInt(prefix + itemID + "Count", amount);
        }

        private static void DecreaseItemCount(string prefix, int itemID, int amount)
        {
            // Like AddItemCount with the sign flipped.
            UnityEngine.PlayerPrefs.SetInt(prefix + itemID + "Count", GetItemCount(prefix, itemID) - amount);
        }

        private static int GetPowerUpInUse()
        {
            // The active power-up key is PowerUp.prefix + "Active".
            return UnityEngine.PlayerPrefs.GetInt(PowerUp.prefix + "Active", 0);
        }

        private static void SetPowerUpInUse(int powerUpId)
        {
            // The id is written as the active power-up; 0 clears it.
            UnityEngine.PlayerPrefs.SetInt(PowerUp.prefix + "Active", (int)powerUpId);
        }

        // Customization

        /// <summary>
        /// Gets the active customization item id from the player prefs for the given slot.
        /// First checks whether a temp customization is in use.
        /// </summary>
        public static int GetActiveCustomizationItemForSlot(Customization.Slot slot)
        {
            // A nonzero temporary id takes priority. With temp 0 and permanent 12 the result is
            // 12; with temp 5 it is 5.
            int tempCustomization = UnityEngine.PlayerPrefs.GetInt(Customization.prefix + "Temp_" + slot.ToString() + "_Active", 0);

            if(tempCustomization != 0)
            {
                return tempCustomization;
            }
            
            // Falls back to the permanent key, which reads 0 when the slot is empty.
            return UnityEngine.PlayerPrefs.GetInt(Customization.prefix + slot.ToString() + "_Active", 0);
        }
        
        /// <summary>
        /// Gets the active customization item id from the player prefs.
        /// </summary>
        public static int GetActiveTempCustomizationItemForSlot(Customization.Slot slot)
        {
            // Reads only the temporary key and ignores the permanent one.
            return UnityEngine.PlayerPrefs.GetInt(Customization.prefix + "Temp_" + slot.ToString() + "_Active", 0);
        }
        
        /// <summary>
        /// Sets the given Customization as in use.
        /// </summary>
        public static void SetActiveCustomizationItem(CustomizationItem customizationItem, bool tempCustomization = false)
        {
            // The temp flag is checked before the null test. A temporary selection writes only the
            // temp key and leaves the permanent one as it was.
            if(tempCustomization)
            {
                SetActiveTempCustomizationItem(customizationItem);
                return;
            }
            
            if(customizationItem == null)
            {
                return;
            }

            // The item's Slot becomes the key text through string concatenation, matching the
            // slot.ToString() used by the readers.
            UnityEngine.PlayerPrefs.SetInt(Customization.prefix + customizationItem.Slot + "_Active", (int)customizationItem.id);
        }
        
        /// <summary>
        /// Sets the given Customization as in use.
        /// </summary>
        private static void SetActiveTempCustomizationItem(CustomizationItem customizationItem)
        {
            // Writes the temporary key for the item's own slot.
            UnityEngine.PlayerPrefs.SetInt(Customization.prefix + "Temp_" + customizationItem.Slot + "_Active", (int)customizationItem.id);
        }
        
        /// <summary>
        /// Sets all the temporary slots of the customization item to nothing.
        /// </summary>
        public static void ResetTempCustomizationItems()
        {
            // With all temporary keys at 0, GetActiveCustomizationItemForSlot falls back to the
            // permanent selection for every slot.
            UnityEngine.PlayerPrefs.SetInt(Customization.prefix + "Temp_" + Customization.Slot.Head + "_Active", 0);
            UnityEngine.PlayerPrefs.SetInt(Customization.prefix + "Temp_" + Customization.Slot.Body + "_Active", 0);
            UnityEngine.PlayerPrefs.SetInt(Customization.prefix + "Temp_" + Customization.Slot.Regalia + "_Active", 0);
        }

        public static void ResetCustomizationItemForSlot(Customization.Slot slot, bool tempCustomization)
        {
            if(tempCustomization)
            {
                // Clears only the temporary key; the permanent selection stays.
                UnityEngine.PlayerPrefs.SetInt(Customization.prefix + "Temp_" + slot.ToString() + "_Active", 0);
                return;
            }
                
            // Clears the permanent key for the slot.
            UnityEngine.PlayerPrefs.SetInt(Customization.prefix + slot.ToString() + "_Active", 0);
        }

        public static List<int> GetOwnedCustomizationItems()
        {
            var ownedItems = new List<int>();

            foreach(var val in Enum.GetValues(typeof(CustomizationItem.ID))){
                Item item = Lists.Instance.GetItemByID((int)val, Item.Type.Customization);
                // Any nonzero count counts as owned; only an exact 0 is skipped.
                if(GetItemCount(item) == 0)
                    continue;

                ownedItems.Add(item.id);
            }
            return ownedItems;
        }

        //Quests

        public static int GetQuestProgress(string prefix, int questID)
        {
            // The progress key is the prefix plus the quest id, for example
            // "LevelQuests_M1G3L2_4", and reads 0 when unset.
            return UnityEngine.PlayerPrefs.GetInt(prefix + questID, 0);
        }
        
        public static void SetQuestProgress(string prefix, int questID, int progress)
        {
            UnityEngine.PlayerPrefs.SetInt(prefix + questID, progress);
        }
        
        public static string GetQuestCooldown(string prefix, int slot)
        {
            // When unset, this returns an empty string: the slot has no cooldown.
            return UnityEngine.PlayerPrefs.GetString(prefix + "Slot_" + slot + "_Cooldown", string.Empty);
        }
        
        public static void SetQuestCooldown(string prefix, int slot, string value)
        {
            // Stores the cooldown string as given; its format is up to the caller.
            UnityEngine.PlayerPrefs.SetString(prefix + "Slot_" + slot + "_Cooldown", value);
        }
        
        public static int GetActiveQuest(string prefix, int slot)
        {
            // When unset, the slot is free (0); level challenges then activate their first one.
            return UnityEngine.PlayerPrefs.GetInt(prefix + "Active_" + slot, 0);
        }
        
        public static void SetActiveQuest(string prefix, int slot, int questID)
        {
            // Per-slot key: prefix + "Active_" + slot.
            UnityEngine.PlayerPrefs.SetInt(prefix + "Active_" + slot, questID);
        }
        
        public static int GetQuestLastActivated(string prefix)
        {
            // Only a day of the month (1–31) is stored. When unset, today's day is returned.
            return UnityEngine.PlayerPrefs.GetInt(prefix + "LastActivated", DateTime.Now.Day);
        }
        
        public static void SetQuestLastActivated(string prefix, int day)
        {
            // Stores the day number only; month and year are not kept.
            UnityEngine.PlayerPrefs.SetInt(prefix + "LastActivated", day);
        }
        
        public static int[] GetCompletedQuests(string prefix)
        {
            // Key is prefix + "Completed", the same array that IsLevelCompleted and
            // CompletedChallengesForChapter read.
            return PlayerPrefsX.GetIntArray(prefix + "Completed");
        }
        
        public static void SetCompletedQuests(string prefix, int[] completedQuests)
        {
            // Replaces the whole array; passing an empty array clears it.
            PlayerPrefsX.SetIntArray(prefix + "Completed", completedQuests);
        }

        /// <summary>
        /// Returns the number of challenges completed for the given chapter.
        /// </summary>
        public static int CompletedChallengesForChapter(int chapter)
        {
            // Returns 0 when chapter is below 1 or above LevelData.levels.Length.
            if(chapter < 1 || chapter > LevelData.levels.Length) return 0;

            // The level count comes from LevelData.levels[chapter], and the loop runs from 1 to
            // that count.
            int totalLevelsInChapter = LevelData.levels[chapter].Length;
            int completedQuests = 0;

            for (int level = 1; level <= totalLevelsInChapter; ++level)
            {
                // Quest prefixes here fix the world as M1, the same as the rest of the class.
                string prefix = "LevelQuests_M1G" + chapter + "L" + level + "_";
                int[] completedQuestInLevel = GetCompletedQuests(prefix);
                if(completedQuestInLevel == null) continue;

                // Adds up the array lengths: levels holding 2, 0 and 1 completed quests give 3.
                completedQuests += completedQuestInLevel.Length;
            }

            return completedQuests;
        }


        // Dares

        /// <summary>
        /// The current value of the dare case. 0 Means the dare section should be disabled.
        /// </summary>
        public static int DareCase
        {
            // Defaults to GameSettings.DARE_DISABLED when no case has been stored.
            get { return UnityEngine.PlayerPrefs.GetInt("dare_case", GameSettings.DARE_DISABLED); }
            set { UnityEngine.PlayerPrefs.SetInt("dare_case", value); }
        }

        public static string[] GetSeenDares()
        {
            // The string is split on ';'. After SetDareSeen("a") and SetDareSeen("b") it is
            // "a;b;", which splits to "a", "b" and a trailing empty entry. An empty store gives
            // one empty entry.
            string daresJoined = UnityEngine.PlayerPrefs.GetString("Dares_Seen", "");
            return daresJoined.Split(';');
        }

        public static void SetDareSeen(string dareId)
        {
            string[] dares = GetSeenDares();
            // An id that is already present is not appended again.
            if(dares.Contains(dareId))
            {
                return;
            }

            string daresJoined = UnityEngine.PlayerPrefs.GetString("Dares_Seen", "");
            // Each id is appended with a trailing ';', which is what makes the split above return
            // a trailing empty entry.
            daresJoined += (dareId + ";");
            UnityEngine.PlayerPrefs.SetString("Dares_Seen", daresJoined);
        }

        public static void SetDailyDarePlayed(System.DateTime dateTime)
        {
            // Stored with the current culture's DateTime.ToString.
            UnityEngine.PlayerPrefs.SetString("DailyDarePlayed", dateTime.ToString());
        }
        
        public static System.DateTime GetDailyDarePlayed()
        {
            // When the key is missing, a fixed default string is parsed instead;
            // Convert.ToDateTime uses the current culture.
            return System.Convert.ToDateTime(UnityEngine.PlayerPrefs.GetString("DailyDarePlayed", "1/1/2015 00:00:00 AM"));
        }
        
        /// <summary>
        /// Get the current level for the given symbol power.
        /// </summary>
        public static int GetSymbolLevel(SymbolDetection.Power symbol)
        {
            // A symbol with no stored level reads as level 1.
            return UnityEngine.PlayerPrefs.GetInt("SymbolPowers_" + symbol.ToString(), 1); // Default with level 1
        }
        
        /// <summary>
        /// Sets the level for the given symbol power.
        /// </summary>
        public static void SetSymbolLevel(SymbolDetection.Power symbol, int symbolLevel)
        {
            // The level key "SymbolPowers_<name>" is separate from the unlock key
            // "SymbolPower_<name>_unlocked".
            UnityEngine.PlayerPrefs.SetInt("SymbolPowers_" + symbol.ToString(), symbolLevel);
        }

        // Level up symbol power, maximum is level 4
        public static void SymbolLevelUp(SymbolDetection.Power symbol)
        {
            // Capped at 4: level 3 becomes 4, and level 4 stays 4.
            int level = GetSymbolLevel(symbol) + 1;
            if (level > 4)
                level = 4;

            SetSymbolLevel(symbol, level);
        }
        
        /// <summary>
        /// Unlocks the given symbol power.
        /// </summary>
        public static void UnlockSymbol(SymbolDetection.Power symbol)
        {
            // NONE is never stored as unlocked.
            if(symbol == SymbolDetection.Power.NONE)
            {
                return;
            }
            // Stores 1 under "SymbolPower_<name>_unlocked"; IsSymbolUnlocked tests for exactly 1.
            UnityEngine.PlayerPrefs.SetInt("SymbolPower_" + symbol.ToString() + "_unlocked", 1);
        }
        
        /// <summary>
        /// Returns whether the given symbol power is unlocked.
        /// </summary>
        public static bool IsSymbolUnlocked(SymbolDetection.Power symbol)
        {
            // Missing key reads 0, so symbols are locked by default.
            return UnityEngine.PlayerPrefs.GetInt("SymbolPower_" + symbol.ToString() + "_unlocked", 0) == 1;
        }

        /// <summary>
        /// Returns whether any of the symbols, except for Spiral, is unlocked.
        /// </summary>
        public static bool IsAnySymbolUnlocked()
        {
            bool isAnySymbolUnlocked = false;
            foreach(SymbolDetection.Power symbol in System.Enum.GetValues(typeof(SymbolDetection.Power)))
            {
                // NONE and SPIRAL are left out, so the starting SPIRAL alone does not make this
                // return true.
                if(symbol == SymbolDetection.Power.NONE || symbol == SymbolDetection.Power.SPIRAL)
                {
                    continue;
                }

                if(IsSymbolUnlocked(symbol))
                {
                    isAnySymbolUnlocked = true;
                    // Stops at the first unlocked symbol found.
                    break;
                }
            }

            return isAnySymbolUnlocked;
        }
        
        /// <summary>
        /// Gets a list of all the unlocked symbols.
        /// </summary>
        public static List<SymbolDetection.Power> GetAllUnlockedSymbols()
        {
            List<SymbolDetection.Power> unlockedSymbols = new List<SymbolDetection.Power>();
            
            // Casts each integer from 1 to the name count minus 1 to a Power. The integer value 0
            // is never checked.
            for (int i = 1; i < System.Enum.GetNames(typeof(SymbolDetection.Power)).Length;++i)
            {
                if(IsSymbolUnlocked((SymbolDetection.Power)i))
                {
                    unlockedSymbols.Add((SymbolDetection.Power)i);
                }
            }
            
            return unlockedSymbols;
        }

        /// <summary>
        /// Sets the status of a story piece
        /// </summary>
        /// <param name="mythology">Mythology.</param>
        /// <param name="chapter">Chapter.</param>
        /// <param name="newStatus">The new status of the piece</param>
        public static void SetStoryPieceStatus(int mythology, int chapter, StoryPieceStatus newStatus)
        {
            // Key example: mythology 1 and chapter 3 give "StoryPiece_M1G3".
            string key = "StoryPiece_M" + mythology + "G" + chapter;
            UnityEngine.PlayerPrefs.SetInt(key, (int)newStatus);
        }

        /// <summary>
        /// Gets the status of a story piece
        /// </summary>
        /// <returns>The status of the piece</returns>
        public static StoryPieceStatus GetStoryPieceStatus(int mythology, int chapter)
        {
            string key = "StoryPiece_M" + mythology + "G" + chapter;
            // Locked (0) is the default for a missing key.
            return (StoryPieceStatus)UnityEngine.PlayerPrefs.GetInt(key, (int)StoryPieceStatus.Locked);
        }
        
        /// <summary>
        /// Gets the number of unread, unlocked, story pieces
        /// </summary>
        /// <returns>Number of unread, unlocked, story pieces</returns>
        public static int UnreadStoryPieces()
        {
            int unreadPieces = 0;
            // Only world 1 and mythologies 1 to 7 are counted, matching the seven story pieces.
            for(int i = 1; i <= 7; i++)
            {
                if(PlayerPrefs.GetStoryPieceStatus(1, i) == StoryPieceStatus.Unlocked)
                {
                    unreadPieces++;
                }
            }
            
            return unreadPieces;
        }
        
         /// <summary>
        /// Sets all unlocked, unread, story pieces as unlocked but read, so unread story icon will not appear
        /// </summary>
        public static void MarkUnlockedStoryPiecesRead()
        {
            for(int i = 1; i <= 7; i++)
            {
                // Only Unlocked pieces change; Locked and Read ones stay as they are.
                if(PlayerPrefs.GetStoryPieceStatus(1, i) != StoryPieceStatus.Unlocked)
                {
                    continue;
                }
                
                PlayerPrefs.SetStoryPieceStatus(1, i, StoryPieceStatus.Read);
            }
        }
        
        
        /// <summary>
        /// Locks all story pieces
        /// </summary>
        public static void LockAllStoryPieces()
        {
            for(int i = 1; i <= 7; i++)
            {
                // Overwrites all seven pieces, Read ones included.
                PlayerPrefs.SetStoryPieceStatus(1, i, StoryPieceStatus.Locked);
            }
        }

        /// <summary>
        /// Unlocks the theme and all corresponding track pieces and the smashable object
        /// </summary>
        public static void UnlockAllInTheme(Theme.ThemeType theme)
        {
            // Sets the theme flag directly instead of calling UnlockTheme; the loop below covers
            // the base pieces anyway.
            UnityEngine.PlayerPrefs.SetInt(unlockedPrefix + theme.ToString(), 1);

            System.Array values = System.Enum.GetValues(typeof(LevelDecoder.TrackType));

            foreach(LevelDecoder.TrackType track in values)
            {
                // Every TrackType except NONE, INTRO and RANDOM is unlocked.
                if(track == LevelDecoder.TrackType.NONE || track == LevelDecoder.TrackType.INTRO || track == LevelDecoder.TrackType.RANDOM)
                {
                    continue;
                }

                // Each call reads and rewrites the whole piece array for the theme.
                UnlockTrackPiece(track, theme);
            }

            UnlockSmashable(theme);
        }

        /// <summary>
        /// Unlocks the theme and all corresponding track pieces
        /// </summary>
        public static void UnlockTheme(Theme.ThemeType theme)
        {
            // Writes 1 to the same flag key that LockTheme sets to 0.
            UnityEngine.PlayerPrefs.SetInt(unlockedPrefix + theme.ToString(), 1);

            // Base pieces needed to create an endless chapter
            UnlockTrackPiece(LevelDecoder.TrackType.STRAIGHT, theme);
            UnlockTrackPiece(LevelDecoder.TrackType.TURNLEFT, theme);
            UnlockTrackPiece(LevelDecoder.TrackType.TURNRIGHT, theme);
            UnlockTrackPiece(LevelDecoder.TrackType.HILLUP, theme);
            UnlockTrackPiece(LevelDecoder.TrackType.HILLDOWN, theme);

            // Make sure the first theme of the mythology is avaliable in infinity mode
            // Or games start with the new theme and no base pieces will be avaliabled causing an error
            if(theme == Theme.ThemeType.JapanNature || theme == Theme.ThemeType.JapanDream)
            {
                UnlockTrackPiece(LevelDecoder.TrackType.ENTRANCE, theme);
                UnlockTrackPiece(LevelDecoder.TrackType.EXIT, theme);
            }
        }

        /// <summary>
        /// Locks the theme
        /// </summary>
        public static void LockTheme(Theme.ThemeType theme)
        {
            // Clears only the flag; stored pieces and the smashable flag stay.
            UnityEngine.PlayerPrefs.SetInt(unlockedPrefix + theme.ToString(), 0);
        }

        /// <summary>
        /// Returns whether the theme is unlocked
        /// </summary>
        public static bool IsThemeUnlocked(Theme.ThemeType theme)
        {
            // A locked theme still reports unlocked when GameSettings.UnlockAll is set.
            return UnityEngine.PlayerPrefs.GetInt(unlockedPrefix + theme.ToString(), 0) == 1 || GameSettings.UnlockAll;
        }

        /// <summary>
        /// Unlocks the track piece for the given theme
        /// </summary>
        public static void UnlockTrackPiece(LevelDecoder.TrackType track, Theme.ThemeType theme)
        {
            string key = unlockedPrefix + theme.ToString() + "_pieces";
            // Read-modify-write of the int array; an existing piece is not added twice.
            List<int> pieces = new List<int>(PlayerPrefsX.GetIntArray(key));
            if(! pieces.Contains((int)track)) pieces.Add((int)track);
            PlayerPrefsX.SetIntArray(key, pieces.ToArray());
        }

        /// <summary>
        /// Locks the track piece for the given theme
        /// </summary>
        public static void LockTrackPiece(LevelDecoder.TrackType track, Theme.ThemeType theme)
        {
            string key = unlockedPrefix + theme.ToString() + "_pieces";
            List<int> pieces = new List<int>(PlayerPrefsX.GetIntArray(key));
            // Removes the piece if present and writes the array back either way.
            if(pieces.Contains((int)track)) pieces.Remove((int)track);
            PlayerPrefsX.SetIntArray(key, pieces.ToArray());
        }

        /// <summary>
        /// Returns whether the track piece is unlocked for the given theme
        /// </summary>
        public static bool IsTrackPieceUnlocked(LevelDecoder.TrackType track, Theme.ThemeType theme)
        {
            // UnlockAll reports every piece as unlocked without reading the store.
            if(GameSettings.UnlockAll)
                return true;

            string key = unlockedPrefix + theme.ToString() + "_pieces";
            int[] pieces = PlayerPrefsX.GetIntArray(key);
            // Linear search over the stored ints for the piece's enum value.
            foreach(int piece in pieces)
            {
                if(piece == (int)track) return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the avaliable pieces to the given theme.
        /// </summary>
        public static LevelDecoder.TrackType[] GetAllUnlockedPieces(Theme.ThemeType theme)
        {
            // Returns the stored pieces in insertion order and ignores GameSettings.UnlockAll.
            string key = unlockedPrefix + theme.ToString() + "_pieces";
            int[] pieces = PlayerPrefsX.GetIntArray(key);
            LevelDecoder.TrackType[] returnPieces = new LevelDecoder.TrackType[pieces.Length];

            for(int i = 0; i < pieces.Length; i++)
            {
                returnPieces[i] = (LevelDecoder.TrackType)pieces[i];
            }

            return returnPieces;
        }

        /// <summary>
        /// Returns whether the track piece is unlocked in any theme
        /// </summary>
        public static bool IsTrackPieceUnlocked(LevelDecoder.TrackType track)
        {
            // Checks every ThemeType value, None included. Under UnlockAll the first check returns
            // true.
            foreach(Theme.ThemeType theme in System.Enum.GetValues(typeof(Theme.ThemeType)))
            {
                if(IsTrackPieceUnlocked(track, theme)) return true;
            }
            return false;
        }

        /// <summary>
        /// Unlocks the smashable object in the given theme
        /// </summary>
        public static void UnlockSmashable(Theme.ThemeType theme)
        {
            // Writes 1 under the theme's "_Smashable" key.
            UnityEngine.PlayerPrefs.SetInt(unlockedPrefix + theme.ToString() + "_Smashable", 1);
        }

        /// <summary>
        /// Locks the smashable object in the given theme
        /// </summary>
        public static void LockSmashable(Theme.ThemeType theme)
        {
            // Writes 0 under the same key; IsSmashableUnlocked then reads it as locked.
            UnityEngine.PlayerPrefs.SetInt(unlockedPrefix + theme.ToString() + "_Smashable", 0);
        }

        /// <summary>
        /// Returns whether the smashable object is unlocked in the given theme
        /// </summary>
        public static bool IsSmashableUnlocked(Theme.ThemeType theme)
        {
            if(theme == Theme.ThemeType.JapanWater) return false;
            // UnlockAll also unlocks smashables. The JapanWater check above runs first and wins
            // even when UnlockAll is set.
            return UnityEngine.PlayerPrefs.GetInt(unlockedPrefix + theme.ToString() + "_Smashable", 0) == 1 || GameSettings.UnlockAll;
        }

        /// <summary>
        /// Sets an element that player has already visualized in a context where introducing was required
        /// </summary>
        public static void SetElementIntroduced(string element)
        {
            // Exact string match decides duplicates; a new name is appended to the stored array.
            List<string> introducedElements = new List<string>(PlayerPrefsX.GetStringArray("ElementsIntroduced"));
            if(! introducedElements.Contains(element)) introducedElements.Add(element);
            PlayerPrefsX.SetStringArray("ElementsIntroduced", introducedElements.ToArray());
        }

        /// <summary>
        /// Returns whether the player has visualized an element in a context where introducing was required
        /// </summary>
        public static bool IsElementIntroduced(string element)
        {
            string[] introducedElements = PlayerPrefsX.GetStringArray("ElementsIntroduced");
            foreach(string val in introducedElements)
            {
                // string.Equals here is an ordinal, case-sensitive comparison.
                if(val.Equals(element)) return true;
            }
            return false;
        }

        /// <summary>
        /// Resets the elements introduced so the introduction can be displayed again
        /// </summary>
        public static void ResetIntroductions()
        {
            // Deleting the key makes IsElementIntroduced return false for every element.
            UnityEngine.PlayerPrefs.DeleteKey("ElementsIntroduced");
        }

        /// <summary>
        /// Drops the player progress on level challenges.
        /// </summary>
        public static void ResetLevelChallenges()
        {
            // The loop sizes come from LevelData.levelQuests for world index 0, and the prefixes
            // use the same "LevelQuests_M1G<i>L<b>_" scheme.
            for (int i = 1; i <= LevelData.levelQuests[0].Count; i++)
            {
                for (int b = 1; b <= LevelData.levelQuests[0][i-1].Count; b++)
                {
                    string prefix = "LevelQuests_M1G" + i + "L" + b + "_";
                    SetCompletedQuests(prefix, new int[0]);
                    // Clears the completed list and sets slot 1's active quest to 18.
                    SetActiveQuest(prefix, 1, 18);
                }
            }
        }

        /// <summary>
        /// Gets/sets the number of times the player has run the game without rating
        /// </summary>
        public static int FirstRun
        {
            get{
                // Reads 0 when the counter has never been set.
                return UnityEngine.PlayerPrefs.GetInt("FirstRun", 0);
            }
            set{
                UnityEngine.PlayerPrefs.SetInt("FirstRun", value);
            }
        }

        /// <summary>
        /// Gets/sets whether the game has been rated by the player
        /// </summary>
        /// <value>The game rated.</value>
        public static int GameRated
        {
            get{
                // An int, not a bool; reads 0 when unset.
                return UnityEngine.PlayerPrefs.GetInt("GameRated", 0);
            }
            set{
                UnityEngine.PlayerPrefs.SetInt("GameRated", value);
            }
        }
        
        /// <summary>
        /// Enables/disables push notifications
        /// </summary>
        public static bool PushNotificationsEnabled
        {
            // Enabled by default: a missing key reads 1.
            get { return UnityEngine.PlayerPrefs.GetInt("PushNotificationsEnabled", 1) == 1; }
            // The value is stored before UpdatePushWooshData runs.
            set { UnityEngine.PlayerPrefs.SetInt("PushNotificationsEnabled", (value ? 1 : 0));
                
                // Update Push Woosh using the new tags
                Cloud.Instance.UpdatePushWooshData(Pushwoosh.Instance.HWID, Pushwoosh.Instance.PushToken);
            }
        }
        
        /// <summary>
        /// Sets the datetime for the last game the daily reward has been collected
        /// </summary>
        public static void SetDailyRewardCollected(System.DateTime dateTime)
        {
            // Stored as a current-culture string; GetDailyRewardCollected parses it back the same
            // way.
            UnityEngine.PlayerPrefs.SetString("DailyRewardCollected", dateTime.ToString());
            
            // Update Push Woosh using the new tags
            Cloud.Instance.UpdatePushWooshData(Pushwoosh.Instance.HWID, Pushwoosh.Instance.PushToken, true);
        }

        /// <summary>
        /// Gets the datetime when the last game the daily reward has been collected
        /// </summary>
        public static System.DateTime GetDailyRewardCollected()
        {
            // A missing key is replaced by a fixed default string before parsing.
            return System.Convert.ToDateTime(UnityEngine.PlayerPrefs.GetString("DailyRewardCollected", "1/1/2015 00:00:00 AM"));
        }

        /// <summary>
        /// The index of the tutorial step. If the last step is -1, the tutorial is disabled
        /// </summary>
        public static int TutorialStepIndex
        {
            // No default is given, so an unset step index reads 0.
            get { return UnityEngine.PlayerPrefs.GetInt("Tutorial_stepindex"); }
            set { UnityEngine.PlayerPrefs.SetInt("Tutorial_stepindex", value); }
        }
        
        /// <summary>
        /// If the intro sequence has been shown or not. This is used to bypass the show if the first run has been regenerated
        /// using the hidden search function
        /// </summary>
        public static bool IntroSequenceCompleted
        {
            // Stored as 1 or 0; a missing key reads false.
            get { return UnityEngine.PlayerPrefs.GetInt("IntroSequenceCompleted", 0) == 1; }
            set { UnityEngine.PlayerPrefs.SetInt("IntroSequenceCompleted", (value ? 1 : 0)); }
        }

        public static int LeftHanded
        {
            // An int setting that reads 0 when unset.
            get { return UnityEngine.PlayerPrefs.GetInt("Settings_LeftHanded", 0); }
            set { UnityEngine.PlayerPrefs.SetInt("Settings_LeftHanded", value); }
        }

        public static int TutorialHide
        {
            // No default is given, so it reads 0 when unset.
            get { return UnityEngine.PlayerPrefs.GetInt("Tutorial_hideTutorial"); }
            set { UnityEngine.PlayerPrefs.SetInt("Tutorial_hideTutorial", value); }
        }

        public static int RejuvenateCost
        {
            // Starts at 1; IncreaseRejuvenateCost and ResetRejuvenateCost are the other members of
            // this class that change it.
            get { return UnityEngine.PlayerPrefs.GetInt("RejuvenateCost", 1); }
            set { UnityEngine.PlayerPrefs.SetInt("RejuvenateCost", value); }
        }

        public static bool ImmortalityCheat
        {
            // Off by default; only the exact value 1 counts as on.
            get { return UnityEngine.PlayerPrefs.GetInt("ImmortalityCheat", (int)0) == 1; }
            set { UnityEngine.PlayerPrefs.SetInt("ImmortalityCheat", (value ? 1 : 0)); }
        }

        public static bool ShowFPS
        {
            get { return UnityEngine.PlayerPrefs.GetInt("ShowFPS", 0) == 1; }
            // Stores the value, then reads the property back and passes it to InGameGUI when an
            // instance exists.
            set { UnityEngine.PlayerPrefs.SetInt("ShowFPS", (value ? 1 : 0)); if(InGameGUI.Instance != null){ InGameGUI.Instance.ShowFPS(ShowFPS);} }
        }

        public static bool MuteBackgroundMusic
        {
            // A missing key reads false, so music plays by default.
            get { return UnityEngine.PlayerPrefs.GetInt("Settings_MuteBackgroundMusic", 0) == 1; }
            set { UnityEngine.PlayerPrefs.SetInt("Settings_MuteBackgroundMusic", (value ? 1 : 0)); }
        }

        public static bool MuteSoundFx
        {
            // A missing key reads false, so sound effects play by default.
            get { return UnityEngine.PlayerPrefs.GetInt("Settings_MuteSoundFx", 0) == 1; }
            set { UnityEngine.PlayerPrefs.SetInt("Settings_MuteSoundFx", (value ? 1 : 0)); }
        }
            

        public static void IncreaseRejuvenateCost()
        {
            // Doubles the cost and caps it at 16: 1, 2, 4, 8, 16, then 16 again.
            RejuvenateCost = Mathf.Min(RejuvenateCost * 2, 16);
        }

        public static void ResetRejuvenateCost()
        {
            // Back to the starting cost of 1.
            RejuvenateCost = 1;
        }

        // INFINITY
        public static void LockInfinity()
        {
            // Writes 0 under "Infinity_Unlocked" instead of deleting the key.
            UnityEngine.PlayerPrefs.SetInt("Infinity_Unlocked", 0);
        }

        public static void UnlockInfinity()
        {
            // Writes 1 under "Infinity_Unlocked"; IsInfinityUnlocked tests for exactly 1.
            UnityEngine.PlayerPrefs.SetInt("Infinity_Unlocked", 1);
        }

        public static bool IsInfinityUnlocked()
        {
            // Locked by default; only the exact value 1 counts as unlocked.
            return UnityEngine.PlayerPrefs.GetInt("Infinity_Unlocked", 0) == 1;
        }

        public static int InfinityRunHighScore
        {
            // Reads 0 until a score is stored.
            get { return UnityEngine.PlayerPrefs.GetInt("InfinityRunHighScore", 0); }
            set { UnityEngine.PlayerPrefs.SetInt("InfinityRunHighScore", value); }
        }

        /// <summary>
        /// If the start screen should be shown or not.
        /// This only matters if the player hasn't played a game for a long period of time
        /// </summary>
        public static int ShowStartScreen
        {
            // Reads 1 when unset.
            get { return UnityEngine.PlayerPrefs.GetInt("ShowStartScreen", 1); }
            set { UnityEngine.PlayerPrefs.SetInt("ShowStartScreen", value); }
        }


        public static void SetAdLastShown(string datetime)
        {
            // The caller supplies the timestamp string; it is stored unparsed.
            UnityEngine.PlayerPrefs.SetString("AdLastShown", datetime);
        }

        public static string GetAdLastShown()
        {
            // A missing key returns a fixed default string.
            return UnityEngine.PlayerPrefs.GetString("AdLastShown", "1/1/2015 10:00:00 AM");
        }
        
        public static void SetFreePowerUpAdShown(string datetime)
        {
            // Stored as given; the JSON export copies it unchanged.
            UnityEngine.PlayerPrefs.SetString("FreePowerUpShown", datetime);
        }

        public static string GetFreePowerUpAdShown()
        {
            // A missing key returns a fixed default string, which the JSON export then carries.
            return UnityEngine.PlayerPrefs.GetString("FreePowerUpShown", "1/1/2015 10:00:00 AM");
        }
        
        public static void SetFreeCurrencyAdShown(string datetime)
        {
            // Stored as given; the JSON export copies it unchanged.
            UnityEngine.PlayerPrefs.SetString("FreeCurrencyShown", datetime);
        }

        public static string GetFreeCurrencyAdShown()
        {
            // A missing key returns a fixed default string.
            return UnityEngine.PlayerPrefs.GetString("FreeCurrencyShown", "1/1/2015 10:00:00 AM");
        }
        
        public static int DoublingAdShownForToday
        {
            get {

                // A missing key is replaced by a fixed default string before Convert.ToDateTime
                // parses it in the current culture.
                System.DateTime doublingAdShown = System.Convert.ToDateTime(UnityEngine.PlayerPrefs.GetString("DoubleAdShownDate", "1/1/2015 10:00:00 AM"));
                // Compares day, month and year with now, ignoring the time. A stamp from yesterday
                // with 3 shows resets the count to 0 and returns 0.
                if(doublingAdShown.Day != System.DateTime.Now.Day || doublingAdShown.Month != System.DateTime.Now.Month || doublingAdShown.Year != System.DateTime.Now.Year)
                {
                    // Guarantees that the following time we ask it'll return 0
                    UnityEngine.PlayerPrefs.SetInt("DoubleAdShownAmount", 0);

                    return 0;
                }

                // Same calendar day: returns the stored count.
                return UnityEngine.PlayerPrefs.GetInt("DoubleAdShownAmount", 0);
            }
        }

        public static void IncreaseDoublingAdShownAmount()
        {
            // Adds one and stamps the current time, so the count belongs to today from then on.
            UnityEngine.PlayerPrefs.SetInt("DoubleAdShownAmount", UnityEngine.PlayerPrefs.GetInt("DoubleAdShownAmount",0) + 1);
            UnityEngine.PlayerPrefs.SetString("DoubleAdShownDate", System.DateTime.Now.ToString());
        }

        public static bool UIGuideTextShown(int guideText)
        {
            // Linear search over the stored guide ids.
            int[] guidesShown = PlayerPrefsX.GetIntArray("UIGuidesShown");

            foreach(int val in guidesShown)
            {
                if(val == guideText) return true;
            }
            return false;
        }

        public static void SetUIGuideTextShown(int guideText, bool shown = true)
        {
            List<int> guidesShown = new List<int>(PlayerPrefsX.GetIntArray("UIGuidesShown"));
            if(shown)
            {
                // Adds the id only if it is missing.
                if(! guidesShown.Contains(guideText)) guidesShown.Add(guideText);
            }else{        
                // List.Remove deletes the first match; the add branch never stores duplicates.
                if(guidesShown.Contains(guideText)) guidesShown.Remove(guideText);
            }
            
            
            // The whole array is written back in both branches.
            PlayerPrefsX.SetIntArray("UIGuidesShown", guidesShown.ToArray());
        }

        public static bool PlayerEnteredFirstGate
        {
            // Any nonzero value reads as true; the setter writes 1 or 0.
            get { return UnityEngine.PlayerPrefs.GetInt("UIGuide_PlayerEnteredFirstGate", 0) != 0; }
            set { UnityEngine.PlayerPrefs.SetInt("UIGuide_PlayerEnteredFirstGate", (value ? 1 : 0)); }
        }

        public static bool PlayerStartedFirstRun
        {
            // The key is "UIGuide_PlayerStartedRun"; the JSON uses the matching
            // "PlayerStartedRun".
            get { return UnityEngine.PlayerPrefs.GetInt("UIGuide_PlayerStartedRun", 0) != 0; }
            set { UnityEngine.PlayerPrefs.SetInt("UIGuide_PlayerStartedRun", (value ? 1 : 0)); }
        }

        public static bool PlayerSelectedPreviousLevel
        {
            // Same 1 or 0 pattern as the other guide flags, but this flag is not included in the
            // JSON export.
            get { return UnityEngine.PlayerPrefs.GetInt("UIGuide_PlayerSelectedPreviousLevel", 0) != 0; }
            set { UnityEngine.PlayerPrefs.SetInt("UIGuide_PlayerSelectedPreviousLevel", (value ? 1 : 0)); }
        }

        public static bool PlayerSelectedNextLevel
        {
            // Set from key presence during the cloud merge.
            get { return UnityEngine.PlayerPrefs.GetInt("UIGuide_PlayerSelectedNextLevel", 0) != 0; }
            set { UnityEngine.PlayerPrefs.SetInt("UIGuide_PlayerSelectedNextLevel", (value ? 1 : 0)); }
        }

        public static bool PlayerOpenedShop
        {
            // Set from key presence during the cloud merge.
            get { return UnityEngine.PlayerPrefs.GetInt("UIGuide_PlayerOpenedShop", 0) != 0; }
            set { UnityEngine.PlayerPrefs.SetInt("UIGuide_PlayerOpenedShop", (value ? 1 : 0)); }
        }

        public static bool PlayerOpenedCustomization
        {
            // Set from key presence during the cloud merge.
            get { return UnityEngine.PlayerPrefs.GetInt("UIGuide_PlayerOpenedCustomization", 0) != 0; }
            set { UnityEngine.PlayerPrefs.SetInt("UIGuide_PlayerOpenedCustomization", (value ? 1 : 0)); }
        }

        public static bool FirstFacebookLogin
        {
            // A missing key reads true.
            get { return UnityEngine.PlayerPrefs.GetInt("FirstFacebookLogin", 1) == 1; }
            set { UnityEngine.PlayerPrefs.SetInt("FirstFacebookLogin", (value ? 1 : 0)); }
        }

        /// <summary>
        /// Gets/sets the number of levels started
        /// </summary>
        /// <value>The levels started.</value>
        public static int LevelsStarted
        {
            get{
                // Reads 0 until a value is stored.
                return UnityEngine.PlayerPrefs.GetInt("LevelsStarted", 0);
            }
            set{
                UnityEngine.PlayerPrefs.SetInt("LevelsStarted", value);
            }
        }

        public static bool FriendInviteFirstSent
        {
            // A missing key reads true.
            get { return UnityEngine.PlayerPrefs.GetInt("FriendInviteFirstSent", 1) == 1; }
            set { UnityEngine.PlayerPrefs.SetInt("FriendInviteFirstSent", (value ? 1 : 0)); }
        }

        public static int Mythions
        {
            // Plain storage with no notification; only the Add, Delete and Set methods below raise
            // the event.
            get { return UnityEngine.PlayerPrefs.GetInt("Mythions", 0); }
            set { UnityEngine.PlayerPrefs.SetInt("Mythions", value); }
        }

        public static int StoryFragments
        {
            // Plain storage with no notification, like Mythions.
            get { return UnityEngine.PlayerPrefs.GetInt("StoryFragments", 0); }
            set { UnityEngine.PlayerPrefs.SetInt("StoryFragments", value); }
        }

        public static bool AddMythions(int amount)
        {
            // The new total is not bounded above or below.
            int value = Mythions + amount;
            Mythions = value;
            currencyChangeHandler(Mythions, StoryFragments);
            return true;
        }

        public static void DeleteMythions(int amount)
        {
            // Subtracts the amount as given and then notifies.
            int value = Mythions - amount;
            Mythions = value;
            currencyChangeHandler(Mythions, StoryFragments);
        }
    
        public static bool SetMythions(int amount)
        {
            // Overwrites the total, then notifies with both stored values.
            Mythions = amount;
            currencyChangeHandler(Mythions, StoryFragments);

            return true;
        }

        public static bool AddStoryFragments(int amount)
        {
            // Same pattern as AddMythions, for story fragments.
            int value = StoryFragments + amount;
            StoryFragments = value;
            currencyChangeHandler(Mythions, StoryFragments);

            return true;
        }

        public static void DeleteStoryFragments(int amount)
        {
            // Subtracts the amount as given and then notifies.
            int value = StoryFragments - amount;
            StoryFragments = value;
            currencyChangeHandler(Mythions, StoryFragments);
        }

        public static bool SetStoryFragments(int amount)
        {
            // Overwrites the total, then notifies with both stored values.
            StoryFragments = amount;
            currencyChangeHandler(Mythions, StoryFragments);

            return true;
        }
    }

}
