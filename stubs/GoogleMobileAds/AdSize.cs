// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api.AdSize): the size of a banner.
namespace GoogleMobileAds.Api
{
    /// <summary>
    /// The size of a banner ad.
    /// </summary>
    public class AdSize
    {
        /// <summary>
        /// The standard 320x50 banner.
        /// </summary>
        public static readonly AdSize Banner = new AdSize();

        AdSize()
        {
        }
    }
}
