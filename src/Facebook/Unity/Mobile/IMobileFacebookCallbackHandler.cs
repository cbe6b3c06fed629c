namespace Facebook.Unity.Mobile
{
    /// <summary>
    /// Interface for mobile facebook callback handling.
    /// </summary>
    internal interface IMobileFacebookCallbackHandler : IFacebookCallbackHandler
    {
        /// <summary>
        /// Called when [app invite complete].
        /// </summary>
        /// <param name="message">Message.</param>
        void OnAppInviteComplete(string message);

        /// <summary>
        /// Called when [fetch deferred app link complete].
        /// </summary>
        /// <param name="message">Message.</param>
        void OnFetchDeferredAppLinkComplete(string message);

        /// <summary>
        /// Called when [refresh current access token complete].
        /// </summary>
        /// <param name="message">Message.</param>
        void OnRefreshCurrentAccessTokenComplete(string message);
    }
}
