using UnityEngine;
using UnityEngine.UI;
using System;
using Parse;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using Facebook.Unity;
using Soldevia;
using Social = Soldevia.Social;
using PlayerPrefs = Soldevia.PlayerPrefs;
using Image = UnityEngine.UI.Image;

public class SocialMenu : Soldevia.Menu
{
    [SerializeField]
    private GameObject FbLoggedIn;                              // Parent container when Facebook is Logged In
    [SerializeField]
    private GameObject FbNotLoggedIn;                           // Parent container when Facebook is NOT Logged In

    [SerializeField]
    private GameObject messagesMenu;

    [SerializeField]
    private GameObject friendsMenu;

    [SerializeField]
    private GameObject daresMenu;

    [SerializeField]
    private Transform friendsPanel;                      // Container for FriendGameObjects        

    private GameObject socialNotifications;           // Reference to the notifications in the menu button for social
    private GameObject messageNotifications;              // Reference to the notifications in Messages tab
    private GameObject dareNotifications;                 // Reference to the notifications in Dares tab

    /// <summary>
    /// One prefab serves for every friend, dare and message row; it is loaded lazily from
    /// "Prefabs/Shop/Item" the first time it is null.
    /// </summary>
    private GameObject socialPrefab;                     // Reference to SocialPrefab
    /// <summary>
    /// This is the "NoDare" child that already sits in the dares panel; it is reused as the daily
    /// dare row instead of being instantiated, which is why ClearDares skips it.
    /// </summary>
    private GameObject dailyDareGameObject;

    /// <summary>
    /// Holds the daily dare icon sprite as it was just before the challenger's picture was fetched,
    /// so the countdown state can put that icon back.
    /// </summary>
    private Sprite georgeSprite;                        // Need to store George sprite here

    private GameObject noMessages;                        // Reference to the No messages panel
    private Transform daresPanel;                       // Container for DareObjects

    /// <summary>
    /// Keyed by dare ObjectId; a dare already here only gets its picture refreshed in UpdateDares
    /// and is never instantiated again.
    /// </summary>
    private Dictionary<string, GameObject> oldDareObjects;   // Reference to already added dares in the dare panel

    public ParseObject dailyDare;      // Contains the final daily dare
    /// <summary>
    /// Set to true once the daily dare picture download has started, so UpdateDailyDare, which runs
    /// every frame, starts it once; nothing in this class sets it back to false.
    /// </summary>
    private bool dailyDarePictureFetched;

    /// <summary>
    /// Elements are Parse objects stored as object and cast to ParseObject wherever they are read.
    /// </summary>
    public List<object> dareObjects = null; // Contains GameObjects for Instantiating Daily DareObjects
    public bool updateDareObjects = false;  // Should we update the dareObjects?

    private Transform messagesPanel;                        // Container for MessageObjects    
    private List<string> oldMessageObjects;                  // Reference to already added messages
    /// <summary>
    /// Ids of messages the player has acknowledged; UpdateMessages skips these even while they are
    /// still present in messageObjects.
    /// </summary>
    private List<string> removedMessageObjects;     // Reference to already removed messages
    public List<object> messageObjects = null;
    public bool updateMessageObjects = false;               // Should we update the messageObjects?

    /// <summary>
    /// Sum of unseen dares and all messages still in messageObjects, shown on the Social menu
    /// button.
    /// </summary>
    private int unseenNotifications = 0;                      // Amount of notifications not seen
    private int unseenDares = 0;                      // Amount of dares not seen
    private tab activeTab;
    /// <summary>
    /// The values start at 1 so that the ints passed to switchMenu (1, 2, 3) cast straight onto
    /// these members.
    /// </summary>
    private enum tab { MESSAGES = 1, FRIENDS, DARES };

    /// <summary>
    /// Looks up the panels first because ShowTabs and later handlers depend on them, then
    /// subscribes so the friend list is rebuilt whenever high scores are refreshed.
    /// </summary>
    void Start()
    {
        GetContainersAndPrefabs();
        ShowTabs();

        Cloud.highScoresUpdated += UpdateFriends;
    }

    void OnDestroy()
    {
        // Unsubscribing keeps the static event from calling UpdateFriends on a destroyed menu.
        Cloud.highScoresUpdated -= UpdateFriends;
    }

    void OnLevelWasLoaded(int scene)
    {
        // Going back to the main menu empties the fetched dare list; rows already built and the
        // oldDareObjects keys stay as they are.
        if (scene == GameSettings.Scenes.MainMenu)
        {
            if (dareObjects != null)
                dareObjects.Clear();
        }
    }

    /// <summary>
    /// Update is called once per frame
    /// </summary>
    void Update()
    {
        // Runs every frame, so the not-logged-in overlay follows Facebook login state, and the
        // daily dare countdown ticks only while the dares tab is the active one.
        ShowTabs();
        if (activeTab == tab.DARES)
            UpdateDailyDare();
    }

    public void ShowTabs()
    {
        // Only the not-logged-in container is toggled; when it is active it is shown together with
        // the logged-in container, not instead of it.
        FbNotLoggedIn.SetActive(!FB.IsLoggedIn);
    }

    /// <summary>
    /// Expects 1 (messages), 2 (friends) or 3 (dares); any other number still sets activeTab but
    /// changes no panel.
    /// </summary>
    public void switchMenu(int selectedMenu)
    {
        // The panel references below may still be null when a tab toggle fires before Start has
        // run, so they are resolved here first.
        GetContainersAndPrefabs();

        activeTab = (tab)selectedMenu;

        if (selectedMenu == 1)
        {
            // A normalized position of 1 scrolls the list back to the top each time the tab is
            // opened.
            messagesPanel.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;

            messagesMenu.SetActive(true);
            friendsMenu.SetActive(false);
            daresMenu.SetActive(false);
        }
        else if (selectedMenu == 2)
        {
            friendsPanel.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;

            // The list is built only once, when nothing is in it yet; after that the
            // highScoresUpdated event takes care of rebuilding it.
            if (friendsPanel.childCount == 0 && FB.IsLoggedIn)
            {
                UpdateFriends();
            }

            // Fills in profile pictures that were not ready when the rows were created.
            UpdateFriendPictures();

            messagesMenu.SetActive(false);
            friendsMenu.SetActive(true);
            daresMenu.SetActive(false);
        }
        else if (selectedMenu == 3)
        {
            // Opening the dares tab counts every dare now in the panel as seen, which clears its
            // badge.
            MarkDaresSeen();
            
            daresPanel.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;

            messagesMenu.SetActive(false);
            friendsMenu.SetActive(false);
            daresMenu.SetActive(true);
        }
    }

    /// <summary>
    /// Rebuilds the friend list from scratch: removes the old rows, creates one row per Facebook
    /// friend with rank, name and high score, sizes the panel to fit and scrolls to the top.
    /// </summary>
    public void UpdateFriends()
    {
        if (socialPrefab == null)
            socialPrefab = ResourceManager.Instance.GetResource<GameObject>("Prefabs/Shop/Item");

        int count = friendsPanel.transform.childCount;
        // Children are destroyed from the last index down, so the indexes still to be visited stay
        // valid.
        for (int i = count - 1; i >= 0; i--)
        {
            Destroy(friendsPanel.transform.GetChild(i).gameObject);
        }

        var rank = 0;
        // Friends come in ascending score order and each new row is moved to the top, so the
        // highest score ends up first on screen.
        foreach (var friend in Social.Instance.FacebookFriends.OrderBy(key => key.Value))
        {
            string id = friend.Key.Id;
            string name = friend.Key.Name;
            GameObject newSocialItem = Instantiate(socialPrefab);

            // The signed-in player's own entry is labelled "YOU" and gets a blue background.
            if (id == AccessToken.CurrentAccessToken.UserId)
            {
                name = "YOU";
                Color bgColor = new Color32(27, 78, 161, 224);
                newSocialItem.transform.FindChild("ItemDescriptionBg").GetComponent<Image>().color = bgColor;
            }

            newSocialItem.transform.FindChild("ItemName").GetComponent<Text>().text = name;
            newSocialItem.transform.FindChild("ItemID").GetComponent<Text>().text = id;
            newSocialItem.transform.Find("ItemIcon/ItemQuantity").gameObject.SetActive(false);
            newSocialItem.transform.FindChild("ItemEquipToggle").gameObject.SetActive(false);
            newSocialItem.transform.Find("ItemBuyButton").GetComponent<Button>().interactable = false;
            newSocialItem.transform.Find("ItemBuyButton/ItemBuyButton").gameObject.SetActive(false);
            newSocialItem.transform.Find("ItemBuyButton/ItemBuyButtonHighLight").gameObject.SetActive(false);

            newSocialItem.transform.Find("ItemBuyButton/ItemButtonContent/MythCoin").gameObject.SetActive(false);
            // Rank counts down from the friend count as scores rise; with 4 friends the lowest
            // score gets "#4" and the highest, created last and shown on top, gets "#1".
            newSocialItem.transform.Find("ItemBuyButton/ItemButtonContent/ItemPrice").GetComponent<Text>().text = "#" + (Social.Instance.FacebookFriends.Count - rank);

            var scoreString = string.Empty;
            // Scores of zero or less count as no high score; the wording then depends on whether
            // the row is the player's own.
            if (friend.Value > 0) scoreString = "Endless World highscore: " + friend.Value;
            else if (id == AccessToken.CurrentAccessToken.UserId) scoreString = "You don't have Endless World highscore";
            else scoreString = "Friend doesn't have Endless World highscore";

            newSocialItem.transform.FindChild("ItemDescription").GetComponent<Text>().text = scoreString;

            // A missing picture is downloaded by a coroutine, which can only be started while this
            // object is active; a cached picture is set directly; if inactive with no cache, the
            // row keeps its default icon.
            if (gameObject.activeSelf && friend.Key.ProfilePicture == null)
            {
                StartCoroutine(Social.Instance.GetFacebookPicture(id, newSocialItem.transform.Find("ItemIcon/Background").gameObject));
            }
            else if (friend.Key.ProfilePicture != null)
            {
                newSocialItem.transform.Find("ItemIcon/Background").GetComponent<Image>().sprite = friend.Key.ProfilePicture;
            }

            newSocialItem.transform.SetParent(friendsPanel.transform, false);
            // Moving each new row to the top is what reverses the ascending order on screen.
            newSocialItem.transform.SetAsFirstSibling();

            rank++;
        }

        // Each row is given 260 units of height; unlike the dare and message panels there is no
        // minimum height here.
        float size = 260 * Social.Instance.FacebookFriends.Count;
        friendsPanel.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size);
        friendsPanel.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;

        // Clears the flag on the shared Social instance once the list shows the current scores.
        Social.Instance.OwnScoreChanged = false;
    }

    /// <summary>
    /// For each friend, finds the row whose ItemID matches and sets a profile picture only when the
    /// icon is empty or still shows the "Medal" placeholder.
    /// </summary>
    public void UpdateFriendPictures()
    {
        foreach (var friend in Social.Instance.FacebookFriends.OrderBy(key => key.Value))
        {
            string id = friend.Key.Id;

            for (int i = 0; i < friendsPanel.childCount; i++)
            {
                var friendItem = friendsPanel.GetChild(i).gameObject;
                var friendText = friendItem.transform.FindChild("ItemID").GetComponent<Text>();

                if (!friendText.text.Equals(id))
                    continue;

                // Check if sprite has been set
                if (friendItem.transform.Find("ItemIcon/Background").GetComponent<Image>().sprite != null)
                {
                    // Any sprite other than "Medal" counts as a picture that is already loaded, so
                    // the search for this friend stops.
                    if (!friendItem.transform.Find("ItemIcon/Background").GetComponent<Image>().sprite.name.Equals("Medal"))
                        break;
                }

                // Set users profile picture
                if (gameObject.activeSelf && friend.Key.ProfilePicture == null)
                {
                    StartCoroutine(Social.Instance.GetFacebookPicture(id, friendItem.transform.Find("ItemIcon/Background").gameObject));
                }
                else if (friend.Key.ProfilePicture != null)
                {
                    friendItem.transform.Find("ItemIcon/Background").GetComponent<Image>().sprite = friend.Key.ProfilePicture;
                }
            }
        }
    }

    /// <summary>
    /// Enables the menu, builds the dare and message rows when logged in, then reopens whichever
    /// tab toggle is on, checked in friends, dares, messages order.
    /// </summary>
    public override void ShowMenu(bool closeEnabledMenu = true)
    {
        MenuManager.Instance.EnableMenu(this, closeEnabledMenu);

        if (FB.IsLoggedIn)
        {
            UpdateDares();
            UpdateMessages();
        }
        else
        {
            // Without a login the dares tab is forced on, so the switch below opens the dares tab.
            transform.Find("FbLoggedIn/DaresTab").GetComponent<Toggle>().isOn = true;
        }

        if (transform.Find("FbLoggedIn/FriendsTab").GetComponent<Toggle>().isOn)
        {
            switchMenu((int)tab.FRIENDS);
        }
        else if (transform.Find("FbLoggedIn/DaresTab").GetComponent<Toggle>().isOn)
        {
            switchMenu((int)tab.DARES);
        }
        else if (transform.Find("FbLoggedIn/MessagesTab").GetComponent<Toggle>().isOn)
        {
            switchMenu((int)tab.MESSAGES);
        }
    }

    /// <summary>
    /// Called to empty every tab; dares and messages are then rebuilt from their now empty lists.
    /// </summary>
    public void ClearFacebookRelatedStuff()
    {
        ClearFriendList();
        ClearDares();
        ClearMessages();
    }

    private void ClearMessages()
    {
        if (messagesPanel == null)
        {
            return;
        }

        // The "NoMessage" placeholder is kept; every other row is destroyed.
        for (int i = messagesPanel.childCount - 1; i >= 0; i--)
        {
            if (messagesPanel.GetChild(i).name.Equals("NoMessage"))
                continue;

            Destroy(messagesPanel.GetChild(i).gameObject);
        }

        // Clearing both the id list and the data list leaves UpdateMessages with nothing to build,
        // so it only refreshes the placeholder, the badges and the panel size.
        oldMessageObjects.Clear();
        messageObjects.Clear();
        UpdateMessages();
    }

    private void ClearDares()
    {
        if (daresPanel == null)
        {
            return;
        }

        // The "NoDare" child is kept because it is the daily dare row.
        for (int i = daresPanel.childCount - 1; i >= 0; i--)
        {
            if (daresPanel.GetChild(i).name.Equals("NoDare"))
                continue;

            Destroy(daresPanel.GetChild(i).gameObject);
        }

        dareObjects.Clear();
        oldDareObjects.Clear();
        UpdateDares();
    }

    private void ClearFriendList()
    {
        if (friendsPanel == null)
        {
            return;
        }

        for (int i = friendsPanel.childCount - 1; i >= 0; i--)
        {
            Destroy(friendsPanel.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Will remove a dare gameObject from the scroll view
    /// </summary>
    /// <param name="dareId">Id of the dare that should be removed</param>
    public void RemoveDare(string dareId)
    {
        // Removes the first row whose ItemID matches, its oldDareObjects entry and its data entry,
        // so a later UpdateDares does not bring it back; an unknown id changes nothing.
        for (int i = 0; i < daresPanel.childCount; i++)
        {
            if (daresPanel.GetChild(i).FindChild("ItemID").GetComponent<Text>().text.Equals(dareId))
            {
                Destroy(daresPanel.GetChild(i).gameObject);

                oldDareObjects.Remove(dareId);

                for (int j = 0; j < dareObjects.Count; j++)
                {
                    var dareObject = (ParseObject)dareObjects[j];
                    string id = dareObject.ObjectId;

                    if (id.Equals(dareId))
                    {
                        dareObjects.RemoveAt(j);
                        break;
                    }
                }

                break;
            }
        }
    }

    /// <summary>
    /// Updates the dare gameobjects based on the fetched dare objects.
    /// </summary>
    public void UpdateDares()
    {
        // For each fetched dare, refreshes the picture of its existing row or creates a new row
        // with challenger name, score to beat and an accept button, then recomputes badges and
        // panel size.
        GetContainersAndPrefabs();

        // Reverse works in place on the shared list; since each new row is moved to the top, the
        // row created last, the list's first element before this call, ends up on top.
        dareObjects.Reverse();

        foreach (object dare in dareObjects)
        {
            var dareObject = (ParseObject)dare;

            string id = dareObject.ObjectId;
            var user = Social.Instance.GetFacebookProfileById(dareObject.Get<string>("ChallengeFromId"));

            // Picture refresh for existing rows needs an active object, because the download runs
            // as a coroutine.
            if (gameObject.activeSelf)
            {
                // Check if profile picture has been set
                for (int j = 0; j < daresPanel.childCount; j++)
                {
                    Text dareText = daresPanel.GetChild(j).FindChild("ItemID").GetComponent<Text>();

                    // ignore if not id
                    if (!dareText.text.Equals(id))
                        continue;

                    // check if image has been set
                    Image badge = daresPanel.GetChild(j).Find("ItemIcon/Background").GetComponent<Image>();
                    // Only rows still showing the "Medal" placeholder are updated; any other
                    // sprite means the picture is already set.
                    if (!badge.sprite.name.Equals("Medal"))
                        continue;

                    if (user == null)
                        break;

                    // set gameobjects profile picture
                    if (user.ProfilePicture != null)
                    {
                        daresPanel.GetChild(j).transform.Find("ItemIcon/Background").GetComponent<Image>().sprite = user.ProfilePicture;
                    }
                    else if (gameObject.activeInHierarchy)
                    {
                        StartCoroutine(Social.Instance.GetFacebookPicture(user.Id, daresPanel.GetChild(j).transform.Find("ItemIcon/Background").gameObject));
                    }

                    break;
                }
            }

            // Search for matching id in already added dares
            if (oldDareObjects.ContainsKey(id))
            {
                // Rows created by an earlier call stop here, so each dare id is instantiated once.
                continue;
            }

            // The name stored on the dare is used when the challenger is not among the loaded
            // Facebook profiles.
            var userName = user != null ? user.Name : dareObject.Get<string>("ChallengeFromName");

            var score = dareObject.Get<int>("Score");

            GameObject dareGameObject = Instantiate(socialPrefab);

            dareGameObject.transform.FindChild("ItemID").GetComponent<Text>().text = id;
            dareGameObject.transform.FindChild("ItemName").GetComponent<Text>().text = userName;
            dareGameObject.transform.FindChild("ItemDescription").GetComponent<Text>().text = "You have been dared!\nScore to beat is " + score.ToString();
            dareGameObject.transform.Find("ItemIcon/ItemQuantity").gameObject.SetActive(false);

            // Add the user profile picture         
            // if user is found and has picture
            if (user != null)
            {
                // set gameobjects profile picture
                if (user.ProfilePicture != null)
                {
                    dareGameObject.transform.Find("ItemIcon/Background").GetComponent<Image>().sprite = user.ProfilePicture;
                }
                else if (gameObject.activeInHierarchy)
                {
                    StartCoroutine(Social.Instance.GetFacebookPicture(user.Id, dareGameObject.transform.Find("ItemIcon/Background").gameObject));
                }
            }

            // Add event to buy button
            Button dareButton = dareGameObject.transform.FindChild("ItemBuyButton").GetComponent<Button>();
            dareButton.transform.Find("ItemButtonContent/MythCoin").gameObject.SetActive(false);
            dareButton.transform.Find("ItemButtonContent/ItemPrice").GetComponent<Text>().text = "Accept dare";
            // The id and dareObject captured here identify which challenge this button fetches
            // when it is clicked.
            dareButton.onClick.AddListener(() =>
            {
                // Dares stay locked until the shop guide text has been shown; the popup only
                // appears when no other popup is open.
                if (!PlayerPrefs.UIGuideTextShown((int)UIGuideHandler.GuideTexts.Mythions))
                {
                    if (Popup.PopupCount == 0)
                        new Popup("Not unlocked", "You must visit shop before you can accept dares.", "OK", null, null);

                    return;
                }

                // A dare whose level file version does not match is refused; an outdated one is
                // also deleted at this point.
                var gameVersion = CompareLevelFileVersion(dareObject);
                if (gameVersion == false)
                    return;

                // Start a promise for fetching challenge
                Cloud.Instance.GetChallenge(id);
            });

            dareGameObject.transform.SetParent(daresPanel, false);
            dareGameObject.transform.SetAsFirstSibling();

            // Recording the id here is what keeps the next UpdateDares call from creating a second
            // row.
            oldDareObjects.Add(id, dareGameObject);
        }

        // Update unseen dares
        UpdateUnSeenDares();

        // resize panel
        ResizeDaresPanel();

        // Clears the flag set by other code that asks for the dare rows to be rebuilt.
        updateDareObjects = false;

        // If the dares list is already on screen, new dares are counted as seen at once.
        if (daresPanel.gameObject.activeInHierarchy)
            MarkDaresSeen();
    }

    /// <summary>
    /// Returns true only for level version 3; higher versions ask the player to update the game,
    /// lower ones report the dare as outdated and delete it.
    /// </summary>
    private bool CompareLevelFileVersion(ParseObject dareObject)
    {
        /**
         * Old version is 0.1 at this point, since "Version" field might not be filled yet
         * cast to int and compare with 3 (the level.txt version in 'new' game)
         * if "Version"-field is not available, assume that the version needed is 0.1 (outdated file)
         */

        int challengeLevelVersion = 0;

        // If "Version" does not exist OR is 0.1
        if (!dareObject.ContainsKey("Version") || dareObject.Get<double>("Version") == 0.1)
        {
            // A missing "Version" field or 0.1 counts as version 1; for example a dare without the
            // field gives 1, which is below 3, so it is treated as outdated.
            challengeLevelVersion = 1;
        }

        // If challenge level version has not been decided, retrieve the actual "Version"-field
        if (challengeLevelVersion == 0)
        {
            // This read is reached only when "Version" exists and is not 0.1; a value of 3 passes,
            // 4 or more fails.
            challengeLevelVersion = dareObject.Get<int>("Version");
        }

        // If both are equal (3)
        if (challengeLevelVersion == 3)
        {
            return true;
        }
        // if challenge level file version is above 3 (meaning 'old' game version too)
        if (challengeLevelVersion > 3)
        {
            // The popup only appears, and false is still returned, when no other popup is open.
            if (Popup.PopupCount == 0)
                new Popup("Update game", "You have too old game version. Update and try again.", "OK");

            return false;
        }
        // if challenge level file version is below 3 (outdated)
        if (challengeLevelVersion < 3)
        {
            if (Popup.PopupCount == 0)
            {
                // Deleting from the server and removing the row only happen when no other popup is
                // open; with one open, the dare is only refused.
                new Popup("Outdated dare", "The dare is too old for your game version.", "OK");

                // Delete outdated dare from Parse
                var objectId = dareObject.ObjectId;
                Cloud.Instance.DeleteOutdatedChallenge(objectId, () => { });
                // Remove the dare from panel
                RemoveDare(objectId);
            }

            return false;
        }

        return true;
    }

    /// <summary>
    /// Updates the daily dare based on fetched dare object
    /// </summary>
    public void UpdateDailyDare()
    {
        // Called every frame while the dares tab is active: shows a countdown to midnight when
        // today's daily dare was played or none is loaded, otherwise shows the challenger and
        // score to beat with a play button.
        DateTime dailyDarePlayed = PlayerPrefs.GetDailyDarePlayed();
        DateTime nextDay = DateTime.Today.AddDays(1);

        dailyDareGameObject.transform.FindChild("ItemName").GetComponent<Text>().text = "Daily Dare";

        var descriptionText = dailyDareGameObject.transform.FindChild("ItemDescription").GetComponent<Text>();
        var button = dailyDareGameObject.transform.FindChild("ItemBuyButton").GetComponent<Button>();

        // If the daily dare has already been played today or no dare is fetched
        if (dailyDarePlayed.Date >= DateTime.Now.Date || dailyDare == null)
        {
            // Time left until midnight; the countdown below is built from its hours, minutes and
            // seconds.
            TimeSpan difference = nextDay - DateTime.Now;

            // Restores the stored icon unless the row already shows the sprite it is compared with
            // by name.
            if (!dailyDareGameObject.transform.Find("ItemIcon/Background").GetComponent<Image>().sprite.name.Equals("SpeakerSpriteGeorge"))
            {
                dailyDareGameObject.transform.Find("ItemIcon/Background").GetComponent<Image>().sprite = georgeSprite;
            }

            // Prefixing "0" and keeping the last two characters pads each part to two digits: 5
            // becomes "05", 12 gives "012" and becomes "12", so 5h 3m 9s shows "05:03:09".
            string hour = ("0" + difference.Hours).Substring(("0" + difference.Hours).Length - 2);
            string min = ("0" + difference.Minutes).Substring(("0" + difference.Minutes).Length - 2);
            string sec = ("0" + difference.Seconds).Substring(("0" + difference.Seconds).Length - 2);
            string timeLeft = String.Format("{0}:{1}:{2}", hour, min, sec);

            descriptionText.text = "New Daily Dare available in: " + timeLeft;
            button.gameObject.SetActive(false);
        }
        // if it has not been played and a dare is fetched
        else
        {
            string nickName = dailyDare.Get<string>("ChallengeFromName");
            string country = string.Empty;

            if(dailyDare.ContainsKey("Country"))
            {
                country = dailyDare.Get<string>("Country");
            }

            // A country, when present, goes on its own line; an empty value adds no blank line.
            country = country == string.Empty ? string.Empty : "\n" + country;

            descriptionText.text = nickName + country + "\nScore to beat: " + dailyDare.Get<int>("Score");

            button.gameObject.SetActive(true);

            // The current icon is saved before the download replaces it, and the flag makes this
            // happen once.
            if (!dailyDarePictureFetched && gameObject.activeInHierarchy)
            {
                georgeSprite = dailyDareGameObject.transform.Find("ItemIcon/Background").GetComponent<Image>().sprite;
                StartCoroutine(Social.Instance.GetFacebookPicture(dailyDare.Get<string>("ChallengeFromId"), dailyDareGameObject.transform.Find("ItemIcon/Background").gameObject));
                dailyDarePictureFetched = true;
            }
        }

        // Add event to buy button
        button.transform.Find("ItemButtonContent/MythCoin").gameObject.SetActive(false);
        button.transform.Find("ItemButtonContent/ItemPrice").GetComponent<Text>().text = "Play Dare!";
        // Since this runs every frame, old listeners are removed first so clicks do not stack
        // handlers.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() =>
        {
            if (!PlayerPrefs.UIGuideTextShown((int)UIGuideHandler.GuideTexts.Mythions))
            {
                if (Popup.PopupCount == 0)
                    new Popup("Not unlocked", "You must visit shop before you can accept dares.", "OK", null, null);

                return;
            }

            var gameVersion = CompareLevelFileVersion(dailyDare);
            if (gameVersion == false)
                return;

            // Start a promise for fetching daily dare level
            // If not already local or from the server
            // Will not fetch the same level twice
            if(!Cloud.Instance.useServerMap && !Cloud.Instance.dailyDare)
                Cloud.Instance.SetDailyDare(dailyDare);

            // Set the daily dare thumbnail for in game dare image
            InGameGUI.Instance.SetDareImage(dailyDareGameObject.transform.Find("ItemIcon/Background").GetComponent<Image>().sprite);
        });

        // Keeps the daily dare as the top row of the dares panel.
        dailyDareGameObject.transform.SetParent(daresPanel, false);
        dailyDareGameObject.transform.SetAsFirstSibling();
    }

    /// <summary>
    /// Updates the message gameobjects based on the fetched message objects.
    /// </summary>
    public void UpdateMessages()
    {
        // Creates a row for each message not yet shown or acknowledged, with title, text and an OK
        // or Collect button, then updates badges and panel size.
        GetContainersAndPrefabs();

        // The "no messages" panel is only shown when logged in and the list is empty.
        noMessages.SetActive(messageObjects.Count == 0 && FB.IsLoggedIn);

        // As with dares, the reversal in place plus moving each row to the top puts the list's
        // original first element on top.
        messageObjects.Reverse();

        foreach (object message in messageObjects)
        {
            var messageObject = (ParseObject)message;

            string id = messageObject.ObjectId;

            // Search for matching id in added messages
            if (oldMessageObjects.Contains(id) || removedMessageObjects.Contains(id))
            {
                continue;
            }

            string messageString = messageObject.Get<string>("Message");
            string messageTitle = messageObject.ContainsKey("Title") ? messageObject.Get<string>("Title") : "Dare result";
            // RewardType and RewardAmount are read as parallel lists, matched by index.
            List<object> rewardTypes = messageObject.ContainsKey("RewardType") ? messageObject.Get<List<object>>("RewardType") : null;
            List<object> rewardAmounts = messageObject.ContainsKey("RewardAmount") ? messageObject.Get<List<object>>("RewardAmount") : null;

            var newMessage = Instantiate(socialPrefab);

            newMessage.transform.Find("ItemIcon/ItemQuantity").gameObject.SetActive(false);
            newMessage.transform.FindChild("ItemEquipToggle").gameObject.SetActive(false);
            newMessage.transform.FindChild("ItemName").GetComponent<Text>().text = messageTitle;
            newMessage.transform.FindChild("ItemDescription").GetComponent<Text>().text = messageString;
            newMessage.transform.FindChild("ItemID").GetComponent<Text>().text = id;

            // Add event to buy button
            Button messageButton = newMessage.transform.FindChild("ItemBuyButton").GetComponent<Button>();
            messageButton.transform.Find("ItemButtonContent/MythCoin").gameObject.SetActive(false);

            // Messages that carry rewards, or whose text contains "couldn't", get a Collect
            // button; all others get OK.
            if (messageString.Contains("couldn't") || rewardTypes != null)
            {
                messageButton.transform.Find("ItemButtonContent/ItemPrice").GetComponent<Text>().text = "Collect";
            }
            else
            {
                messageButton.transform.Find("ItemButtonContent/ItemPrice").GetComponent<Text>().text = "OK";
            }

            messageButton.onClick.AddListener(() =>
            {
                // The message is marked read and its row removed before any reward is given.
                SetMessageRead(newMessage, messageObject);

                // if message contains reward(s)
                if (messageString.Contains("couldn't") || rewardTypes != null)
                {
                    if (rewardTypes != null && rewardTypes.Count > 0)
                    {
                        var index = 0;

                        // Add all rewards
                        foreach (var type in rewardTypes)
                        {
                            var amountInt = 0;
                            // A missing or unparsable amount leaves amountInt at 0, and that
                            // reward is skipped; amounts are matched to types by position.
                            var tryParseResult = int.TryParse(rewardAmounts[index].ToString(), out amountInt);
                            index += 1;

                            if (amountInt == 0)
                                continue;

                            // The type string must match a RewardSystem.RewardType name, because
                            // Enum.Parse throws when it does not.
                            var rewardType = (RewardSystem.RewardType)Enum.Parse(typeof(RewardSystem.RewardType), type.ToString());
                            RewardSystem.GetInstance().GiveSingleReward(rewardType, amountInt);
                        }
                    }
                    else
                    {
                        // Reached for "couldn't" messages without reward types and also when
                        // RewardType is an empty list; both give the fixed Mythion dare reward.
                        RewardSystem.GetInstance().GiveSingleReward(RewardSystem.RewardType.Mythion, GameSettings.DARE_MYTHION_REWARD);
                    }
                }
            });

            newMessage.transform.SetParent(messagesPanel, false);
            newMessage.transform.SetAsFirstSibling();

            // Recording the id keeps the next UpdateMessages call from creating the same message
            // twice.
            oldMessageObjects.Add(id);
        }

        // update unseen messages
        UpdateUnSeenMessages();
        // resize panel
        ResizeMessagesPanel();

        // Clears the flag set by other code that asks for the message rows to be rebuilt.
        updateMessageObjects = false;
    }

    /// <summary>
    /// This will resize messages panel based on childCount
    /// </summary>
    private void ResizeMessagesPanel()
    {
        // Each row is 260 units high and the panel never goes below 1240; 3 rows give 780, raised
        // to 1240, while 6 rows give 1560.
        float size = 260 * messagesPanel.childCount;
        float min = 1240;
        size = Mathf.Max(size, min);

        messagesPanel.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size);
    }

    /// <summary>
    /// This will resize dares panel based on childCount
    /// </summary>
    private void ResizeDaresPanel()
    {
        // Same rule as the messages panel: 260 per child, 1240 minimum, so 5 children give 1300.
        float size = 260 * daresPanel.childCount;
        float min = 1240;
        size = Mathf.Max(size, min);

        daresPanel.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size);
    }

    /// <summary>
    /// Fetch all gameobjects and sets referense to them in this script
    /// </summary>
    private void GetContainersAndPrefabs()
    {
        // lists
        if(dareObjects == null)
            dareObjects = new List<object>();

        // Each lookup only runs while its field is null, so this method can be called at the start
        // of any handler, however often.
        if (oldDareObjects == null)
            oldDareObjects = new Dictionary<string, GameObject>();

        if (messageObjects == null)
            messageObjects = new List<object>();

        if (oldMessageObjects == null)
            oldMessageObjects = new List<string>();

        if (removedMessageObjects == null)
            removedMessageObjects = new List<string>();

        // panels       
        if (friendsPanel == null)
            friendsPanel = InGameGUI.Instance.transform.Find("SocialMenu/FbLoggedIn/FriendsScrollRectBackground/FriendsScrollRectPanel");

        // The dares and messages panels are found under this menu's own transform; the friends
        // panel above is found through InGameGUI.
        if (daresPanel == null)
            daresPanel = transform.Find("FbLoggedIn/DaresScrollRectBackground/DaresScrollRectPanel");

        if (messagesPanel == null)
            messagesPanel = transform.Find("FbLoggedIn/MessagesScrollRectBackground/MessagesScrollRectPanel");

        // tabs
        if (socialNotifications == null)
            socialNotifications = transform.parent.Find("MenuSelectButtons/SocialButton/Notifications").gameObject;

        if (messageNotifications == null)
            messageNotifications = transform.Find("FbLoggedIn/MessagesTab/Notifications").gameObject;

        if (dareNotifications == null)
            dareNotifications = transform.Find("FbLoggedIn/DaresTab/Notifications").gameObject;

        // daily dare gameobject
        if (dailyDareGameObject == null)
            dailyDareGameObject = daresPanel.FindChild("NoDare").gameObject;

        // The daily dare row and the no-messages panel are looked up inside the panels found
        // above, so the panel lookups have to come first.
        if (noMessages == null)
            noMessages = messagesPanel.FindChild("NoMessage").gameObject;

        // prefab
        if (socialPrefab == null)
            socialPrefab = ResourceManager.Instance.GetResource<GameObject>("Prefabs/Shop/Item");
    }

    /// <summary>
    /// Goes through all dare gameobjects and sets them to seen
    /// </summary>
    private void MarkDaresSeen()
    {
        // Writes the ItemID of every row in the dares panel, the daily dare row included, to the
        // seen list, then updates the badges.
        GetContainersAndPrefabs();

        for (int i = 0; i < daresPanel.childCount; i++)
        {
            Transform childTransform = daresPanel.GetChild(i);
            string id = childTransform.FindChild("ItemID").GetComponent<Text>().text;

            PlayerPrefs.SetDareSeen(id);
        }

        UpdateUnSeenDares();
    }

    /// <summary>
    /// Marks the message read on the server, destroys only its row, moves its id from the shown
    /// list to the removed list, drops it from messageObjects and refreshes badges and panel size.
    /// </summary>
    private void SetMessageRead(GameObject messageObject, ParseObject message)
    {
        // Mark message read in Parse
        Cloud.Instance.SetMessageRead(message.ObjectId);
        // only destroy gameobject instead of completely resetting the UI
        Destroy(messageObject);
        // Store the id
        removedMessageObjects.Add(message.ObjectId);
        // remove the message from old list
        oldMessageObjects.Remove(message.ObjectId);

        // find and remove message from main list
        for (int j = 0; j < messageObjects.Count; j++)
        {
            // Only the first entry with a matching ObjectId is removed.
            ParseObject objectId = (ParseObject)messageObjects[j];
            if (objectId.ObjectId == message.ObjectId)
            {
                messageObjects.RemoveAt(j);
                break;
            }
        }

        UpdateUnSeenMessages();
        ResizeMessagesPanel();
        // Unlike UpdateMessages, this check does not look at Facebook login state.
        noMessages.SetActive(messageObjects.Count == 0);
    }

    /// <summary>
    /// Check how many dares are not seen
    /// </summary>
    private void UpdateUnSeenDares()
    {
        // Counts the rows in the dares panel whose ItemID is not in the stored seen list, then
        // shows or hides the dares badge with that number.
        unseenDares = 0;
        string[] seenDares = PlayerPrefs.GetSeenDares();

        for (int i = 0; i < daresPanel.childCount; i++)
        {
            Transform childTransform = daresPanel.GetChild(i);
            string id = childTransform.FindChild("ItemID").GetComponent<Text>().text;

            // daily dare always has text NoDare and is always seen
            if (id == "NODARES")
            {
                continue;
            }

            // Ids that differ from "NODARES" count toward the badge unless they are already stored
            // as seen.
            if (!seenDares.Contains(id))
            {
                unseenDares++;
            }
        }

        // With no unseen dares the badge is hidden rather than showing 0.
        if (unseenDares == 0)
        {
            dareNotifications.SetActive(false);
        }
        else
        {
            dareNotifications.SetActive(true);
            dareNotifications.transform.FindChild("Amount").GetComponent<Text>().text = unseenDares.ToString();
        }

        UpdateSocialNotifications();
    }

    private void UpdateUnSeenMessages()
    {
        // Every message still in the list counts as unread, so this badge shows the list's length.
        if (messageObjects.Count == 0)
        {
            messageNotifications.SetActive(false);
        }
        else
        {
            messageNotifications.SetActive(true);
            messageNotifications.transform.FindChild("Amount").GetComponent<Text>().text = messageObjects.Count.ToString();
        }

        UpdateSocialNotifications();
    }

    private void UpdateSocialNotifications()
    {
        GetContainersAndPrefabs();

        // The menu button badge adds both counts; 2 unseen dares and 3 messages show "5".
        unseenNotifications = unseenDares + messageObjects.Count;

        if (unseenNotifications > 0)
        {
            socialNotifications.SetActive(true);
            socialNotifications.transform.FindChild("Amount").GetComponent<Text>().text = unseenNotifications.ToString();
        }
        else
        {
            socialNotifications.SetActive(false);
        }
    }

    public override void CloseMenu()
    {
        // The Social toggle in the menu select bar is switched off before the base close.
        MenuManager.Instance.GetMenu(Type.MenuSelectButtons).transform.FindChild("SocialButton").GetComponent<Toggle>().isOn = false;

        base.CloseMenu();
    }
}
