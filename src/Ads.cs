using GoogleMobileAds.Api;
using System;
using Soldevia;
using UnityEngine;
using PlayerPrefs = Soldevia.PlayerPrefs;

public class Ads : MonoBehaviour
{
    static BannerView bannerAd;

    static InterstitialAd fullScreenAd;
    static InterstitialAd videoAd;

    static DateTime adShown;
    public static bool ShowingAd;

    public Ads()
    {
    }

    void Start()
    {
        InitializeBanner();
        InitializeInterstitial();
        InitializeVideoInterstitial();
        HideBanner();

        
    }

    void InitializeBanner()
    {
        string adUnitId = "";

        #if UNITY_ANDROID
        adUnitId = "ca-app-pub-3940256099942544/6300978111"; // test id
        #endif

        // Create a banner at the bottom of the screen.
        bannerAd = new BannerView(adUnitId, AdSize.Banner, AdPosition.Bottom);

        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder()
                                        .Build();

        // Load the banner with the request.
        bannerAd.LoadAd(request);
    }

    void InitializeInterstitial()
    {
        string adUnitId = "";
        #if UNITY_ANDROID
        adUnitId = "ca-app-pub-3940256099942544/1033173712"; // test id
        #endif
        fullScreenAd = new InterstitialAd(adUnitId);

        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder()
                                        .Build();

        // Load the interstitial with the request.
        fullScreenAd.LoadAd(request);
    }

    public void InitializeVideoInterstitial()
    {
        string adUnitId = "";

        #if UNITY_ANDROID
        adUnitId = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";
        #endif
        videoAd = new InterstitialAd(adUnitId);

        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder()
                                        .Build();

        // Load the video interstitial with the request.
        videoAd.LoadAd(request);
        ShowingAd = false;

        // register event for when watch ad has finished
        videoAd.AdClosed += VideoAdClosed;
    }

    public static void ShowBanner()
    {
        if (bannerAd != null)
            bannerAd.Show();
    }

    public static void HideBanner()
    {
        if (bannerAd != null)
            bannerAd.Hide();
    }

    public static void ShowFullScreenAd()
    {
        if (fullScreenAd == null || Debug.isDebugBuild)
            return;

        adShown = Convert.ToDateTime(PlayerPrefs.GetAdLastShown());
        
        if(adShown.AddMinutes(2) < DateTime.Now)
        {
            PlayerPrefs.SetAdLastShown(DateTime.Now.ToString());
            fullScreenAd.Show();
        }
    }
    
    public static void ShowVideoAd()
    {
        if (videoAd == null || Debug.isDebugBuild)
            return;

        ShowingAd = true;
        
        // mute all audio playing
        AudioManager.Instance.MuteAllBackgroundMusic();
        AudioManager.Instance.MuteAllSoundFx();
        videoAd.Show();
        
    }

    public static bool IsVideoAdAvailable()
    {
        // This is a hacky way to call InitializeVideoInterstitial on ads because Unity for some reason has problems figuring out all references during run time apparently (build)
        if (videoAd == null && GameObject.FindGameObjectWithTag("LevelConstructor") != null)
            GameObject.FindGameObjectWithTag("LevelConstructor").GetComponent<Ads>().InitializeVideoInterstitial();
            

        if (videoAd == null || Debug.isDebugBuild)
            return false;
        return videoAd.IsLoaded();
    }

    /// <summary>
    /// Called after user has closed the videoAd. Event assigned in InitializeVideoInterstitial() method. 
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void VideoAdClosed(object sender, EventArgs e)
    {
        ShowingAd = false;        
        AudioManager.unmuteAudioNextUpdate = true;
        GameObject.FindGameObjectWithTag("LevelConstructor").GetComponent<Ads>().InitializeVideoInterstitial();

        // check if rejuvenate menu is on.
        RejuvenateMenu menu = (RejuvenateMenu)MenuManager.Instance.GetMenu(Menu.Type.Rejuvenate);

        // rejuvenate menu is currently active
        if (PlayerController.IsAlive != PlayerController.LiveState.Alive && menu.WaitRejuvenateDecision)
        {
            RejuvenateMenu.videoWatched = true;
            return;
        }
        // mythioin hunters earned and not in mythion hunter menu mode        
        else if (RewardSystem.GetInstance().challengeCompleted || PlayerRunStats.collectedStoryFragments > 0 && !menu.WaitRejuvenateDecision)
        {
            RewareGuiFuncs.waitInput = false;
            RewareGuiFuncs.videoWatched = true;
            PlayerPrefs.IncreaseDoublingAdShownAmount();

            // challege in progress
            if(RewardSystem.GetInstance().challengeCompleted)                            
                MenuManager.Instance.GetMenu(Menu.Type.LevelIntro).transform.FindChild("Challenge").GetComponent<ChallengeElement>().UpdateChallengeAndGiveReward();
            else
                InGameGUISwitcher.Instance.GetHUD(InGameGUISwitcher.HUD.Reward).GetComponent<RewareGuiFuncs>().EmitStoryFragments(null);
            return;
        }
        // video ad finished while in items menu
        else if(MenuManager.enabledMenu != null && MenuManager.enabledMenu.type == Soldevia.Menu.Type.Items)
        {
            ItemsMenu.videoWatched = true;
        }
    }

    public static bool IsBannerAdEnabled()
    {
        if (bannerAd != null)
            return true;

        return false;
    }

}
