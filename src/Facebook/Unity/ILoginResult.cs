namespace Facebook.Unity
{
    /// <summary>
    /// Result of a login.
    /// </summary>
    public interface ILoginResult : IResult
    {
        /// <summary>
        /// Gets the access token of the login.
        /// </summary>
        AccessToken AccessToken { get; }
    }
}
