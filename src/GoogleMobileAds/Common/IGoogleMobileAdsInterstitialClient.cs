using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    // Defines basic functionality of all IGoogleMobileAdsClient InterstitialAd objects.
    interface IGoogleMobileAdsInterstitialClient
    {
        void CreateInterstitialAd(string adUnitId);

        void LoadAd(AdRequest request);

        /// <summary>
        /// Lets callers check readiness before ShowInterstitial. The interface itself does not
        /// enforce this order.
        /// </summary>
        bool IsLoaded();

        void ShowInterstitial();

        void DestroyInterstitial();
    }
}
