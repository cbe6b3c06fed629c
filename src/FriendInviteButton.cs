/*
 * Sends a Facebook app invite when the attached button is clicked, and grants 10 story fragments
 * for a non-cancelled invite while the saved FriendInviteFirstSent flag is still true. The click
 * listener only sets a flag; OnGUI sends the invite on its next call and clears the flag.
 */
using UnityEngine;
using Soldevia;
using Facebook.Unity;
using UnityEngine.UI;
using System;
using PlayerPrefs = Soldevia.PlayerPrefs;

public class FriendInviteButton : MonoBehaviour {

    Button inviteButton;
    bool buttonPressed;

	void Awake () {
        inviteButton = GetComponent<Button>();

        if (inviteButton == null)
        {
            Debug.LogError("FriendInviteButton must be attached to gameobject with a Button");
            // Removes only this component; the return skips registering the click listener.
            Destroy(this);
            return;
        }
        
        inviteButton.onClick.AddListener(() => { buttonPressed = true; });
    }

    void OnGUI()
    {
        if(buttonPressed)
        {
            InviteFriend();
            buttonPressed = false;
        }
    }
    
    void InviteFriend()
    {
        FB.Mobile.AppInvite(new Uri("https://fb.me/YOUR_APP_LINK_ID"), 
                            new Uri("http://www.studio-site.example/app/images/spiralways_app_invite_banner.jpg"), 
                            AppInviteCallback);
    }

    void AppInviteCallback(IAppInviteResult callback)
    {
        if (callback.Cancelled)
            return;

        if (PlayerPrefs.FriendInviteFirstSent)
        {
            GiveStoryFragmentsFriendInvite();
            // Cleared after the reward so later invites give nothing.
            PlayerPrefs.FriendInviteFirstSent = false;
        }
    }

    void GiveStoryFragmentsFriendInvite()
    {
        RewardSystem.GetInstance().GiveSingleReward(RewardSystem.RewardType.StoryFragment, 10);
        InGameGUI.Instance.UpdateStoryFragmentCurrencyText();
    }
}
