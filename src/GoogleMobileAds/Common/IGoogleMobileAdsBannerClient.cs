using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    // Defines basic functionality of all IGoogleMobileAdsClient BannerView objects.
    interface IGoogleMobileAdsBannerClient
    {
        /// <summary>
        /// The only call taking the ad unit, size and position; the later calls take none of these.
        /// </summary>
        void CreateBannerView(string adUnitId, AdSize adSize, AdPosition position);

        void LoadAd(AdRequest request);

        void ShowBannerView();

        void HideBannerView();

        void DestroyBannerView();
    }
}
