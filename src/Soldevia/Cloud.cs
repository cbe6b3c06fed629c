using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Facebook.Unity;
using Parse;
using SimpleJSON;
using UnityEngine;

namespace Soldevia
{
    /// <summary>
    /// The game's cloud service: dares, the daily dare, messages, highscores, the cloud copy of the
    /// player's progress and the push data, kept in Parse. Lives on the object of the prefab
    /// Prefabs/SoldeviaCloud (tag "Server") for the whole session. Parse answers on other threads,
    /// so each answer is applied on the main thread, in Update, where the menus read the fields.
    /// The player is known by the Facebook user id when logged in, otherwise by this device's id.
    /// </summary>
    public class Cloud : MonoBehaviour
    {
        /// <summary>
        /// State of the last dare sent; the menus show a popup for Sent, DailyDareSent and Failed,
        /// then set it back to Idle.
        /// </summary>
        public enum DareSendingStatus
        {
            Idle,
            Sent,
            DailyDareSent,
            Failed
        }

        /// <summary>
        /// Switches for the cloud's background work.
        /// </summary>
        [Serializable]
        public class NetworkManager
        {
            /// <summary>
            /// The save thread (DataHandler.SaveData) runs while this is true.
            /// </summary>
            public volatile bool runThreads;
        }

        /// <summary>
        /// Extra column of LevelChallenge: 1 once the dared player has started the dare.
        /// </summary>
        private const string PlayCount = "PlayCount";
        /// <summary>
        /// Extra column of Messages: true once the player has collected the message.
        /// </summary>
        private const string MessageRead = "Read";

        public static Cloud Instance { get; private set; }

        /// <summary>
        /// Raised on the main thread when GetHighscoresProfiles has written the friends' scores.
        /// </summary>
        public static event Action highScoresUpdated;

        /// <summary>
        /// Name of the level to load from Resources/Levels; null after ClearLevelData.
        /// </summary>
        public string levelName;
        /// <summary>
        /// JSON text of the level being played.
        /// </summary>
        public string levelData;
        /// <summary>
        /// True when the level comes from challengeData's LevelData file instead of Resources.
        /// </summary>
        public bool useServerMap;
        /// <summary>
        /// The dare being played (a LevelChallenge or a DailyDareSubmits object), or null.
        /// </summary>
        public ParseObject challengeData;
        /// <summary>
        /// Set once the dare may start; MainMenu then loads its level.
        /// </summary>
        public bool challengeSetActive;
        /// <summary>
        /// True when challengeData is the daily dare.
        /// </summary>
        public bool dailyDare;
        public DareSendingStatus dareSentStatus = DareSendingStatus.Idle;
        /// <summary>
        /// Finished friend dares whose result has not yet reached the friend.
        /// </summary>
        public List<FinishedChallenge> UnsentChallenges = new List<FinishedChallenge>();
        public NetworkManager networkManager = new NetworkManager();

        private readonly Queue<Action> mainThreadActions = new Queue<Action>();
        /// <summary>
        /// The player's own rows (progress, push data), looked up once per class and owner, so
        /// that updates write to the same row.
        /// </summary>
        private readonly Dictionary<string, Task<ParseObject>> ownRows = new Dictionary<string, Task<ParseObject>>();
        /// <summary>
        /// The progress snapshot of a player not logged in to Facebook, one row per session.
        /// </summary>
        private ParseObject anonymousData;
        /// <summary>
        /// The player's non-consumables row, once GetExistingNonConsumableParseObject has looked
        /// it up (after the sign-in); until then a fresh install does not overwrite it.
        /// </summary>
        private Task<ParseObject> nonConsumablesRow;

        /// <summary>
        /// The player's id in the cloud: the Facebook user id, or this device's id when logged out.
        /// </summary>
        private string PlayerId
        {
            get { return FB.IsLoggedIn ? AccessToken.CurrentAccessToken.UserId : SystemInfo.deviceUniqueIdentifier; }
        }

        private string PlayerName
        {
            get { return FB.IsLoggedIn ? FB.UserName : "Anonymous"; }
        }

        private SocialMenu SocialMenu
        {
            get { return MenuManager.Instance.GetMenu(Menu.Type.Social) as SocialMenu; }
        }

        void Awake()
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Applies the answers that arrived since the last frame.
        /// </summary>
        void Update()
        {
            while (true)
            {
                Action action;
                lock (mainThreadActions)
                {
                    if (mainThreadActions.Count == 0)
                    {
                        break;
                    }
                    action = mainThreadActions.Dequeue();
                }
                action();
            }
        }

        void OnApplicationQuit()
        {
            networkManager.runThreads = false;
        }

        void OnDestroy()
        {
            networkManager.runThreads = false;
        }

        #region Level and dare state

        /// <summary>
        /// Forgets the level being played and any dare.
        /// </summary>
        public void ClearLevelData()
        {
            UnsetDare();
            levelName = null;
            levelData = null;
        }

        /// <summary>
        /// Forgets the dare that was chosen, as when the player backs out of it.
        /// </summary>
        public void UnsetDare()
        {
            challengeData = null;
            challengeSetActive = false;
            dailyDare = false;
            useServerMap = false;
        }

        /// <summary>
        /// Makes the dare the one to play, from its level file on the server, and has the main
        /// menu open the items menu for it.
        /// </summary>
        private void ChooseDare(ParseObject dare, bool daily)
        {
            UnsetDare();
            challengeData = dare;
            dailyDare = daily;
            useServerMap = true;

            MainMenu mainMenu = FindObjectOfType<MainMenu>();
            if (mainMenu != null)
            {
                mainMenu.enterWorld = LevelDecoder.LevelType.Challenge;
            }
        }

        #endregion

        #region Dares

        /// <summary>
        /// Uploads a level as a dare to a friend, or as a daily dare submit, with the level file,
        /// its version and score from the level's Meta, and the seed that regenerates the track.
        /// </summary>
        public void SendDareToCloud(string level, int seed, string challengeToId, string challengeToName, bool dailyDareSubmit)
        {
            JSONNode meta = JSON.Parse(level)["Meta"];

            ParseObject dare = new ParseObject(dailyDareSubmit ? DailyDareSubmit.ClassName : LevelChallenge.name);
            dare[LevelChallenge.LevelData] = new ParseFile("level.txt", Encoding.UTF8.GetBytes(level));
            dare[LevelChallenge.Version] = meta["Version"].AsInt;
            dare[LevelChallenge.ChallengeFromId] = PlayerId;
            dare[LevelChallenge.ChallengeFromName] = PlayerName;
            dare[LevelChallenge.Score] = meta["Score"].AsInt;
            dare[LevelChallenge.LevelSeed] = seed;

            if (dailyDareSubmit)
            {
                dare[DailyDareSubmit.Used] = false;
                dare[DailyDareSubmit.Country] = FB.IsLoggedIn ? Social.Instance.PlayerFacebookProfile.Country : string.Empty;
            }
            else
            {
                dare[LevelChallenge.ChallengeToId] = challengeToId;
                dare[LevelChallenge.ChallengeToName] = challengeToName;
            }

            WhenDone(dare.SaveAsync(),
                     () => dareSentStatus = dailyDareSubmit ? DareSendingStatus.DailyDareSent : DareSendingStatus.Sent,
                     () => dareSentStatus = DareSendingStatus.Failed);
        }

        /// <summary>
        /// Fetches the dares sent to the player that have not been started, for the social menu.
        /// </summary>
        public void GetAvailableChallenges()
        {
            ParseQuery<ParseObject> query = ParseObject.GetQuery(LevelChallenge.name)
                .WhereEqualTo(LevelChallenge.ChallengeToId, PlayerId)
                .WhereNotEqualTo(PlayCount, 1);

            WhenDone(query.FindAsync(), dares =>
            {
                SocialMenu socialMenu = SocialMenu;
                socialMenu.dareObjects = dares.Cast<object>().ToList();
                socialMenu.updateDareObjects = true;
            });
        }

        /// <summary>
        /// Fetches a dare by its id and chooses it (the dare the player accepted).
        /// </summary>
        public void GetChallenge(string objectId)
        {
            ParseQuery<ParseObject> query = ParseObject.GetQuery(LevelChallenge.name).WhereEqualTo(LevelChallenge.ObjectId, objectId);

            WhenDone(query.FindAsync(), dares =>
            {
                ParseObject dare = dares.FirstOrDefault();
                if (dare != null)
                {
                    ChooseDare(dare, false);
                }
            });
        }

        /// <summary>
        /// Marks the friend dare started, so it is not offered again, and lets it start (also when
        /// the mark fails, as the dare is already at hand).
        /// </summary>
        public void SetChallengeActive(string objectId)
        {
            ParseObject dare = ParseObject.CreateWithoutData(LevelChallenge.name, objectId);
            dare[PlayCount] = 1;

            WhenDone(dare.SaveAsync(), () => challengeSetActive = true, () => challengeSetActive = true);
        }

        /// <summary>
        /// Deletes a dare whose level file is too old for this game.
        /// </summary>
        public void DeleteOutdatedChallenge(string objectId, Action callback)
        {
            WhenDone(ParseObject.CreateWithoutData(LevelChallenge.name, objectId).DeleteAsync(), callback);
        }

        /// <summary>
        /// Sends the results of finished friend dares to the friends who sent them, as messages;
        /// a result stays in UnsentChallenges until its message is saved.
        /// </summary>
        public void SendUnsentChallenges()
        {
            foreach (FinishedChallenge finished in UnsentChallenges.ToList())
            {
                string text = finished.score > finished.scoreToBeat
                    ? PlayerName + " beat your dare with " + finished.score + " points! Your score was " + finished.scoreToBeat + "."
                    : PlayerName + " couldn't beat your dare. Their score was " + finished.score + ", yours " + finished.scoreToBeat + ".";
                if (!string.IsNullOrEmpty(finished.dareMessage))
                {
                    text += "\n" + finished.dareMessage;
                }

                ParseObject message = new ParseObject(Messages.name);
                message[Messages.MessageToId] = finished.ChallengeFromId;
                message[Messages.Message] = text;

                WhenDone(message.SaveAsync(), () => UnsentChallenges.Remove(finished));
            }
        }

        /// <summary>
        /// Fetches today's daily dare: the submit most recently picked (Used) on the server.
        /// </summary>
        public void GetDailyDare()
        {
            ParseQuery<ParseObject> query = ParseObject.GetQuery(DailyDareSubmit.ClassName)
                .WhereEqualTo(DailyDareSubmit.Used, true)
                .OrderByDescending("updatedAt")
                .Limit(1);

            WhenDone(query.FindAsync(), dares =>
            {
                ParseObject dare = dares.FirstOrDefault();
                if (dare != null)
                {
                    SocialMenu.dailyDare = dare;
                }
            });
        }

        /// <summary>
        /// Chooses the daily dare to play.
        /// </summary>
        public void SetDailyDare(ParseObject dare)
        {
            ChooseDare(dare, true);
        }

        #endregion

        #region Messages

        /// <summary>
        /// Fetches the player's uncollected messages for the social menu.
        /// </summary>
        public void GetMessages()
        {
            ParseQuery<ParseObject> query = ParseObject.GetQuery(Messages.name)
                .WhereEqualTo(Messages.MessageToId, PlayerId)
                .WhereNotEqualTo(MessageRead, true);

            WhenDone(query.FindAsync(), messages =>
            {
                SocialMenu socialMenu = SocialMenu;
                socialMenu.messageObjects = messages.Cast<object>().ToList();
                socialMenu.updateMessageObjects = true;
            });
        }

        public void SetMessageRead(string objectId)
        {
            ParseObject message = ParseObject.CreateWithoutData(Messages.name, objectId);
            message[MessageRead] = true;

            WhenDone(message.SaveAsync(), () => { });
        }

        #endregion

        #region Highscores

        /// <summary>
        /// Saves the score as the player's highscore if it beats the one in the cloud.
        /// </summary>
        public void CheckHighScore(int score)
        {
            string playerId = PlayerId;
            ParseQuery<ParseObject> query = ParseObject.GetQuery(Highscore.name).WhereEqualTo(Highscore.PlayerId, playerId);

            WhenDone(query.FindAsync(), rows =>
            {
                ParseObject highscore = rows.FirstOrDefault();
                if (highscore != null && highscore.Get<int>(Highscore.Score) >= score)
                {
                    return;
                }
                if (highscore == null)
                {
                    highscore = new ParseObject(Highscore.name);
                    highscore[Highscore.PlayerId] = playerId;
                }
                FacebookProfile profile = FB.IsLoggedIn ? Social.Instance.PlayerFacebookProfile : null;
                highscore[Highscore.PlayerName] = PlayerName;
                highscore[Highscore.Locale] = profile != null ? profile.Locale : null;
                highscore[Highscore.Country] = profile != null ? profile.CountryCode : null;
                highscore[Highscore.Score] = score;

                WhenDone(highscore.SaveAsync(), () => { });
            });
        }

        /// <summary>
        /// Fetches the best scores, of the world (countryCode null) or of one country.
        /// </summary>
        public void GetHighscores(int amount, string countryCode, Action<Dictionary<FacebookProfile, int>, bool> callback)
        {
            ParseQuery<ParseObject> query = ParseObject.GetQuery(Highscore.name).OrderByDescending(Highscore.Score).Limit(amount);
            if (countryCode != null)
            {
                query = query.WhereEqualTo(Highscore.Country, countryCode);
            }

            WhenDone(query.FindAsync(), rows =>
            {
                Dictionary<FacebookProfile, int> scores = new Dictionary<FacebookProfile, int>();
                foreach (ParseObject row in rows)
                {
                    FacebookProfile profile = new FacebookProfile(row.Get<string>(Highscore.PlayerId), row.Get<string>(Highscore.PlayerName));
                    profile.Locale = row.Get<string>(Highscore.Locale);
                    scores[profile] = row.Get<int>(Highscore.Score);
                }
                callback(scores, countryCode == null);
            });
        }

        /// <summary>
        /// Writes the cloud highscores of the given profiles (the Facebook friends) into the
        /// dictionary, then raises highScoresUpdated.
        /// </summary>
        public void GetHighscoresProfiles(Dictionary<FacebookProfile, int> profiles)
        {
            List<string> ids = profiles.Keys.Select(profile => profile.Id).ToList();
            ParseQuery<ParseObject> query = ParseObject.GetQuery(Highscore.name).WhereContainedIn(Highscore.PlayerId, ids).Limit(ids.Count);

            WhenDone(query.FindAsync(), rows =>
            {
                foreach (FacebookProfile profile in profiles.Keys.ToList())
                {
                    ParseObject row = rows.FirstOrDefault(r => r.Get<string>(Highscore.PlayerId) == profile.Id);
                    if (row != null)
                    {
                        profiles[profile] = row.Get<int>(Highscore.Score);
                    }
                }

                if (highScoresUpdated != null)
                {
                    highScoresUpdated();
                }
            });
        }

        /// <summary>
        /// Fetches the player's highscore and its world and country rank (1 = best; 0 = unknown)
        /// and calls back with (score, world rank, country rank, friends rank 0).
        /// </summary>
        public void GetPlayerHighscoreAndRank(Action<int, int, int, int> callback)
        {
            string countryCode = FB.IsLoggedIn ? Social.Instance.PlayerFacebookProfile.CountryCode : null;
            ParseQuery<ParseObject> query = ParseObject.GetQuery(Highscore.name).WhereEqualTo(Highscore.PlayerId, PlayerId);

            WhenDone(query.FindAsync(), rows =>
            {
                ParseObject highscore = rows.FirstOrDefault();
                if (highscore == null)
                {
                    callback(0, 0, 0, 0);
                    return;
                }

                int score = highscore.Get<int>(Highscore.Score);
                ParseQuery<ParseObject> better = ParseObject.GetQuery(Highscore.name).WhereGreaterThan(Highscore.Score, score);
                Task<int> worldAbove = better.CountAsync();
                Task<int> countryAbove = countryCode != null ? better.WhereEqualTo(Highscore.Country, countryCode).CountAsync() : Task.FromResult(-1);

                WhenDone(Task.WhenAll(worldAbove, countryAbove), () => callback(score, worldAbove.Result + 1, countryAbove.Result + 1, 0));
            });
        }

        #endregion

        #region Progress

        /// <summary>
        /// Saves the player's progress to the cloud: the non-consumables (owned items, unlocks,
        /// completed quests) that PlayerPrefs.AddNonConsumablesFromCloud merges back, and a
        /// snapshot of all prefs (PlayerSaveData for a Facebook player, AnonymousData otherwise).
        /// The non-consumables go only to the row GetExistingNonConsumableParseObject looked up.
        /// </summary>
        public void UpdateNonConsumablesToCloud()
        {
            string snapshot = PlayerPrefs.ConvertPlayerPrefsToJSON();
            Dictionary<string, object> nonConsumables = CollectNonConsumables();

            if (nonConsumablesRow != null)
            {
                WhenDone(nonConsumablesRow, row =>
                {
                    foreach (KeyValuePair<string, object> pair in nonConsumables)
                    {
                        row[pair.Key] = pair.Value;
                    }
                    WhenDone(row.SaveAsync(), () => { });
                });
            }

            if (FB.IsLoggedIn)
            {
                WhenDone(OwnRow(PlayerSaveData.ClassName, PlayerSaveData.FBID, PlayerId), saveData =>
                {
                    saveData[PlayerSaveData.PlayerPrefs] = snapshot;
                    WhenDone(saveData.SaveAsync(), () => { });
                });
            }
            else
            {
                if (anonymousData == null)
                {
                    anonymousData = new ParseObject(AnonymousClass.name);
                }
                anonymousData[AnonymousClass.data] = snapshot;
                WhenDone(anonymousData.SaveAsync(), () => { });
            }
        }

        /// <summary>
        /// Looks up the player's non-consumables row, so that updates go to it.
        /// </summary>
        public void GetExistingNonConsumableParseObject()
        {
            nonConsumablesRow = OwnRow(PlayerSaveData.NonConsumables, PlayerSaveData.FBID, PlayerId);
        }

        /// <summary>
        /// Restores the player's progress from the cloud: the Facebook player's prefs snapshot,
        /// then the non-consumables merged over it, and reloads the main menu.
        /// </summary>
        public void GetNonConsumablesFromCloud()
        {
            Task<IEnumerable<ParseObject>> saveData = ParseObject.GetQuery(PlayerSaveData.ClassName).WhereEqualTo(PlayerSaveData.FBID, PlayerId).FindAsync();
            Task<IEnumerable<ParseObject>> nonConsumables = ParseObject.GetQuery(PlayerSaveData.NonConsumables).WhereEqualTo(PlayerSaveData.FBID, PlayerId).FindAsync();

            WhenDone(Task.WhenAll(saveData, nonConsumables), () =>
            {
                ParseObject snapshot = saveData.Result.FirstOrDefault();
                ParseObject nonConsumablesRow = nonConsumables.Result.FirstOrDefault();

                if (snapshot != null)
                {
                    PlayerPrefs.LoadPlayerPrefsFromJSON(snapshot.Get<string>(PlayerSaveData.PlayerPrefs));
                }

                // Both rows are saved together, so a player with a snapshot also has this row.
                if (nonConsumablesRow != null)
                {
                    // Merges, saves the result back and reloads the main menu.
                    PlayerPrefs.AddNonConsumablesFromCloud(nonConsumablesRow);
                }
            });
        }

        /// <summary>
        /// The non-consumables in the keys that PlayerPrefs.AddNonConsumablesFromCloud reads.
        /// </summary>
        private Dictionary<string, object> CollectNonConsumables()
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            values["CustomizationItems"] = PlayerPrefs.GetOwnedCustomizationItems();

            for (int mythology = 1; mythology <= 7; mythology++)
            {
                for (int chapter = 1; chapter <= 6; chapter++)
                {
                    int[] completedQuests = PlayerPrefs.GetCompletedQuests("LevelQuests_M1G" + mythology + "L" + chapter + "_");
                    if (completedQuests.Length > 0)
                    {
                        values["M1G" + mythology + "L" + chapter] = completedQuests;
                    }
                }

                // Only the length of this list is read back.
                int unlockedLevels = PlayerPrefs.GetUnlockedLevels(1, mythology);
                if (unlockedLevels > 0)
                {
                    values["M1G" + mythology] = Enumerable.Range(1, unlockedLevels).ToList();
                }

                if (PlayerPrefs.GetStoryPieceStatus(1, mythology) != PlayerPrefs.StoryPieceStatus.Locked)
                {
                    values["M1G" + mythology + "_StoryPiece"] = true;
                }
            }

            foreach (Theme.ThemeType theme in Enum.GetValues(typeof(Theme.ThemeType)))
            {
                if (!PlayerPrefs.IsThemeUnlocked(theme))
                {
                    continue;
                }
                values[theme + "_UnlockedTracks"] = PlayerPrefs.GetAllUnlockedPieces(theme).Select(piece => (int)piece).ToList();
                if (PlayerPrefs.IsSmashableUnlocked(theme))
                {
                    values[theme + "_SmashableUnlocked"] = true;
                }
            }

            values["SymbolPowers"] = PlayerPrefs.GetAllUnlockedSymbols().Select(symbol => (int)symbol).ToList();
            values["InfinityUnlocked"] = PlayerPrefs.IsInfinityUnlocked();
            values["UIGuidesShown"] = PlayerPrefsX.GetIntArray("UIGuidesShown");
            values["ElementsIntroduced"] = PlayerPrefsX.GetStringArray("ElementsIntroduced");

            // These flags are read back by the key's presence alone.
            if (PlayerPrefs.PlayerEnteredFirstGate) values["PlayerEnteredFirstGate"] = true;
            if (PlayerPrefs.PlayerOpenedCustomization) values["PlayerOpenedCustomization"] = true;
            if (PlayerPrefs.PlayerOpenedShop) values["PlayerOpenedShop"] = true;
            if (PlayerPrefs.PlayerSelectedNextLevel) values["PlayerSelectedNextLevel"] = true;
            if (PlayerPrefs.PlayerStartedFirstRun) values["PlayerStartedFirstRun"] = true;

            return values;
        }

        #endregion

        #region Push and shop

        /// <summary>
        /// Saves this device's push ids and tags (the player, whether pushes are on and, when
        /// dailyRewardCollected is set, when the daily reward was collected), for the pushes the
        /// server sends.
        /// </summary>
        public void UpdatePushWooshData(string hwid, string pushToken, bool dailyRewardCollected = false)
        {
            string playerId = PlayerId;
            bool pushEnabled = PlayerPrefs.PushNotificationsEnabled;
            DateTime rewardCollected = PlayerPrefs.GetDailyRewardCollected();

            WhenDone(OwnRow(PushData.name, PushData.HWID, hwid), row =>
            {
                row[PushData.PushToken] = pushToken;
                row[PushData.PlayerId] = playerId;
                row[PushData.PushEnabled] = pushEnabled;
                if (dailyRewardCollected)
                {
                    row[PushData.DailyRewardCollected] = rewardCollected;
                }
                WhenDone(row.SaveAsync(), () => { });
            });
        }

        /// <summary>
        /// Asks the store for the shop's products.
        /// </summary>
        public void GetProductsForShop()
        {
            ProductManager.Instance.QueryInventory();
        }

        #endregion

        #region Parse answers

        /// <summary>
        /// The row of className whose key column holds owner, or a new one for it; looked up once.
        /// </summary>
        private Task<ParseObject> OwnRow(string className, string key, string owner)
        {
            string rowKey = className + "/" + owner;
            Task<ParseObject> row;
            if (!ownRows.TryGetValue(rowKey, out row))
            {
                row = ParseObject.GetQuery(className).WhereEqualTo(key, owner).FindAsync().ContinueWith(found =>
                {
                    ParseObject existing = found.Result.FirstOrDefault();
                    if (existing == null)
                    {
                        existing = new ParseObject(className);
                        existing[key] = owner;
                    }
                    return existing;
                }, TaskContinuationOptions.ExecuteSynchronously);
                ownRows[rowKey] = row;
            }
            return row;
        }

        private void WhenDone<T>(Task<T> task, Action<T> onDone)
        {
            WhenDone(task, () => onDone(task.Result));
        }

        /// <summary>
        /// Runs onDone on the main thread once the task has finished, or onFailed (when given)
        /// if it failed. The answer is queued by the thread that finished the task, at once.
        /// </summary>
        private void WhenDone(Task task, Action onDone, Action onFailed = null)
        {
            task.ContinueWith(done =>
            {
                if (done.IsFaulted || done.IsCanceled)
                {
                    Debug.LogWarning("Cloud: " + (done.Exception != null ? done.Exception.InnerException.Message : "canceled"));
                    if (onFailed != null)
                    {
                        OnMainThread(onFailed);
                    }
                    return;
                }
                OnMainThread(onDone);
            }, TaskContinuationOptions.ExecuteSynchronously);
        }

        private void OnMainThread(Action action)
        {
            lock (mainThreadActions)
            {
                mainThreadActions.Enqueue(action);
            }
        }

        #endregion
    }

    /// <summary>
    /// Table name and column keys for the players' best Endless World scores.
    /// </summary>
    public struct Highscore
    {
        public const string name = "Highscore";
        public const string PlayerId = "PlayerId";
        public const string PlayerName = "PlayerName";
        public const string Locale = "Locale";
        /// <summary>
        /// Lowercase country code taken from the locale, for the country list.
        /// </summary>
        public const string Country = "Country";
        public const string Score = "Score";
    }

    /// <summary>
    /// Table name and column keys for the devices' push ids and tags.
    /// </summary>
    public struct PushData
    {
        public const string name = "PushData";
        public const string HWID = "HWID";
        public const string PushToken = "PushToken";
        public const string PlayerId = "PlayerId";
        public const string PushEnabled = "PushEnabled";
        public const string DailyRewardCollected = "DailyRewardCollected";
    }
}
