// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api.BannerView): a banner that never
// loads an ad, so showing and hiding it changes nothing on screen.
namespace GoogleMobileAds.Api
{
    /// <summary>
    /// A banner ad at a screen position.
    /// </summary>
    public class BannerView
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        /// <summary>
        /// Requests an ad; none is ever served.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
        }

        public void Show()
        {
        }

        public void Hide()
        {
        }
    }
}
