// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api.AdRequest): an ad request, built and
// passed on; no ad is ever served for it.
namespace GoogleMobileAds.Api
{
    /// <summary>
    /// A request for an ad.
    /// </summary>
    public class AdRequest
    {
        AdRequest()
        {
        }

        /// <summary>
        /// Builds an AdRequest.
        /// </summary>
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }
}
