using UnityEngine;
using System.Collections;
using System;
using Facebook.Unity;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Soldevia;

namespace Soldevia
{
    public class Social : MonoBehaviour {

        public delegate void SocialEvent();
        public static event SocialEvent friendsFetched;
        public static event SocialEvent playerLocaleFetched;

        static Social instance;

        public static Social Instance {
            get
            {
                // Falls back to the Social component on the social menu if Awake has not yet set
                // the instance.
                if (instance == null)
                    instance = MenuManager.Instance.GetMenu(Menu.Type.Social).GetComponent<Social>();

                return instance;
            }
            private set
            {
                instance = value;
            }
        }

        /// <summary>
        /// Keys are compared by reference because FacebookProfile does not override equality, so
        /// two profiles with the same Id count as different keys.
        /// </summary>
        Dictionary<FacebookProfile, int> facebookFriends;   // First is profile, second is highscore
        public Dictionary<FacebookProfile, int> FacebookFriends
        {
            get
            {
                if (facebookFriends == null)
                    facebookFriends = new Dictionary<FacebookProfile, int>();

                return facebookFriends;
            }
            set
            {
                facebookFriends = value;
            }
        }

        public bool loginPressed;
        
        Action loginCallback = null;
        
        /// <summary>
        /// boolean value which tells the program if the score has changed
        /// </summary>
        public bool OwnScoreChanged
        {
            get;
            set;
        }
        
        FacebookProfile playerProfile;
        public FacebookProfile PlayerFacebookProfile {
            get
            {
                if (playerProfile == null && AccessToken.CurrentAccessToken != null)
                    playerProfile = new FacebookProfile(AccessToken.CurrentAccessToken.UserId, FB.UserName);

                return playerProfile;
            }

            private set
            {
                playerProfile = value;
            }
        }

        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        /// <summary>
        /// called by Facebook button, requests a login on the next GUI update
        /// </summary>
        public void LoginViaFacebook()
        {
            loginPressed = true;
        }

        /// <summary>
        /// Logs in to facebook and calls the callback function if it is not null
        /// </summary>
        public void LoginViaFacebookWithCallback(Action callback = null)
        {
            loginCallback = callback;
            loginPressed = true;
        }

        /// <summary>
        /// sets the facebook button text depending on if the user is logged in or not
        /// </summary>
        public void SetFacebookButtonState(bool logged)
        {
            if (InGameGUI.Instance == null)
                return;

            Transform button = InGameGUI.Instance.transform.Find("SettingsMenu/Settings/ConnectFacebookButton");
            Button settingsFBButton = button.GetComponent<Button>();
            // Old listeners are removed first so the button never triggers both login and logout.
            settingsFBButton.onClick.RemoveAllListeners();

            if(logged)
            {
                button.FindChild("Text").GetComponent<Text>().text = "Log out from Facebook";
                settingsFBButton.onClick.AddListener(() => { FBLogout(); });
            }
            else
            {
                button.FindChild("Text").GetComponent<Text>().text = "Connect to Facebook";
                settingsFBButton.onClick.AddListener(() => { LoginViaFacebook(); });
            }
        }

        public void PostOnFacebookFeed(Uri link, string linkTitle, string linkMessage)
        {
            if(!FB.IsLoggedIn)
            {
                // When logged out, this only starts login; the share is not retried afterwards.
                this.LoginViaFacebook();
                return;
            }

            FB.ShareLink(link, linkTitle, linkMessage, new Uri("http://www.studio-site.example/press/images/logo.png"), ShareCallback);
        }

        void ShareCallback(IShareResult result)
        {
            if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
                return;

            // The 2-fragment reward is given from the popup callback, only after a share that was
            // not cancelled and had no error.
            new Popup("Thank you!", "Here's a little reward for sharing your score", "Ok", GiveStoryFragments);
                     
        }

        void GiveStoryFragments(int temp)
        {
            RewardSystem.GetInstance().GiveSingleReward(RewardSystem.RewardType.StoryFragment, 2);
            InGameGUI.Instance.UpdateStoryFragmentCurrencyText();        
        }

        public void RecommendGameToFriends()
        {
            if (!FB.IsLoggedIn)
            {
                LoginViaFacebook();
                return;
            }

            FB.AppRequest(
                message: "Come play Spiralways with me!",
                callback: delegate (IAppRequestResult result)
                {
                    Debug.Log(result.RawResult);
                }
                );

        }

        public void GetFacebookFriends(FacebookDelegate<IGraphResult> callback, bool forceUpdate = false)
        {
            // Cached friends are reused unless forceUpdate is set; the callback is not invoked
            // when the cache is used. The player's own entry, which UpdateOwnScore adds before
            // any fetch, is not a cache of friends.
            if (FacebookFriends != null && FacebookFriends.Count > 1 && !forceUpdate)
                return;

            FB.API("/me/friends", HttpMethod.GET, callback);
        }

        /// <summary>
        /// callback for friends fetch
        /// </summary>
        /// <param name="result"></param>
        public void FacebookFriendsFetched(IGraphResult result)
        {
            List<System.Object> FB_JsonFriendArray = result.ResultDictionary["data"] as List<System.Object>;

            for (int i = 0; i < FB_JsonFriendArray.Count; i++)
            {
                string friendId = System.Convert.ToString((((Dictionary<string, System.Object>)FB_JsonFriendArray[i])["id"]));
                string friendName = System.Convert.ToString((((Dictionary<string, System.Object>)FB_JsonFriendArray[i])["name"]));

                FacebookProfile friendProfile = new FacebookProfile(friendId, friendName);
                // Reference keys mean this check never matches a newly built profile, so a
                // repeated fetch adds duplicate friends.
                if (!FacebookFriends.ContainsKey(friendProfile))
                    FacebookFriends.Add(friendProfile, 0);
            }

            if(PlayerFacebookProfile == null)
                PlayerFacebookProfile = new FacebookProfile(AccessToken.CurrentAccessToken.UserId, FB.UserName);

            OwnScoreChanged = true;
            // The player profile is already a key on a second fetch.
            if (!FacebookFriends.ContainsKey(PlayerFacebookProfile))
                FacebookFriends.Add(PlayerFacebookProfile, 0);

            // Cloud is always needed since it is the main component which will get the highscore from users                
            Cloud.Instance.GetHighscoresProfiles(FacebookFriends);
            
            if (friendsFetched != null)
                friendsFetched();
        }

        /// <summary>
        /// Gets the facebook profile by its id from the list
        /// </summary>
        /// <param name="facebookId"></param>
        public FacebookProfile GetFacebookProfileById(string facebookId)
        {
            FacebookProfile profile = null;
            foreach (KeyValuePair<FacebookProfile, int> pair in FacebookFriends)
            {
                if (pair.Key.Id.Equals(facebookId))
                {
                    profile = pair.Key;
                    break;
                }
            }
            return profile;
        }
        
        public void UpdateOwnScore()
        {
            if (PlayerFacebookProfile == null)
                return;

            // The indexer adds the key if missing, so this works before friends were fetched.
            FacebookFriends[PlayerFacebookProfile] = PlayerRunStats.GetScore();
            OwnScoreChanged = true;
        }
            
        /// <summary>
        /// gets the profile pics from FB
        /// </summary>
        public IEnumerator GetFacebookPicture(string facebookId, GameObject image)
        {
            WWW www = new WWW("http://graph.facebook.com/" + facebookId + "/picture?width=256&height=256");

            yield return www;
            // The texture is replaced by the downloaded image's size; 256 matches the requested
            // size.
            Texture2D tempPic = new Texture2D(256, 256);        
            www.LoadImageIntoTexture(tempPic);
            Sprite picture = Sprite.Create(tempPic, new Rect(0, 0, tempPic.width, tempPic.height), new Vector2(0, 0));

            FacebookProfile profile = GetFacebookProfileById(facebookId);
            if (profile != null)
                profile.ProfilePicture = picture;

            if (image == null || image.GetComponent<UnityEngine.UI.Image>() == null)
                yield break;

            image.GetComponent<UnityEngine.UI.Image>().sprite = picture;
        }
        
            
        public void GetFacebookNameFromId(string id)
        {
            FB.API("/" + id + "?fields=name", HttpMethod.GET, GetFacebookNameCallback);
        }

        void GetFacebookNameCallback(IGraphResult result)
        {
            string name = result.ResultDictionary["name"] as string;
            // Overwrites FB.UserName, so the player profile name follows the lookup.
            FB.UserName = name;
            if(PlayerFacebookProfile != null)
                PlayerFacebookProfile.Name = FB.UserName;
        }

        
        private void SetInit()
        {        
            if (FB.IsLoggedIn)
            {          
            }
            else
            {
                // only login call on menu is displayed, this method is executed first after game's start
                // otherwise when game starts the first thing will be fb login call which is not nice
                loginPressed = true;  
            }
        }

        private void OnHideUnity(bool isGameShowing)
        {
            if (!isGameShowing)
            {
                // pause the game - we will need to hide
                Time.timeScale = 0;
            }
            else
            {
                // start the game back up - we're getting focus again
                Time.timeScale = 1;
            }
        }

        void OnGUI()
        {
            if (loginPressed)
            {
                FBLoginRead();
            }
            
        }
        #region fbCalls

        public void FBLoginRead()
        {
            // if there is need to changes permissions call this again with new permissions array
            List<string> permissions = new List<string>();
            permissions.Add("user_about_me");
            permissions.Add("user_friends");        
            permissions.Add("user_location");
            FB.LogInWithReadPermissions(permissions, AuthCallback);
            // Cleared after the call so one request triggers one login.
            loginPressed = false;
        }

        void FBLogout()
        {
            FB.LogOut();
            playerProfile = null;
            FacebookFriends.Clear();
            SetFacebookButtonState(false);
            SocialMenu socialMenu = (SocialMenu)MenuManager.Instance.GetMenu(Menu.Type.Social);
            socialMenu.ClearFacebookRelatedStuff();
            SettingsMenu sM = (SettingsMenu)MenuManager.Instance.GetMenu(Menu.Type.Settings);
            sM.ToggleRestoreButton(false);
        }

        void AuthCallback(ILoginResult result)
        {
            SetFacebookButtonState(FB.IsLoggedIn);

            if (FB.IsLoggedIn)
            {
                GetFacebookNameFromId(AccessToken.CurrentAccessToken.UserId);
                GetFacebookFriends(FacebookFriendsFetched);
                GetUserLocation(Instance.PlayerFacebookProfile);
                // Cloud fetches of challenges, messages and purchases run only from the main menu
                // scene.
                if (SceneManager.GetActiveScene().buildIndex == GameSettings.Scenes.MainMenu)
                {
                    Cloud.Instance.GetAvailableChallenges();
                    Cloud.Instance.GetMessages();
                    Cloud.Instance.GetExistingNonConsumableParseObject();
                }
                // toggle the restoring button
                SettingsMenu sM = (SettingsMenu)MenuManager.Instance.GetMenu(Menu.Type.Settings);
                sM.ToggleRestoreButton(true);
                // update the pushwoosh data
                Cloud.Instance.UpdatePushWooshData(Pushwoosh.Instance.HWID, Pushwoosh.Instance.PushToken);
                AnalyticsManager.Instance.SendAnalytic("FacebookLoggedIn");

                if (loginCallback != null)
                    loginCallback();

                // reset the callback
                loginCallback = null;
            }
        }
        
        /// <summary>
        /// Extracts the lowercase country code from a locale
        /// </summary>
        /// <param name="locale">locale is a string like "en_US" where the country code is second</param>
        public static string CountryCodeFromLocale(string locale)
        {
            if (locale == null || locale == string.Empty)
                return null;

            string[] strings = locale.Split("_"[0]);
            // Example: "en_US" gives "us"; a locale without an underscore throws here.
            return strings[1].Trim().ToLower();
        }

        public void GetUserLocation(FacebookProfile profile)
        {
            FB.API("/" + profile.Id + "?fields=location,locale", HttpMethod.GET, delegate(IGraphResult result) { UserLocationCallback(profile, result); });
        }

        private void UserLocationCallback(FacebookProfile profile, IGraphResult result)
        {
            // sometimes this might return nothing
            if(result == null || result.ResultDictionary == null)
            {
                return;
            }
            
            if (result.ResultDictionary.ContainsKey("location") && result.ResultDictionary["location"] != null)
            {
                Dictionary<string, object> location = result.ResultDictionary["location"] as Dictionary<string, object>;

                if (location.ContainsKey("name") && location["name"] != null)
                {
                    string locationName = location["name"].ToString();
                    string[] splittedLocationName = locationName.Split(',');
                    string city = splittedLocationName[0].Trim();
                    // A location name without a comma gives an empty country; "Helsinki, Finland" gives city
                    // "Helsinki" and country "Finland".
                    string country = splittedLocationName.Length > 1 ? splittedLocationName[1].Trim() : string.Empty;
                    profile.City = city;
                    profile.Country = country;
                }            
            }

            if (result.ResultDictionary.ContainsKey("locale") && result.ResultDictionary["locale"] != null)
            {
                profile.Locale = result.ResultDictionary["locale"] as string;
                // Reference comparison: the event fires only for the cached player profile object.
                if (profile == PlayerFacebookProfile && playerLocaleFetched != null)
                    playerLocaleFetched();
            }

            
        }

        void PrintDict(Dictionary<string, object> dict)
        {
            if (dict == null)
                return;

            foreach (KeyValuePair<string, object> pair in dict)
            {
                Debug.Log(pair.Key + " " + pair.Value.ToString());           
            }


        }


        void LogCallback(IAppRequestResult response)
        {
            Debug.Log(response.ToString());
        }
        #endregion fbCalls   
    }
}
