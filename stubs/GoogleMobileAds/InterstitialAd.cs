// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api.InterstitialAd): no ad is ever
// loaded, so showing one shows and closes nothing.
using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// A full-screen ad.
    /// </summary>
    public class InterstitialAd
    {
        /// <summary>
        /// Raised when the ad is closed.
        /// </summary>
        public event EventHandler<EventArgs> AdClosed;

        public InterstitialAd(string adUnitId)
        {
        }

        /// <summary>
        /// Requests an ad; none is ever served.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
        }

        /// <summary>
        /// Always false: no ad is loaded.
        /// </summary>
        public bool IsLoaded()
        {
            return false;
        }

        /// <summary>
        /// There is no ad to show: nothing is shown, so AdClosed is never raised.
        /// </summary>
        public void Show()
        {
        }
    }
}
