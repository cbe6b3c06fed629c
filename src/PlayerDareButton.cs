/*
 * Lets the player dare a Facebook friend from a finished infinite run by listing friends with
 * their scores and saving level data for the chosen one. The button's interactable flag doubles as
 * state: ShowFacebookFriends clears it, ShowFriends builds the list only while it is cleared, and
 * HideFacebookFriends sets it again. Friend-fetch and high-score events call ShowFriends while the
 * object is enabled, so the open list is rebuilt when new data arrives.
 */
using UnityEngine;
using System;
using Soldevia;
using System.Linq;

using Facebook.Unity;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

public class PlayerDareButton : DareButton 
{
	void Start ()
    {
        dareType = Type.PlayerToPlayer;
	}

    private void OnEnable()
    {
        // Subscriptions live only while the object is enabled, and OnDisable removes them.
        Soldevia.Social.friendsFetched += this.ShowFriends;
        Soldevia.Cloud.highScoresUpdated += this.ShowFriends;
    }

    private void OnDisable()
    {
        Soldevia.Social.friendsFetched -= this.ShowFriends;
        Soldevia.Cloud.highScoresUpdated -= this.ShowFriends;
    }

    /// <summary>
    /// Decides when the dare button is active/useable
    /// </summary>
    public void ToggleDareButton()
    {
        GetComponent<Button>().interactable = true;
        // The button is shown only when the run score exceeds the dare limit and the loaded level
        // is of the Infinite type.
        gameObject.SetActive(PlayerRunStats.GetScore() > GameSettings.DARE_SCORE_LIMIT && LevelDecoder.Loader.levelToLoad.meta.type == LevelDecoder.LevelType.Infinite);
    }

    /// <summary>
    /// Calls for LevelSaver with arguments
    /// </summary>
    public void DareFriend(string challengeToId, string challengeToName)
    {
        // The third argument is passed as false. After saving, the button hides itself so one run
        // is dared once.
        LevelDecoder.Saver.SaveLevelData(challengeToId, challengeToName, false);
        gameObject.SetActive(false);
        HideFacebookFriends();
        AnalyticsManager.Instance.SendAnalytic("DareSent");
    }

    public void ShowFacebookFriends()
    {
        // Marks the list as requested, which lets ShowFriends build it either now or from the
        // login callback.
        this.GetComponent<Button>().interactable = false;
        if (FB.IsLoggedIn)
        {
            this.ShowFriends();
        }
        else
        {
            Soldevia.Social.Instance.LoginViaFacebookWithCallback(this.ShowFriends);
        }
    }

    public void HideFacebookFriends()
    {
        MenuManager.Instance.CloseEnabledMenu();
        EnableControlButtons();
        this.GetComponent<Button>().interactable = true;
    }

    private void ShowFriends()
    {
        // Only builds the list after the player pressed the button (not interactable until hidden).
        if (this.GetComponent<Button>().interactable)
            return;
        // Reuses the shop item prefab and repurposes its children for a friend row.
        GameObject prefab = ResourceManager.Instance.GetResource<GameObject>("Prefabs/Shop/Item");
        Transform menu = MenuManager.Instance.GetMenu(Soldevia.Menu.Type.DareFriends).transform;
        Transform mainPanel = menu.FindChild("FriendsScrollRectBackground").FindChild("FriendsScrollRectPanel");

        int panelChildCount = mainPanel.childCount;
        // Walks down from the count taken before the loop and removes every old row before the
        // rebuild.
        for (int i = panelChildCount - 1; i >= 0; --i)
        {
            Destroy(mainPanel.transform.GetChild(i).gameObject);
        }

        // Friends are ordered by ascending score, and each row is moved to the top. Scores 0, 500
        // and 1200 therefore end up shown as 1200, 500, 0.
        var sortedFriends = Soldevia.Social.Instance.FacebookFriends.OrderBy(key => key.Value);
        foreach (var user in sortedFriends)
        {
            string uID = user.Key.Id;
            string uName = user.Key.Name;

            // The logged-in user is left out of the list.
            if (uID.Equals(AccessToken.CurrentAccessToken.UserId))
                continue;

            GameObject friend = GameObject.Instantiate(prefab);
            friend.transform.FindChild("ItemName").GetComponent<Text>().text = uName;
            friend.transform.Find("ItemIcon/ItemQuantity").gameObject.SetActive(false);
            friend.transform.FindChild("ItemEquipToggle").gameObject.SetActive(false);

            string friendDescription = string.Empty;
            if (user.Value > 0)
            {
                friendDescription = "Endless World highscore: " + user.Value;
            }
            else
            {
                friendDescription = "Friend doesn't have Endless World highscore";
            }
            friend.transform.FindChild("ItemDescription").GetComponent<Text>().text = friendDescription;

            // Fetches the picture only when this object is active and none is cached. Otherwise it
            // assigns the cached sprite.
            if (this.gameObject.activeSelf && user.Key.ProfilePicture == null)
            {
                StartCoroutine(Soldevia.Social.Instance.GetFacebookPicture(uID, friend.transform.Find("ItemIcon/Background").gameObject));
            }
            else
            {
                friend.transform.Find("ItemIcon/Background").GetComponent<Image>().sprite = user.Key.ProfilePicture;
            }

            var acceptBtn = friend.transform.FindChild("ItemBuyButton").GetComponent<Button>();

            // making the button a dare button
            acceptBtn.transform.Find("ItemButtonContent/MythCoin").gameObject.SetActive(false);
            acceptBtn.transform.Find("ItemButtonContent/ItemPrice").GetComponent<Text>().text = "Dare";
            acceptBtn.enabled = true;
            // The lambda captures this iteration's uID and uName, so each row dares its own
            // friend. Afterwards it turns its own button off.
            acceptBtn.onClick.AddListener(() =>
            {
                this.DareFriend(uID, uName);
                acceptBtn.enabled = false;
            });

            friend.transform.SetParent(mainPanel, false);
            friend.transform.SetAsFirstSibling();
        }

        Vector2 size = mainPanel.GetComponent<RectTransform>().sizeDelta;
        // The panel gets 260 units per friend with a floor of 1200. With 3 friends 780 becomes
        // 1200, and with 6 friends it is 1560.
        size.y = 260 * Soldevia.Social.Instance.FacebookFriends.Count;
        size.y = size.y < 1200 ? 1200 : size.y;
        mainPanel.GetComponent<RectTransform>().sizeDelta = size;
        // A value of 1 scrolls the list back to its top.
        mainPanel.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;

        // The menu is opened only if no menu is enabled or another one is, so a rebuild from an
        // event does not open it again.
        if (MenuManager.enabledMenu == null || MenuManager.enabledMenu != null && MenuManager.enabledMenu.type != Menu.Type.DareFriends)
        {
            MenuManager.Instance.EnableMenu(Menu.Type.DareFriends, false);
        }

        DisableControlButtons();
    }
}
