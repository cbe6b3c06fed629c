/*
 * Shows three leaderboard tabs (global, country, friends) for a Facebook-linked player, plus a
 * fixed row with the player's own score, rank and flag. OnEnable attaches Social and Cloud event
 * handlers and sends Cloud requests. The friends callback fills its list at once, while global,
 * country and player results are parked in fields that Update consumes on the next frame. Every
 * list goes through UpdateList, which binds items, sorts them by score and writes rank labels and
 * trophies. ownScore and ownRanks are written by the fetch callbacks and read by
 * UpdatePlayerScoreContainer, which shows the rank for the active tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using Soldevia;
using UnityEngine;
using UnityEngine.UI;
using Social = Soldevia.Social;
using Image = UnityEngine.UI.Image;

/// <summary>
/// Tab values are used as indices into tabContent, scrollLists, ownRanks and pendingHighscores, so
/// they must stay 0, 1 and 2.
/// </summary>
public class RankingMenu : TabbedMenu {

    private const int GlobalTopAmount = 30;
    private const int CountryTopAmount = 30;

    const string NotLoggedInText = "You have to be logged in to Facebook";
    const string CountryNotSetText = "You have not set a country in Facebook";

    /// <summary>
    /// Holds the tab of the last global or country result, or -1 when nothing is waiting; Update
    /// only tests it against zero and then reads both pending slots.
    /// </summary>
    private int highscoresFetched = -1;
    /// <summary>
    /// Starts true so the first Update fills the player's own row before any score has arrived.
    /// </summary>
    private bool playerHighscoreFetched = true;

    private enum Tab {
        Global = 0,
        Country = 1,
        Friends = 2
    }

    private class UserHighscore {
        public readonly FacebookProfile profile;
        public readonly int score;

        public UserHighscore(FacebookProfile profile, int score) {
            this.profile = profile;
            this.score = score;
        }
    }

    private Text titleText;
    private ScrollRectList[] scrollLists;

    private List<UserHighscore> highscores;
    /// <summary>
    /// Two slots, indexed by Tab.Global and Tab.Country; Update empties a slot after building its
    /// list, so each result is shown once.
    /// </summary>
    private readonly List<UserHighscore>[] pendingHighscores = new List<UserHighscore>[2];
    private int ownScore;

    /// <summary>
    /// One rank per Tab: global and country come from OnPlayerScoreFetched, friends from
    /// UpdateOwnFriendsRank, and a value of 0 or less shows as an empty position.
    /// </summary>
    private int[] ownRanks;

    Sprite _defaultFlag;
    /// <summary>
    /// Loads the fallback flag texture once and caches the sprite, using the same pivot,
    /// Vector2.one, as FlagSpriteFromLocale.
    /// </summary>
    Sprite DefaultFlag {
        get {
            if (_defaultFlag == null) {
                Texture2D defaultFlagTexture = ResourceManager.Instance.GetResource<Texture2D>("Textures/Flags/00");
                _defaultFlag = Sprite.Create(defaultFlagTexture, new Rect(0f ,0f, defaultFlagTexture.width, defaultFlagTexture.height), Vector2.one);
            }
            return _defaultFlag;
        }
    }

    /// <summary>
    /// Captured in ShowMenu so that CloseMenu restores the menu select buttons only if they were
    /// visible before.
    /// </summary>
    private bool wereMenuButtonsEnabled;

    private Transform notLoggedInContainer;
    private GameObject fbFriendInviteContainer;

    /// <summary>
    /// Stores the list and only flags it, because the list is built in Update. Global and
    /// country results are kept in separate slots, so both are shown if they arrive before the
    /// next frame.
    /// </summary>
    public void OnHighscoresFetched(Dictionary<FacebookProfile, int> scores, bool global) {
        highscores = scores.Select(pair => new UserHighscore(pair.Key, pair.Value)).ToList();
        pendingHighscores[global ? (int) Tab.Global : (int) Tab.Country] = highscores;
        highscoresFetched = global ? (int) Tab.Global : (int) Tab.Country;
    }

    /// <summary>
    /// Handler for Cloud.highScoresUpdated; the friends list is built from
    /// Social.Instance.FacebookFriends, then the player's friends rank is read from the sorted
    /// list.
    /// </summary>
    public void OnFriendHighscoresFetched() {
        List<UserHighscore> highscores = Social.Instance.FacebookFriends.Select(pair => new UserHighscore(pair.Key, pair.Value)).ToList();
        scrollLists[(int) Tab.Friends].transform.FindChild("NoCountry").gameObject.SetActive(false);
        UpdateList((int) Tab.Friends, highscores);
        UpdateOwnFriendsRank();
    }

    /// <summary>
    /// Stores the values and raises playerHighscoreFetched, so the own row is redrawn by Update on
    /// the next frame.
    /// </summary>
    public void OnPlayerScoreFetched(int score, int globalRank, int countryRank, int friendsRank) {
        ownScore = score;
        ownRanks[0] = globalRank;
        ownRanks[1] = countryRank;
        playerHighscoreFetched = true;
    }

    #region MonoBehaviour Methods

    void Update() {

        // Both slots are checked because a global and a country result can arrive within the same
        // frame; the NoCountry overlay is hidden once the country list has data.
        if (highscoresFetched >= 0) {
            for (int tab = (int) Tab.Global; tab <= (int) Tab.Country; tab++) {
                List<UserHighscore> pending = pendingHighscores[tab];
                if (pending == null) {
                    continue;
                }
                pendingHighscores[tab] = null;
                UpdateList(tab, pending);

                if (tab == (int) Tab.Country) {
                    scrollLists[(int) Tab.Country].transform.FindChild("NoCountry").gameObject.SetActive(false);
                }
            }

            highscoresFetched = -1;
        }

        if (playerHighscoreFetched) {
            UpdatePlayerScoreContainer();
            playerHighscoreFetched = false;
        }
    }

    #endregion

    /// <summary>
    /// Unity runs Awake before OnEnable, whose tab and list updates rely on the lookups cached
    /// here.
    /// </summary>
    private void Awake() {

        titleText = transform.FindChild("Header/Title").GetComponent<Text>();

        ownRanks = new int[3];

        scrollLists = new ScrollRectList[3];
        scrollLists[(int) Tab.Global ] = tabContent[(int) Tab.Global].GetComponent<ScrollRectList>();
        scrollLists[(int) Tab.Country] = tabContent[(int) Tab.Country].GetComponent<ScrollRectList>();
        scrollLists[(int) Tab.Friends] = tabContent[(int) Tab.Friends].GetComponent<ScrollRectList>();

        notLoggedInContainer    = transform.FindChild("PlayerRankingItem/FbNotLoggedIn");
        notLoggedInContainer.FindChild("LogInFacebookButton").GetComponent<Button>().onClick.AddListener(() => {
            Social.Instance.LoginViaFacebookWithCallback(FacebookLoginCallback);
        });

        fbFriendInviteContainer = transform.FindChild("InviteFacebookFriends").gameObject;
    }

    /// <summary>
    /// When login completes, swaps the login prompt for the invite container, redraws the own row
    /// and requests the friends' scores and the player's rank that OnEnable skipped while logged
    /// out.
    /// </summary>
    void FacebookLoginCallback() {
        notLoggedInContainer.gameObject.SetActive(false);
        fbFriendInviteContainer.SetActive(true);
        UpdatePlayerScoreContainer();
        Cloud.Instance.GetHighscoresProfiles(Social.Instance.FacebookFriends);
        Cloud.Instance.GetPlayerHighscoreAndRank(OnPlayerScoreFetched);
    }

    /// <summary>
    /// Handler for Social.playerLocaleFetched: once the locale is known, the own row and country
    /// tab get their flag and the country list is requested, covering the case where OnEnable found
    /// no country code.
    /// </summary>
    private void OnPlayerLocaleFetched() {
        UpdatePlayerScoreContainer();
        UpdateCountryTabFlag();
        Cloud.Instance.GetHighscores(CountryTopAmount, Social.Instance.PlayerFacebookProfile.CountryCode, OnHighscoresFetched);
    }

    /// <summary>
    /// Handlers are attached before any request is sent, and the Global tab is selected before the
    /// lists fill.
    /// </summary>
    private void OnEnable() {

        Social.playerLocaleFetched += OnPlayerLocaleFetched;
        Cloud.highScoresUpdated += OnFriendHighscoresFetched;
        
        SimulateTabPress((int) Tab.Global);

        Cloud.Instance.GetPlayerHighscoreAndRank(OnPlayerScoreFetched);

        UpdateCountryTabFlag();
        Cloud.Instance.GetHighscores(GlobalTopAmount, null, OnHighscoresFetched);
        
        notLoggedInContainer.gameObject.SetActive(!FB.IsLoggedIn);
        fbFriendInviteContainer.SetActive(FB.IsLoggedIn);

        if (FB.IsLoggedIn) {

            // Without a country code there is nothing to query; the country list then waits for
            // OnPlayerLocaleFetched.
            if (Social.Instance.PlayerFacebookProfile.CountryCode != null) {
                Cloud.Instance.GetHighscores(CountryTopAmount, Social.Instance.PlayerFacebookProfile.CountryCode, OnHighscoresFetched);
            }

            Cloud.Instance.GetHighscoresProfiles(Social.Instance.FacebookFriends);  // Get best friends scores
        }
        else {
            // When logged out, the country and friends lists are emptied so that no entries remain
            // from before.
            scrollLists[(int) Tab.Country].Clear();
            scrollLists[(int) Tab.Friends].Clear();
        }
    }

    void OnGUI() {
        if (Social.Instance.loginPressed) {
            Social.Instance.FBLoginRead();
        }
    }

    /// <summary>
    /// Redraws the own row, then sets the title and the NoCountry overlay that covers the country
    /// and friends lists.
    /// </summary>
    protected override void OnTabSelected(int tabIndex)
    {
        UpdatePlayerScoreContainer();

        //Global
        if (tabIndex == (int) Tab.Global) {
            titleText.text = "Best of the world";
        }
        else {
            var noCountryObj = scrollLists[tabIndex].transform.FindChild("NoCountry").gameObject;
            var noCountryText = noCountryObj.transform.FindChild("CountryTab/NoCountryText").GetComponent<Text>();

            //Country
            if (tabIndex == (int) Tab.Country) {
                titleText.text = "Best of your country";

                // Country tab: logged in without a country shows CountryNotSetText; logged out
                // shows the overlay, whose text is set to NotLoggedInText below.
                if (FB.IsLoggedIn) {
                    if (Social.Instance.PlayerFacebookProfile.CountryCode == null) {
                        noCountryText.text = CountryNotSetText;
                        noCountryObj.SetActive(true);
                    }
                    else {
                        noCountryObj.SetActive(false);
                    }
                }
                else {
                    noCountryObj.SetActive(true);
                }
            }
            //Friends
            else {
                titleText.text = "Best of your friends";

                // The friends overlay depends only on login, since the friends list needs no
                // country.
                noCountryObj.SetActive(!FB.IsLoggedIn);
            }

            if (!FB.IsLoggedIn) {
                noCountryText.text = NotLoggedInText;
            }
        }
    } 

    /// <summary>
    /// UpdateHighscoreContainer is passed as the per-item fill callback, then items are sorted
    /// highest score first; UpdateRankings runs after the sort because rank labels come from each
    /// item's listIndex.
    /// </summary>
    private void UpdateList(int tabIndex, List<UserHighscore> scores) {
        scrollLists[tabIndex].SetItems(scores.ConvertAll(o => (object) o), scrollItem => UpdateHighscoreContainer(scrollItem));
        scrollLists[tabIndex].SortByDescending(si => ((UserHighscore) si.item).score);
        UpdateRankings(tabIndex);
    }

    /// <summary>
    /// Scores of 0 or less read "No highscore"; the picture loads in a coroutine, so it can appear
    /// after the name and score.
    /// </summary>
    private void UpdateHighscoreContainer(ScrollRectList.ScrollItem listItem) {
        Transform container = listItem.container;
        UserHighscore score = listItem.item as UserHighscore;

        container.FindChild("PlayerName").GetComponent<Text>().text = score.profile.Name;

        if (score.score > 0) {
            container.FindChild("PlayerScore").GetComponent<Text>().text = score.score.ToString();
        }
        else {
            container.FindChild("PlayerScore").GetComponent<Text>().text = "No highscore";
        }

        StartCoroutine(Social.Instance.GetFacebookPicture(score.profile.Id, container.FindChild("PlayerImage/Image").gameObject));
        SetContainerCountryFlag(listItem.container, (listItem.item as UserHighscore).profile.Locale);
    }

    /// <summary>
    /// Logged out, the row gets the default flag and keeps whatever picture it had. The position is
    /// ownRanks at the active tab, e.g. friends rank 4 shows "4" on the Friends tab, while a global
    /// rank of 0 leaves it blank on the Global tab.
    /// </summary>
    private void UpdatePlayerScoreContainer() {
        Transform ownContainer = transform.Find("PlayerRankingItem");
        ownContainer.FindChild("PlayerName").GetComponent<Text>().text = "YOU";

        if (FB.IsLoggedIn) {
            UserHighscore playerHighscore = new UserHighscore(Social.Instance.PlayerFacebookProfile, 0);
            if (Social.Instance.PlayerFacebookProfile.ProfilePicture != null) {
                ownContainer.FindChild("PlayerImage/Image").GetComponent<Image>().sprite = Social.Instance.PlayerFacebookProfile.ProfilePicture;
            }
            SetContainerCountryFlag(ownContainer, playerHighscore.profile.Locale);
        }
        else {
            SetContainerCountryFlag(ownContainer, null);
        }

        if (ownScore > 0) {
            ownContainer.FindChild("PlayerScore").GetComponent<Text>().text = ownScore.ToString();
        }
        else {
            ownContainer.FindChild("PlayerScore").GetComponent<Text>().text = "No highscore";
        }

        if (ownRanks[activeTab] > 0) {
            ownContainer.FindChild("PlayerPosition").GetComponent<Text>().text = ownRanks[activeTab].ToString();
        }
        else {
            ownContainer.FindChild("PlayerPosition").GetComponent<Text>().text = string.Empty;
        }
    }

    /// <summary>
    /// Ranks are one-based: listIndex 0 becomes "1" and gets Trophy1.
    /// </summary>
    private void UpdateRankings(int tabIndex) {
        for (int i = 0; i < scrollLists[tabIndex].ScrollItems.Count; i++) {
            ScrollRectList.ScrollItem listItem = scrollLists[tabIndex].ScrollItems[i];
            int rank = listItem.listIndex + 1;

            listItem.container.FindChild("PlayerPosition").GetComponent<Text>().text = rank.ToString();

            SetTrophy(listItem, rank);
        }
    }

    /// <summary>
    /// The rank is the container's sibling index plus one, so the third row gives 3; the loop stops
    /// at the first match, and if the player is not listed the previous friends rank stays.
    /// </summary>
    private void UpdateOwnFriendsRank() {
        for (int i = 0; i < scrollLists[(int)Tab.Friends].ScrollItems.Count; i++) {
            ScrollRectList.ScrollItem listItem = scrollLists[(int)Tab.Friends].ScrollItems[i];
            UserHighscore highscore = (UserHighscore) listItem.item;

            if (highscore.profile == Social.Instance.PlayerFacebookProfile) {
                ownRanks[(int) Tab.Friends] = listItem.container.GetSiblingIndex() + 1;
                break;
            }
        }
    }

    /// <summary>
    /// Each call sets all three trophies, so ranks 1 to 3 show exactly one and rank 4 or above
    /// shows none.
    /// </summary>
    private void SetTrophy(ScrollRectList.ScrollItem listItem, int rank) {
        for (int i = 1; i <= 3; i++) {
            listItem.container.FindChild("ItemDescriptionBg/Trophy" + i).gameObject.SetActive(rank == i);
        }
    }

    private void SetContainerCountryFlag(Transform container, string locale) {
        Sprite sprite = FlagSpriteFromLocale(locale);
        container.FindChild("CountryFlag").GetComponent<Image>().sprite = sprite;
    }

    /// <summary>
    /// Null or one-character locales, and locales whose country has no texture under
    /// Textures/Flags, get the default flag; every other call creates a new Sprite.
    /// </summary>
    private Sprite FlagSpriteFromLocale(string locale) {
        if (locale == null || locale.Length < 2) {
            return DefaultFlag;
        }

        Sprite flagSprite;

        string countryCode = Social.CountryCodeFromLocale(locale);
        Texture2D flag = ResourceManager.Instance.GetResource<Texture2D>("Textures/Flags/" + countryCode);
        if (flag != null) {
            flagSprite = Sprite.Create(flag, new Rect(0f, 0f, flag.width, flag.height), Vector2.one);
        }
        else {
            flagSprite = DefaultFlag;
        }
        return flagSprite;
    }

    private void UpdateCountryTabFlag() {
        string locale = null;
        Transform countryTab = transform.FindChild("TabContainer/CountryTab");

        // While logged out the locale stays null, so the country tab shows the default flag.
        if (FB.IsLoggedIn) {
            locale = Social.Instance.PlayerFacebookProfile.Locale;
        }

        Sprite sprite = FlagSpriteFromLocale(locale);
        countryTab.FindChild("Flag").GetComponent<Image>().sprite = sprite;
    }

    public override void ShowMenu(bool closeEnabledMenu = true) {
        base.ShowMenu(closeEnabledMenu);
        // The button state is read after base.ShowMenu and before the buttons are hidden.
        wereMenuButtonsEnabled = MenuManager.Instance.IsMenuSelectButtonsActive();
        MenuManager.Instance.HideMenuSelectButtons();
    }

    public override void CloseMenu() {
        base.CloseMenu();
        if (wereMenuButtonsEnabled) {
            MenuManager.Instance.ShowMenuSelectButtons();
        }
    }

    /// <summary>
    /// Removes the same handlers OnEnable adds, so enabling the menu again does not attach them
    /// twice.
    /// </summary>
    void OnDisable() {
        Social.playerLocaleFetched -= OnPlayerLocaleFetched;
        Cloud.highScoresUpdated -= OnFriendHighscoresFetched;
    }

}
