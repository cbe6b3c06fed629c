using System.Collections.Generic;

namespace Facebook.Unity
{
    /// <summary>
    /// Provides methods to access the results of retrieving the deferred AppLink
    /// information.
    /// </summary>
    /// <seealso cref="Facebook.Unity.FB.Mobile.FetchDeferredAppLink"/>
    public interface IAppLinkResult : IResult
    {
        /// <summary>
        /// The url of the AppLink.
        /// </summary>
        string Url { get; }

        /// <summary>
        /// The TargetUrl of the AppLink.
        /// </summary>
        string TargetUrl { get; }

        /// <summary>
        /// The Ref of the AppLink.
        /// </summary>
        string Ref { get; }

        /// <summary>
        /// The extras of the AppLink.
        /// </summary>
        IDictionary<string, object> Extras { get; }
    }
}
