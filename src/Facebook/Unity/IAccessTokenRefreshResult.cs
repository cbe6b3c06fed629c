namespace Facebook.Unity
{
    /// <summary>
    /// Access token refresh result, will contain the access token and the error if any occurred.
    /// </summary>
    /// <seealso cref="Facebook.Unity.AccessToken"/>
    /// <seealso cref="Facebook.Unity.IResult"/>
    public interface IAccessTokenRefreshResult : IResult
    {
        /// <summary>
        /// Gets the access token refreshed by the SDK.
        /// </summary>
        /// <value>The access token refreshed by the SDK.</value>
        AccessToken AccessToken { get; }
    }
}
